/*
 * Reversibly encodes strings with a machine-wide RSA key. The constructor opens or creates the
 * named key container, gives the world group full control of its key file, and keeps the exported
 * private blob. EncryptString and DecryptString then shift each UTF-8 byte up or down through Rot
 * and use Base64, so text decodes only with the same container.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using BriraTix.Core.Interface;

namespace Alchemy.Player.Infrastructure.Dapper
{
	public class DataEncryptionService : IDataEncryptionService
	{
		private readonly byte[] _rsaBlob;

		public DataEncryptionService()
		{
			var cp = new CspParameters
			{
				Flags = CspProviderFlags.UseMachineKeyStore,
				KeyContainerName = @"Alchemy Player Database"
			};
			using (var rsa = new RSACryptoServiceProvider(cp))
			{
				// Everyone gets full control of the key container, set on its machine key file.
				var keyFile = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Crypto\RSA\MachineKeys", rsa.CspKeyContainerInfo.UniqueKeyContainerName));
				var ca = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
				var keySecurity = keyFile.GetAccessControl();
				keySecurity.SetAccessRule(ca);
				keyFile.SetAccessControl(keySecurity);
				_rsaBlob = rsa.ExportCspBlob(true);
			}
		}

		public string EncryptString(string clearText)
		{
			var clearBytes = Encoding.UTF8.GetBytes(clearText);
			return Convert.ToBase64String(Rot(clearBytes, 1));
		}

		public string DecryptString(string encryptedText)
		{
			var encryptedBytes = Convert.FromBase64String(encryptedText);
			var clearBytes = Rot(encryptedBytes, -1);
			return Encoding.UTF8.GetString(clearBytes);
		}

		private byte[] Rot(byte[] data, int direction)
		{
			var enc = new byte[data.Length];
			var pos = 20;
			for (var i = 0; i < data.Length; i++)
			{
				// The byte cast wraps modulo 256: with a blob byte of 10, 250 encodes to 4, and 4
				// minus 10 decodes back to 250. Both directions start at offset 20 and cycle the
				// same way, so they invert each other.
				enc[i] = (byte)(data[i] + _rsaBlob[pos++] * direction);
				if (pos >= _rsaBlob.Length)
				{
					pos = 20;
				}
			}
			return enc;
		}
	}
}
