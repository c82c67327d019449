/*
 * Maps an account record's JSON keys, mostly fld-prefixed, onto Hesab properties, and also
 * declares a separate two-field request holder.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LormeTor.Models
{
    public class Hesab
    {
        [JsonProperty("fldHesabID")]
        public long HesabID { get; set; }
        [JsonProperty("fldHesabTypeCode")]
        public int HesabType { get; set; }
        [JsonProperty("fldName")]
        public string Name { get; set; }
        [JsonProperty("fldHesabTypeName")]
        public string  TypeName { get; set; }
        [JsonProperty("fldMojoodi")]
        public long Mojoodi { get; set; }
        [JsonProperty("fldMasdoodi")]
        public long Masdoodi { get; set; }
        [JsonProperty("fldOpeningDate")]
        public string OpeningDate { get; set; }
        [JsonProperty("cardnumber")]
        public long CardNumber { get; set; }
        [JsonProperty("CardExpDate")]
        public long ExpDate { get; set; }
        [JsonProperty("fldMaxHavaleh")]
        public long MaxHavaleh { get; set; }

        /// <summary>
        /// HesabID 1001, TypeName "A" and Name "B" give "1001 - A  &gt;&gt; B", with two spaces
        /// before the arrow.
        /// </summary>
        public override string ToString()
        {
            return HesabID.ToString() + " - " + TypeName +"  >> "+ Name; 
        }
    }
    /// <summary>
    /// Plain data holder pairing a numeric customer code with a string user code.
    /// </summary>
    class HesabListRequest
    {
        public long CustomerCode { get ; set ; }
        public string UserCode { get ; set ; }
    }
}
