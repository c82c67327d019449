/*
 * Maps the JSON keys fldName, fldHesabID and fldTitle onto properties; Type has no attribute, so
 * it binds by its own name.
 */
using Newtonsoft.Json;
using System;

namespace LormeTor.Models
{
    public class FavModel
    {
        [JsonProperty("fldName")]
        public string Name { get; set; }
        [JsonProperty("fldHesabID")]
        public string HesabID { get; set; }
        [JsonProperty("fldTitle")]
        public string Title { get; set; }
        public string Type { get; set; }
    }
}
