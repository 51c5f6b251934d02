/*
 * Replicates a directory tree into a target path, first deleting any existing target, and returns
 * a bool. Exceptions are logged to the event log and turned into false, while a missing source
 * returns true without doing anything.
 */
using System;
using System.IO;

namespace Alchemy.InstallShield.Helper
{
    public class CopyFolder
    {
        public bool CopyFolderTo(string source, string target)
        {
            try
            {
                if (Directory.Exists(source))
                {
                    if (Directory.Exists(target))
                    {
                        Directory.Delete(target, true);
                    }

                    Directory.CreateDirectory(target);

                    var subDirectories = Directory.GetDirectories(source, "*", SearchOption.AllDirectories);
                    foreach (var directory in subDirectories)
                    {
                        // Each target path comes from replacing the source prefix, e.g. source
                        // C:\A with target D:\B maps C:\A\Sub to D:\B\Sub. Folders are created
                        // before files so every copied file already has its directory.
                        Directory.CreateDirectory(directory.Replace(source, target));
                    }

                    var files = Directory.GetFiles(source, "*.*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        File.Copy(file, file.Replace(source, target), true);
                    }

                    return Directory.Exists(target);
                }
            }
            catch (Exception exception)
            {
                EventLogging.LogException(exception.Message);

                return false;
            }

            return true;
        }
    }
}
