/*
 * Contract for Base64 string encryption: an Encode/Decode pair with a fixed key and a DES pair
 * keyed by the caller.
 */
namespace RallaTor.Scripts.Core.Coder
{
    public interface ICoder
    {
        string Encode(string code);
        string Decode(string code);
        string DecryptDES(string encryptString, string encryptKey);
        string EncryptDES(string encryptString, string encryptKey);
    }
}
