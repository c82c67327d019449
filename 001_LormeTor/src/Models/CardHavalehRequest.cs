/*
 * Plain data holder for an account, amount, card number and description; HType starts as
 * "HAVALEH_CARD" unless overwritten.
 */
namespace LormeTor.Models
{
    public class CardHavalehRequest
    {
        public long HesabID { get; set; }
        public int HesabType { get; set; }

        public long Price { get; set; }

        public string CardNumber { get; set; }
        public string Description { get; set; }
        public string HType { get; set; } = "HAVALEH_CARD";
    }
}
