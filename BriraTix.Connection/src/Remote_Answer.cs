/*
 * Holds one remote's ID, answer and battery reading as settable strings with no logic.
 */
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Connection
{
    public class Remote_Answer : IRemote_Answer
    {
        public string RemoteID { get; set; }

        public string RemoteAnswer { get; set; }

        public string RemoteBattery { get; set; }
    }
}
