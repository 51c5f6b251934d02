/*
 * Declares string encryption and decryption operations that work on text in both directions.
 */
namespace BriraTix.Core.Interface
{
    public interface IDataEncryptionService
    {
        string DecryptString(string encryptedText);
        string EncryptString(string clearText);
    }
}
