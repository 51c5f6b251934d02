using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Zip.Model;
using Prism.Ioc;
using System;
using System.IO;

namespace BriraTix.Zip;

/// <summary>
/// Provides functionality to extract and deploy the Alchemy Content Player from a temporary zip file to a specified target location.
/// </summary>
/// <remarks>UnCompressContentPlayer encapsulates logic for safely granting file access, extracting player
/// files, and logging relevant events or exceptions during the process. It is suitable for installing or updating
/// Alchemy Content Player in environments where elevated permissions may be required. This class assumes the presence
/// of necessary file access and proper permissions for the specified target path.</remarks>
public class UnCompressContentPlayer : IUnCompressContentPlayer
{
    private readonly ICustomLogger _customLogger;
    private readonly IContainerProvider _containerProvider;

    public UnCompressContentPlayer(IContainerProvider containerProvider, ICustomLogger customLogger)
    {
        _containerProvider = containerProvider;
        _customLogger = customLogger;
    }

    public bool Extract(string tempZipPath, string contentPlayerPath)
    {
        _customLogger.Log("Unzipping Alchemy ContentPlayer.", Category.Info, Priority.High);

        if (File.Exists(tempZipPath))
        {
            try
            {
                // The first grant runs before the folder is created, so on a first install it
                // targets a path that does not exist yet.
                FileUtils.GrantAccessToFile(_containerProvider, contentPlayerPath);

                //If the ContentPlayer folder does not exist, create it
                if (!Directory.Exists(contentPlayerPath))
                {
                    Directory.CreateDirectory(contentPlayerPath);
                }

                ZipUtils.ExtractToTargetByFile(tempZipPath, contentPlayerPath);
                // Access is granted again after extraction so that it also covers the newly
                // extracted files.
                FileUtils.GrantAccessToDirectory(contentPlayerPath, _containerProvider);
                return true;
            }

            catch (IOException ex)
            {
                _customLogger.LogException(ex);
                _customLogger.Log(ex.GetType().Name + ": The write operation could not be performed because the specified part of the file is locked.",
                    Category.Exception, Priority.High);
            }
            //log other exceptions
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }

            _customLogger.Log("After ContentPlayer unzipped",
                Category.Info, Priority.High);
            // Reached only after a caught exception, so false means the extraction failed even
            // though the completion message was logged.
            return false;
        }
        else
        {
            _customLogger.Log("Alchemy ContentPlayer file not found: " + tempZipPath,
                Category.Info, Priority.High);

            return false;
        }
    }
}
