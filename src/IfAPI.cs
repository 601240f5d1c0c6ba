using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

/// <summary>Prototypes for class Gdi32API</summary>
public sealed class Gdi32API
{

    /// <summary>
    /// Layout matches the Win32 SIZE struct that GetTextExtentPoint32 fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SIZE
    {
       internal int cx ;
       internal int cy ;
    }
    
    /// <summary> Contains information about a display device.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]  public struct _DISPLAY_DEVICEA
    {
       internal int cb;
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
       internal string   DeviceName;
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
       internal string   DeviceString;
       internal int   StateFlags;
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
       internal string   DeviceID;
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
       internal string   DeviceKey;
    }

    // Bits per pixel.

    public const int BITSPIXEL = 12;


    [DllImport("gdi32.dll")]
    internal static extern bool DeleteDC(
        IntPtr hDC // handle to DC
        );

    [DllImport("gdi32.dll")]
    internal static extern int GetDeviceCaps(
        IntPtr hDC,    // handle to DC
        int mode // item to return
        );

    /// <summary>
    /// lpInitData is passed by ref, so a DEVMODE has to be supplied even when the default settings
    /// are wanted.
    /// </summary>
    [DllImport("gdi32.dll")]
    internal static extern IntPtr CreateDC(
        string lpszDriver,  // PSTR to driver name
        string lpszDevice,  // PSTR to device name
        string lpszOutput,  // PSTR to output name
        ref /* SHARED WITH ACE */ User32API.DEVMODE lpInitData  // PDEVMODE to device-initialization data 
        );

    [DllImport("gdi32.dll")]
    internal static extern bool TextOut(
        IntPtr hDC,       // handle to device context
        int nXStart,       // x-coordinate of starting position
        int nYStart,       // y-coordinate of starting position
        string lpString,    // character array
        int dbString        // number of characters
        );

    [DllImport("gdi32.dll")]
    internal static extern IntPtr CreateCompatibleDC(
        IntPtr hDC // handle of device context 
        );

    [DllImport("gdi32.dll")]
    internal static extern IntPtr CreateCompatibleBitmap(
        IntPtr hDC, // handle of device context
        int nWidth, // width of bitmap, in pixels
        int nHeight // height of bitmap, in pixels
        );

    [DllImport("gdi32.dll")]
    internal static extern IntPtr SelectObject(
        IntPtr hDC, // handle to device context
        IntPtr hgdiobj // handle to object
        );

    [DllImport("gdi32.dll")]
    internal static extern IntPtr DeleteObject(IntPtr hObject);

    /// <summary>
    /// dwRop is a raster operation code that decides how source and destination pixels combine.
    /// </summary>
    [DllImport("gdi32.dll")]
    internal static extern bool StretchBlt(
        IntPtr hdcDest,
        int nXOriginDest,
        int nYOriginDest,
        int nWidthDest,
        int nHeightDest,
        IntPtr hdcSrc,
        int nXOriginSrc,
        int nYOriginSrc,
        int nWidthSrc,
        int nHeightSrc,
        int dwRop
        );

    [DllImport("gdi32.dll")]
    internal static extern int SetBkMode(
        IntPtr hdc,	  // handle of device context
	    int iBkMode	  // background mode
    );

    [DllImport("gdi32.dll")]
    internal static extern bool GetTextExtentPoint32(
        IntPtr hdc, 
        string lpString, 
        int cbString, 
        ref SIZE lpSize);

    /// <summary>
    /// Returns a font handle; it must be selected into a DC to be used and freed with DeleteObject.
    /// </summary>
    [DllImport("gdi32.dll")]
    internal static extern IntPtr CreateFont(
        int nHeight,
        int nWidth,
        int nEscapement,
        int nOrientation,
        int fnWeight,
        int fdwItalic,
        int fdwUnderLine,
        int fdwStrikeOut,
        int fdwCharSet,
        int fdwOutputPrecision,
        int fdwClipPrecision,
        int fdwQualit,
        int fdwPitchAndFamily,
        string lpszFace
    );

    [DllImport("gdi32.dll")]
    internal static extern int GetTextColor(
        IntPtr hdc
    );

    [DllImport("gdi32.dll")]
    internal static extern int SetTextColor(
        IntPtr hdc,
        int crColor
    );
} // class Gdi32API
