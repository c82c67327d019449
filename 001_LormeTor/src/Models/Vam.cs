/*
 * Maps one record's JSON keys onto Vam properties, all fld-prefixed except TypeName, and declares
 * two small public request holders keyed by VamID or by customer and user code.
 */
using Newtonsoft.Json;

namespace LormeTor.Models
{
    /// <summary>
    /// With no modifier this class is internal, while the two request holders below are public.
    /// </summary>
    class Vam
    {
        [JsonProperty("TypeName")]
        public string TypeName { get; set; }
        [JsonProperty("fldVamID")]
        public long VamID { get; set; }
        [JsonProperty("fldName")]
        public string Name { get; set; }
        [JsonProperty("fldSanadPardakhtDate")]
        public string PardakhtDate { get; set; }
        [JsonProperty("fldRemaint")]
        public long Remaint { get; set; }
        [JsonProperty("fldVamTotalPrice")]
        public long VamTotalPrice { get; set; }
        [JsonProperty("fldDelayedPrice")]
        public long DelayedPrice { get; set; }
        [JsonProperty("fldDelayedDays")]
        public int DelayedDays { get; set; }
        [JsonProperty("fldRequestDate")]
        public string RequestDate { get; set; }
        [JsonProperty("fldGhestPrice")]
        public long GhestPrice { get; set; }
        [JsonProperty("fldGhestNo")]
        public int GhestNo { get; set; }

        /// <summary>
        /// VamID 42 with Name "B" gives "42 -&gt;&gt; B".
        /// </summary>
        public override string ToString()
        {
            return VamID.ToString() + " ->> " + Name;
        }
    }
    public class VamNameRequest
    {
        public long VamID { get; set; }
        public long Price { get; set; }
    }
    public class VamListRequest
    {
        public long CustomerCode { get; set; }
        public string UserCode { get; set; }
    }
}
