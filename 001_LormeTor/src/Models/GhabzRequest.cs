/*
 * Plain data holder for two identifier strings, an account, its type code, an amount and a
 * description.
 */
namespace LormeTor.Models
{
    public class GhabzRequest
    {
        public string Shenase { get; set; }
        public string PayShenase { get; set; }
        public long HesabID { get; set; }
        public int HesabType { get; set; }
        public long Price { get; set; }
        public string Description { get; set; }
    }
}
