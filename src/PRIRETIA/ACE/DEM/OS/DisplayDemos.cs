using System.Management;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Globalization;
using Microsoft.Win32;

using PRIRETIA.ACE.DEM.Foundation;
using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;

namespace PRIRETIA.ACE.DEM.OS
{
    #region CLASS OSInfo_0602 Implements the IDEMOSInfo_0602 Interface

    /// <summary>
    /// Implements both interfaces; every public member here answers from the live OS or the shared
    /// DemShare helper, and only the computer name is cached in _OSInfoData.
    /// </summary>
    public class OSInfo_0602 : IDEMOSInfo_0602, IDEMI
    {
        /// <summary>
        /// Filled by the private Get*Info helpers and copied out by GetOSInfo, so it holds whatever
        /// the last call left in it.
        /// </summary>
        private OSInfoDataStruct _OSInfoData = new OSInfoDataStruct();

        private static readonly string Software_Name = "software";
        /// <summary>
        /// Used as a lowercase literal because IsRestrictedUser lowercases the key path before
        /// comparing and replacing against it.
        /// </summary>
        private static readonly string Software_Wow6432Node_Name = @"software\wow6432node";

        #region CONSTRUCTOR

        /// <summary>
        /// Constructor for the <code>OSInfo_0602</code>.
        /// </summary>
        public OSInfo_0602()
        {
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Gets the OS Infomation
        /// </summary>
        /// <returns>0 if the OS info can be read, negative value if the Info cannot be read.</returns>
        public int GetOSInfo(ref OSInfoDataStruct osInfoData)
        {
            // Success unless a helper throws; the catch rethrows, so OSINFO_ERROR is never
            // actually returned to a caller.
            int result = (int)OSInfoTypeCodeConst.OSINFO_SUCCESS;
            try
            {
                GetCPUInfo();
                GetOperatingSystemInfo();
                GetPageFileInfo();
                GetComputerInfo();

                // Assigned only after all four helpers run, so on an exception the caller's struct
                // is left untouched.
                osInfoData = _OSInfoData;
            }
            catch (Exception ex)
            {
                result = (int)OSInfoTypeCodeConst.OSINFO_ERROR;
                // Rethrowing as a plain Exception keeps only the message; the original type and
                // stack trace are dropped.
                throw new System.Exception(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// To Check whether the user is Restricted or Non-Restricted user.
        /// </summary>
        /// <returns>true if restricted user else false.</returns>
        public bool IsRestrictedUser()
        {
            // The result comes from a write probe: a user who can create a key under HKLM and
            // write a value there counts as not restricted.
            bool result = false;
            try
            {
                RegistryKey localKey = Registry.LocalMachine;

                string priretiaTechyStringReg = @"Software\PRIRETIA Technologies";

                // An 8-byte IntPtr means a 64-bit process, which gets its own registry view rather
                // than the 32-bit redirected one.
                int OSPointerSizeInBytes = IntPtr.Size;
                if (OSPointerSizeInBytes == 8)
                {
                    // The path is lowercased so the Contains and Replace checks below match
                    // regardless of the casing in the literal.
                    priretiaTechyStringReg = priretiaTechyStringReg.ToLower(CultureInfo.InvariantCulture);
                    if (!priretiaTechyStringReg.Contains(Software_Wow6432Node_Name))//do not replace if its already having wow
                    {
                        // Example: "software\priretia technologies" becomes
                        // "software\wow6432node\priretia technologies", the same location a 32-bit
                        // process would reach.
                        priretiaTechyStringReg = priretiaTechyStringReg.Replace(Software_Name.ToLower(CultureInfo.InvariantCulture),Software_Wow6432Node_Name.ToLower(CultureInfo.InvariantCulture));
                    }
                }

                // CreateSubKey opens the key if it exists and creates it otherwise, so repeated
                // calls are harmless.
                localKey = localKey.CreateSubKey(priretiaTechyStringReg);

                localKey.SetValue("restricteduser", "0");
                localKey.Close();
            }
            catch (Exception)
            {
                // Any failure counts as restricted, not only access denied.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Reboot is not supported.
        /// </summary>
        /// <returns>Always false</returns>
        public bool RebootSystem()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Get Config Information of Selected Service
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <param name="ServiceStartMode">Output: the start mode of the service.</param>
        /// <returns>0 if info can be read, else -1</returns>
        public int GetServiceStartMode(string serviceName, ref string ServiceStartMode)
        {

            // Starts as an error, so a failure to open the manager or the service, or a failed
            // query, returns -1 without throwing.
            int result = (int)OSInfoTypeCodeConst.OSINFO_ERROR;

            try
            {
                IntPtr hSCM = AdvApi32.OpenSCManager(null, null, (uint)AdvApi32.SCM_ACCESS.SC_MANAGER_CONNECT);
                if (IntPtr.Zero != hSCM)
                {
                    IntPtr hService = AdvApi32.OpenService(hSCM, serviceName, (uint)AdvApi32.SERVICE_ACCESS.SERVICE_QUERY_CONFIG);
                    if (IntPtr.Zero != hService)
                    {
                        // The buffer has a fixed size; if the service config does not fit,
                        // QueryServiceConfig fails and bytesNeeded is not used for a retry.
                        IntPtr dataBuf = Marshal.AllocHGlobal((int)AdvApi32.MemoryOperationType_.MEMORY_ALLOC_SIZE);
                        uint bytesNeeded = 0;

                        bool retVal = AdvApi32.QueryServiceConfig(hService, dataBuf, (uint)AdvApi32.MemoryOperationType_.MEMORY_ALLOC_SIZE, out bytesNeeded);
                        if (retVal)
                        {
                            AdvApi32.QUERY_SERVICE_CONFIG lpServiceConfigPtr = new AdvApi32.QUERY_SERVICE_CONFIG();
                            // The struct is copied out before the buffer is freed, because the
                            // marshaled string fields point into that buffer.
                            Marshal.PtrToStructure(dataBuf, lpServiceConfigPtr);

                            // A start type outside these five leaves ServiceStartMode unchanged
                            // but still reports success.
                            switch (lpServiceConfigPtr.dwStartType)
                            {
                                case (uint)AdvApi32.SERVICE_START.SERVICE_AUTO_START:
                                    ServiceStartMode = "Automatic";
                                    break;
                                case (uint)AdvApi32.SERVICE_START.SERVICE_BOOT_START:
                                    ServiceStartMode = "Boot";
                                    break;
                                case (uint)AdvApi32.SERVICE_START.SERVICE_DEMAND_START:
                                    ServiceStartMode = "Manual";
                                    break;
                                case (uint)AdvApi32.SERVICE_START.SERVICE_DISABLED:
                                    ServiceStartMode = "Disable";
                                    break;
                                case (uint)AdvApi32.SERVICE_START.SERVICE_SYSTEM_START:
                                    ServiceStartMode = "System";
                                    break;
                            }
                            result = (int)OSInfoTypeCodeConst.OSINFO_SUCCESS;
                        }
                        Marshal.FreeHGlobal(dataBuf);

                        //Release the Service and Service Control Manager handles.
                        AdvApi32.CloseServiceHandle(hService);
                    }
                    // The manager handle is closed only after the service handle, since the
                    // service was opened through it.
                    AdvApi32.CloseServiceHandle(hSCM);
                }
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Change the start mode of the Selected Service
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <param name="ServiceStartMode">The new start mode of the service.</param>
        /// <returns>0 if the start mode is set, else -1</returns>
        public int ChangeServiceStartMode(string serviceName, string ServiceStartMode)
        {
            int result = (int)OSInfoTypeCodeConst.OSINFO_ERROR;

            try
            {
                // MAP the values with our enum
                AdvApi32.SERVICE_START serviceStartMode = AdvApi32.SERVICE_START.SERVICE_AUTO_START;
                // The comparisons are exact and case-sensitive, and these names match the strings
                // GetServiceStartMode returns, so its output can be passed back in. A null mode
                // throws NullReferenceException.
                if (ServiceStartMode.Equals("Automatic"))
                {
                    serviceStartMode = AdvApi32.SERVICE_START.SERVICE_AUTO_START;

                }
                else if (ServiceStartMode.Equals("Boot"))
                {
                    serviceStartMode = AdvApi32.SERVICE_START.SERVICE_BOOT_START;
                }
                else if (ServiceStartMode.Equals("Manual"))
                {
                    serviceStartMode = AdvApi32.SERVICE_START.SERVICE_DEMAND_START;
                }
                else if (ServiceStartMode.Equals("Disable"))
                {
                    serviceStartMode = AdvApi32.SERVICE_START.SERVICE_DISABLED;
                }
                else if (ServiceStartMode.Equals("System"))
                {
                    serviceStartMode = AdvApi32.SERVICE_START.SERVICE_SYSTEM_START;
                }
                else
                { // Invalid Service Start Mode
                    // An unknown mode throws before any handle is opened, so nothing has to be
                    // released.
                    throw new System.Runtime.InteropServices.ExternalException("Invalid service start mode");
                }

                IntPtr hSCM = AdvApi32.OpenSCManager(null, null, (uint)AdvApi32.SCM_ACCESS.SC_MANAGER_CONNECT);
                if (IntPtr.Zero != hSCM)
                {
                    // Query access is requested as well as change access because the current mode
                    // is read first.
                    IntPtr hService = AdvApi32.OpenService(hSCM, serviceName, (uint)AdvApi32.SERVICE_ACCESS.SERVICE_QUERY_CONFIG | (uint)AdvApi32.SERVICE_ACCESS.SERVICE_CHANGE_CONFIG);
                    if (IntPtr.Zero != hService)
                    {

                        // GET THE PRESENT MODE
                        IntPtr dataBuf = Marshal.AllocHGlobal((int)AdvApi32.MemoryOperationType_.MEMORY_ALLOC_SIZE);
                        uint bytesNeeded = 0;

                        bool retVal = AdvApi32.QueryServiceConfig(hService, dataBuf, (uint)AdvApi32.MemoryOperationType_.MEMORY_ALLOC_SIZE, out bytesNeeded);
                        if (retVal)
                        {
                            AdvApi32.QUERY_SERVICE_CONFIG lpServiceConfigPtr = new AdvApi32.QUERY_SERVICE_CONFIG();
                            Marshal.PtrToStructure(dataBuf, lpServiceConfigPtr);

                            // Change the driver mode, only if required
                            if (lpServiceConfigPtr.dwStartType == (uint)serviceStartMode)
                            {
                                result = (int)OSInfoTypeCodeConst.OSINFO_SUCCESS;
                            }
                            else
                            {
                                // uint.MaxValue stands for SERVICE_NO_CHANGE and the nulls mean
                                // "leave unchanged", so only the start type is altered.
                                retVal = AdvApi32.ChangeServiceConfig(hService, uint.MaxValue, (uint)serviceStartMode,
                                    uint.MaxValue, null, null, System.IntPtr.Zero, null, null, null, null);
                                if (retVal == true)
                                {
                                    result = (int)OSInfoTypeCodeConst.OSINFO_SUCCESS;
                                }
                            }
                        }
                        Marshal.FreeHGlobal(dataBuf);

                        // Release the Service and Service Control Manager handles.
                        AdvApi32.CloseServiceHandle(hService);
                    }
                    AdvApi32.CloseServiceHandle(hSCM);
                }
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            return result;
        }

        public void GetWMISupport(ref bool isWMISupport)
        {
            isWMISupport = true;
        }

        /// <summary>
        /// Check if OS is Below Windows XP
        /// </summary>
        /// <returns>True if OS is Below Windows XP</returns>
        public bool IsOSTypeBelowXP()
        {
            DemShare demShare = new DemShare();

            // The comparison relies on OSTypeCodeConst values rising with newer OS versions.
            if (OSTypeCodeConst.OSTYPE_XP <= demShare.GetOSType())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if OS is Longhorn or greater
        /// </summary>
        /// <returns>True if OS is Longhorn or greater</returns>
        public bool IsOSTypeLHOrAbove()
        {
            DemShare demShare = new DemShare();
            if (OSTypeCodeConst.OSTYPE_LH > demShare.GetOSType())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if OS is 64 bit and ACE is 32 bit
        /// </summary>
        /// <returns>True if OS is 64 bit and ACE is 32 bit, False otherwise</returns>
        public bool IsOS64AndACE32()
        {
            bool is32Bit = false;

            DemShare demshare = new DemShare();
            int osType = 0;
            int appArchType = 0;

            demshare.GetOsAndBinaryType(ref osType, ref appArchType);
            // True only when a 32-bit binary runs on a 64-bit OS, which is the case where registry
            // and file redirection apply.
            if (((int)OSBinTypeCodeConst.OSBINTYPE_64BIT == osType)
                &&
                ((int)OSBinTypeCodeConst.OSBINTYPE_32BIT == appArchType))
            {
                is32Bit = true;
            }

            return is32Bit;
        }

        /// <summary>
        /// Check if remote desktop session was started
        /// </summary>
        /// <returns>True if remote desktop session was started, False otherwise</returns>
        public bool IsRemoteSession()
        {
            bool isRemoteSession = false;

            try
            {
                // A nonzero SM_REMOTESESSION means the process is running in a Remote Desktop
                // session.
                if (User32API.GetSystemMetrics(User32API.SM_REMOTESESSION) > 0)
                { 
                    isRemoteSession = true;
                }
            }
            catch
            {
                // If the metric call fails, the session is treated as local.
                isRemoteSession = false;
            }

            return isRemoteSession;
        }

        /// <summary>
        /// Gets the OS type.
        /// </summary>
        /// <returns>The OS type.</returns>
        public OSTypeCodeConst GetOSType()
        {
            DemShare demShare = new DemShare();
            return demShare.GetOSType();
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Get CPU Information
        /// </summary>
        private void GetCPUInfo()
        {
        }

        /// <summary>
        /// Get OS Information
        /// </summary>
        private void GetOperatingSystemInfo()
        {
        }

        /// <summary>
        /// Get Page file Information
        /// </summary>
        private void GetPageFileInfo()
        {
        }

        /// <summary>
        /// Get Computer Information
        /// </summary>
        private void GetComputerInfo()
        {
            _OSInfoData.ComputerName = System.Environment.MachineName;
        }
        #endregion
    }
    #endregion
}
namespace PRIRETIA.ACE.DEM.OS
{
    #region CLASS OSModeInfo_0602 Implements the IDEMModeInfo_0602 Interface

    public class OSModeInfo_0602 : IDEMOSModeInfo_0602, IDEMI
    {
        private OSAdapterInfo_0602 AdapterInformation;

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor for the <code>OSModeInfo_0602</code>.
        /// </summary>
        public OSModeInfo_0602(OSAdapterInfo_0602 adapterInformationInput)
        {
            AdapterInformation = adapterInformationInput;
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// Gets if GDI Rotation is supported.
        /// </summary>
        /// <param name="demAdapterIndex"> The Adapter Index </param>
        /// <returns>True if GDI rotation is supported \n False if not supported</returns>
        public bool IsGDIRotationSupported(int demAdapterIndex)
        {
            bool result = false;

            try
            {
                DemShare demShare = new DemShare();
                OSInfo_0602 OSInfoObj = new OSInfo_0602();


                // An invalid index or an OS below XP returns false without asking further.
                if ((true == OSInfoObj.IsOSTypeBelowXP()) ||
                    (0 > demAdapterIndex || demAdapterIndex >= AdapterInformation.GetAdapterCount()))
                { // The GDI mode switch is currently not supported OS type is less than Windows XP
                    result = false;
                }

                // On Longhorn and later rotation is always reported as supported; earlier systems
                // ask DemShare.
                else if (OSTypeCodeConst.OSTYPE_LH <= demShare.GetOSType())
                {
                    result = true; /*Rotation support is exclusively present in LH onwards*/
                }
                else
                {
                    result = demShare.IsGDIRotationSupport();
                }

            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Gets the current Mode Information of the adapter.
        /// </summary>
        /// <param name="demAdapterIndex">The DEM adapter index.</param>
        /// <param name="osModeInfo">Output: Contains the Mode information.</param>
        /// <returns>0 if the Mode Information can be read, else negative value.</returns>
        public int GetOSModeInfo(int demAdapterIndex, ref /* SHARED WITH ACE */ DisplayModeInfoDataStruct osModeInfo)
        {
            int result = (int)OSModeTypeCodeConst.OSMODE_SUCCESS;

            // Check valid adapter
            if ((0 > demAdapterIndex) || (demAdapterIndex >= AdapterInformation.GetAdapterCount()))
            { // Invalid parameter
                return (int)OSModeTypeCodeConst.OSMODE_ERROR;
            }

            try
            {
                // Expected adapter device name
                string expectedDeviceName = AdapterInformation.GetDeviceName(demAdapterIndex);

                uint index = 0;

                User32API.DEVMODE devMode = new User32API.DEVMODE();
                User32API.DISPLAY_DEVICE DisplayDevice = new User32API.DISPLAY_DEVICE();

                DisplayDevice.cb = Marshal.SizeOf(DisplayDevice);
                // Enumerate display devices to find display which matches given adapter
                while (User32API.EnumDisplayDevices(null, (int)index, ref DisplayDevice, 0) != false)
                {
                    if (true == DisplayDevice.DeviceName.Equals(expectedDeviceName))
                    {
                        // dmSize must be set before EnumDisplaySettings, which uses it to know
                        // which DEVMODE version is being passed.
                        devMode.dmSize = (short)Marshal.SizeOf(devMode);

                        // A display that is not on the desktop has no current mode, so the mode
                        // saved in the registry is read instead.
                        if ((DisplayDevice.StateFlags & (int)User32API.DisplayDeviceFlags_.DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) >= 1)
                        {
                            User32API.EnumDisplaySettings(expectedDeviceName, (int)User32API.EnumDisplaySettingsModeType_.ENUM_CURRENT_SETTINGS, ref devMode);
                        }
                        else
                        {
                            User32API.EnumDisplaySettings(expectedDeviceName, (int)User32API.EnumDisplaySettingsModeType_.ENUM_REGISTRY_SETTINGS, ref devMode);
                        }

                        // Guard against misbehaving adapter/driver which responds with W=H=0
                        if (100 > devMode.dmPelsWidth)
                        {
                            GetDefaultMode(expectedDeviceName, ref osModeInfo);
                            break;
                        }

                        osModeInfo.XPos = devMode.dmPositionX;
                        osModeInfo.YPos = devMode.dmPositionY;

                        switch (devMode.dmDisplayOrientation)
                        {
                            // On LH, the OS's 90 is reported as 270 and its 270 as 90, so the
                            // rotation direction is flipped there.
                            case (int)User32API.DisplayOrientation_.ORIENTATION_90:
                                if (true == DemShare.IsLHOS)
                                {
                                    osModeInfo.Orientation = 270;
                                }
                                else
                                {
                                    osModeInfo.Orientation = 90;
                                }
                                // Swap
                                osModeInfo.XRes = devMode.dmPelsHeight;
                                osModeInfo.YRes = devMode.dmPelsWidth;
                                break;
                            case (int)User32API.DisplayOrientation_.ORIENTATION_180:
                                osModeInfo.Orientation = 180;
                                // No swap
                                osModeInfo.XRes = devMode.dmPelsWidth;
                                osModeInfo.YRes = devMode.dmPelsHeight;
                                break;
                            case (int)User32API.DisplayOrientation_.ORIENTATION_270:
                                if (true == DemShare.IsLHOS)
                                {
                                    osModeInfo.Orientation = 90;
                                }
                                else
                                {
                                    osModeInfo.Orientation = 270;
                                }
                                // Swap
                                osModeInfo.XRes = devMode.dmPelsHeight;
                                osModeInfo.YRes = devMode.dmPelsWidth;
                                break;
                            case (int)User32API.DisplayOrientation_.ORIENTATION_0:
                            default:
                                osModeInfo.Orientation = 0;
                                // No Swap
                                osModeInfo.XRes = devMode.dmPelsWidth;
                                osModeInfo.YRes = devMode.dmPelsHeight;
                                break;
                        }
                        osModeInfo.RefreshRate = devMode.dmDisplayFrequency;
                        osModeInfo.ColourDepth = devMode.dmBitsPerPel;
                        // Display flags are passed through only on LH; on earlier systems ModeFlag
                        // is always 0.
                        osModeInfo.ModeFlag = ((DemShare.IsLHOS == true) ? devMode.dmDisplayFlags : 0);
                        break;
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Gets the default mode of a given display device. 640x480x8@60hz
        /// </summary>
        /// <param name="deviceName">The display device</param>
        /// <param name="ModeInfo">The OS Mode Info</param>
        private void GetDefaultMode(string deviceName, ref /* SHARED WITH ACE */ DisplayModeInfoDataStruct ModeInfo)
        {
            // Only refresh, depth and resolution are set; deviceName is unused, and position and
            // orientation keep their previous values.
            ModeInfo.RefreshRate = 60;
            ModeInfo.ColourDepth = 8;
            ModeInfo.XRes = 640;
            ModeInfo.YRes = 480;
            ModeInfo.ModeFlag = 0;
        }

        /// <summary>
        /// Sets the Mode Information of the adapter.
        /// </summary>
        /// <param name="demAdapterIndex">The DEM adapter index.</param>
        /// <param name="osModeInfo">The Mode information.</param>
        /// <returns>0 if the Mode Information is successfully changed, negative value otherwise.</returns>
        public int SetOSModeInfo(int demAdapterIndex, /* SHARED WITH ACE */ DisplayModeInfoDataStruct osModeInfo)
        {
            // Starts as an error, so a device that is not found or not attached to the desktop
            // returns the error code.
            int result = (int)OSModeTypeCodeConst.OSMODE_ERROR;

            if (0 > demAdapterIndex || demAdapterIndex >= AdapterInformation.GetAdapterCount())
            { // Invalid Parameter
                return result;
            }

            try
            {
                // Expected Adapter device name
                string expectedDeviceName = AdapterInformation.GetDeviceName(demAdapterIndex);

                uint index = 0;

                User32API.DEVMODE devMode = new User32API.DEVMODE();
                User32API.DISPLAY_DEVICE DisplayDevice = new User32API.DISPLAY_DEVICE();

                DisplayDevice.cb = Marshal.SizeOf(DisplayDevice);
                // Enumerate display devices to find display which matches given Adapter
                while (User32API.EnumDisplayDevices(null, (int)index, ref DisplayDevice, 0) != false)
                {
                    if (true == DisplayDevice.DeviceName.Equals(expectedDeviceName))
                    {
                        devMode.dmSize = (short)Marshal.SizeOf(devMode);


                        if ((DisplayDevice.StateFlags & (int)User32API.DisplayDeviceFlags_.DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) >= 1)
                        { // Only a display attached to the desktop can be changed.
                            DemShare demShare = new DemShare();

                            // The meaning of 6 and false depends on
                            // DemShare.OSChangeDisplaySetting; the mode is passed in as the
                            // caller's orientation and swapped values.
                            result = demShare.OSChangeDisplaySetting(expectedDeviceName, osModeInfo, 6, false);
                            break;
                        }
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Gets the all possible OS mode list of the adapter.
        /// </summary>
        /// <param name="demAdapterIndex">The DEM adapter index.</param>
        /// <param name="osModeInfoList">The all possible OS mode list.</param>
        /// <returns>The number of modes, or a negative value for an invalid adapter.</returns>
        public int GetOSAllPossibleModeListInfo(int demAdapterIndex, out DisplayModeInfoDataStruct[] osModeInfoList)
        {
            int result = (int)OSModeTypeCodeConst.OSMODE_SUCCESS;
            // Set to null first so the out parameter is assigned even if the index check fails.
            osModeInfoList = null;

            List<DisplayModeInfoDataStruct> modeInfo = new List<DisplayModeInfoDataStruct>();

            // Mode is a struct, so each Add stores a copy and reusing one variable across loop
            // passes is harmless.
            DisplayModeInfoDataStruct Mode = new DisplayModeInfoDataStruct();

            // Check valid adapter
            if ((0 > demAdapterIndex) || (demAdapterIndex >= AdapterInformation.GetAdapterCount()))
            { // Invalid parameter
                return (int)OSModeTypeCodeConst.OSMODE_ERROR;
            }

            try
            {
                // Expected adapter device name
                string deviceName = AdapterInformation.GetDeviceName(demAdapterIndex);

                User32API.DEVMODE devMode = new User32API.DEVMODE();
                devMode.dmSize = (short)Marshal.SizeOf(devMode);

                uint index = 0;

                User32API.DISPLAY_DEVICE DisplayDevice = new User32API.DISPLAY_DEVICE();

                DisplayDevice.cb = Marshal.SizeOf(DisplayDevice);
                // Enumerate display devices to find display which matches given adapter
                while (User32API.EnumDisplayDevices(null, (int)index, ref DisplayDevice, 0) != false)
                {
                    if (true == DisplayDevice.DeviceName.Equals(deviceName))
                    {
                        int modeIndex = 0; // Start enumeration from mode 0
                        // EDS_ROTATEDMODE_REGISTRY also lists rotated modes. The loop ends at the
                        // first index with no mode.
                        while (User32API.EnumDisplaySettingsEx(deviceName, modeIndex, ref devMode /* OUT */, (int)User32API.EnumDisplaySettingFlags_.EDS_ROTATEDMODE_REGISTRY) > 0)
                        {
                            const int defaultRefreshRate = 10;
                            const int defaultXRes = 640;   // As per NT Kernel Mode Driver Guide
                            const int defaultYRes = 480;   // As per NT Kernel Mode Driver Guide
                            /* Check:
                             *  - filter our modes with resolution smaller than 640x480
                             *  - filter our modes with refresh rate smaller than 10Hz
                             */
                            int XResCheck = defaultXRes;
                            int YResCheck = defaultYRes;
                            // For a rotated mode the 640x480 minimum is swapped, so a portrait
                            // 480x640 mode passes the check.
                            switch (devMode.dmDisplayOrientation)
                            {
                                case (int)User32API.DisplayOrientation_.ORIENTATION_90:
                                case (int)User32API.DisplayOrientation_.ORIENTATION_270:
                                    int tempXRes = XResCheck;
                                    XResCheck = YResCheck;
                                    YResCheck = tempXRes;
                                    break;
                            }
                            // Filters out modes that are too small or below 10 Hz; the returned
                            // count covers only the modes that pass.
                            if ((devMode.dmPelsWidth >= XResCheck) &&
                                (devMode.dmPelsHeight >= YResCheck) &&
                                (devMode.dmDisplayFrequency >= defaultRefreshRate))
                            {
                                Mode.XPos = devMode.dmPositionX;
                                Mode.YPos = devMode.dmPositionY;

                                switch (devMode.dmDisplayOrientation)
                                {
                                    case (int)User32API.DisplayOrientation_.ORIENTATION_90:
                                        if (true == DemShare.IsLHOS)
                                        {
                                            Mode.Orientation = 270;
                                        }
                                        else
                                        {
                                            Mode.Orientation = 90;
                                        }
                                        // Swap X and Y resolution
                                        Mode.XRes = devMode.dmPelsHeight;
                                        Mode.YRes = devMode.dmPelsWidth;
                                        break;
                                    case (int)User32API.DisplayOrientation_.ORIENTATION_180:
                                        Mode.Orientation = 180;
                                        // No swap, never expected to get here
                                        Mode.XRes = devMode.dmPelsWidth;
                                        Mode.YRes = devMode.dmPelsHeight;
                                        break;
                                    case (int)User32API.DisplayOrientation_.ORIENTATION_270:
                                        if (true == DemShare.IsLHOS)
                                        {
                                            Mode.Orientation = 90;
                                        }
                                        else
                                        {
                                            Mode.Orientation = 270;
                                        }
                                        // Swap X and Y resolution
                                        Mode.XRes = devMode.dmPelsHeight;
                                        Mode.YRes = devMode.dmPelsWidth;
                                        break;
                                    case (int)User32API.DisplayOrientation_.ORIENTATION_0:
                                    default:
                                        Mode.Orientation = 0;
                                        // No swap
                                        Mode.XRes = devMode.dmPelsWidth;
                                        Mode.YRes = devMode.dmPelsHeight;
                                        break;
                                }
                                // Other Mode Information
                                Mode.RefreshRate = devMode.dmDisplayFrequency;
                                Mode.ColourDepth = devMode.dmBitsPerPel;
                                Mode.ModeFlag = ((true == DemShare.IsLHOS) ? devMode.dmDisplayFlags : 0);

                                modeInfo.Add(Mode);
                            }

                            // devMode is reset each pass so fields from a previous mode cannot
                            // carry into the next one; dmSize has to be set again.
                            devMode = new User32API.DEVMODE();
                            devMode.dmSize = (short)Marshal.SizeOf(devMode);

                            modeIndex++;
                        }

                        break;
                    }
                    index++;
                }

                // If no device matches, this returns an empty array with a count of 0 rather than
                // an error.
                osModeInfoList = new DisplayModeInfoDataStruct[modeInfo.Count];
                modeInfo.CopyTo(osModeInfoList);

            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }

            result = modeInfo.Count;
            return result;
        }
        #endregion
    }
    #endregion
}
