/*
 * Contract with one call that starts compressing the support files.
 */
namespace BriraTix.Core.Interface;

public interface ICompressSupportFiles
{
    void StartCompressSupportFiles();
}
