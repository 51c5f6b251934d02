/*
 * An index and a list of sequencer data entries, both settable.
 */
using System.Collections.Generic;


namespace BriraTix.Core.Interface
{
    public interface ISequencer
    {
        int SequencerIndex { get; set; }
        List<ISequencerData> SequencerList { get; set; }
    }
}
