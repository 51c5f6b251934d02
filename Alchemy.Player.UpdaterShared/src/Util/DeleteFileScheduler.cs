/*
 * Registers a file for deletion at the next Windows restart by calling MoveFileEx with no
 * destination and the delay-until-reboot flag.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Alchemy.Player.UpdaterShared.Interfaces;

namespace Alchemy.Player.UpdaterShared.Util;

public static class DeleteFileScheduler
{
	private const int MOVEFILE_DELAY_UNTIL_REBOOT = 0x4;

	[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
	private static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, int dwFlags);

	public static void ScheduleDeleteOnReboot(string filePath)
	{
		// A missing file is silently ignored.
		if (!File.Exists(filePath))
			return;

		var success = MoveFileEx(filePath, null, MOVEFILE_DELAY_UNTIL_REBOOT);
		if (!success)
		{
			// SetLastError = true on the import is what makes this code meaningful.
			var error = Marshal.GetLastWin32Error();
			throw new System.InvalidOperationException($"Failed to schedule delete for {filePath}. Win32 Error: {error}");
		}
	}
}
