/*
 * Contract for reversible string encoding, where DecryptString undoes EncryptString.
 */
namespace Alchemy.Player.Infrastructure.Dapper
{
	public interface IDataEncryptionService
	{
		string DecryptString(string encryptedText);
		string EncryptString(string clearText);
	}
}
