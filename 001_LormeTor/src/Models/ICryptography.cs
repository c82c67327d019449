/*
 * Declares cryptography helpers resolved through DependencyService; WSHandler calls DecryptObject
 * on every parsed Response and ignores its bool result.
 */
namespace LormeTor.Models
{
    public interface ICryptography
    {
        string Encrypt(string plain, string passPhrase);

        string Decrypt(string hashed, string passPhrase);

        string RSAEncrpyt(string hashed, string xmlPublicKey);

        string getMD5(string plain);

        bool EncrypObject(object obj, string key);

        bool DecryptObject(object obj, string key);

    }
}
