/*
 * Carries progress as a whole-number Percent; no range is enforced here.
 */
namespace Alchemy.Player.UpdaterShared.Models;

public class ProgressModel
{
	public int Percent { get; set; }
}
