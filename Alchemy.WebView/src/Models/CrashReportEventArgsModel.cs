/*
 * Event data that carries a crash report as a raw byte array.
 */
using System;

namespace Alchemy.WebView.Models;

public class CrashReportEventArgsModel : EventArgs
{
    public byte[] Data { get; set; }
}
