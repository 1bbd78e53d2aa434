using System.Linq;
using System.Xml.Linq;

namespace Zalleren.Net2.Activation
{
    static partial class WebServiceConsumer
    {
        /// <summary>
        /// Reads the reply code from the SOAP reply (the first element whose name ends in "Result"),
        /// keeps its translation (or the code itself) in ReplyFromResponse, and is true only for "Success".
        /// </summary>
        private static bool DecodeReplyFromResponse(string responseDocument, string activationWebServiceMethod)
        {
            ReplyFromResponse = string.Empty;
            XElement resultElement = XDocument.Parse(responseDocument).Descendants()
                .FirstOrDefault(element => element.Name.LocalName.EndsWith("Result"));
            if (resultElement == null)
            {
                _logger.WarnFormat("{0}: the reply holds no result.", activationWebServiceMethod);
                return false;
            }

            string code = resultElement.Value.Trim();
            ReplyFromResponse = ReponseTranslations().TryGetValue(code, out string text) ? text : code;
            return code == "Success";
        }
    }
}
