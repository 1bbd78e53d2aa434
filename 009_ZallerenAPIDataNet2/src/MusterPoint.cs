/*
 * Identifies a muster point reader by its device id, reader id and reader name.
 */
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class MusterPoint
    {
        public int DeviceId { get; set; }
        public int ReaderId { get; set; }
        public string ReaderName { get; set; }
    }
}
