/*
 * Moves a directory to a new path and reports success. An existing target is deleted first because
 * Directory.Move fails when the destination exists; a missing source returns true, and exceptions
 * are logged and return false.
 */
using System;
using System.IO;

namespace Alchemy.InstallShield.Helper
{
    public class MoveFolder
    {
        public bool MoveFolderTo(string source, string target)
        {
            try
            {
                if (Directory.Exists(source))
                {
                    if (Directory.Exists(target))
                    {
                        Directory.Delete(target, true);
                    }

                    Directory.Move(source, target);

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
