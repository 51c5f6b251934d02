/*
 * Implements IRegistryWrapper over the static Microsoft.Win32.Registry methods, which take a full
 * key path starting with a root name such as HKEY_LOCAL_MACHINE. Both methods check their
 * arguments, then turn any registry failure into an InvalidOperationException that keeps the
 * original as its inner exception.
 */
using System;
using Alchemy.Player.UpdaterShared.Interfaces;
using Microsoft.Win32;

namespace Alchemy.Player.UpdaterShared.Models
{
	public class RegistryWrapper : IRegistryWrapper
	{
		public void SetValue(string keyName, string valueName, object value)
		{
			// Validation sits outside the try, so a blank name or null value surfaces as
			// ArgumentException, not wrapped.
			if (string.IsNullOrWhiteSpace(keyName) || string.IsNullOrWhiteSpace(valueName) || value == null)
				throw new ArgumentException("Registry keyName, valueName, and value must be provided.");

			try
			{
				Registry.SetValue(keyName, valueName, value);
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new InvalidOperationException("Access denied writing to registry key: " + keyName, ex);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException($"Failed to set registry value: {keyName}\\{valueName}\\{value}", ex);
			}
		}

		public object GetValue(string keyName, string valueName, object defaultValue)
		{
			if (string.IsNullOrWhiteSpace(keyName) || string.IsNullOrWhiteSpace(valueName))
				throw new ArgumentException("Registry keyName and valueName must be provided.");

			try
			{
				// A missing value name yields defaultValue, while a missing key yields null.
				return Registry.GetValue(keyName, valueName, defaultValue);
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new InvalidOperationException("Access denied reading registry key: " + keyName, ex);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("Failed to read registry value: " + keyName + "\\" + valueName, ex);
			}
		}
	}
}
