using System;
using System.Runtime.InteropServices;

/// <summary>Prototypes for class User32API</summary>
public sealed class User32API
{
    /// <summary>
    /// The display form of the Win32 DEVMODE. Only the display fields are read; the others keep
    /// the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]  public struct DEVMODE
    {
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
       internal string dmDeviceName;
       internal short dmSpecVersion;
       internal short dmDriverVersion;
       internal short dmSize;
       internal short dmDriverExtra;
       internal int dmFields;
       internal int dmPositionX;
       internal int dmPositionY;
       internal int dmDisplayOrientation;
       internal int dmDisplayFixedOutput;
       internal short dmColor;
       internal short dmDuplex;
       internal short dmYResolution;
       internal short dmTTOption;
       internal short dmCollate;
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
       internal string dmFormName;
       internal short dmLogPixels;
       internal int dmBitsPerPel;
       internal int dmPelsWidth;
       internal int dmPelsHeight;
       internal int dmDisplayFlags;
       internal int dmDisplayFrequency;
       internal int dmICMMethod;
       internal int dmICMIntent;
       internal int dmMediaType;
       internal int dmDitherType;
       internal int dmReserved1;
       internal int dmReserved2;
       internal int dmPanningWidth;
       internal int dmPanningHeight;
    }

    /// <summary> Contains information about a display device.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]  public struct DISPLAY_DEVICE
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

    public const int SM_REMOTESESSION = 0x1000;
    public const int DISPLAY_DEVICE_PRIMARY_DEVICE = 4;
    public const int ENUM_CURRENT_SETTINGS = -1;
    public const int ENUM_REGISTRY_SETTINGS = -2;
    public const int CDS_SET_PRIMARY = 0x10;

    public enum EnumDisplaySettingsModeType_
    {
        ENUM_CURRENT_SETTINGS = -1,
        ENUM_REGISTRY_SETTINGS = -2,
    }

    public enum DisplayDeviceFlags_
    {
        DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 1,
    }

    /// <summary>dmDisplayOrientation values (DMDO_*).</summary>
    public enum DisplayOrientation_
    {
        ORIENTATION_0 = 0,
        ORIENTATION_90 = 1,
        ORIENTATION_180 = 2,
        ORIENTATION_270 = 3,
    }

    /// <summary>The same dmDisplayOrientation values, named by the screen's shape.</summary>
    public enum DISPLAY_ORIENTATION
    {
        LANDSCAPE = 0,
        PORTRAIT = 1,
        LANDSCAPE_FLIPPED = 2,
        PORTRAIT_FLIPPED = 3,
    }

    public enum EnumDisplaySettingFlags_
    {
        /// <summary>Lists the modes of every orientation, not only the current one (EDS_ROTATEDMODE).</summary>
        EDS_ROTATEDMODE_REGISTRY = 4,
    }

    public enum DISP_CHANGE
    {
        SUCCESSFUL = 0,
        FAILED = -1,
    }

    /// <summary>dmFields bits, and DM_INTERLACED for dmDisplayFlags.</summary>
    public enum DEVMODE_OPTION
    {
        DM_INTERLACED = 0x2,
        DM_POSITION = 0x20,
        DM_DISPLAYORIENTATION = 0x80,
        DM_BITSPERPEL = 0x40000,
        DM_PELSWIDTH = 0x80000,
        DM_PELSHEIGHT = 0x100000,
        DM_DISPLAYFLAGS = 0x200000,
        DM_DISPLAYFREQUENCY = 0x400000,
    }

    public enum CDS_TYPE
    {
        CDS_UPDATEREGISTRY = 0x1,
        CDS_NORESET = 0x10000000,
    }

    [DllImport("user32.dll")]
    internal static extern bool EnumDisplayDevices(
        string lpDevice,     // device name, null for the display devices
        int iDevNum,         // index of the device to return
        ref DISPLAY_DEVICE lpDisplayDevice,
        int dwFlags
        );

    [DllImport("user32.dll")]
    internal static extern int EnumDisplaySettings(
        string lpszDeviceName,
        int iModeNum,        // mode index, ENUM_CURRENT_SETTINGS or ENUM_REGISTRY_SETTINGS
        ref DEVMODE lpDevMode
        );

    [DllImport("user32.dll")]
    internal static extern int EnumDisplaySettingsEx(
        string lpszDeviceName,
        int iModeNum,
        ref DEVMODE lpDevMode,
        int dwFlags          // EnumDisplaySettingFlags_
        );

    [DllImport("user32.dll")]
    internal static extern int ChangeDisplaySettingsEx(
        string lpszDeviceName,
        ref DEVMODE lpDevMode,
        IntPtr hwnd,
        int dwflags,         // CDS_TYPE and CDS_SET_PRIMARY
        IntPtr lParam
        );

    /// <summary>
    /// With a null device and no DEVMODE this applies the changes held by CDS_NORESET.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern int ChangeDisplaySettingsEx(
        string lpszDeviceName,
        IntPtr lpDevMode,
        IntPtr hwnd,
        int dwflags,
        IntPtr lParam
        );

    [DllImport("user32.dll")]
    internal static extern int GetSystemMetrics(
        int nIndex
        );
} // class User32API
