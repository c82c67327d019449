/*
 * Plain data holder for a destination VamID, source account, type code, amount and description;
 * HType defaults to "HAVALEH_VAM".
 */
using Newtonsoft.Json;

namespace LormeTor.Models
{
    public  class VamHavalehRequest
    {
        public long VamIDDest { get; set; }
        public long HesabID { get; set; }
        public int HesabType { get; set; }
        public long Price { get; set; }
        public string Description { get; set; }
        public string HType { get; set; } = "HAVALEH_VAM";
    }
}
