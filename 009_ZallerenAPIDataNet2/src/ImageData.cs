/*
 * Carries image data as a single Base64-encoded string.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class ImageData
    {
        public string Base64Data { get; set; }
    }
}
