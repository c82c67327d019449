/*
 * Plain data holder for an account number and its type code.
 */
namespace LormeTor.Models
{
    class GardeshListRequest
    {
        public long HesabID { get; set; }
        public int HesabType { get; set; }
    }
}
