/*
 * Post-processes each Swagger operation generated for the Web API. For operations whose first tag
 * is Docs/, Tables/ or Plugins/ followed by an entity name, references to the shared Document, Row
 * or ObjectWrapper definitions are redirected to per-entity definitions such as Document.Order.
 * CreateSchema builds those by copying the shared schema and, for documents and tables, adding the
 * entity's fields from Alnotor.Warehouse.Environment. Built schemas are cached in _schemas under a
 * static lock and re-added to whichever registry is being filled. Key parameters are also removed
 * or reshaped, and on some operations every parameter becomes optional.
 */
using Swashbuckle.Swagger;
using Alnotor.Warehouse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;
using Operation = Swashbuckle.Swagger.Operation;

namespace Alnotor.ZalvaVik.API.Docs
{
    public class OperationDocumentation : IOperationFilter
    {
        /// <summary>
        /// Maps a tag's first segment to the shared definition name its payloads reference.
        /// </summary>
        private static Dictionary<string, string> subroutingList = new Dictionary<string, string> { { "Docs", "Document" }, { "Tables", "Row" }, { "Plugins", "ObjectWrapper" } };

        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {

            // When the relative path ends with the action name, every parameter is marked optional
            // whatever its declaration said.
            if (operation.parameters != null && apiDescription.RelativePath.EndsWith(apiDescription.ActionDescriptor.ActionName))
            {
                foreach (var item in operation.parameters)
                    item.required = false;
            }

            // E.g. tag "Docs/Order" gives entityName "Order", and a response referencing Document
            // is pointed at Document.Order.
            foreach (var subRouting in subroutingList)
                if (operation.tags != null && operation.tags.Count > 0 && operation.tags[0].StartsWith(subRouting.Key + "/", StringComparison.OrdinalIgnoreCase))
                {
                    string entityName = operation.tags[0].Substring(subRouting.Key.Length + 1);
                    if (operation.responses != null)
                        foreach (var resp in operation.responses)
                        {
                            ProcessResponse(schemaRegistry, resp.Value, entityName, subRouting.Value, subRouting.Key);
                        }

                    if (operation.parameters != null)
                    {
                        // The index advances only when nothing was removed, because Remove shifts
                        // the next parameter into position i.
                        for (int i = 0; i < operation.parameters.Count; )
                        {
                            var param = operation.parameters[i];
                            // relatedKey is always dropped; key is dropped unless the path
                            // contains a parenthesis and does not end with one.
                            if (param.name == "relatedKey" || (param.name == "key" && (!apiDescription.RelativePath.Contains("(") || (apiDescription.RelativePath.Contains("(") && apiDescription.RelativePath.EndsWith(")")))))
                            {
                                operation.parameters.Remove(param);
                                continue;
                            }
                            else
                                ProcessParams(schemaRegistry, param, entityName, subRouting.Value, subRouting.Key);
                            i++;
                        }
                    }
                }
            if (operation.parameters != null)
            {
                for (int i = 0; i < operation.parameters.Count; i++)
                {
                    var param = operation.parameters[i];
                    // For this one operation, the Document body parameter is turned into a string
                    // path parameter named key.
                    if (operation.operationId == "DocsV1_PostToDeclaredItems" && param.name == "Document")
                    {
                        param.name = "key";
                        param.@in = "path";
                        param.type = "string";
                        param.schema = null;
                        param.description = "идентификатор документа";
                        continue;
                    }
                }
            }

        }

        /// <summary>
        /// Empties the entity schema cache, so each entity schema is built again on its next
        /// request.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
                _schemas.Clear();
        }

        private static object _lock = new object();
        /// <summary>
        /// Entity schemas keyed like Document.Order, kept across calls so each is built once;
        /// guarded by the static _lock.
        /// </summary>
        private Dictionary<string, Schema> _schemas = new Dictionary<string, Schema>();

        /// <summary>
        /// Handles both a single-entity response and an OData list response; in each case the ref
        /// text and the definition get the entity-specific name.
        /// </summary>
        private void ProcessResponse(SchemaRegistry schemaRegistry, Response response, string entityName, string oldName, string subrouting)
        {
            if (response.schema != null && response.schema.@ref == "#/definitions/" + oldName)
            {
                response.schema.@ref = response.schema.@ref.Replace(oldName, oldName + "." + entityName);
                CreateSchema(schemaRegistry, schemaRegistry.Definitions[oldName], entityName, oldName, subrouting);
            }
            if (response.schema != null && response.schema.@ref == "#/definitions/ODataResponse[List[" + oldName + "]]")
            {
                response.schema.@ref = response.schema.@ref.Replace(oldName, oldName + "." + entityName);
                // The new ref without its #/definitions/ prefix, e.g.
                // ODataResponse[List[Document.Order]], names the list definition.
                CreateListResponse(schemaRegistry, response.schema.@ref.Replace("#/definitions/", string.Empty), entityName, oldName, subrouting);
            }
        }

        private void CreateListResponse(SchemaRegistry schemaRegistry, string listname, string entityName, string oldName, string subrouting)
        {
            CreateSchema(schemaRegistry, schemaRegistry.Definitions[oldName], entityName, oldName, subrouting);
            if (!schemaRegistry.Definitions.ContainsKey(listname))
            {
                Dictionary<string, Schema> props = new Dictionary<string, Schema>();
                props.Add("@odata.context", new Schema() { type = "string" });
                props.Add("value", new Schema() { type = "array", items = new Schema() { @ref = "#/definitions/" + oldName + "." + entityName } });
                var newList = new Schema() { type = "object", properties = props };
                schemaRegistry.Definitions.Add(listname, newList);
            }
        }

        private void ProcessParams(SchemaRegistry schemaRegistry, Parameter param, string entityName, string oldName, string subrouting)
        {
            if (param.schema != null && param.schema.@ref == "#/definitions/" + oldName)
            {
                param.schema.@ref = param.schema.@ref.Replace(oldName, oldName + "." + entityName);
                CreateSchema(schemaRegistry, schemaRegistry.Definitions[oldName], entityName, oldName, subrouting);
            }
        }

        /// <summary>
        /// Builds or reuses the entity schema named oldName.entityName and makes sure the registry
        /// holds it.
        /// </summary>
        private Schema CreateSchema(SchemaRegistry schemaRegistry, Schema current, string entityName, string oldName, string subrouting)
        {
            lock (_lock)
            {
                // A cached schema is added to the current registry if it is missing there, so a
                // registry filled later still gets the definition without a rebuild.
                if (_schemas.ContainsKey(oldName + "." + entityName))
                {
                    var s = _schemas[oldName + "." + entityName];
                    if (!schemaRegistry.Definitions.ContainsKey(oldName + "." + entityName))
                        schemaRegistry.Definitions.Add(oldName + "." + entityName, s);
                    return s;
                }
                if (_schemas.ContainsKey(oldName + "." + entityName))
                    return _schemas[oldName + "." + entityName];
               
                
                Schema newSchema = new Schema();
                newSchema.description = current.description;
                newSchema.type = "object";
                // ToDictionary gives the copy its own dictionary, so adding entity fields below
                // leaves the shared definition's property list unchanged.
                newSchema.properties = current.properties.Select(k => k).ToDictionary(k => k.Key, v => v.Value);
                if (current.required != null)
                    newSchema.required = current.required.Select(k => k).ToList();

                FieldInfoCollection FieldInfoCollection = null;
                switch (subrouting)
                {
                    case "Docs":
                        // Only the first document type found for the entity supplies fields;
                        // Plugins and any other prefix keep the plain copy.
                        DocumentTypeCollection dtc = Alnotor.Warehouse.Environment.Instance.DocumentTypes.FindByUni(entityName);
                        if (dtc != null && dtc.Count > 0)
                            FieldInfoCollection = dtc[0].Fields;
                        break;
                    case "Tables":
                        DocumentTableInfo table = Alnotor.Warehouse.Environment.Instance.Tables.FindByUni(entityName);
                        if (table != null)
                            FieldInfoCollection = table.Fields;
                        break;
                    default:
                        break;
                }

                if (FieldInfoCollection != null)
                {
                    foreach (var fld in FieldInfoCollection)
                    {
                        // Fields with a ValueTemplate are skipped, and a field whose
                        // lower-first-letter name already exists keeps the copied property's
                        // schema.
                        if (fld != null && string.IsNullOrEmpty(fld.ValueTemplate))
                        {
                            var name = ToLowerFirstChar(fld.Uni);
                            if (!newSchema.properties.ContainsKey(name))
                            {
                                var s = schemaRegistry.GetOrRegister(fld.FieldNativeType);
                                s.description = fld.Comment;
                                newSchema.properties.Add(name, s);
                            }
                        }
                    }
                }
                _schemas.Add(oldName + "." + entityName, newSchema);
                schemaRegistry.Definitions.Add(oldName + "." + entityName, newSchema);
                return newSchema;
            }
        }

        /// <summary>
        /// E.g. "BaseSum" becomes "baseSum"; one character is lowered with the current culture;
        /// null or empty is returned unchanged.
        /// </summary>
        private string ToLowerFirstChar(string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                if (line.Length > 1)
                    return char.ToLowerInvariant(line[0]) + line.Substring(1);
                else
                    return line.ToLower();
            }
            else
                return line;
        }
    }
}
