using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;
using PRIRETIA.ACE.DEM.OS;

namespace PRIRETIA.ACE.DEM.Foundation
{
    /// <summary>
    /// OS helpers shared by the DEM OS classes: the OS type and bitness, and the display setting
    /// changes that go through the OS.
    /// </summary>
    internal class DemShare
    {
        /// <summary>
        /// True on Longhorn (Windows 6.0) and later, where the 90 and 270 degree orientations are
        /// swapped in the DEVMODE.
        /// </summary>
        internal static readonly bool IsLHOS = (OSTypeCodeConst.OSTYPE_LH == new DemShare().GetOSType());

        /// <summary>
        /// Gets the OS type from the running OS version.
        /// </summary>
        /// <returns>W2K for NT 5.0, XP for 5.1 and 5.2, LH for 6 and later, else OTHEROS.</returns>
        internal OSTypeCodeConst GetOSType()
        {
            OperatingSystem os = Environment.OSVersion;
            if (PlatformID.Win32NT != os.Platform)
                return OSTypeCodeConst.OTHEROS;
            if (os.Version.Major >= 6)
                return OSTypeCodeConst.OSTYPE_LH;
            if (5 == os.Version.Major)
                return (0 == os.Version.Minor) ? OSTypeCodeConst.W2K : OSTypeCodeConst.OSTYPE_XP;
            return OSTypeCodeConst.OTHEROS;
        }

        /// <summary>
        /// Gets the bitness of the OS and of this process, as OSBinTypeCodeConst values.
        /// </summary>
        /// <param name="osType">Output: the OS's bitness, from the native system info.</param>
        /// <param name="appArchType">Output: the process's bitness, from the pointer size.</param>
        internal void GetOsAndBinaryType(ref int osType, ref int appArchType)
        {
            Kernel32API.SYSTEM_INFO systemInfo = new Kernel32API.SYSTEM_INFO();
            Kernel32API.GetNativeSystemInfo(ref systemInfo);
            if ((Kernel32API.PROCESSOR_ARCHITECTURE_AMD64 == systemInfo.wProcessorArchitecture) ||
                (Kernel32API.PROCESSOR_ARCHITECTURE_IA64 == systemInfo.wProcessorArchitecture))
                osType = (int)OSBinTypeCodeConst.OSBINTYPE_64BIT;
            else
                osType = (int)OSBinTypeCodeConst.OSBINTYPE_32BIT;
            appArchType = (int)((8 == IntPtr.Size) ? OSBinTypeCodeConst.OSBINTYPE_64BIT : OSBinTypeCodeConst.OSBINTYPE_32BIT);
        }

        /// <summary>
        /// Changes a display's settings: the mode is written to the registry and held, then applied.
        /// </summary>
        /// <param name="deviceName">The OS device name.</param>
        /// <param name="displayMode">The mode, with the landscape sizes and the turn in degrees.</param>
        /// <param name="purpose">A PurposeCode: DETACH_DEVICE sends size 0 and the position only.</param>
        /// <param name="noReset">true leaves the change held, for a later apply of all held changes.</param>
        /// <returns>The DISP_CHANGE code.</returns>
        internal int OSChangeDisplaySetting(string deviceName, DisplayModeInfoDataStruct displayMode, int purpose, bool noReset)
        {
            User32API.DEVMODE devMode = new User32API.DEVMODE();
            devMode.dmSize = (short)Marshal.SizeOf(devMode);
            devMode.dmPositionX = displayMode.XPos;
            devMode.dmPositionY = displayMode.YPos;
            devMode.dmFields = (int)(User32API.DEVMODE_OPTION.DM_POSITION | User32API.DEVMODE_OPTION.DM_PELSWIDTH | User32API.DEVMODE_OPTION.DM_PELSHEIGHT);

            if ((int)PurposeCode.DETACH_DEVICE != purpose)
            {
                devMode.dmPelsWidth = displayMode.XRes;
                devMode.dmPelsHeight = displayMode.YRes;
                // The same LH mapping as the readers of the mode: there the OS's 90 is 270.
                switch (displayMode.Orientation)
                {
                    case 90:
                        devMode.dmDisplayOrientation = (int)(IsLHOS ? User32API.DisplayOrientation_.ORIENTATION_270 : User32API.DisplayOrientation_.ORIENTATION_90);
                        break;
                    case 180:
                        devMode.dmDisplayOrientation = (int)User32API.DisplayOrientation_.ORIENTATION_180;
                        break;
                    case 270:
                        devMode.dmDisplayOrientation = (int)(IsLHOS ? User32API.DisplayOrientation_.ORIENTATION_90 : User32API.DisplayOrientation_.ORIENTATION_270);
                        break;
                    default:
                        devMode.dmDisplayOrientation = (int)User32API.DisplayOrientation_.ORIENTATION_0;
                        break;
                }
                // A turned display's width is the landscape height.
                if ((90 == displayMode.Orientation) || (270 == displayMode.Orientation))
                {
                    devMode.dmPelsWidth = displayMode.YRes;
                    devMode.dmPelsHeight = displayMode.XRes;
                }
                devMode.dmBitsPerPel = displayMode.ColourDepth;
                devMode.dmDisplayFrequency = displayMode.RefreshRate;
                devMode.dmDisplayFlags = displayMode.ModeFlag;
                devMode.dmFields |= (int)(User32API.DEVMODE_OPTION.DM_DISPLAYORIENTATION | User32API.DEVMODE_OPTION.DM_BITSPERPEL |
                                          User32API.DEVMODE_OPTION.DM_DISPLAYFREQUENCY | User32API.DEVMODE_OPTION.DM_DISPLAYFLAGS);
            }

            int iReturnVal = User32API.ChangeDisplaySettingsEx(deviceName, ref devMode, IntPtr.Zero,
                (int)User32API.CDS_TYPE.CDS_UPDATEREGISTRY | (int)User32API.CDS_TYPE.CDS_NORESET, IntPtr.Zero);
            if (((int)User32API.DISP_CHANGE.SUCCESSFUL == iReturnVal) && !noReset)
                iReturnVal = User32API.ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero);
            return iReturnVal;
        }

        /// <summary>
        /// Below LH: whether an attached display lists a mode of another orientation than its
        /// current one.
        /// </summary>
        internal bool IsGDIRotationSupport()
        {
            foreach (User32API.DISPLAY_DEVICE d in GetDisplayDevices())
            {
                if (0 == (d.StateFlags & (int)User32API.DisplayDeviceFlags_.DISPLAY_DEVICE_ATTACHED_TO_DESKTOP))
                    continue;
                User32API.DEVMODE currentMode = new User32API.DEVMODE();
                currentMode.dmSize = (short)Marshal.SizeOf(currentMode);
                User32API.EnumDisplaySettings(d.DeviceName, User32API.ENUM_CURRENT_SETTINGS, ref currentMode);
                User32API.DEVMODE devMode = currentMode;
                for (int iMode = 0; User32API.EnumDisplaySettingsEx(d.DeviceName, iMode, ref devMode, (int)User32API.EnumDisplaySettingFlags_.EDS_ROTATEDMODE_REGISTRY) > 0; iMode++)
                {
                    if (devMode.dmDisplayOrientation != currentMode.dmDisplayOrientation)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks every display device for each of its modes, rotated ones included, so the OS
        /// builds its mode lists.
        /// </summary>
        internal void EnumAllOSMode()
        {
            foreach (User32API.DISPLAY_DEVICE d in GetDisplayDevices())
            {
                User32API.DEVMODE devMode = new User32API.DEVMODE();
                devMode.dmSize = (short)Marshal.SizeOf(devMode);
                for (int iMode = 0; User32API.EnumDisplaySettingsEx(d.DeviceName, iMode, ref devMode, (int)User32API.EnumDisplaySettingFlags_.EDS_ROTATEDMODE_REGISTRY) > 0; iMode++)
                {
                }
            }
        }

        /// <summary>
        /// Clears the registry mode (size 0) of every display device that is not attached but
        /// still has one, then applies the changes together.
        /// </summary>
        internal void CleanAllFailedAttachedDevices()
        {
            foreach (User32API.DISPLAY_DEVICE d in GetDisplayDevices())
            {
                if (0 != (d.StateFlags & (int)User32API.DisplayDeviceFlags_.DISPLAY_DEVICE_ATTACHED_TO_DESKTOP))
                    continue;
                User32API.DEVMODE registryMode = new User32API.DEVMODE();
                registryMode.dmSize = (short)Marshal.SizeOf(registryMode);
                if ((User32API.EnumDisplaySettings(d.DeviceName, User32API.ENUM_REGISTRY_SETTINGS, ref registryMode) > 0) &&
                    (registryMode.dmPelsWidth > 0))
                    this.OSChangeDisplaySetting(d.DeviceName, new DisplayModeInfoDataStruct(), (int)PurposeCode.DETACH_DEVICE, true);
            }
            User32API.ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero);
        }

        /// <summary>
        /// The display devices the OS enumerates, in order.
        /// </summary>
        private List<User32API.DISPLAY_DEVICE> GetDisplayDevices()
        {
            List<User32API.DISPLAY_DEVICE> devices = new List<User32API.DISPLAY_DEVICE>();
            User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();
            d.cb = Marshal.SizeOf(d);
            for (int iDevNum = 0; User32API.EnumDisplayDevices(null, iDevNum, ref d, 0); iDevNum++)
                devices.Add(d);
            return devices;
        }
    }
}
