/*
 * Sends a notification by posting its JSON form to an email or SMS endpoint chosen by message
 * type, and reduces the HTTP reply to a (success, message, status) tuple. The constructor reads
 * the endpoint paths and the gateway base address from configuration and sets that base address on
 * the injected HttpClient. SendNotification builds the request with BuildHttpRequest, sends it,
 * then maps the reply with ProcessHttpResponse. Exceptions from sending or mapping become an
 * InternalServerError result, while exceptions from building the request reach the caller.
 */
namespace Zalleren.Services.Notifications.Services
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Interfaces;
    using Microsoft.Extensions.Configuration;
    using Config;
    using Newtonsoft.Json;

    public class NotificationHttpService : INotificationHttpService
    {
        private readonly HttpClient _httpClient;
        private readonly string _emailNotificationEndpoint;
        private readonly string _smsNotificationEndpoint;
        private readonly IServiceAuthentication _serviceAuthentication;

        public NotificationHttpService(
            IConfiguration configuration,
            HttpClient httpClient,
            IServiceAuthentication serviceAuthentication
        )
        {
            _httpClient = httpClient;
            _emailNotificationEndpoint = configuration["EmailServiceEndpoint"];
            _smsNotificationEndpoint = configuration["SMSServiceEndpoint"];
            _httpClient.BaseAddress = new Uri(configuration["ServiceGatewayEndpoint"] ?? "http://localhost:5100/");
            _serviceAuthentication = serviceAuthentication;
        }


        public async Task<(bool sent, string message, HttpStatusCode httpResponseCode)> SendNotification(INotification notification)
        {
            HttpRequestMessage httpRequestMessage;
            // Any type other than EMAIL or SMS gets an empty path, so the request goes to the base
            // address itself; a missing endpoint key also gives null, which concatenates as empty.
            var endpoint = notification.TypeOfMessage switch
            {
                NotificationTypesEnum.EMAIL => _emailNotificationEndpoint,
                NotificationTypesEnum.SMS => _smsNotificationEndpoint,
                _ => ""
            };
            // Called outside the try, so a serialization or header error propagates instead of
            // becoming a failure tuple.
            httpRequestMessage = BuildHttpRequest(notification, endpoint);
            
            try
            {
                var httpResponseMessage = await _httpClient.SendAsync(httpRequestMessage); 
                return ProcessHttpResponse(httpResponseMessage);
            }
            catch (Exception ex)
            {
                return (false, "failure to send", HttpStatusCode.InternalServerError);
            }

        }

        private HttpRequestMessage BuildHttpRequest(INotification notification, string endpoint)
        {
            HttpRequestMessage httpRequestMessage = new()
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(_httpClient.BaseAddress + endpoint),
            };

            // Credentials are used as the header value unchanged, and the customer identifier also
            // travels as a header alongside the body.
            httpRequestMessage.Headers.Add("Authorization", _serviceAuthentication.Credentials);
            httpRequestMessage.Headers.Add("X-Zalleren-CustomerId", notification.CustomerIdentifier);

            try
            {
                // The whole notification object is serialized with default settings, so its public
                // properties, including TypeOfMessage, form the body.
                var notificationJson =
                    JsonConvert.SerializeObject(
                        notification);

                httpRequestMessage.Content = new StringContent(notificationJson, Encoding.UTF8, "application/json");
            }
            catch (Exception ex)
            {
                throw;
            }


            return httpRequestMessage;
        }

        private (bool success, string content, HttpStatusCode statusCode) ProcessHttpResponse(
            HttpResponseMessage response)
        {
            var statusCode = response.StatusCode;
            switch (statusCode)
            {
                // Any 2xx status counts as sent with an empty message, e.g. 204 gives (true, "",
                // NoContent).
                case >= HttpStatusCode.OK and <= (HttpStatusCode)299:
                    return (true, "", response.StatusCode);

                case HttpStatusCode.BadRequest:
                    return (false, "Bad Request", response.StatusCode);

                case HttpStatusCode.Unauthorized:
                    return (false, "Unauthorized", response.StatusCode);

                case HttpStatusCode.Forbidden:
                    return (false, "Forbidden", response.StatusCode);

                case HttpStatusCode.NotFound:
                    return (false, "Not Found", response.StatusCode);

                case HttpStatusCode.UnsupportedMediaType:
                    return (false, "Unsupported Media Type(Check File Type)", response.StatusCode);

                // Other statuses, e.g. 500 or 409, get a generic message but keep their real code.
                default:
                    return (false, "An error occurred", response.StatusCode);
            }
        }
    }
}
