/*
 * Authentication contract that returns role sets, verifies or downloads credentials, and converts
 * RC4 hashes.
 */
namespace BriraTix.Core.Interface;

public interface IAuthenticate
{
    IQuatetroRoles authenticate(bool forceAuthentication = false);
    IQuatetroRoles roles();
    string DecodeRC4Hash(string encodedString);
    string GetRC4Hash(string input);
	/// <summary>
	/// Password comes before username.
	/// </summary>
	bool performAuthentication(string password, string username);
    bool downloadAuthentication(string password, string username);
}
