/*
 * Implements IDataEncryptionService as a no-op: both methods return their input unchanged.
 */
using BriraTix.Core.Interface;

namespace Alchemy.Player.Infrastructure.Dapper;

public class DisabledDataEncryptionService : IDataEncryptionService
{
    public string EncryptString(string clearText)
    {
        return clearText;
    }

    public string DecryptString(string encryptedText)
    {
        return encryptedText;
    }
}
