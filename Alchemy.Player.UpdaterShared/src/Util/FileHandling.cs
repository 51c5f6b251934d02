/*
 * String extension helpers: a delete that logs instead of throwing, and a rename of a file to the
 * .zip extension.
 */
using System;
using System.IO;
using Alchemy.Player.UpdaterShared.Interfaces;

namespace Alchemy.Player.UpdaterShared.Util;

public static class FileHandling
{
	public static void SafeDelete(this string path, ICustomLogger logger, bool isDirectory = false)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(path)) return;

			// With isDirectory true but no such directory, a file at that path is still deleted.
			if (isDirectory && Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
			else if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		catch (Exception ex)
		{
			logger.Log($"Safe delete failed for {path}: {ex.Message}",
				Interfaces.Category.Exception, Interfaces.Priority.Low);
		}
	}

	public static void ChangeFileExtensionToZip(string filePath)
	{
		if (!File.Exists(filePath)) throw new FileNotFoundException($"File not found {filePath}. Can't change extension");

		// For example, C:\tmp\pkg.bin becomes C:\tmp\pkg.zip; an existing .zip there is
		// overwritten.
		var zipFilePath = Path.ChangeExtension(filePath, "zip");
		File.Move(filePath, zipFilePath, true);
	}
}
