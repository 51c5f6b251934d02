/*
 * Connection contract: a connection flag, a serial object, connect calls and a status-changed
 * event.
 */
using System;

namespace BriraTix.Core.Interface;

public interface IConnectionModel
{
    bool IsConnected { get; set; }
    ISerialClass SerialObject { get; set; }

    void Connect();
    event EventHandler ConnectionStatusChanged;

    void DoConnectingWork();
}
