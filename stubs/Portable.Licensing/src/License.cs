// Stands in for Portable.Licensing (signed licence files; not served here). Called members only:
// a licence file is read as XML, but its signature can't be checked by this stand-in, so
// validation always refuses (a licence check stays in force). Serves part 053's ClientStore.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Portable.Licensing.Validation;

namespace Portable.Licensing
{
    public class License
    {
        private readonly XElement _xml;

        private License(XElement xml)
        {
            _xml = xml;
            AdditionalAttributes = new LicenseAttributes(xml.Element("LicenseAttributes"));
        }

        public LicenseAttributes AdditionalAttributes { get; }

        public static License Load(TextReader reader)
        {
            return new License(XElement.Load(reader, LoadOptions.None));
        }

        public IStartValidationChain Validate()
        {
            return new ValidationChain();
        }
    }

    public class LicenseAttributes
    {
        private readonly XElement _xml;

        internal LicenseAttributes(XElement xml)
        {
            _xml = xml;
        }

        public string Get(string key)
        {
            return _xml?.Elements("Attribute").FirstOrDefault(a => (string)a.Attribute("name") == key)?.Value;
        }
    }
}

namespace Portable.Licensing.Validation
{
    public interface IValidationFailure
    {
        string Message { get; set; }
        string HowToResolve { get; set; }
    }

    public class GeneralValidationFailure : IValidationFailure
    {
        public string Message { get; set; }
        public string HowToResolve { get; set; }
    }

    public interface IStartValidationChain
    {
        IValidationChain Signature(string publicKey);
        IValidationChain ExpirationDate();
    }

    public interface IValidationChain : IStartValidationChain
    {
        IStartValidationChain And();
        IEnumerable<IValidationFailure> AssertValidLicense();
    }

    internal class ValidationChain : IValidationChain
    {
        public IValidationChain Signature(string publicKey) => this;

        public IValidationChain ExpirationDate() => this;

        public IStartValidationChain And() => this;

        /// <summary>The stand-in can't verify a signature: every licence is refused.</summary>
        public IEnumerable<IValidationFailure> AssertValidLicense()
        {
            yield return new GeneralValidationFailure
            {
                Message = "Licence signature cannot be verified (Portable.Licensing stand-in)",
                HowToResolve = "Use the real licensing library"
            };
        }
    }
}
