/*
 * Plain data holder for two string lists; it has no behaviour.
 */
using System.Collections.Generic;

namespace Alchemy.InstallShield.Helper
{
    public class PlayerBuildModel
    {
        public List<string> Locales { get; set; }
        public List<string> Builds { get; set; }
    }
}
