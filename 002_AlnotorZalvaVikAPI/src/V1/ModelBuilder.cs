/*
 * Builds and caches the OData entity data model that the API exposes. Init subscribes a static
 * handler to two environment events, and that handler only raises a static stale flag. GetModelE
 * rebuilds the model when the flag is set and otherwise returns the cached one, so changes appear
 * on the next call rather than at once. Many entity sets are generated per runtime item: one per
 * table, per non-virtual document type, per shared server-hosted operation and per plugin API
 * group. After the convention builder finishes, an open CustomSettings entity set is added by
 * hand.
 */
using Alnotor.Collections;
using Alnotor.Common;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Alnotor.ZalvaVik.API.Extensions;
using Alnotor.ZalvaVik.API.Utils;
using Alnotor.ZalvaVik.API.V1.Model;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Plugins;
using Microsoft.OData.Edm;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using FieldInfo = Alnotor.Warehouse.FieldInfo;

namespace Alnotor.ZalvaVik.API.V1
{
    internal class ModelBuilder
    {
        /// <summary>
        /// Shared by all instances; holds the last built model and is returned unchanged until the
        /// flag below is raised.
        /// </summary>
        private static IEdmModel _model;
        /// <summary>
        /// Starts true so the first GetModelE call builds; the event handler sets it and a finished
        /// build clears it.
        /// </summary>
        private static bool _isModelChanged = true;

        public void Init()
        {
            AssemblyCommonPathResolver.Register();

            // Removing before adding keeps a repeated Init from subscribing twice; the handler is
            // static, so the removal also matches a handler added through any earlier instance.
            Warehouse.Environment.ConfigurationChanged -= Environment_ConfigurationChanged;
            Warehouse.Environment.ConfigurationChanged += Environment_ConfigurationChanged;

            // Environment updates are treated like configuration changes: both only mark the model
            // stale.
            Warehouse.Environment.OnEnvironmentUpdated -= Environment_ConfigurationChanged;
            Warehouse.Environment.OnEnvironmentUpdated += Environment_ConfigurationChanged;
        }

        /// <summary>
        /// Does no rebuilding itself; the work waits for the next GetModelE call.
        /// </summary>
        private static void Environment_ConfigurationChanged(object sender, EventArgs e)
        {
            _isModelChanged = true;
        }

        /// <summary>
        /// onChanged runs before a rebuild and only when one happens, and may be null. If building
        /// throws before the flag is cleared, the flag stays set and the next call retries the
        /// whole build.
        /// </summary>
        public IEdmModel GetModelE(Action onChanged)
        {
            if (_isModelChanged)
            {
                if (onChanged != null)
                    onChanged();

                // A fresh builder on each rebuild, so sets for removed tables, document types or
                // operations do not carry over.
                ODataConventionModelBuilder builder = new ODataConventionModelBuilder();

                builder.EntitySet<UserGroup>("UserGroups");

                // Users are keyed by Id, with Fields and WarehouseIdsString left out of the model.
                var usersType = builder.EntitySet<User>("Users").EntityType
                    .HasKey(p => p.Id);
                usersType.Ignore(p => p.Fields);
                usersType.Ignore(p => p.WarehouseIdsString);

                builder.EntitySet<Warehouse.Warehouse>("Warehouses").EntityType
                    .HasKey(p => p.Id)
                ;

                var devicesType = builder.EntitySet<DeviceInfo>("Devices").EntityType
                    .HasKey(p => p.DeviceId);
                devicesType.Ignore(p => p.Fields);
                devicesType.Ignore(p => p.Document);

                // Licences are identified by their file path.
                builder.EntitySet<LicensingInfo>("Licenses").EntityType
                    .HasKey(p => p.FilePath)
                ;

                builder.EntitySet<Product>("Products").EntityType
                    .Ignore(p => p.Fields);

                // Parameterless actions bound to the Products collection, not to one product; they
                // pair as begin, end and reset for overwrite and for update.
                builder.EntityType<Product>()
                    .Collection.Action("BeginOverwrite");
                builder.EntityType<Product>()
                    .Collection.Action("EndOverwrite");
                builder.EntityType<Product>()
                    .Collection.Action("ResetOverwrite");
                builder.EntityType<Product>()
                    .Collection.Action("BeginUpdate");
                builder.EntityType<Product>()
                    .Collection.Action("EndUpdate");
                builder.EntityType<Product>()
                    .Collection.Action("ResetUpdate");
                // The upload actions take their inputs as parameters: a string collection for the
                // schema plus two flags, while AddProductToUpload and AddProductsToUpload each
                // take one string collection.
                var beginUploadProducts = builder.EntityType<Product>()
                    .Collection.Action("BeginUploadProducts");
                beginUploadProducts.CollectionParameter<string>("lschema");
                beginUploadProducts.Parameter<bool>("rewriteProductsBook");
                beginUploadProducts.Parameter<bool>("useFullTextSearch");
                builder.EntityType<Product>()
                    .Collection.Action("AddProductToUpload")
                    .CollectionParameter<string>("values");
                builder.EntityType<Product>()
                    .Collection.Action("AddProductsToUpload")
                    .CollectionParameter<string>("flds");
                builder.EntityType<Product>()
                    .Collection.Action("EndUploadProducts");
                builder.EntityType<Product>()
                    .Collection.Action("ResetUploadProducts");

                builder.EntitySet<DocumentTableInfo>("TablesInfo").EntityType
                    .HasKey(p => p.Name);

                // The base Tables set carries the key and the bound actions; the per-table sets
                // below use the same Row type and so share that key.
                var rowsConfig = builder.EntitySet<Row>("Tables");
                rowsConfig.EntityType.HasKey(p => p.Uid);
                rowsConfig.EntityType.Collection.Action("BeginOverwrite");
                rowsConfig.EntityType.Collection.Action("EndOverwrite");
                rowsConfig.EntityType.Collection.Action("ResetOverwrite");
                rowsConfig.EntityType.Collection.Action("BeginUpdate");
                rowsConfig.EntityType.Collection.Action("EndUpdate");
                rowsConfig.EntityType.Collection.Action("ResetUpdate");

                // One entity set per runtime table, named by its Uni: a table whose Uni is X
                // becomes the set Tables/X.
                foreach (var table in Warehouse.Environment.Instance.Tables)
                {
                    builder.EntitySet<Row>("Tables/" + table.Uni);
                }
                // Row is a single entity type, so these ignores also hide Fields and ParentTable
                // in every Tables set above.
                var rowConfig = builder.EntitySet<Row>("Row");
                rowConfig.EntityType.Ignore(p => p.Fields);
                rowConfig.EntityType.HasKey(p => p.Uid);
                rowConfig.EntityType.Ignore(p => p.ParentTable);

                // Document types are keyed by Uni and expose Tables as a navigation collection;
                // three other properties are left out.
                var docTypesConfig = builder.EntitySet<DocumentType>("DocTypes").EntityType
                    .HasKey(p => p.Uni);
                docTypesConfig.HasMany(p => p.Tables);
                docTypesConfig.Ignore(p => p.DefaultMainButtonHeight);
                docTypesConfig.Ignore(p => p.Actions);
                docTypesConfig.Ignore(p => p.ItemFormat);

                var messagesConfig = builder.EntitySet<MessageInfo>("Messages");
                messagesConfig.EntityType.HasKey(p => p.Id);
                messagesConfig.EntityType.Ignore(p => p.Fields);

                var docsItemsConfig = builder.EntitySet<DocumentItem>("DocumentItem");
                docsItemsConfig.EntityType.Ignore(p => p.Fields);
                docsItemsConfig.EntityType.HasKey(p => p.Uid);
                docsItemsConfig.EntityType.Ignore(p => p.Lines);

                // Registered as a complex type, so Picture has no key and no set of its own.
                var picturesConfig = builder.ComplexType<Picture>();

                EntitySetConfiguration<Document> docsConfig = builder.EntitySet<Document>("Docs");
                // A document's ExtendedFields is bound to the singleton named ExtendedFields
                // instead of to an entity set.
                docsConfig.HasSingletonBinding(t => t.ExtendedFields, "ExtendedFields");
                docsConfig.EntityType.Ignore(p => p.Fields);


                // These actions are bound to a single document, not to the collection; Block takes
                // an integer timeout.
                docsConfig.EntityType
                    .Action("EndUpdate");
                docsConfig.EntityType
                    .Action("Block")
                    .Parameter<int>("timeout");
                docsConfig.EntityType
                    .Action("Unblock");
                // Virtual types get no set. A type with Uni Y yields Docs/Y, and a failure for one
                // type is logged and skipped so the rest of the model still builds.
                foreach (var type in Warehouse.Environment.Instance.DocumentTypes)
                {
                    if (type.Virtual)
                        continue;

                    try
                    {
                        builder.EntitySet<Document>("Docs/" + type.Uni)
                            .EntityType.Ignore(p => p.Fields);
                    }
                    catch (Exception ex)
                    {
                        Log.Write("Ошибка добавления типа документа в Api!", ex);
                    }
                }

                // Entity and complex types with no entity set of their own: DocumentTable is keyed
                // by Name and Cell by Id.
                builder.EntityType<DocumentTable>().HasKey(p => p.Name);
                builder.ComplexType<Packing>().Ignore(p => p.Fields);
                var cellsConfig = builder.EntityType<Cell>();
                cellsConfig.Ignore(p => p.Fields);
                cellsConfig.HasKey(p => p.Id);

                // Every cell collection action takes a warehouseId string, unlike the product and
                // table actions.
                var cell = builder.EntitySet<CellWrapper>("Cells");
                cell.EntityType.HasKey(p => p.Id);
                cell.EntityType.Collection.Action("BeginOverwrite").Parameter<string>("warehouseId");
                cell.EntityType.Collection.Action("EndOverwrite").Parameter<string>("warehouseId");
                cell.EntityType.Collection.Action("BeginUpdate").Parameter<string>("warehouseId");
                cell.EntityType.Collection.Action("EndUpdate").Parameter<string>("warehouseId");
                cell.EntityType.Collection.Action("ResetUpdate").Parameter<string>("warehouseId");
                cell.EntityType.Collection.Action("ResetOverwrite").Parameter<string>("warehouseId");

                // Name is included explicitly while List is left out.
                var settingsConfig = builder.ComplexType<SettingsValueNode>();
                settingsConfig.Property(p => p.Name);
                settingsConfig.Ignore(p => p.List);

                // BaseInfo is a singleton, one instance addressed without a key.
                builder.Singleton<AppInstanceWrapper>("BaseInfo");

                var operationsConfig = builder.EntitySet<InvokeOperation>("Operations");
                operationsConfig.EntityType.HasKey(p => p.OperationName);
                operationsConfig.EntityType.Ignore(p => p.Fields);

                // Only operations that are both server hosted and shared get a set; one that is
                // server hosted but not shared is skipped. Failures are logged per operation.
                foreach (var op in Warehouse.Environment.Operations)
                {
                    if (!op.ServerHosted || !op.Shared)
                        continue;
                    try
                    {
                        builder.EntitySet<InvokeOperation>("Operations/" + op.Uni)
                            .EntityType.Ignore(p => p.Fields);
                    }
                    catch (Exception ex)
                    {
                        Log.Write("Ошибка добавления типа операции в Api!", ex);
                    }
                }

                // Server address, instance identity, proxy settings and credentials, raw values
                // and exchange folders are kept out of the exposed settings type.
                var settingsType = builder.ComplexType<AppInstanceSettings>();
                settingsType.Ignore(p => p.MSServerAddress);
                settingsType.Ignore(p => p.ServerAppInstanceId);
                settingsType.Ignore(p => p.ServerAppInstanceName);
                settingsType.Ignore(p => p.ProxyServer);
                settingsType.Ignore(p => p.ProxyPort);
                settingsType.Ignore(p => p.ProxyPassword);
                settingsType.Ignore(p => p.ProxyUser);
                settingsType.Ignore(p => p.Values);
                settingsType.Ignore(p => p.ExchangeFolders);

                var descriptionType = builder.ComplexType<AppDescription>();
                descriptionType.Ignore(p => p.MainModule);
                descriptionType.Ignore(p => p.UpdatesPath);
                descriptionType.Ignore(p => p.DefaultServerPort);

                // ProductSchema is keyed by ODataKey, and FieldInfo by Uni.
                builder.EntitySet<ProductSchema>("ProductSchema").EntityType.HasKey(p => p.ODataKey);
                builder.EntityType<FieldInfo>().HasKey(p => p.Uni);

                // Set only when a plugin set was really added, so the base Plugins set and its key
                // are declared only when something sits under it.
                bool apiPluginFound = false;
                foreach (IPlugin plugin in BaseRuntimeContext.Current.PluginManager.AllPlugins)
                {
                    if (plugin is IApiExtenderPlugin)
                    {
                        // Each API group item gets Plugins/<Id>; a failing item is logged with its
                        // plugin and Id and leaves the flag unchanged.
                        foreach (var item in ((IApiExtenderPlugin)plugin).ApiGroup)
                        {
                            try
                            {
                                builder.EntitySet<ObjectWrapper>("Plugins/" + item.Id);
                                apiPluginFound = true;
                            }
                            catch (Exception ex)
                            {
                                Log.Write("Ошибка добавления расширения коннектора для api: " + plugin + " - " + item.Id, ex);
                            }
                        }
                    }
                }
                if (apiPluginFound)
                    builder.EntitySet<ObjectWrapper>("Plugins").EntityType.HasKey(p => p.Id);

                // Exposes CLR property names in lower camel case, so OperationName becomes
                // operationName; the hand-added property below is already written that way.
                builder.EnableLowerCamelCase();
                _model = builder.GetEdmModel();

                // The hand-made set can be added only when the result is the mutable EdmModel;
                // otherwise the model is returned without CustomSettings.
                var edmModel = _model as EdmModel;
                if (edmModel != null)
                {
                    // Namespace Default, no base type, not abstract and open, so instances may
                    // carry properties beyond the declared one.
                    var entityType = new EdmEntityType("Default", "UntypedCustomSettings", null, false, true);
                    // The only declared property, the string name, also serves as the key.
                    entityType.AddKeys(entityType.AddStructuralProperty("name", EdmPrimitiveTypeKind.String));
                    edmModel.AddElement(entityType);
                    var container = edmModel.EntityContainer as EdmEntityContainer;
                    if (container != null)
                        container.AddEntitySet("CustomSettings", entityType);
                }

                // Cleared only after the whole build has run without throwing.
                _isModelChanged = false;
            }

            return _model;
        }
    }
}
