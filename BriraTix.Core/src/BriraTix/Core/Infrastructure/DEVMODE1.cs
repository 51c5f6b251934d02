/*
 * Managed mirror of the Win32 DEVMODE structure, used for marshaling to display-settings calls.
 * The fields are marshaled in declaration order, so reordering, adding or resizing any field
 * shifts every later offset and breaks the native call.
 */
using System.Runtime.InteropServices;

namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Device mode structure used with the Windows display settings API.
/// </summary>
public struct DEVMODE1
{
    /// <summary>
    /// With no CharSet given, marshaling uses Ansi, so each of these strings fills a fixed 32-byte
    /// buffer and longer text is cut off.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string dmDeviceName;
    public short dmSpecVersion;
    public short dmDriverVersion;
    /// <summary>
    /// By Win32 convention this is set to the marshaled size of the struct before the call.
    /// </summary>
    public short dmSize;
    public short dmDriverExtra;
    public int dmFields;
    public short dmOrientation;
    public short dmPaperSize;
    public short dmPaperLength;
    public short dmPaperWidth;
    public short dmScale;
    public short dmCopies;
    public short dmDefaultSource;
    public short dmPrintQuality;
    public short dmColor;
    public short dmDuplex;
    public short dmYResolution;
    public short dmTTOption;
    public short dmCollate;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string dmFormName;
    public short dmLogPixels;
    public short dmBitsPerPel;
    /// <summary>
    /// Display resolution in pixels, e.g. 1920 by 1080.
    /// </summary>
    public int dmPelsWidth;
    public int dmPelsHeight;
    public int dmDisplayFlags;
    public int dmDisplayFrequency;
    public int dmICMMethod;
    public int dmICMIntent;
    public int dmMediaType;
    public int dmDitherType;
    public int dmReserved1;
    public int dmReserved2;
    public int dmPanningWidth;
    public int dmPanningHeight;
}
