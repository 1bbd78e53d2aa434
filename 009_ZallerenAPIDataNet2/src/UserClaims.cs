using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Represents claims made by an authorized user (operator).
    /// </summary>
    public class UserClaims
    {
        #region Properties

        /// <summary>
        /// Gets or sets the operator Id.
        /// </summary> 
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the role of the presented user.
        /// </summary>
        [EnumDataType(typeof(OperatorRights))]
        [JsonConverter(typeof(StringEnumConverter))]
        public OperatorRights Role { get; set; }

        /// <summary>
        /// Separate from Role, so event viewing is set on its own.
        /// </summary>
        public bool CanViewEvents { get; set; }

        public string Tenant { get; set; }

        #endregion Properties
    }
}
