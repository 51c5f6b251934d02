/*
 * One sequencer entry holding a name, a type and a section, set by the constructor but writable
 * afterward.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Player.Model;
public class SequencerData : ISequencerData
{
    public SequencerData(string name, string type, string section)
    {
        Name = name;
        Type = type;
        Section = section;
    }

    public string Name { get; set; }
    public string Type { get; set; }
    public string Section { get; set; }
}
