/*
 * Lists three version sources; Local, as value zero, is the enum's default.
 */
namespace Alchemy.Player.UpdaterService.Enums;

public enum UpdateVersionSource
{
    Local,
    Pending,
    Remote
}
