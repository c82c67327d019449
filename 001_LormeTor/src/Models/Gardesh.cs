/*
 * Maps one JSON row's fld-prefixed keys and "mojoodi" onto properties, and adds two derived
 * read-only values.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LormeTor.Models
{
    class Gardesh
    {
        [JsonProperty("fldBed")]
        public long Bed { get; set; }
        [JsonProperty("fldBes")]
        public long Bes { get; set; }
        [JsonProperty("fldID")]
        public long ID { get; set; }
        [JsonProperty("fldDate")]
        public string Date { get; set; }
        [JsonProperty("fldTime")]
        public string Time { get; set; }
        [JsonProperty("fldDescription")]
        public string Description { get; set; }
        [JsonProperty("mojoodi")]
        public long Mojoodi { get; set; }
        [JsonProperty("fldOperationTypeName")]
        public string OperationTypeName { get; set; }

        /// <summary>
        /// "Green" when Bed is at most Bes, otherwise "Red": Bed 0 and Bes 500 gives Green, and
        /// equal values also count as Green.
        /// </summary>
        public string Color
        {
            get=> Bed<=Bes?"Green":"Red"; 
        }

        /// <summary>
        /// Sum of both columns, so Bed 0 and Bes 500 reports 500.
        /// </summary>
        public long Price { get => Bed + Bes;  }
    }
}
