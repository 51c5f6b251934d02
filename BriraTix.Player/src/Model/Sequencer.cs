/*
 * An ordered list of sequencer entries with a position index starting at zero; nothing here
 * advances or bounds the index.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;

namespace BriraTix.Player.Model;

public class Sequencer : ISequencer
{
    public Sequencer()
    {
        SequencerList = new List<ISequencerData>();
        SequencerIndex = 0;
    }

    public List<ISequencerData> SequencerList { get; set; }
    public int SequencerIndex { get; set; }
}
