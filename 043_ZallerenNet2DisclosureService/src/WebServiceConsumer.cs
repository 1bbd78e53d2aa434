/*
 * Sends a site's installer details, added and removed device serial numbers and optional machine
 * info to a SOAP 1.2 web service, then reads the reply. UpdateDisclosureInfo builds the payload as
 * an XElement tree with the AddXElement helpers. BuildDisclosureRequest wraps that tree in a
 * confirmInstall element inside the envelope body and serializes it to UTF-8 bytes, which are
 * POSTed. ExtractDocumentFromStream turns the response into a string, and
 * DecodeReplyFromResponseForDisclosure parses it. Decoding writes the static ResponseFromReply and
 * _activationInfo members, which all callers share and which are never reset, so they can still
 * hold values from an earlier call.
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
using Zalleren.Net2.Activation;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Properties;

namespace Zalleren.Net2.DisclosureService
{
    internal static class WebServiceConsumer
    {
        #region Constants
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Envelope template with an empty Body. BuildDisclosureRequest parses it again on every
        /// call, so each request starts from a fresh document.
        /// </summary>
        private const string RequestSoapDoc = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                                              "<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">" +
                                                 "<soap12:Body>" +
                                                 "</soap12:Body>" +
                                              "</soap12:Envelope>";

        /// <summary>
        /// Used to find Envelope and Body both in the request template and in the server's reply.
        /// </summary>
        private static readonly XNamespace _soap12Ns = "http://www.w3.org/2003/05/soap-envelope";
        /// <summary>
        /// Every element built by AddXElement goes into this namespace. Reply decoding also matches
        /// confirmInstallResponse and confirmInstallResult only in it, so a reply using another
        /// namespace yields no children and is treated as rejected.
        /// </summary>
        private static readonly XNamespace _methodsNs = "http://webservice.example/";
        #endregion

        #region Properties
        /// <summary>
        /// Set only when a DocumentError value is a key of ReponseTranslations. Otherwise it keeps
        /// its previous value, which starts as null.
        /// </summary>
        internal static string ResponseFromReply { get; private set; }

        /// <summary>
        /// Replaced only by an accepted reply that carries at least one non-empty contact field. It
        /// then holds just the six fields copied from that reply.
        /// </summary>
        private static ActivationInfoVo _activationInfo;
        internal static ActivationInfoVo ActivationInfo
        {
            get { return _activationInfo; }
        }
        #endregion

        #region Methods

        #region Public methods
        /// <summary>
        /// Updates the site's disclosure information
        /// </summary>
        /// <param name="activationInfo">The activation info of the site</param>
        /// <param name="disclosureInfos">The list of disclosure info of the site</param>
        /// <param name="disclosureSystemInfo">The system info of the site, with the exception of the serial number</param>
        /// <returns>True if successful; false otherwise</returns>
        public static bool UpdateDisclosureInfo(ActivationInfoVo activationInfo, IList<DisclosureInfoVo> disclosureInfos, DisclosureSystemInfoVo disclosureSystemInfo)
        {
            // A null activation info is logged and rejected before any request is built or sent.
            if(activationInfo == null)
            {
                _logger.Error(Resources.UDPDT_ActivationInfo);
                return false;
            }
            #region WebRequest Construction
            // Requires DriveInfo as well, so a system info without drive data also sends CPU, OS
            // and RAM as empty. The elements are still emitted with empty text, so the request
            // always has the same shape.
            var includesSystemInfo = (disclosureSystemInfo != null && disclosureSystemInfo.DriveInfo != null);
            // Built before the try block, so an exception thrown while building these elements,
            // for example from the serial-number filters, reaches the caller instead of producing
            // false. Device type 1 entries are listed as disclosures and type 2 entries as purses,
            // each split into added and removed.
            var info = AddXElement("DisclosureInfo",
                                   AddXElement("InstallerKey", activationInfo.InstallerKey),
                                   AddXElement("SiteId", activationInfo.OriginalSiteId),
                                   AddXElement("InstallerDetails", activationInfo.InstallerDetail),
                                   AddXElement("InstallerLogo", activationInfo.LogoHash),
                                   AddXElement("InstallerTelephone", activationInfo.InstallerTelephone),
                                   AddXElement("InstallerEmail", activationInfo.InstallerEmail),
                                   AddXElement("InstallerWebsite", activationInfo.InstallerWebSiteUrl),
                                   AddXElement("InstallerBuyToken", activationInfo.InstallerBuyTokenUrl),
                                   AddXElementForSerialNumbers(disclosureInfos, "AddDisclosure", 1, "DisclosureAdded"),
                                   AddXElementForSerialNumbers(disclosureInfos, "RemoveDisclosure", 1, "DisclosureRemoved"),
                                   AddXElementForSerialNumbers(disclosureInfos, "AddDisclosure", 2, "PurseAdded"),
                                   AddXElementForSerialNumbers(disclosureInfos, "RemoveDisclosure", 2, "PurseRemoved"),
                                   AddXElement("CPUDescription", includesSystemInfo ? disclosureSystemInfo.CpuDescription : string.Empty),
                                   AddXElement("OSDescription", includesSystemInfo ? disclosureSystemInfo.OsDescription : string.Empty),
                                   AddXElement("DriveInfo", 
                                        AddXElement("DriveLetter", includesSystemInfo ? disclosureSystemInfo.DriveInfo.DriveLetter.ToString() : string.Empty ),
                                        AddXElement("CapacityBytes", includesSystemInfo ? disclosureSystemInfo.DriveInfo.CapacityBytes.ToString() : string.Empty),
                                        AddXElement("SpaceRemainingBytes", includesSystemInfo ? disclosureSystemInfo.DriveInfo.SpaceRemainingBytes.ToString() : string.Empty)),
                                   AddXElement("UWPSiteName", activationInfo.SiteName),
                                   AddXElement("RAMDescription", includesSystemInfo ? disclosureSystemInfo.RamDescription : string.Empty));
                             
            // Both are assigned only inside the try. Every path that reaches the final return has
            // set gotReply.
            byte[] requestBytes;
            bool gotReply;
            #region Build And Send Web Request
            try
            {
                #region Build Web Request
                requestBytes = BuildDisclosureRequest(info);
                // The configured URL is used as a format string whose {0} placeholder receives the
                // method name confirmInstall.
                var webRequest = (HttpWebRequest)WebRequest.Create(String.Format(activationInfo.ActivationWebServiceUrl, "confirmInstall"));
                // Sends the body together with the headers instead of first waiting for a 100
                // Continue answer.
                webRequest.ServicePoint.Expect100Continue = false;
                // When the system proxy is not used, the proxy comes from DataProvider. Otherwise
                // the request keeps its default proxy.
                if (!DataProvider.GetUseSystemProxy())
                {
                    webRequest.Proxy = DataProvider.GetWebProxy();
                }
                // Must be set before GetRequestStream and must equal the number of bytes written.
                webRequest.ContentLength = requestBytes.Length;
                webRequest.ContentType = "application/soap+xml";
                webRequest.Method = "POST";

                var requestStream = webRequest.GetRequestStream();

                requestStream.Write(requestBytes, 0, requestBytes.Length);
                // The request stream is closed before GetResponse so the whole body has been sent.
                requestStream.Close();
                #endregion

                // Get the web response; disposing it closes its stream and frees the connection.
                using var response = webRequest.GetResponse();
                var responseStream = response.GetResponseStream();
                // ContentLength is -1 when the server sends no length header. The reader then
                // reads until the stream ends.
                var responseDoc = ExtractDocumentFromStream(responseStream, response.ContentLength);

                gotReply = DecodeReplyFromResponseForDisclosure(responseDoc);
                if(!gotReply)
                {
                    _logger.Warn(Resources.UDPDT_WebDecodeFail);
                }
            }
            catch(Exception ex)
            {
                // Any network, parsing or protocol failure is logged and reported as false.
                // ResponseFromReply and ActivationInfo are left as they were.
                _logger.Error(ex);
                return false;
            }
            #endregion
            return gotReply;
            #endregion
        }
        #endregion

        #region Private methods

        #region Web reading/writing methods
        /// <summary>
        /// Reads in 8192-byte chunks until contentLength bytes have arrived or Read returns 0. For
        /// example, with a length of 10000 the first read asks for 8192 bytes and the next for
        /// min(8192, 1808) = 1808. A stream that ends early simply yields the bytes read so far.
        /// The collected bytes are decoded as UTF-8 in one step.
        /// </summary>
        private static string ExtractDocumentFromStream(Stream inStream, long contentLength)
        {
            using(var responseData = new MemoryStream())
            {
                var buffer = new byte[8192];
                var totalBytesRead = 0L;
                while(contentLength < 0 || totalBytesRead < contentLength)
                {
                    var toRead = contentLength < 0
                                     ? buffer.Length
                                     : (int)Math.Min(buffer.Length, contentLength - totalBytesRead);
                    var bytesRead = inStream.Read(buffer, 0, toRead);
                    if(bytesRead <= 0)
                    {
                        break;
                    }
                    responseData.Write(buffer, 0, bytesRead);
                    totalBytesRead += Convert.ToInt64(bytesRead);
                }
                return Encoding.UTF8.GetString(responseData.ToArray());
            }
        }

        private static byte[] BuildDisclosureRequest(XElement info)
        {
            // When info is null the body stays empty and only the bare envelope is sent.
            var requestDoc = XDocument.Parse(RequestSoapDoc);
            if(info != null)
            {
                var element = AddXElement("confirmInstall", info);
                // The template always contains a Body element, so First does not throw here.
                var request = requestDoc.Elements(_soap12Ns + "Envelope").Elements(_soap12Ns + "Body").First();
                request.Add(element);
            }

            #region Serialize XML document to byte array
            var writerSettings = new XmlWriterSettings();
            writerSettings.Encoding = Encoding.UTF8;
            writerSettings.ConformanceLevel = ConformanceLevel.Document;
            writerSettings.Indent = false;
            XmlWriter xmlWriter = null;
            var outStream = new MemoryStream();
            xmlWriter = XmlWriter.Create(outStream, writerSettings);
            if(xmlWriter == null)
            {
                return new byte[0];
            }
            requestDoc.Save(xmlWriter);
            // Save leaves the bytes in the writer's buffer; closing the writer (which leaves the
            // stream open) flushes them, so the length read next includes all written bytes.
            xmlWriter.Close();
            // Taken after the writer is closed, so it covers every flushed byte.
            var outReqData = new byte[outStream.Length];

            // Rewinds to the start before copying. For a MemoryStream a single Read returns all
            // remaining bytes, so nWritten equals the array length.
            outStream.Position = 0;
            var nWritten = outStream.Read(outReqData, 0, outReqData.Length);
            
            outStream.Close();

            if(nWritten != outReqData.Length)
            {
                _logger.WarnFormat(Resources.UDPDT_WebSerialiseBAError, outReqData.Length, nWritten);
            }
            #endregion
            return outReqData;
        }
        #endregion

        #region Reply decoding methods
        /// <summary>
        /// Returns true only when some DocumentError child equals "0". A missing DocumentError, an
        /// unparsable reply or invalid base64 in Logo all give false. Accepted replies may replace
        /// _activationInfo with the installer contact data they carry.
        /// </summary>
        private static bool DecodeReplyFromResponseForDisclosure(string response)
        {
            var gotReply = false;
            string phoneMobile, email, website, buyToken, details;
            // Empty defaults let the check below tell whether the reply carried any contact data.
            phoneMobile = email = website = buyToken = details = "";
            var logo = new byte[0];
            try
            {
                var responseDoc = XDocument.Parse(response);
                var returnMsg = responseDoc.Elements(_soap12Ns + "Envelope")
                                           .Elements(_soap12Ns + "Body")
                                           .Elements(_methodsNs + "confirmInstallResponse")
                                           .Elements(_methodsNs + "confirmInstallResult")
                                           .Elements();

                // Only direct children of confirmInstallResult are read. Unknown names are
                // ignored, and a repeated name keeps its last value.
                foreach(var el in returnMsg)
                {
                    var name = el.Name.LocalName;

                    switch(name)
                    {
                        case "Logo":
                            //Get raw data, no need to convert it into a string & back again to bytes
                            logo = Convert.FromBase64String(el.Value);
                            break;
                        case "Phone":
                            phoneMobile = el.Value;
                            break;
                        case "DocumentError":
                            // The translation table is rebuilt on each call, so it is built twice
                            // here. The success value "0" is not one of its keys, so a successful
                            // reply leaves ResponseFromReply unchanged.
                            if(ReponseTranslations().ContainsKey(el.Value))
                            {
                                ResponseFromReply = ReponseTranslations()[el.Value];
                            }
                            // If several DocumentError elements appear, the last one decides the
                            // result.
                            gotReply = el.Value == "0";
                            if(!gotReply)
                            {
                                _logger.WarnFormat(Resources.UDPDT_ServerRejected, el.Value);
                            }
                            break;
                        case "InstallerEmail":
                            email = el.Value;
                            break;
                        case "InstallerBuyToken":
                            buyToken = el.Value;
                            break;
                        case "InstallerDetails":
                            details = el.Value;
                            break;
                        case "InstallerWebsite":
                            website = el.Value;
                            break;
                    }
                }

                //Assign _activationInfo if reply is valid
                if(!gotReply)
                {
                    return false;
                }

                // An accepted reply with no contact data returns true and keeps any earlier
                // _activationInfo.
                if(string.IsNullOrEmpty(phoneMobile) &&
                   string.IsNullOrEmpty(email) &&
                   string.IsNullOrEmpty(website) &&
                   string.IsNullOrEmpty(buyToken) &&
                   string.IsNullOrEmpty(details) &&
                   logo.Length == 0)
                {
                    return true;
                }
                // The new object holds only these six fields. Other members, such as the installer
                // key or site id, are left at their defaults.
                _activationInfo = new ActivationInfoVo
                                  {
                                      InstallerTelephone = phoneMobile,
                                      InstallerEmail = email,
                                      InstallerWebSiteUrl = website,
                                      InstallerBuyTokenUrl = buyToken,
                                      InstallerDetail = details,
                                      InstallerLogo = logo
                                  };

                return true;
            }
            catch(Exception e)
            {
                _logger.Error(e);
            }
            // Reached only after an exception, which has already been logged.
            return false;
        }
        #endregion
        #region Document element creators helper methods
        /// <summary>
        /// Each matching entry becomes a UnitSerials child holding SerialNo as text. With no match
        /// the element is empty. For example, two AddDisclosure entries of device type 1 with
        /// serials 5 and 7 give DisclosureAdded with children "5" and "7".
        /// </summary>
        private static XElement AddXElementForSerialNumbers(IList<DisclosureInfoVo> disclosureInfos, 
                                                           string operation, 
                                                           short deviceType, 
                                                           string elementName)
        {
            // Both sides are upper-cased, so the operation matches whatever its case. A null
            // disclosureInfos, or an entry with a null Operation, throws here. That throw is
            // caught by UpdateDisclosureInfo, which then returns false.
            var filteredInfos = disclosureInfos.Where(ds => ds.Operation.ToUpper().Equals(operation.ToUpper()) && ds.DeviceTypeId.Equals(deviceType));
            return AddXElement(elementName, 
                               filteredInfos.Select(info => AddXElement("UnitSerials", info.SerialNo.ToString())
                              ));
        }

        /// <summary>
        /// A null value yields an empty element, which is how missing activation fields are sent.
        /// </summary>
        private static XElement AddXElement(string name, string value)
        {
            return new XElement(_methodsNs + name, value);
        }

        private static XElement AddXElement(string name, XElement value)
        {
            return new XElement(_methodsNs + name, value);
        }
        
        /// <summary>
        /// Accepts nested elements or a sequence. XElement adds each item of a sequence as a child,
        /// enumerating it at construction time.
        /// </summary>
        private static XElement AddXElement(string name, params object[] value)
        {
            return new XElement(_methodsNs + name, value);
        }
        #endregion
        #region Dictionaries
        /// <summary>
        /// Maps English server messages to localized texts loaded by id. A new dictionary is built
        /// on every call, and messages not listed here are not translated.
        /// </summary>
        private static Dictionary<string, string> ReponseTranslations()
        {
            return new Dictionary<string, string>
            {
                    {"Failed to load installer details", Lang.LoadString(931)},
                    {"Invalid key", Lang.LoadString(932)},
                    {"Server has gone away", Lang.LoadString(933)},
                    {"Configuration error", Lang.LoadString(934)},
                    {"Failed to add disclosure", Lang.LoadString(935)},
                    {"Failed to update disclosure", Lang.LoadString(936)},
                };
        }
        #endregion
        #endregion
        #endregion
    }
}
