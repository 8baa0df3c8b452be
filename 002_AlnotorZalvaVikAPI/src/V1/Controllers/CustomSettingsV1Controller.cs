/*
 * Serves the application's custom settings over OData as untyped entities with "name" and "value"
 * properties, whose entity types come from the request's OData path rather than from a CLR class.
 * Each write action loads the settings object from BaseRuntimeContext.Current.AppInstance, changes
 * it, and passes the whole object to SaveCustomSettings, so every write saves all settings, not
 * only the one it touched. The collection read goes through the private GetSettings helper, while
 * the single-item read calls GetSetting directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using Alnotor.Common;
using Alnotor.Infrastructure;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.ZalvaVik.API.V1.Saver;
using Alnotor.ZalvaVik.API.V1.Saver.Providers;
using Alnotor.Security;
using Alnotor.Warehouse;
using System.Net;
using System.Web.Http;
using Microsoft.OData.Edm;
using Swashbuckle.Swagger.Annotations;
using Environment = System.Environment;

// ReSharper disable CheckNamespace

namespace Alnotor.ZalvaVik.API.V1.Controllers

// ReSharper restore CheckNamespace
{
    #region CustomSettings
    [AuthorizationPermit(RoleUserGroup.SuperVisors, RoleUserGroup.Operators)]
    public class CustomSettingsV1Controller : ODataController
    {
        /// <summary>
        /// Builds the result by hand: the element entity type is taken from the request's OData
        /// path, and each SettingsValueNode is copied into an EdmEntityObject with its Name and
        /// Value.
        /// </summary>
        public EdmEntityObjectCollection Get()
        {
            var path = Request.ODataProperties().Path;
            var collectionType = path.EdmType as IEdmCollectionType;
            var entityType = collectionType.ElementType.Definition as IEdmEntityType;

            // Query options are bound to SettingsValueNode so that a $filter can be evaluated
            // against the CLR list before it is turned into entities.
            var queryOptions = new ODataQueryOptions(new ODataQueryContext(Request.GetModel(), typeof(SettingsValueNode), path), Request);

            var settingObjects = new EdmEntityObjectCollection(new EdmCollectionTypeReference(collectionType));
            
            var settingsToWork = GetSettings();

            IQueryable sortedSettings = settingsToWork.AsQueryable();
            // ApplyTo runs only when a $filter is present; without one, every setting from
            // GetSettings is returned in its original order.
            if (queryOptions.Filter != null)
            {
                sortedSettings = queryOptions.ApplyTo(sortedSettings);                
            }
            foreach (var obj in sortedSettings)
            {
                var queryProduct = obj as SettingsValueNode;

                var settingObject = new EdmEntityObject(entityType);
                settingObject.TrySetPropertyValue("name", queryProduct.Name);
                settingObject.TrySetPropertyValue("value", queryProduct.Value);
                settingObjects.Add(settingObject);
            }

            return settingObjects;
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            var appSettings = BaseRuntimeContext.Current.AppInstance.GetSettings();
            var setting = appSettings.GetSetting(key);
            // A key with no setting gives 404; otherwise the entity type again comes from the
            // request path.
            if (setting == null)
            {
                return NotFound();
            }
            var customSettingObject = new EdmEntityObject(Request.ODataProperties().Path.EdmType as IEdmEntityType);

            customSettingObject.TrySetPropertyValue("name", setting.Name);
            customSettingObject.TrySetPropertyValue("value", setting.Value);

            return Ok(customSettingObject);
        }

        [HttpPost]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(EdmEntityObject entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var appSettings = BaseRuntimeContext.Current.AppInstance.GetSettings();
            // If the body has no "name" property nothing is set, yet the settings are still saved
            // and the entity echoed back. A null name becomes the empty key, and a missing "value"
            // stores null; for example {"name":"Theme","value":"dark"} calls SetValue("Theme",
            // "dark").
            object name;
            if (entity.TryGetPropertyValue("name", out name))
            {
                object value;
                appSettings.SetValue(name == null? "" : name.ToString() ?? "", entity.TryGetPropertyValue("value", out value)?value:(object)null);
            }

            BaseRuntimeContext.Current.AppInstance.SaveCustomSettings(appSettings);
            return Ok(entity);
        }

        public IHttpActionResult PostList(IEnumerable<EdmEntityObject> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var appSettings = BaseRuntimeContext.Current.AppInstance.GetSettings();
            // Each item follows the same rules as Post, and items without "name" are skipped. A
            // single SaveCustomSettings call at the end stores all the changes together.
            foreach (var item in value)
            {
                object name;
                if (item.TryGetPropertyValue("name", out name))
                {
                    object value2;
                    appSettings.SetValue(name == null ? "" : name.ToString() ?? "", item.TryGetPropertyValue("value", out value2) ? value2 : (object)null);
                }               
            }            
            BaseRuntimeContext.Current.AppInstance.SaveCustomSettings(appSettings);            
            return Ok();
        }

        [HttpPut]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, EdmEntityObject update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var appSettings = BaseRuntimeContext.Current.AppInstance.GetSettings();
            // The setting name comes from the URI key, not from the body. The result of
            // TryGetPropertyValue is not checked, so whatever it leaves in value is written.
            object value;
            update.TryGetPropertyValue("value", out value);
            appSettings.SetValue(key, value);
            BaseRuntimeContext.Current.AppInstance.SaveCustomSettings(appSettings);

            return Ok(update);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            var appSettings = BaseRuntimeContext.Current.AppInstance.GetSettings();
            // The result of Remove is not checked, so a 204 is returned whether or not the key
            // existed.
            appSettings.Remove(key);
            BaseRuntimeContext.Current.AppInstance.SaveCustomSettings(appSettings);
            return StatusCode(HttpStatusCode.NoContent);
        }
        #region Helpers

        /// <summary>
        /// Reads a fresh settings object on each call and returns GetAllSettingsWithDefaults from
        /// it; Get() is its only caller here.
        /// </summary>
        IEnumerable<SettingsValueNode> GetSettings()
        {
            var appSettings = BaseRuntimeContext.Current.AppInstance.GetSettings();
            return appSettings.GetAllSettingsWithDefaults();
        }
      
        #endregion
    }
    #endregion
}
