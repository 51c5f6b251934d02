using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Gives the local Users group full control of the files the player installs, so that every
    /// user of the machine can update and remove them. A grant that fails is logged and skipped.
    /// </summary>
    public static class FileUtils
    {
        private static SecurityIdentifier Users => new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

        /// <summary>
        /// The grant is inherited by everything in the folder, including what is put there later.
        /// </summary>
        public static void GrantAccessToDirectory(string path, IContainerProvider containerProvider)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return;
                }

                var directory = new DirectoryInfo(path);
                var security = directory.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(Users, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
                    AccessControlType.Allow));
                directory.SetAccessControl(security);
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException ||
                                       ex is PlatformNotSupportedException || ex is InvalidOperationException)
            {
                containerProvider?.Resolve<ICustomLogger>().LogException(ex);
            }
        }

        /// <summary>
        /// A folder path is granted as a folder; a path that does not exist is skipped.
        /// </summary>
        public static void GrantAccessToFile(IContainerProvider containerProvider, string path)
        {
            if (Directory.Exists(path))
            {
                GrantAccessToDirectory(path, containerProvider);
                return;
            }

            try
            {
                if (!File.Exists(path))
                {
                    return;
                }

                var file = new FileInfo(path);
                var security = file.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(Users, FileSystemRights.FullControl, AccessControlType.Allow));
                file.SetAccessControl(security);
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException ||
                                       ex is PlatformNotSupportedException || ex is InvalidOperationException)
            {
                containerProvider?.Resolve<ICustomLogger>().LogException(ex);
            }
        }
    }
}
