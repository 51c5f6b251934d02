using BriraTix.Core.Interface;
using System;
using System.IO;

namespace BriraTix.Zip;
/// <summary>
/// Static helper class to copy directory contents without changing original structure
/// No additional NuGet packages required - only System.IO namespace
/// </summary>
public static class DirectoryCopyHelper
{
    /// <summary>
    /// Copies all files and directories from source to a temporary location
    /// </summary>
    /// <param name="sourcePath">The source directory path</param>
    /// <param name="logger">Custom logger for error logging</param>
    /// <param name="includeSubDirectories">Whether to copy subdirectories and their contents</param>
    /// <returns>The path to the temporary copy</returns>
    public static string CopyDirectoryToTemp(string sourcePath, ICustomLogger logger, bool includeSubDirectories = true)
    {
        // An empty source gives an empty path back instead of throwing. Callers that combine paths
        // with it would then work relative to the current directory.
        if (string.IsNullOrEmpty(sourcePath))
        {
            return string.Empty;
        }

        // Check if source directory exists
        if (!Directory.Exists(sourcePath))
        {
            var ex = new DirectoryNotFoundException("Source directory does not exist: " + sourcePath);
            logger.LogException(ex);
            // We're intentionally not catching this exception since it should propagate to the caller
            throw ex;
        }

        // Create temp directory path
        var tempPath = Path.GetTempPath();
        // Ticks make the folder name unique for each call, so runs that happen one after another
        // do not share or overwrite a temp copy.
        var copyFolderName = $"{Path.GetFileName(sourcePath)}_{DateTime.Now.Ticks}";
        var tempDirectoryPath = Path.Combine(tempPath, copyFolderName);
                
        try
        {
            // Copy directory contents
            CopyDirectory(sourcePath, tempDirectoryPath, logger, includeSubDirectories);
            return tempDirectoryPath;
        }
        catch
        {
            // If there's an error, try to clean up the temp directory
            if (Directory.Exists(tempDirectoryPath))
            {
                try
                {
                    // Cleanup is best effort. The original exception is rethrown whether or not
                    // the delete succeeds.
                    Directory.Delete(tempDirectoryPath, true);
                }
                catch
                {
                    //ignore
                }
            }

            throw; // Re-throw the exception after cleanup attempt
        }
    }

    /// <summary>
    /// Copies the contents of a folder to another location, skipping any locked files.
    /// Should most likely be done by robocopy, which has the /zb flag, but it would require a dependency to a program that may not exist.
    /// </summary>
    /// <param name="sourcePath">The path of the source directory to copy from.</param>
    /// <param name="targetPath">The path of the target directory to copy to.</param>
    /// <param name="includeSubDirectories">Indicates whether to include subdirectories in the copy operation. Default is true.</param>
    public static void CopyDirectory(string sourcePath, string targetPath, ICustomLogger logger, bool includeSubDirectories = true)
    {
        var source = new DirectoryInfo(sourcePath);

        // Check if source directory exists
        if (!source.Exists)
        {
            // Throw an exception to stop execution
            var ex = new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourcePath);
            logger.LogException(ex);
            // We're intentionally not catching this exception since it should propagate to the caller
            throw ex;
        }

        // Create target directory if it doesn't exist
        if (!Directory.Exists(targetPath))
        {
            Directory.CreateDirectory(targetPath);
        }

        // Copy all files, handling locked files
        foreach (var file in source.GetFiles())
        {
            try
            {
                var destFile = Path.Combine(targetPath, file.Name);

                // FileShare.ReadWrite lets files that another process has open for writing (such
                // as live logs) still be read.
                using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var newStream = File.Create(destFile))
                    {
                        fileStream.CopyTo(newStream);
                    }
                }
            }
            catch
            {
                // A file that cannot be copied is only logged as a warning. The copy goes on, so
                // the result may be missing files.
                logger.Log(file.Name + " was not copied", Category.Warn, Priority.None);
                //Ignore files that could not be copied
            }
        }

        // Copy all subdirectories
        if (includeSubDirectories is true)
        {
            foreach (var subDir in source.GetDirectories())
            {
                // Recursively copy all content
                var targetSubDir = Path.Combine(targetPath, subDir.Name);
                // Recursive calls leave includeSubDirectories at its default of true, so the flag
                // only limits the top level.
                CopyDirectory(subDir.FullName, targetSubDir, logger);
            }
        }
    }

    /// <summary>
    /// Deletes the specified directory and all of its contents if it exists.
    /// </summary>
    /// <remarks>This method does not throw an exception if the directory does not exist or cannot be
    /// deleted.</remarks>
    /// <param name="directoryPath">The full path of the directory to be deleted. Must not be null or empty.</param>
    public static void CleanupDirectory(string directoryPath)
    {
        // Every failure is swallowed, so the directory may remain after this returns.
        if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
        {
            return;
        }

        try
        {
            Directory.Delete(directoryPath, true);
        }
        catch
        {
            //ignore
        }
    }
}
