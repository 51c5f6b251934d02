using System;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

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
			var ca = new CryptoKeyAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), CryptoKeyRights.FullControl, AccessControlType.Allow);
			cp.CryptoKeySecurity = new CryptoKeySecurity();
			cp.CryptoKeySecurity.SetAccessRule(ca);

			using (var rsa = new RSACryptoServiceProvider(cp))
			{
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
