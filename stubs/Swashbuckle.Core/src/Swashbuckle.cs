// Stands in for classic Swashbuckle (Swashbuckle.Core 5.x), which no registry serves here. Plain
// stand-in: the members part 053's SwaggerConfig and Swagger filters call. The settings are kept,
// but no Swagger document or UI is served.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        /// <summary>
        /// httpConfig is ignored, so no route is mapped, whereas Swashbuckle's EnableSwagger maps
        /// the Swagger docs route on it.
        /// </summary>
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure = null)
        {
            var config = new SwaggerDocsConfig();
            configure?.Invoke(config);
            return new SwaggerEnabledConfiguration(config);
        }
    }

    public class SwaggerEnabledConfiguration
    {
        public SwaggerEnabledConfiguration(SwaggerDocsConfig docsConfig)
        {
            DocsConfig = docsConfig;
        }

        public SwaggerDocsConfig DocsConfig { get; }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure = null)
        {
            // This only runs configure on a throwaway settings object, unlike Swashbuckle, which
            // also maps the Swagger UI route.
            configure?.Invoke(new SwaggerUiConfig());
        }
    }

    public class SwaggerDocsConfig
    {
        public IList<ISchemaFilter> SchemaFilters { get; } = new List<ISchemaFilter>();
        public IList<IOperationFilter> OperationFilters { get; } = new List<IOperationFilter>();

        /// <summary>
        /// SingleApiVersion, DescribeAllEnumsAsStrings and IncludeXmlComments keep nothing here,
        /// while Swashbuckle records them for the document it generates.
        /// </summary>
        public void SingleApiVersion(string version, string title) { }

        public void DescribeAllEnumsAsStrings(bool camelCase = false) { }

        public void IncludeXmlComments(string filePath) { }

        public void SchemaFilter<TFilter>() where TFilter : ISchemaFilter, new() => SchemaFilters.Add(new TFilter());

        public void OperationFilter<TFilter>() where TFilter : IOperationFilter, new() => OperationFilters.Add(new TFilter());
    }

    public class SwaggerUiConfig
    {
        public void InjectStylesheet(Assembly resourceAssembly, string resourceName, string media = "screen", bool isTemplate = false) { }
    }
}

namespace Swashbuckle.Swagger
{
    public class Schema
    {
        public object example;
        public IDictionary<string, Schema> properties;
    }

    public class Parameter
    {
        public string name;
        public string @in;
        public string description;
        public bool? required;
        public string type;
    }

    public class Operation
    {
        public string operationId;
        public IList<Parameter> parameters;
    }

    public class SchemaRegistry
    {
    }

    public interface ISchemaFilter
    {
        void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type);
    }

    public interface IOperationFilter
    {
        void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
    }
}

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class SwaggerResponseAttribute : Attribute
    {
        public SwaggerResponseAttribute(int statusCode, string description = null, Type type = null)
        {
            StatusCode = statusCode;
            Description = description;
            Type = type;
        }

        public int StatusCode { get; }
        public string Description { get; }
        public Type Type { get; }
    }
}
