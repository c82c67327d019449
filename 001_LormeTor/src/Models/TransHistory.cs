/*
 * Maps one history record's fld-prefixed JSON keys onto properties: an amount, a boolean flag,
 * type code and name, two related ids, a status, and the save date and time as strings. It holds
 * only settable values and has no derived members.
 */
using Newtonsoft.Json;
using System;

namespace LormeTor.Models
{
    public class TransHistory
    {
        [JsonProperty("fldID")]
        public long ID { get; set; }
        [JsonProperty("fldPrice")]
        public long Price { get; set; }
        [JsonProperty("fldType")]
        public string Type { get; set; }
        [JsonProperty("fldIsOK")]
        public Boolean IsOK { get; set; }
        [JsonProperty("fldTypeName")]
        public string TypeName { get; set; }
        [JsonProperty("fldSanadID")]
        public long SanadID { get; set; }
        [JsonProperty("fldSignID")]
        public long SignID { get; set; }
        [JsonProperty("fldStatus")]
        public string Status { get; set; }
        [JsonProperty("fldSaveDate")]
        public string SaveDate { get; set; }
        [JsonProperty("fldSaveTime")]
        public string SaveTime { get; set; }
    } 
}
