/*
 * Handles XML command messages that register a site with a remote registration REST service,
 * cancel it, read its details or status, and check whether a site name is free, keeping the
 * returned registration id as a string value in the local machine registry. HandleCommand reads
 * the message type, calls the matching async helper, blocks on its result and places it in a
 * status XML template. Every HTTP call goes through SendRegistrationRequestAsync, which re-reads
 * the server URL, gets a client-credential bearer token and retries failed requests. A successful
 * registration stores the id and raises the registration event; a successful cancellation or a
 * "Good" status clears it.
 */
using log4net;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Win32;
using Newtonsoft.Json;
using Zalleren.Net2.Utils;
using System;
using System.Xml;
using System.Web.Script.Serialization;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Collections.Generic;
using System.Net;

namespace Net2OnlineLibrary
{
    /// <summary>
    /// Net2OnlineLibrary - class
    /// </summary>
    public class Net2OnlineFunctions
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created once in the static constructor and shared by every call, both to build the JSON
        /// body for registration and to parse the registration and status replies.
        /// </summary>
        private static readonly JavaScriptSerializer _serializer;
        /// <summary>
        /// Mutable on purpose: SettingsOverride may replace it before each request. It is the
        /// prefix of every request URI and also the resource that the bearer token is requested
        /// for.
        /// </summary>
        private static string _baseUrl = "https://net2online.example";
        /// <summary>
        /// Name of the registry value that holds the current registration id; writing an empty
        /// string is how the code marks that no registration is held.
        /// </summary>
        private static readonly string _registryKey = "Net2OnlineRegistrationId";
        // NET2_AUTH_URL, when set, points the identity provider elsewhere (a stand-in on this machine).
        private static readonly string authUrl = Environment.GetEnvironmentVariable("NET2_AUTH_URL") ?? "https://login.microsoftonline.com/common";
        private static readonly string clientId = "<client-id>";
        private static readonly string secret = "<client-secret>";

        public static void SettingsOverride()
        {
            try
            {
                string envVar = Environment.GetEnvironmentVariable("NET2_SERVER_URL");
                if (!string.IsNullOrWhiteSpace(envVar))
                {
                    if (Uri.TryCreate(envVar, UriKind.Absolute, out Uri uri) && uri.Scheme == Uri.UriSchemeHttps)
                    {
                        _baseUrl = envVar;
                    }
                    else
                    {
                        _logger.Warn($"Invalid environment variable value for NET2_SERVER_URL. Expected a valid HTTPS URL. Got: {envVar}");
                    }
                }
                _logger.Info($"BaseUrl is {_baseUrl}");
            }
            catch (Exception ex)
            {
                _logger.Error("Error overriding settings", ex);
            }
        }
        public static event Net2OnlineRegistrationEventHandler Net2OnlineRegistrationEvent;

        /// <summary>
        /// A missing or unknown message type matches no case and returns an empty string. Each
        /// async helper is awaited with .Result, so its exceptions arrive wrapped in an
        /// AggregateException; the catch then returns a plain message that is not wrapped in the
        /// status template.
        /// </summary>
        public static string HandleCommand(XmlDocument xmlDoc)
        {
            var responseString = "";

            try
            {
                // The null-conditional turns a missing message-type node into null, which no case
                // matches.
                var xmlRegisterType = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_MESSAGETYPE)?.InnerText;

                switch (xmlRegisterType)
                {
                    case Net2OnlineMessageType.REGISTER_NET2ONLINE:
                        _logger.Info("Starting Net2Online registration");
                        responseString = string.Format(Net2OnlineRegistrationXmlTags.XML_STATUS, StartRegistrationAsync(xmlDoc).Result);
                        break;
                    case Net2OnlineMessageType.UNREGISTER_NET2ONLINE:
                        _logger.Info("Cancelling Net2Online registration");
                        responseString = string.Format(Net2OnlineRegistrationXmlTags.XML_STATUS, CancelRegistrationAsync(xmlDoc).Result);
                        break;
                    case Net2OnlineMessageType.GET_NET2ONLINE_REGISTRATION:
                        _logger.Info("Getting Net2Online registration details");
                        responseString = string.Format(Net2OnlineRegistrationXmlTags.XML_STATUS, GetRegistrationDetails(xmlDoc).Result);
                        break;
                    case Net2OnlineMessageType.GET_NET2ONLINE_STATUS:
                        _logger.Info("Getting Net2Online status");
                        responseString = string.Format(Net2OnlineRegistrationXmlTags.XML_STATUS, GetRegistrationStatus(xmlDoc).Result);
                        break;
                    case Net2OnlineMessageType.GET_NET2ONLINE_ID:
                        _logger.Info("Getting Net2Online registration ID");
                        // Only this branch is synchronous; it reports the id cached in the
                        // registry and makes no HTTP call.
                        responseString = string.Format(Net2OnlineRegistrationXmlTags.XML_STATUS, GetRegistrationId());
                        break;
                    case Net2OnlineMessageType.IS_SITE_NAME_AVAILABLE:
                        _logger.Info("Checking if site name is available");
                        responseString = string.Format(Net2OnlineRegistrationXmlTags.XML_STATUS, IsSiteNameAvailable(xmlDoc).Result);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error handling command", ex);
                responseString = "An error occurred while processing your request.";
            }

            return responseString;
        }

        public static string GetRegistrationId()
        {
            return RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(RegistryKey.SOFTWARE_ZALLEREN_NET2ONLINE), _registryKey);
        }

        static Net2OnlineFunctions()
        {
            _serializer = new JavaScriptSerializer();
        }

        /// <summary>
        /// The id is appended directly to the route, so a missing id node gives null and the DELETE
        /// goes to the bare route. The registry value is cleared and the event raised only after a
        /// success status; any exception, including from the send, yields "ERROR".
        /// </summary>
        private static async Task<string> CancelRegistrationAsync(XmlDocument xmlDoc)
        {
            var id = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_REGISTRATION_ID)?.InnerText;
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_baseUrl + Net2OnlineRegistrationRestConstants.REGISTRATION_API_ROUTE + id)
            };

            try
            {
                HttpResponseMessage response = await SendRegistrationRequestAsync(request);
                response.EnsureSuccessStatusCode();

                // Remove the Net2 Online registration ID from the registry
                RegistryFunctions.WriteStringToRegistry(
                    Registry.LocalMachine,
                    RegistryFunctions.GetRegistryKey(RegistryKey.SOFTWARE_ZALLEREN_NET2ONLINE),
                    _registryKey, "");
                OnNet2OnlineRegistrationEvent(new Net2OnlineRegistrationEventArgs(NotificationType.NET2_ONLINE_REGISTRATION_CANCELLED, id));
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// Missing XML nodes become null values in the JSON body rather than being left out. The
        /// outer try turns a failed send into "ERROR". The inner try also returns "ERROR" when the
        /// reply body cannot be parsed, even though the server already returned a success status,
        /// and in that case nothing is written to the registry.
        /// </summary>
        private static async Task<string> StartRegistrationAsync(XmlDocument xmlDoc)
        {
            var siteName = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_SITE_NAME)?.InnerText;
            var net2OnlineUrl = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_NET2_SERVER_URL)?.InnerText;
            var description = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_DESCRIPTION)?.InnerText;
            var registrationKey = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_REGISTRATION_KEY)?.InnerText;
            var body = new Dictionary<string, string>
            {
                { "siteName", siteName },
                { "net2ServerUrl", net2OnlineUrl },
                { "registrationKey", registrationKey },
                { "description", description }
            };
            var content = new StringContent(_serializer.Serialize(body), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(_baseUrl + Net2OnlineRegistrationRestConstants.REGISTRATION_API_ROUTE),
                Content = content
            };

            try
            {
                HttpResponseMessage response = await SendRegistrationRequestAsync(request);
                response.EnsureSuccessStatusCode();

                var responseBody = await response.Content.ReadAsStringAsync();

                string returnVal;
                try
                {
                    var registrationDetails = _serializer.Deserialize<Net2OnlineRegistration>(responseBody);
                    // The caller receives the raw reply body, not a re-serialized object.
                    returnVal = responseBody;

                    // Store the Net2 Online registration ID in the registry
                    RegistryFunctions.WriteStringToRegistry(
                        Registry.LocalMachine,
                        RegistryFunctions.GetRegistryKey(RegistryKey.SOFTWARE_ZALLEREN_NET2ONLINE),
                        _registryKey, registrationDetails.Id);
                    // Raised after the registry write, so a handler that calls GetRegistrationId
                    // sees the new id.
                    OnNet2OnlineRegistrationEvent(new Net2OnlineRegistrationEventArgs(NotificationType.NET2_ONLINE_REGISTRATION_STARTED, registrationDetails.Id));
                }
                catch (Exception)
                {
                    returnVal = "ERROR";
                }

                return returnVal;
            }
            catch (Exception)
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// Has no try block, so a failed send propagates up to HandleCommand's catch.
        /// </summary>
        private static async Task<string> GetRegistrationDetails(XmlDocument xmlDoc)
        {
            var id = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_REGISTRATION_ID)?.InnerText;
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(_baseUrl + Net2OnlineRegistrationRestConstants.REGISTRATION_API_ROUTE + id)
            };

            HttpResponseMessage response = await SendRegistrationRequestAsync(request);

            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// The route ends in "/available", which is what makes SendRegistrationRequestAsync turn
        /// off automatic redirects and let a 302 through. A redirect gives "ERROR" rather than
        /// "False". Otherwise the body goes through Convert.ToBoolean, so "true" or "false" in any
        /// case becomes "True" or "False", and any other body throws a FormatException up to
        /// HandleCommand.
        /// </summary>
        private static async Task<string> IsSiteNameAvailable(XmlDocument xmlDoc)
        {
            var siteName = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_SITE_NAME)?.InnerText;
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(_baseUrl + Net2OnlineRegistrationRestConstants.REGISTRATION_CHECK_SITE_NAME_API_ROUTE + siteName + "/available")
            };

            HttpResponseMessage response = await SendRegistrationRequestAsync(request);

            // If it's a redirect, the site name is not available
            if (response.StatusCode == HttpStatusCode.Redirect)
            {
                return "ERROR";
            }

            // Otherwise, check the response body to see if the site name is available
            var responseBody = await response.Content.ReadAsStringAsync();
            var isAvailable = Convert.ToBoolean(responseBody);

            return isAvailable.ToString();
        }

        /// <summary>
        /// The id is cleared only when State equals "Good" exactly, with case-sensitive matching.
        /// The raw reply body is returned whatever the state.
        /// </summary>
        private static async Task<string> GetRegistrationStatus(XmlDocument xmlDoc)
        {
            var id = xmlDoc.SelectSingleNode(Net2OnlineRegistrationXmlTags.XMLTAG_NET2_ONLINE_REGISTRATION_ID)?.InnerText;
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(_baseUrl + Net2OnlineRegistrationRestConstants.REGISTRATION_API_ROUTE + id + "/status")
            };
            var response = await SendRegistrationRequestAsync(request);
            var responseBody = await response.Content.ReadAsStringAsync();
            // Deserialize the response body into a registration state object
            var registrationStatus = _serializer.Deserialize<Net2OnlineRegistrationState>(responseBody);
            // If the registration status is good, remove the Net2 Online registration ID from the registry
            if (registrationStatus.State == "Good")
            {
                // Remove the Net2 Online registration ID from the registry
                RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, RegistryFunctions.GetRegistryKey(RegistryKey.SOFTWARE_ZALLEREN_NET2ONLINE),
                    _registryKey, "");
            }
            return responseBody;
        }

        /// <summary>
        /// Public and not reached through HandleCommand; it uses the settings route and, like the
        /// other GET helpers, has no error handling of its own.
        /// </summary>
        public static async Task<string> GetServerSettings(string id)
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(_baseUrl + Net2OnlineRegistrationRestConstants.SETTINGS_API_ROUTE + id + "/settings")
            };

            HttpResponseMessage response = await SendRegistrationRequestAsync(request);

            return await response.Content.ReadAsStringAsync();
        }

        public static void OnNet2OnlineRegistrationEvent(Net2OnlineRegistrationEventArgs e)
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null reference.
            Net2OnlineRegistrationEventHandler evt = Net2OnlineRegistrationEvent;
            if (evt == null) return;
            evt(e);
        }

        /// <summary>
        /// Each attempt gets a fresh token and a fresh HttpClient. Only HttpRequestException is
        /// retried, and only while attempts remain, because of the filter. With MAX_RETRYCOUNT 3,
        /// failures at i=0 and i=1 are retried, and at i=2 the filter is false, so that exception
        /// escapes. A timeout raises TaskCanceledException, which is never retried.
        /// </summary>
        private static async Task<HttpResponseMessage> SendRegistrationRequestAsync(HttpRequestMessage request)
        {
            SettingsOverride();
            for (int i = 0; i < Net2OnlineRegistrationRestConstants.MAX_RETRYCOUNT; i++)
            {
                AuthenticationResult authenticationResult = null;
                try
                {
                    var context = new AuthenticationContext(authUrl);
                    var clientCredential = new ClientCredential(clientId, secret);
                    // Blocks on the token call. If it throws, the error is logged and the request
                    // is still sent, just without an Authorization header.
                    authenticationResult = context.AcquireTokenAsync(_baseUrl, clientCredential).Result;
                }
                catch (Exception ex)
                {
                    _logger.Error("Failed to acquire token", ex);
                }

                try
                {
                    // Site-name checks report a taken name as a redirect, so that reply is returned as is.
                    bool keepRedirect = request.RequestUri.AbsolutePath.EndsWith("/available");
                    // Automatic redirects are turned off only for availability checks; every other
                    // route follows redirects as usual.
                    var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = !keepRedirect })
                    {
                        Timeout = TimeSpan.FromSeconds(Net2OnlineRegistrationRestConstants.REST_REQUEST_TIMEOUT)
                    };

                    if (authenticationResult != null)
                    {
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", authenticationResult.AccessToken);
                    }
                    var response = await client.SendAsync(request);
                    // A non-success status throws HttpRequestException, so an error status is
                    // retried. A 302 is let through only for availability checks; any other
                    // redirect status that reaches here, such as 301, still throws.
                    if (!(keepRedirect && response.StatusCode == HttpStatusCode.Redirect))
                    {
                        response.EnsureSuccessStatusCode();
                    }
                    // Logs only the last path segment; for example a status request logs "status"
                    // and its status code.
                    _logger.Info($"Request to {request.RequestUri.Segments[request.RequestUri.Segments.Length - 1]}: {response.StatusCode}");
                    return response;
                }
                catch (HttpRequestException) when (i + 1 < Net2OnlineRegistrationRestConstants.MAX_RETRYCOUNT)
                {
                    // Swallow exception and retry request
                    request = request.Clone();
                }
            }

            // Reached only when MAX_RETRYCOUNT is zero or less, since the last attempt otherwise
            // either returns or lets its exception escape.
            throw new Exception("Couldn't send registration request!");
        }
    }
}
