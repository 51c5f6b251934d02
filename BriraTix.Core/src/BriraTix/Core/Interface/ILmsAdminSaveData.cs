/*
 * Declares saving LMS admin data from an untyped view model with the supplied services, returning
 * a bool.
 */
namespace BriraTix.Core.Interface
{
    public interface ILmsAdminSaveData
    {
        bool SaveData(object vm, IMessages msgFile, IQuatetroConfig sisConfig, IAuthenticate sisAuthentication, ICustomLogger customLogger);
    }
}
