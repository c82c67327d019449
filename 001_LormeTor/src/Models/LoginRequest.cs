/*
 * Plain data holder for a user name, a password and a UR string.
 */
namespace LormeTor.Models
{
    public class LoginRequest
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string UR { get; set; } 
    }
}
