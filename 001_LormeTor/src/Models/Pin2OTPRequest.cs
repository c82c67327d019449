/*
 * Plain data holder for a card PAN, an account number and a type code.
 */
namespace LormeTor.Models
{
    public class Pin2OTPRequest
    {
        public string CardPan { get; set; }
        public long HesabID { get; set; }
        public int HesabType { get; set; }
    }
}
