/*
 * Sends licence activation, legacy activation, reactivation, deactivation and product-key
 * registration requests to a web service as SOAP POSTs, and reports each outcome as a boolean.
 * Each public method first loads its parameters into the shared static _docValues dictionary.
 * BuildActivateRequest then wraps those values as child elements of a message element named after
 * the method path, puts that element into a fixed envelope and empties the dictionary. The method
 * posts the bytes to the configured URL, reads the reply with ExtractDocumentFromStream and passes
 * it to DecodeReplyFromResponse. An exception thrown after the values are added is logged and
 * turned into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using log4net;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Activation
{
    static partial class WebServiceConsumer
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found through reflection on the
        /// running static field initialiser.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //
        // Sends a request to deactivate the software
        //
        public static bool DeactivateSoftware(string siteCode)
        {
            const string strMethod = @"Web&Integration/Del";
            // Dictionary.Add throws if a key is still present because an earlier call's values
            // were never cleared. These adds sit outside the try block, so that exception reaches
            // the caller instead of becoming false.
            _docValues.Add(@"siteCode", siteCode);
            try
            {
                // Building the request also clears _docValues, so the values above have to be
                // added before this call and are used by this request only.
                var byteArray = BuildActivateRequest(strMethod);
                // The method path is passed as argument {0} when the configured URL is formatted,
                // so the same string names both the endpoint and the message element.
                var request = (HttpWebRequest)WebRequest.Create(string.Format(ActivationInfo.GetInstance.Details.ActivationWebServiceUrl, strMethod));
                request.Method = "POST";
                request.ContentType = "application/soap+xml";
                request.ContentLength = byteArray.Length;
                // This sends the body straight away instead of waiting for a 100-Continue reply
                // from the server.
                request.ServicePoint.Expect100Continue = false;
                // When the system proxy is not wanted, the proxy supplied by DataProvider replaces
                // the request's default one; otherwise the default proxy is kept.
                if (!DataProvider.GetUseSystemProxy())
                {
                    request.Proxy =DataProvider.GetWebProxy();
                }

                // The body must be fully written and the stream closed before GetResponse is
                // called, because ContentLength was already fixed to the array length.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(byteArray, 0, byteArray.Length);
                    stream.Close();
                }

                WebResponse webResponse = request.GetResponse();

                // The response's declared ContentLength sizes the read buffer, and the method path
                // tells the decoder which call produced the reply.
                bool result = DecodeReplyFromResponse(ExtractDocumentFromStream(webResponse.GetResponseStream(), webResponse.ContentLength), strMethod);
                if (!result)
                {
                    _logger.Warn("Call of deactivate activation webservice returned false.");
                }
                return result;
            }
            catch (Exception exception)
            {
                // Network, HTTP and XML errors all end up here; the caller only sees false, and
                // the detail goes to the log.
                _logger.Error(exception);
                return false;
            }
        }

        //
        // Sends a request to the service to activate the software.
        //
        public static bool ActivateSoftware(string installerKey, string siteCode, string productKey, bool customInfoRequired)
        {
            const string strMethod = @"Web&Integration/LicenceActivation";
            _docValues.Add(@"installationKey", installerKey);
            _docValues.Add(@"productKey", productKey);
            _docValues.Add(@"siteCode", siteCode);
            // bool.ToString gives "True" or "False", so lower-casing gives "true" or "false", the
            // XML Schema form of a boolean.
            _docValues.Add(@"customInfoRequired", customInfoRequired.ToString().ToLower());

            try
            {
                // The request steps match DeactivateSoftware except for the method path and the
                // four values added above.
                var byteArray = BuildActivateRequest(strMethod);
                var request = (HttpWebRequest)WebRequest.Create(string.Format(ActivationInfo.GetInstance.Details.ActivationWebServiceUrl, strMethod));
                request.Method = "POST";
                request.ContentType = "application/soap+xml";
                request.ContentLength = byteArray.Length;
                request.ServicePoint.Expect100Continue = false;
                if (!DataProvider.GetUseSystemProxy())
                {
                    request.Proxy = DataProvider.GetWebProxy();
                }

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(byteArray, 0, byteArray.Length);
                    stream.Close();
                }

                WebResponse webResponse = request.GetResponse();
                bool result =
                    DecodeReplyFromResponse(
                        ExtractDocumentFromStream(webResponse.GetResponseStream(), webResponse.ContentLength), strMethod);
                if (!result)
                {
                    _logger.Warn("Call of website activation webservice failed.");
                }
                return result;
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
                return false;
            }
        }

        //
        // Sends a request to the service to activate an existing software installation
        //
        public static bool ActivateLegacySoftware(string installerKey, string siteCode, string productKey, bool customInfoRequired)
        {
            const string strMethod = @"Encore/Activation.asmx";
            // The child elements appear in the dictionary's enumeration order, so this order can
            // differ from ActivateSoftware even though the keys are the same.
            _docValues.Add(@"installationKey", installerKey);
            _docValues.Add(@"siteCode", siteCode);
            _docValues.Add(@"productKey", productKey);
            _docValues.Add(@"customInfoRequired", customInfoRequired.ToString().ToLower());

            try
            {
                var buffer = BuildActivateRequest(strMethod);

                var request = (HttpWebRequest)WebRequest.Create(string.Format(ActivationInfo.GetInstance.Details.ActivationWebServiceUrl, strMethod));
                request.Method = "POST";
                // This endpoint is sent a text/xml content type, but the body is the same SOAP 1.2
                // envelope that BuildActivateRequest builds for the other calls.
                request.ContentType = "text/xml; charset=utf-8";
                request.ContentLength = buffer.Length;
                request.ServicePoint.Expect100Continue = false;
                if (!DataProvider.GetUseSystemProxy())
                {
                    request.Proxy = DataProvider.GetWebProxy();
                }

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Close();
                }

                WebResponse webResponse = request.GetResponse();
                bool result = DecodeReplyFromResponse(ExtractDocumentFromStream(webResponse.GetResponseStream(), webResponse.ContentLength), strMethod);
                if (!result)
                {
                    _logger.Warn("Call of legacy activation webservice returned false.");
                }
                return result;
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
                return false;
            }
        }

        //
        // Sends a request to the service to re-activate an existing software installation
        //
        public static bool ReactivateSoftware(string installerKey, string siteCode)
        {
            const string strMethod = @"Web&Integration/Reactive";
            // Only the installation key and site code are sent; no product key or custom-info flag
            // is added for reactivation.
            _docValues.Add(@"installationKey", installerKey);
            _docValues.Add(@"siteCode", siteCode);

            try
            {
                var byteArray = BuildActivateRequest(strMethod);

                var request = (HttpWebRequest)WebRequest.Create(string.Format(ActivationInfo.GetInstance.Details.ActivationWebServiceUrl, strMethod));
                request.Method = "POST";
                request.ContentType = "application/soap+xml";
                request.ContentLength = byteArray.Length;
                request.ServicePoint.Expect100Continue = false;
                if (!DataProvider.GetUseSystemProxy())
                {
                    request.Proxy = DataProvider.GetWebProxy();
                }

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(byteArray, 0, byteArray.Length);
                    stream.Close();
                }

                WebResponse webResponse = request.GetResponse();

                bool result = DecodeReplyFromResponse(ExtractDocumentFromStream(webResponse.GetResponseStream(), webResponse.ContentLength), strMethod);
                if (!result)
                {
                    _logger.Warn("Call of reactivation activation webservice returned false.");
                }
                return result;
            }
            catch (Exception exception)
            {
                _logger.Error( exception);
                return false;
            }
        }

        //
        // Sends a request to the service to register a product key
        //
        public static bool RegisterProductKey(string siteCode, string productKey)
        {
            const string strMethod = @"Web&Integration/ProductKeyReg";
            // The site code and product key become the two child elements of the registration
            // message.
            _docValues.Add(@"siteCode", siteCode);
            _docValues.Add(@"productKey", productKey);

            try
            {
                var byteArray = BuildActivateRequest(strMethod);
                
                var request = (HttpWebRequest)WebRequest.Create(string.Format(ActivationInfo.GetInstance.Details.ActivationWebServiceUrl, strMethod));
                request.Method = "POST";
                request.ContentType = "application/soap+xml";
                request.ContentLength = byteArray.Length;
                request.ServicePoint.Expect100Continue = false;
                if (!DataProvider.GetUseSystemProxy())
                {
                    request.Proxy = DataProvider.GetWebProxy();
                }

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(byteArray, 0, byteArray.Length);
                    stream.Close();
                }
                WebResponse webResponse = request.GetResponse();
                bool result = DecodeReplyFromResponse(ExtractDocumentFromStream(webResponse.GetResponseStream(), webResponse.ContentLength), strMethod);
                if (!result)
                {
                    _logger.Warn("Call to product key webservice returned false.");
                }
                return result;
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
                return false;
            }
        }
        /// <summary>
        /// Reads the response into a string, using contentLength both as the buffer size and as the
        /// point at which reading stops.
        /// </summary>
        private static string ExtractDocumentFromStream(Stream inStream, long contentLength)
        {
            var responseSoapDoc = new StringBuilder();
            var doneReading = false;
            long bytesReadSoFar = 0;
            var readBuffer = new byte[contentLength];

            while (!doneReading)
            {
                // A single Read may return fewer bytes than asked for, so the loop keeps reading.
                // For example, with contentLength 300, reads of 200 and then 100 bytes bring the
                // total to 300 and stop the loop; a read of 0 bytes stops it early.
                var bytesRead = inStream.Read(readBuffer, 0, readBuffer.Length);
                var chunk = Encoding.UTF8.GetString(readBuffer, 0, bytesRead);
                responseSoapDoc.Append(chunk);

                bytesReadSoFar += Convert.ToInt64(bytesRead);
                // Check for the end of the document.
                if (bytesReadSoFar >= contentLength || bytesRead == 0) doneReading = true;
            }
            return responseSoapDoc.ToString();
        }
        /// <summary>
        /// This is an empty SOAP 1.2 envelope whose Body receives the message element built for
        /// each request.
        /// </summary>
        const string RequestSoapDoc = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Body></soap12:Body></soap12:Envelope>";
        /// <summary>
        /// This property can only be assigned from inside this class.
        /// </summary>
        internal static string ReplyFromResponse { get; private set;}

        /// <summary>
        /// These namespaces are set once in the static constructor and are shared by every request.
        /// _soap12Ns is used to find the envelope's Body, and _methodsNs qualifies the message
        /// element and its children.
        /// </summary>
        private static readonly XNamespace _soap12Ns;
        private static readonly XNamespace _methodsNs;
        /// <summary>
        /// The dictionary is filled by a public method and emptied by BuildActivateRequest, so it
        /// only holds values between those two steps of a single call.
        /// </summary>
        private static readonly Dictionary<string, string> _docValues;
        static WebServiceConsumer()
        {
            _soap12Ns = @"http://www.w3.org/2003/05/soap-envelope";
            _methodsNs = @"http://www.paxtongroup.com/SecurityServer/Activation";
            _docValues = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns the UTF-8 bytes of the envelope, with one message element named by
        /// activationWebServiceMethod and one child element for each _docValues entry.
        /// </summary>
        private static byte[] BuildActivateRequest(string activationWebServiceMethod)
        {
            // Create request xml doc object from hard coded soap request
            var stringReader = new StringReader(RequestSoapDoc);
            // The template is parsed again on every call, so each request starts from a fresh
            // document with an empty Body.
            var requestDoc = XDocument.Load(stringReader);
            stringReader.Close();

            // Define the message element
            var methodElement = new XElement(_methodsNs + activationWebServiceMethod
                  , _docValues.Select(dv => new XElement(_methodsNs + dv.Key, dv.Value))
            );

            // Get the body element of the fixed request doc and insert the message
            var bodyElement = requestDoc.Elements(_soap12Ns + "Envelope")
                                        .Elements(_soap12Ns + "Body")
                                        .First();

            // Clear the dictionary ready for next time
            _docValues.Clear();

            // Add the message to the soap request body
            if (bodyElement != null)
            {
                // The message element was built before the dictionary was cleared, so it keeps its
                // children after the Clear.
                bodyElement.Add(methodElement);
            }

            // Convert the complete soap XML 'requestDoc' into a byte array ready for sending
            var xws = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                ConformanceLevel = ConformanceLevel.Fragment,
                Indent = false
            };


            // After the XmlWriter is disposed, its buffered output has been flushed into the
            // memory stream.
            var memoryStream = new MemoryStream();
            using (var xmlWriter = XmlWriter.Create(memoryStream, xws))
            {
                requestDoc.Save(xmlWriter);
            }

            // The write left the position at the end, so it is reset to 0 before the stream is
            // read back into an array of the stream's length.
            memoryStream.Position = 0;
            Byte[] byteArray = new Byte[memoryStream.Length];
            var bytesWritten = memoryStream.Read(byteArray, 0, byteArray.Length);
            // The log message lists the array length first and the number of bytes read second.
            if (bytesWritten != byteArray.Length)
            {
                _logger.WarnFormat("BuildActivateRequest: only wrote {0} of {1} bytes", byteArray.Length, bytesWritten);
            }
            memoryStream.Close();

            return byteArray;
        }

        /// <summary>
        /// Builds a new map from reply strings and codes to localised messages on every call.
        /// Several keys share a message: "Failure" and "Failure-InvalidSiteCode" both give
        /// StatusActivationFailure, and "Failure-SiteLockedOut" and "102" both give
        /// StatusActivationLockedOut. Numeric codes are stored as strings, so a lookup must use
        /// their text form.
        /// </summary>
        private static Dictionary<string, string> ReponseTranslations()
        {
            // Build a dictionary converting any English responses into correct language ...
            return new Dictionary<string, string>
            {
                {"Success", Lang.LoadString("StatusActivationSuccess")},
                {"Failure", Lang.LoadString("StatusActivationFailure")},
                {"Failure-SiteLockedOut", Lang.LoadString("StatusActivationLockedOut")},
                {"Failure-InvalidSiteCode", Lang.LoadString("StatusActivationFailure")},
                {"50", Lang.LoadString("BackEndProcessingErrorText")},
                {"Failure-MaximoValidationError", Lang.LoadString("IntegrationValidationError")},
                {"Failure-MaximoIntegrationError", Lang.LoadString("IntegrationError")},
                {"102", Lang.LoadString("StatusActivationLockedOut") },
            };
        }
    }
}
