/*
 * Turns on Swagger document generation and the Swagger UI for the given Web API configuration.
 */
using System.Web.Http;
using Zalleren.Net2.LocalWebApi;
using Swashbuckle.Application;

namespace Zalleren.Net2.LocalWebApi
{
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // The UI step below needs this assembly to load swagger.css as an embedded resource
            // under that name.
            var thisAssembly = typeof(SwaggerConfig).Assembly;
            config.EnableSwagger(c =>
                {
                    c.SingleApiVersion("v1", "Zalleren Net2 LocalWebApi");
                    c.DescribeAllEnumsAsStrings();
                    // Reads the XML comment file from the bin folder under the application base
                    // directory. Descriptions appear only if that file is generated there.
                    c.IncludeXmlComments(string.Format(@"{0}\bin\Zalleren.Net2.LocalWebApi.xml",
                        System.AppDomain.CurrentDomain.BaseDirectory));
                    // Registers custom filters that adjust the generated schemas and each
                    // operation's description.
                    c.SchemaFilter<SwaggerSchemaExamples>();
                    c.OperationFilter<AddAuthorizationHeaderParameterOperationFilter>();
                }
            ).EnableSwaggerUi(c => { c.InjectStylesheet(thisAssembly, "Zalleren.Net2.LocalWebApi.Styles.swagger.css"); });
        }
    }
}
