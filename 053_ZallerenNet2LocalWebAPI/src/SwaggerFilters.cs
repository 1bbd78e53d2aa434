using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using Swashbuckle.Swagger;
using Zalleren.Net2.LocalWebApi.Auth;

namespace Zalleren.Net2.LocalWebApi
{
    /// <summary>
    /// Schema filter named in SwaggerConfig; no example values are given in the source, so it adds none.
    /// </summary>
    public class SwaggerSchemaExamples : ISchemaFilter
    {
        public void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type)
        {
        }
    }

    /// <summary>
    /// Adds the "Authorization: Bearer" header parameter to each operation LocalWebApiAuthorize guards.
    /// </summary>
    public class AddAuthorizationHeaderParameterOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            var action = apiDescription.ActionDescriptor;
            var authorized = action.GetCustomAttributes<LocalWebApiAuthorizeAttribute>().Any()
                || action.ControllerDescriptor.GetCustomAttributes<LocalWebApiAuthorizeAttribute>().Any();
            if (!authorized || action.GetCustomAttributes<AllowAnonymousAttribute>().Any())
            {
                return;
            }
            operation.parameters = operation.parameters ?? new List<Parameter>();
            operation.parameters.Add(new Parameter { name = "Authorization", @in = "header", description = "Bearer access token", required = true, type = "string" });
        }
    }
}
