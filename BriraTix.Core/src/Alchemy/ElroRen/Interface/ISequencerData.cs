/*
 * One sequencer entry, described by name, section and type strings.
 */
using System;


namespace BriraTix.Core.Interface
{
    public interface ISequencerData
    {
        string Name { get; set; }
        string Section { get; set; }
        string Type { get; set; }
    }
}
