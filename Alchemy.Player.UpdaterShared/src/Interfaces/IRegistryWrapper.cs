/*
 * Contract for writing and reading named registry values under a key path.
 */
namespace Alchemy.Player.UpdaterShared.Interfaces;

public interface IRegistryWrapper
{
	void SetValue(string keyName, string valueName, object value);
	object GetValue(string keyName, string valueName, object defaultValue);
}
