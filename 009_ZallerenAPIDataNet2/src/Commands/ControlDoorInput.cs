/*
 * Request bodies for a door control command: a required door id plus an optional relay action and
 * LED flash setting. Enum properties are read and written in JSON as member names, and validation
 * rejects numbers that are not defined members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2.Commands
{
    public class BlinkLedFunction
    {
        /// <summary>
        /// EnumDataType makes validation fail for a numeric value with no matching enum member.
        /// </summary>
        [EnumDataType(typeof(ReaderId))]
        [JsonConverter(typeof(StringEnumConverter))]
        [Required]
        public ReaderId ReaderId { get; set; }

        [EnumDataType(typeof(BlinkType))]
        [JsonConverter(typeof(StringEnumConverter))]
        [Required]
        public BlinkType BlinkType { get; set; }
    }

    public class RelayFunction
    {
        [EnumDataType(typeof(DoorRelayId))]
        [JsonConverter(typeof(StringEnumConverter))]
        [Required]
        public DoorRelayId RelayId { get; set; }

        [EnumDataType(typeof(RelayAction))]
        [JsonConverter(typeof(StringEnumConverter))]
        [Required]
        public RelayAction RelayAction { get; set; }

        /// <summary>
        /// Nullable, so the JSON may leave it out and it then stays null.
        /// </summary>
        public int? RelayOpenTime { get; set; }
    }

    public class ControlDoorInput : CommandInput
    {
        [Required]
        public int DoorId { get; set; }

        /// <summary>
        /// Not marked Required, so a request may omit the relay part and send only the door id.
        /// </summary>
        public RelayFunction RelayFunction { get; set; }

        public LedFlash LedFlash { get; set; }
    }
}
