/*
 * Plain data holder with no JSON attributes, so any Json.NET binding uses these property names; OK
 * and KarmozdSet are separate flags.
 */
namespace LormeTor.Models
{
    public class TransferInfoResponse
    {
        public long HavalehID { get; set; }
        public long Price { get; set; }
        public long Karmozd { get; set; }
        public bool KarmozdSet { get; set; }
        public long SanadID { get; set; }
        public string FromHesab { get; set; }
        public string ToHesab { get; set; }

        public bool OK { get; set; }

        public string Date { get; set; }
        public string Time { get; set; }
        public string Description { get; set; }
    }
}
