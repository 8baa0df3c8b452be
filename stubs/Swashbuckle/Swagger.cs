// Stand-in for Swashbuckle.Core's Swagger document model (Swashbuckle.Swagger): the document parts,
// the schema registry and the filter interfaces that the API's documentation filters use.
using System;
using System.Collections.Generic;
using System.Web.Http.Description;

namespace Swashbuckle.Swagger
{
    public class Schema
    {
        public string @ref;
        public string title;
        public string description;
        public string type;
        public string format;
        public bool? readOnly;
        public IList<string> required;
        public Schema items;
        public IDictionary<string, Schema> properties;
    }

    public class Parameter
    {
        public string name;
        public string @in;
        public string description;
        public bool? required;
        public string type;
        public Schema schema;
    }

    public class Response
    {
        public string description;
        public Schema schema;
    }

    public class Operation
    {
        public IList<string> tags;
        public string operationId;
        public string summary;
        public IList<Parameter> parameters;
        public IDictionary<string, Response> responses;
    }

    /// <summary>Schemas of the document's definitions, built from CLR types.</summary>
    public class SchemaRegistry
    {
        public SchemaRegistry()
        {
            Definitions = new Dictionary<string, Schema>();
        }

        public IDictionary<string, Schema> Definitions { get; private set; }

        public Schema GetOrRegister(Type type, string mode = null)
        {
            if (type == null)
                return new Schema { type = "string" };
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return new Schema { type = "boolean" };
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32: return new Schema { type = "integer", format = "int32" };
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64: return new Schema { type = "integer", format = "int64" };
                case TypeCode.Single: return new Schema { type = "number", format = "float" };
                case TypeCode.Double: return new Schema { type = "number", format = "double" };
                case TypeCode.Decimal: return new Schema { type = "number", format = "decimal" };
                case TypeCode.DateTime: return new Schema { type = "string", format = "date-time" };
                case TypeCode.String:
                case TypeCode.Char: return new Schema { type = "string" };
            }
            if (!Definitions.ContainsKey(type.Name))
            {
                var schema = new Schema { type = "object", properties = new Dictionary<string, Schema>() };
                Definitions[type.Name] = schema;
                foreach (var prop in type.GetProperties())
                    schema.properties[prop.Name] = prop.PropertyType == type ? new Schema { @ref = "#/definitions/" + type.Name } : GetOrRegister(prop.PropertyType);
            }
            return new Schema { @ref = "#/definitions/" + type.Name };
        }
    }

    public class ModelFilterContext
    {
        public Type SystemType { get; set; }
        public SchemaRegistry SchemaRegistry { get; set; }
    }

    public interface IOperationFilter
    {
        void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
    }

    public interface ISchemaFilter
    {
        void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type);
    }

    public interface ISwaggerProvider
    {
    }
}

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
    public class SwaggerResponseAttribute : Attribute
    {
        public SwaggerResponseAttribute(System.Net.HttpStatusCode statusCode, string description = null, Type type = null)
        {
            StatusCode = (int)statusCode;
            Description = description;
            Type = type;
        }

        public int StatusCode { get; private set; }
        public string Description { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class SwaggerResponseRemoveDefaultsAttribute : Attribute
    {
    }
}
