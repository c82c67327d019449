/*
 * Plain data holder pairing a numeric SignID with a Code string.
 */
namespace LormeTor.Models
{
    public class SignInfoRequest
    {
        public long SignID { get; set; }
        public string Code { get; set; }
    }
}
