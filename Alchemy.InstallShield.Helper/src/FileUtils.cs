/*
 * Grants the Everyone group full control over a single file or over a whole directory tree,
 * logging any failure instead of throwing. Paths that do not exist are ignored silently.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Alchemy.InstallShield.Helper
{
    public static class FileUtils
    {
        public static void GrantAccessToFile(string strFilePath)
        {
            if (!File.Exists(strFilePath))
            {
                return;
            }

            try
            {
                // WorldSid is the well-known Everyone group; the rule is placed in a new, empty
                // FileSecurity rather than added to the file's current one.
                var securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                var accessRule = new FileSystemAccessRule(securityIdentifier, FileSystemRights.FullControl, AccessControlType.Allow);
                var fileSecurity = new FileSecurity();

                var fileInformation = new FileInfo(strFilePath);

                fileSecurity.AddAccessRule(accessRule);
                fileInformation.SetAccessControl(fileSecurity);
            }
            catch (Exception exception)
            {
                EventLogging.LogException(exception.Message);
            }
        }

        public static void GrantAccessToDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            try
            {
                // GetDirectories does not include the root itself, so the root is prepended to
                // cover the whole tree.
                var subDirectories = new[] { directoryPath }.Concat(Directory.GetDirectories(directoryPath, "*", SearchOption.AllDirectories));
                foreach (var subDirectory in subDirectories)
                {
                    var subDirectoryInformation = new DirectoryInfo(subDirectory);
                    var directorySecurity = subDirectoryInformation.GetAccessControl();

                    // The rule inherits to files and subfolders, but NoPropagateInherit stops it
                    // at direct children, which is why every subdirectory is visited explicitly.
                    directorySecurity.AddAccessRule
                        (
                            new FileSystemAccessRule
                                (new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                     FileSystemRights.FullControl,
                                     InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                     PropagationFlags.NoPropagateInherit,
                                     AccessControlType.Allow)
                        );

                    subDirectoryInformation.SetAccessControl(directorySecurity);
                }
            }
            catch (Exception exception)
            {
                // An exception on one directory ends the loop, so the directories after it keep
                // their old permissions.
                EventLogging.LogException(exception.Message);
            }
        }
    }
}
