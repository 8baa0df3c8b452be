/*
 * Adjusts generated Swagger model schemas for types whose full name contains "Alnotor". For each
 * public property that carries ApiNonSerializableAttribute, including inherited attributes, it
 * finds the schema property with the same name, ignoring case. A Hidden property is removed, a
 * WriteOnly property's description gets the prefix "(write only) ", and a ReadOnly property is
 * marked readOnly. Properties with no matching schema entry are left unchanged.
 */
using Alnotor.Common.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Alnotor.ZalvaVik.API.Docs
{
	/// <summary>
	/// Removes the properties and marks them readonly as needed.
	/// </summary>
	public class ModelDocumentation : Swashbuckle.Swagger.ISchemaFilter
	{
        /// <summary>
        /// The ModelFilterContext overload does nothing. All schema changes happen in the
        /// SchemaRegistry/Type overload below.
        /// </summary>
        public void Apply(Swashbuckle.Swagger.Schema model, Swashbuckle.Swagger.ModelFilterContext context)
        {
        }

        public void Apply(Swashbuckle.Swagger.Schema schema, Swashbuckle.Swagger.SchemaRegistry schemaRegistry, Type type)
        {
			// Types without a schema property map are skipped, because every later step looks
			// properties up in that map.
			if (type == null || schema?.properties == null)
				return;

			// Only own types are processed
			if (!type.FullName.Contains("Alnotor"))
				return;

			var properties = type.GetProperties();

			foreach (var prop in properties)
			{
				var attrs = prop.GetCustomAttributes(typeof(Alnotor.Common.API.ApiNonSerializableAttribute), true);
				if (attrs != null)
				{
					foreach (var attr in attrs)
					{
						ApiNonSerializableAttribute nserAttr = attrs[0] as ApiNonSerializableAttribute;
						if (nserAttr != null)
						{
							// FirstOrDefault on the dictionary returns a default pair with a null
							// Key when nothing matches. The IsNullOrEmpty checks below rely on
							// that to skip missing properties.
							var valuePair = schema.properties.FirstOrDefault(x => x.Key.Equals(prop.Name, StringComparison.OrdinalIgnoreCase));

							if (nserAttr.NonSerializableType == ApiNonSerializableAttribute.ApiNonSerializableType.Hidden)
							{
								if (!string.IsNullOrEmpty(valuePair.Key))
									schema.properties.Remove(valuePair);
							}
							else if (nserAttr.NonSerializableType == ApiNonSerializableAttribute.ApiNonSerializableType.WriteOnly)
							{
								if (!string.IsNullOrEmpty(valuePair.Key))
									valuePair.Value.description = "(write only) " + valuePair.Value.description;
							}
							else if (nserAttr.NonSerializableType == ApiNonSerializableAttribute.ApiNonSerializableType.ReadOnly)
							{
								if (!string.IsNullOrEmpty(valuePair.Key))
									valuePair.Value.readOnly = true;
							}
						}
					}
				}
			}
		}
	}
}
