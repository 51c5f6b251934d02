namespace BriraTix.Core.Interface;

public interface IAlgorithms
{
    /// <summary>
    /// Generates an MD5 hash of the input string where the input is converted to bytes based on UTF8 encoding.
    /// </summary>
    /// <param name="input">string message for computing hash value.</param>
    /// <returns>A hash string formated as a hex string of the input in lowercase by default.</returns>
    string getMd5Hash(string input);
    string getMd5FileHash(string fileName);
    bool verifyMd5Hash(string input, string hash);
    /// <summary>
    /// Unlike IAuthenticate.DecodeRC4Hash, this overload also takes the IAuthenticate to use.
    /// </summary>
    string DecodeRC4Hash(IAuthenticate authenticate, string input);
}
