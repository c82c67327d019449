/*
 * Plain data holder for a destination account number and an amount.
 */
namespace LormeTor.Models
{
    public class HesabNameRequest
    {
        public long HesabIDDest { get; set; }
        public long Price { get; set; }
    }
}
