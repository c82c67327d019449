/*
 * Plain data holder for a card number, amount, source account and type code.
 */
namespace LormeTor.Models
{
   public class CardNameRequest
    {
        public string CardNumber { get; set; }
        public long Price { get; set; }
        public long HesabSource { get; set; }
        public int HesabType { get; set; }
    }
}
