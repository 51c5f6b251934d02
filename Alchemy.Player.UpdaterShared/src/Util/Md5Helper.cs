/*
 * Pulls an MD5 digest out of text and hashes files with MD5, giving lowercase 32-hex strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Alchemy.Player.UpdaterShared.Util;

public static class Md5Helper
{
	private static readonly Regex Md5RegexExact = new Regex("^[a-fA-F0-9]{32}$", RegexOptions.Compiled);
	private static readonly Regex Md5RegexLoose = new Regex("[a-fA-F0-9]{32}", RegexOptions.Compiled);

	public static string ExtractMd5(string md5Text)
	{
		string expectedMd5 = string.Empty;

		// Check if the string matches an MD5 hex string
		if (Md5RegexExact.IsMatch(md5Text))
		{
			expectedMd5 = md5Text.ToLowerInvariant();
		}
		else
		{
			// Fallback: try to find MD5 in the text using regex
			var match = Md5RegexLoose.Match(md5Text);
			// The loose pattern takes the first run of 32 hex characters anywhere, so a digest
			// followed by a file name works, and a longer hex run yields only its first 32.
			if (!match.Success)
				throw new FormatException("MD5 file content did not contain a valid 32-hex digest.");

			expectedMd5 = match.Value.ToLowerInvariant();
		}

		return expectedMd5;
	}
	public static string ComputeFileMd5(string filePath)
	{
		if (!File.Exists(filePath))
			throw new FileNotFoundException("File does not exist.", filePath);

		using (var md5 = MD5.Create())
		using (var stream = File.OpenRead(filePath))
		{
			byte[] hash = md5.ComputeHash(stream);
			// BitConverter gives "AB-01-..."; dropping dashes and lowering gives "ab01...", 32
			// characters for 16 bytes.
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
		}
	}

	public static bool VerifyFileMd5(string filePath, string expectedMd5)
	{
		string actualMd5 = ComputeFileMd5(filePath);
		// Case is ignored; a missing file throws FileNotFoundException rather than returning
		// false.
		return string.Equals(actualMd5, expectedMd5, StringComparison.OrdinalIgnoreCase);
	}
}
