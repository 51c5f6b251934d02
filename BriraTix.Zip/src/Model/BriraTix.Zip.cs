/*
 * Reports whether a path opens as a zip archive with the Ionic.Zip library.
 */
using BriraTix.Core.Interface;
using System;

namespace BriraTix.Zip.Model
{
    public class Zips : IZips
    {
        public bool CheckIfZipIsValid(string zippath)
        {
            try
            {
                using (Ionic.Zip.ZipFile file = Ionic.Zip.ZipFile.Read(zippath))
                {
                    return true;
                }
            } catch (Exception e)
            {
                // Any exception from opening the archive yields false rather than propagating.
                return false;
            }
        }
    }
    
}
