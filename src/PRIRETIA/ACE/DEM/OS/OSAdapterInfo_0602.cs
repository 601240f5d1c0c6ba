using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Management;
using Microsoft.Win32;

using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;
using PRIRETIA.ACE.DEM.Foundation;

namespace PRIRETIA.ACE.DEM.OS
{
    /// <summary>
    /// Summary description for OSAdapterInfo_0602.
    /// </summary>
    public class OSAdapterInfo_0602 : IDEMOSAdapterInfo_0602, IDEMI
    {
        /// <summary>
        /// _AdapterCountPresent, indicate the present adapeters count in system
        /// </summary>
        private int _AdapterCountPresent;
        /// <summary>
        /// _AdapterCountTotal, indicate the total adapeters count ever detected in the system
        /// </summary>
        private int _AdapterCountTotal;

        /// <summary>
        /// Built in step with _OSAdapterInfoData during an ADL refresh, one entry per ADL adapter.
        /// The association pass matches adapters to each other through the bus numbers and PNP
        /// strings kept here.
        /// </summary>
        private List<PNPVideoCLSDataStruct> _PNPVideoCLSData;
        /// <summary>
        /// Position in this list is the DEM adapter index that every index-taking method uses.
        /// Entries are structs, so changing a field means writing the whole element back.
        /// </summary>
        private List<OSAdapterInfoDataStruct> _OSAdapterInfoData;        
        /// <summary>
        /// Guards the adapter lists and counters against a refresh running at the same time as a
        /// query. Methods that take it call other methods that take it again, which works only
        /// because Monitor locks are re-entrant on the same thread.
        /// </summary>
        private readonly object LockDriverCall = new object();
        /// <summary>
        /// Default construct function of OSAdapterInfo
        /// </summary>
        public OSAdapterInfo_0602()
        {            
        }

        /// <summary>
        /// Refreshes the adapter information.
        /// </summary>
        /// <param name="refreshADL">if set to <c>true</c> [refresh ADL].</param>
        public void RefreshAdapterInfo(bool refreshADL)
        {
            
            // The counts are zeroed and the list is emptied before the ADL call. If the driver
            // query throws one of the swallowed exceptions, the object then reports zero adapters
            // instead of stale data.
            try
            {
                // Holding the lock for the whole refresh stops readers from seeing a list that is
                // only partly built.
                lock (LockDriverCall)
                {
                    this._AdapterCountPresent = 0;
                    this._OSAdapterInfoData = new List<OSAdapterInfoDataStruct>();
                    this._AdapterCountTotal =0;

                    // Only null, null-reference and out-of-range exceptions are swallowed here.
                    // Any other exception from the ADL refresh still reaches the caller.
                    this.RefreshAdapterInfoUsingADL(refreshADL);    
                }                            
            }
            catch (System.ArgumentNullException)
            {
            }
            catch (System.NullReferenceException)
            {
            }
            catch (System.ArgumentOutOfRangeException )
            {
            }
        }

        /// <summary>
        /// Refresh Adapter Information, using ADL method
        /// </summary>
        /// <param name="refreshADL">if set to <c>true</c> [refresh ADL].</param>
        private void RefreshAdapterInfoUsingADL( bool refreshADL)
        {
            // The three swallowed exception types cover an adapter count larger than the returned
            // array, and null strings inside the returned structs. When that happens the lists
            // stay as they were before the failure, possibly only partly filled.
            try
            {
                //The first time this is called, the value of the AdapterCount will be an absolute count of already 
                //attached adapters.
                //All subsequent times, it will be the total number of display adapters ever inserted into 
                //the system, that is the absolute count + PNP Plug and Play!!!
                //
                //Recommended by the pnp team

                int iAdapterCount = 0;
                // Starts as -1 so that an allocation failure before the ADL call can never be
                // mistaken for ADL_ERR.OK.
                int ADLRetVal = -1;
                ADL.ADLAdapterInfoArray lpAdapterInfoArray=new ADL.ADLAdapterInfoArray();

                // force an ADL detection update
                if (refreshADL)
                {
                    // This asks the driver to re-detect its adapters, so the count read next also
                    // reflects hot-plugged devices.
                    ADL.ADL.ADL_Main_Control_Refresh();
                }

                // get the adapter count
                ADL.ADL.ADL_Adapter_NumberOfAdapters_Get(ref iAdapterCount);

                // In this call we want to query all the adapters.
                IntPtr lpBuffer = IntPtr.Zero;
                // The buffer is exactly the size of the managed array struct. ADL fills at most
                // that many entries, however large the adapter count is.
                int iBufferSize = Marshal.SizeOf(lpAdapterInfoArray);

                //Allocate memory for the AdapterInfoArray
                lpBuffer = Marshal.AllocCoTaskMem(iBufferSize);

                //Copy the struct to unmanaged memory.
                Marshal.StructureToPtr(lpAdapterInfoArray, lpBuffer, false);                
                // The struct is marshalled into the buffer before the call so the native side
                // receives an initialised block of the size it expects.
                ADLRetVal = ADL.ADL.ADL_Adapter_AdapterInfo_Get(lpBuffer, Marshal.SizeOf(lpAdapterInfoArray));

                // The struct is copied back only on success. On failure lpAdapterInfoArray keeps
                // its freshly constructed contents, and no later code reads it.
                if (ADLRetVal == (int)ADL.ADL.ADL_ERR.OK)
                {
                    //All went well, copy the data into the struct
                    lpAdapterInfoArray = (ADL.ADLAdapterInfoArray) Marshal.PtrToStructure(lpBuffer, (lpAdapterInfoArray).GetType());
                }

                //Free allocated memory for unmanaged struct
                if (IntPtr.Zero != lpBuffer)
                {
                    // The buffer is freed before any adapter entry is parsed. From here on only
                    // the managed copy is read, never lpBuffer.
                    Marshal.FreeCoTaskMem(lpBuffer);
                }
                // On an ADL failure nothing is rebuilt. The association pass at the end still runs
                // over whatever is in the lists.
                if (ADLRetVal == (int)ADL.ADL.ADL_ERR.OK)
                {
                    // The lists and counters are rebuilt from scratch, so the list index always
                    // equals the loop index i. Example: the third ADL entry lands at index 2.
                    this._OSAdapterInfoData = new List<OSAdapterInfoDataStruct>();
                    this._PNPVideoCLSData = new List<PNPVideoCLSDataStruct>();
                    this._AdapterCountPresent = 0;
                    this._AdapterCountTotal = 0;
                    // The loop runs to the count from ADL_Adapter_NumberOfAdapters_Get, not to the
                    // array length. A count larger than the marshalled array throws out of range,
                    // and the catch below swallows it.
                    for (int i = 0; i < iAdapterCount; i++)
                    {
                        OSAdapterInfoDataStruct oneOSAdapterInfoData = new OSAdapterInfoDataStruct();
                        oneOSAdapterInfoData.UDID = lpAdapterInfoArray.ADLAdapterInfo[i].UDID;
                        // DEMAdapterIndex comes from ADL's AdapterIndex. The index-based
                        // accessors, however, look adapters up by list position, so the two agree
                        // only when ADL numbers its adapters 0..n-1 in order.
                        oneOSAdapterInfoData.DEMAdapterIndex = lpAdapterInfoArray.ADLAdapterInfo[i].AdapterIndex;
                        oneOSAdapterInfoData.Present = (lpAdapterInfoArray.ADLAdapterInfo[i].Present == (int)ADL.ADL.PresentValues.ADL_TRUE);
                        // DriverIndex holds ADL's OS display index, which is what GetDriverIndex
                        // returns.
                        oneOSAdapterInfoData.DriverIndex = lpAdapterInfoArray.ADLAdapterInfo[i].OSDisplayIndex;
                        // This value is always 0 on the ADL path. Only the EnumDisplayDevices path
                        // numbers video controllers.
                        oneOSAdapterInfoData.OSVideoControllerIndex = 0;
                        oneOSAdapterInfoData.PNPDeviceID = lpAdapterInfoArray.ADLAdapterInfo[i].PNPString;
                        oneOSAdapterInfoData.DeviceIDPath = lpAdapterInfoArray.ADLAdapterInfo[i].DriverPath;
                        oneOSAdapterInfoData.AdapterName = lpAdapterInfoArray.ADLAdapterInfo[i].AdapterName;
                        oneOSAdapterInfoData.DispDeviceName = lpAdapterInfoArray.ADLAdapterInfo[i].DisplayName;
                        oneOSAdapterInfoData.DeviceIDPathExt = lpAdapterInfoArray.ADLAdapterInfo[i].DriverPathExt;
                        oneOSAdapterInfoData.Exist = (lpAdapterInfoArray.ADLAdapterInfo[i].Exist == (int)ADL.ADL.ExistValues.ADL_TRUE);

                        this._OSAdapterInfoData.Add(oneOSAdapterInfoData);

                        PNPVideoCLSDataStruct onePNPVideoCLSData = new PNPVideoCLSDataStruct();
                        onePNPVideoCLSData.PnpString = lpAdapterInfoArray.ADLAdapterInfo[i].PNPString;
                        // The two fields are cross-assigned: ClsGUID takes DriverPathExt and
                        // VideoGUID takes DriverPath.
                        onePNPVideoCLSData.ClsGUID = lpAdapterInfoArray.ADLAdapterInfo[i].DriverPathExt;
                        onePNPVideoCLSData.VideoGUID = lpAdapterInfoArray.ADLAdapterInfo[i].DriverPath;
                        // Active is only ever set to true. A non-existing adapter keeps the
                        // struct's default value.
                        if(oneOSAdapterInfoData.Exist) 
                            onePNPVideoCLSData.Active = true;
                        onePNPVideoCLSData.AdapterName = lpAdapterInfoArray.ADLAdapterInfo[i].AdapterName;
                        onePNPVideoCLSData.BusNo = lpAdapterInfoArray.ADLAdapterInfo[i].BusNumber;
                        onePNPVideoCLSData.DriverNo = lpAdapterInfoArray.ADLAdapterInfo[i].DriverNumber;
                        onePNPVideoCLSData.FunctionNo = lpAdapterInfoArray.ADLAdapterInfo[i].FunctionNumber;
                        this._PNPVideoCLSData.Add(onePNPVideoCLSData);

                        // Every entry counts toward the total, but only the entries ADL reports as
                        // present count toward _AdapterCountPresent. Example: 4 entries with 2
                        // present gives a total of 4 and a present count of 2.
                        if (oneOSAdapterInfoData.Present)
                            this._AdapterCountPresent++;
                        this._AdapterCountTotal++;
                    }

                }
                // This pass must run after both lists are complete, because it looks up every
                // adapter's bus number in _PNPVideoCLSData.
                this.UpdateAssociateAllAdaptersToOSAdapter();

            }
            catch (System.ArgumentNullException)
            {
            }
            catch (System.NullReferenceException)
            {
            }
            catch (System.ArgumentOutOfRangeException )
            {
            }
        }

        /// <summary>
        /// Get the total count of adapters ever found in system
        /// </summary>
        /// <returns>The total count of all the adapters</returns>
        public int GetAdapterCount()
        {
            lock (LockDriverCall)
            {
                return this._AdapterCountTotal;
            }
        }

        /// <summary>
        ///  A overloaded function to get converted OS adapter info, the output of another OS specific data struct
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index to get its info</param>
        /// <param name="oneOSAdapterInfoData">A reference to get the converted OS adapter info, the output of another OS specific data struct</param>
        /// <returns>Error code</returns>
        public int GetOSAdapterInfo(int demAdapterIndex, ref OSAdapterInfoDataStruct oneOSAdapterInfoData)
        {
            int ret = 0;
            try
            {
                lock (LockDriverCall)
                {
                    // List elements are structs, so this assignment copies the entry. An index
                    // outside the list throws, and the catch rethrows it as a plain Exception.
                    oneOSAdapterInfoData = this._OSAdapterInfoData[demAdapterIndex];                                                         
                    // deep copy
                    int[] tmpArray = oneOSAdapterInfoData.AssociatedAllAdapters;
                    // Without this array copy, the caller's struct would share the same int[] as
                    // the cached entry. Any change the caller made would then alter the stored
                    // association list.
                    oneOSAdapterInfoData.AssociatedAllAdapters = new int[tmpArray.Length];
                    tmpArray.CopyTo(oneOSAdapterInfoData.AssociatedAllAdapters, 0);                    
                }
            }
            catch (Exception ex)
            {
                // The original exception is replaced by a new Exception that keeps only the
                // message and drops the stack trace and type. Because of the throw, ret is never
                // returned.
                ret = (int)OSAdapterInfo_0602.DRIVER_INDEX_ERROR;
                throw new Exception(ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// To query an indicated adapter status is active or not
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index</param>
        /// <returns>To indicate the adapter status is active or not</returns>
        public bool GetActive(int demAdapterIndex)
        {
            int iDevNum = 0;
            bool ret = false;
            try
            {
                lock (LockDriverCall)
                {
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                    {
                        String tmpName = this._OSAdapterInfoData[demAdapterIndex].DispDeviceName;
                        User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();

                        // cb must hold the struct size, or EnumDisplayDevices fails and the loop
                        // never runs.
                        d.cb = Marshal.SizeOf(d);
                        // EnumDisplayDevices returns false past the last device, which ends the
                        // scan. If the name is not found, the result is false.
                        while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
                        {
                            // Bit value 1 in StateFlags is DISPLAY_DEVICE_ATTACHED_TO_DESKTOP. A
                            // device that matches by name but is not attached counts as inactive.
                            if (d.DeviceName.Equals(tmpName) && (1 == (d.StateFlags & 1)))
                            {
                                ret = true;
                                break;
                            }
                            iDevNum++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// To query a specified adapter status is active or not
        /// </summary>
        /// <param name="deviceName">The specified adapter's device name </param>
        /// <returns>To indicate the adapter status is active or not</returns>
        public bool GetActive(string deviceName)
        {
            int iDevNum = 0;
            bool ret = false;
            try
            {
                User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();

                d.cb = Marshal.SizeOf(d);
                // This takes no lock and does not depend on cached adapter data, so any OS device
                // name can be queried, even one the adapter list does not contain.
                while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
                {
                    if (d.DeviceName.Equals(deviceName) && (1 == (d.StateFlags & 1)))
                    {
                        ret = true;
                        break;
                    }
                    iDevNum++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// To get the primary adapter
        /// </summary>
        /// <returns>Indicate the master adapter</returns>
        public int GetPrimary()
        {
            int iDevNum = 0;
            int iDemAdapterIndex = -1;

            try
            {
                User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();
                d.cb = Marshal.SizeOf(d);
                // Returns -1 when no attached primary device exists, or when the primary's name is
                // not in the cached list.
                while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
                {
                    // If it is found to be the primary! [CR652]
                    if ((1 == (d.StateFlags & 1)) && (4 == (d.StateFlags & User32API.DISPLAY_DEVICE_PRIMARY_DEVICE)))
                    {
                        // This maps the OS device name back to a list position, so the result is
                        // only as current as the last refresh.
                        iDemAdapterIndex = this.GetDEMAdapterIndex(d.DeviceName);
                        break;
                    }
                    iDevNum++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return iDemAdapterIndex;
        }

        /// <summary>
        /// To query an indicated adapter's status that set to primary  is available or not
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index</param>
        /// <returns>To indicate the adapter status is primary is available or not</returns>
        public bool IsSetToPrimaryAvailable(int demAdapterIndex)
        {
            int iDevNum = 0;
            bool ret = false;

            try
            {
                User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();
                d.cb = Marshal.SizeOf(d);
                while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
                {
                    // Each enumerated device is mapped through the cache. The first device whose
                    // name maps to the requested index decides the result.
                    if ( demAdapterIndex == this.GetDEMAdapterIndex(d.DeviceName))
                    {
                        // Bit value 32 is DISPLAY_DEVICE_REMOVABLE in the Win32 flags. A removable
                        // device is reported as not eligible to become primary.
                        if ( (32 == (d.StateFlags & 32)))
                        {
                            ret = false;
                            break;
                        }
                        else
                        {
                            ret = true;
                            break;
                        }                        
                    }
                    // If no device maps to the index, the result stays false.
                    iDevNum++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// To set an indicated adapter to be primary
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index</param>
        /// <returns>To indicate the setting is changed or not</returns>
        public bool SetPrimary(int demAdapterIndex)
        {
            String DispDeviceName = "";
            int OldPrimaryDemAdapterIndex = 0;
            String OldPrimaryDispDeviceName;
            bool ret = false;            

            try
            {
                lock (LockDriverCall)
                {
                   /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                    {
                        DispDeviceName = this._OSAdapterInfoData[demAdapterIndex].DispDeviceName;
                        // If no primary is found, or it is not in the list, this is -1 and the
                        // old primary's name stays null.
                        OldPrimaryDemAdapterIndex = this.GetPrimary();
                        OldPrimaryDispDeviceName = (OldPrimaryDemAdapterIndex >= 0) ? this._OSAdapterInfoData[OldPrimaryDemAdapterIndex].DispDeviceName : null;
                        // Asking to make the current primary primary succeeds without changing
                        // anything.
                        if (demAdapterIndex != OldPrimaryDemAdapterIndex)
                        {
                            // An inactive adapter is attached to the desktop before it is
                            // promoted.
                            if (this.GetActive(demAdapterIndex) == false)
                            {
                                bool newlyActivate = false;
                                ret = this.AttachDisplay(DispDeviceName, out newlyActivate);
                            }                            
                            else
                                ret = true;
                            // The primary switch runs only when the display is attached.
                            if (ret)
                                ret = this.SetPrimaryDevice(DispDeviceName);
                        }
                        else
                            ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// To query an indicated adapter status is primary or not
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index</param>
        /// <returns>To indicate the adapter status is primary or not</returns>
        public bool IsPrimary(int demAdapterIndex)
        {
            // When no primary exists, GetPrimary returns -1, so only an index of -1 would compare
            // equal.
            if (demAdapterIndex == this.GetPrimary())
                return true;
            return false;              
        }

        /// <summary>
        /// To set an indicated adapter status to be active or not
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index</param>
        /// <param name="adapterStatus">new status</param>
        /// <param name="newlyActivate">To indicate the adapter is activate by the function</param>
        /// <returns>To indicate the setting is changed or not</returns>
        public bool SetActive(int demAdapterIndex, bool adapterStatus, ref bool newlyActivate)
        {
            String tmpDispDeviceName = "";
            bool ret = false;    
            // Cleared first so the caller never sees a stale true when the index is rejected or
            // the device is not found.
            newlyActivate = false;
            try
            {
                lock (LockDriverCall)
                {                   
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                    {
                        tmpDispDeviceName = this._OSAdapterInfoData[demAdapterIndex].DispDeviceName;
                        // true attaches the display and false detaches it. Both helpers treat
                        // "already in that state" as success.
                        if (adapterStatus)
                        {
                            ret = this.AttachSecondaryDisplay(tmpDispDeviceName, out newlyActivate);
                        }
                        else
                        {
                            ret = this.DetachSecondaryDisplay(tmpDispDeviceName);                                                        
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Get the indicated adapter's name
        /// </summary>
        /// <param name="demAdapterIndex">The DEM adapter index</param>
        /// <returns>Adapter name</returns>
        public String GetAdapterName(int demAdapterIndex)
        {
            try
            {
                lock (LockDriverCall)
                {
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                        return this._OSAdapterInfoData[demAdapterIndex].AdapterName;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// To enum all OS supported display modes for all display devices OS has been detected!
        /// </summary>
        public void EnumAllOSMode()
        {         
            // This only forwards to DemShare and reads no adapter state of this class.
            DemShare tmpDEMShare = new DemShare();
            tmpDEMShare.EnumAllOSMode();
        }

        /// <summary>
        /// To query an indicated the adapter is PRIRETIA supported or not
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index</param>
        /// <returns>To indicate the adapter is PRIRETIA supported or not</returns>
        public bool IsPRIRETIAAdapter(int demAdapterIndex)
        {
            bool ret = false;

            try
            {
                lock (LockDriverCall)
                {
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                        ret = this.IsPRIRETIADevice(this._OSAdapterInfoData[demAdapterIndex].PNPDeviceID);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Detects if the acceleration is set to full
        /// </summary>
        /// <param name="demAdapterIndex">demAdapterIndex</param>
        /// <returns>AccelerationLevel</returns>
        public Int32 GetAccelerationLevel(int demAdapterIndex)
        {

            Int32 AccelerationLevel = 0;
            try
            {
                lock (LockDriverCall)
                {
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                    {
                        //get the DeviceIDPath
                        // read HKEY_LOCAL_MACHINE\<DeviceIDPath>\Acceleration.Level
                        
                        String DeviceIDPath = this._OSAdapterInfoData[demAdapterIndex].DeviceIDPath;
                         
                        // Without a driver key path, the level stays at 0.
                        if (DeviceIDPath != null  &&  DeviceIDPath != string.Empty)
                        { 
                            // The native path has the kernel form \Registry\Machine\<key>.
                            // Stripping the prefix leaves a path relative to HKLM. Example:
                            // "\Registry\Machine\System\X" becomes "System\X".
                            DeviceIDPath = DeviceIDPath.Replace("\\Registry\\Machine\\", "");
                            String KeyName = "Acceleration.Level";
                            RegistryKey myKey = null;
                            // Opened read-only, and closed once the value is read.
                            myKey = Registry.LocalMachine.OpenSubKey(DeviceIDPath);
                            if (myKey != null)
                            {
                                object objLevel = myKey.GetValue(KeyName);
                                myKey.Close();
                                if (objLevel != null)
                                {
                                    // The unboxing cast requires a REG_DWORD value. A value of any
                                    // other type throws, and the bare catch below turns that into
                                    // level 0.
                                    AccelerationLevel = (Int32)objLevel;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                //Levels: 
                //           0:Full Acceleration
                //           1:Basic Acceleration
                //           2:Minimal Acceleration
                //           3:No Acceleration
                // If anything goes wrong, then Full Acceleration
            }
            // 0 doubles as "full acceleration" and as the fallback for every failure or missing
            // value.
            return AccelerationLevel;
        }

        /// <summary>
        /// To query the adapter ever detect by OS, then removed from system for some reason later!
        /// </summary>
        public void CleanUnattachedDevicesModeInRegistery()
        {
            DemShare tmpDEMShare = new DemShare();
            // This only forwards to DemShare.CleanAllFailedAttachedDevices and uses no cached
            // adapter data.
            tmpDEMShare.CleanAllFailedAttachedDevices();                                              
        }

        /// <summary>
        /// To query a list of found adapters
        /// </summary>
        /// <returns>A list object</returns>
        public List<OSAdapterInfoDataStruct> GetListOfAdapters()
        {
            List<OSAdapterInfoDataStruct> tmpListOfAdapters = new List<OSAdapterInfoDataStruct>();
            int iIndex;
            OSAdapterInfoDataStruct tmpOneOSAdapterInfoData;
            int[] tmpAssociatedAllAdapters;

            lock (LockDriverCall)
            {
                // Each struct is copied by value and given its own association array, so the
                // caller cannot change the cache through the returned list.
                for (iIndex = 0; iIndex < this._OSAdapterInfoData.Count; iIndex++)
                {
                    tmpOneOSAdapterInfoData = this._OSAdapterInfoData[iIndex];
                    // deep copy
                    tmpAssociatedAllAdapters = tmpOneOSAdapterInfoData.AssociatedAllAdapters;
                    // A null association array throws here. The association pass always assigns
                    // one after a refresh.
                    tmpOneOSAdapterInfoData.AssociatedAllAdapters = new int[tmpAssociatedAllAdapters.Length];
                    tmpAssociatedAllAdapters.CopyTo(tmpOneOSAdapterInfoData.AssociatedAllAdapters, 0);

                    tmpListOfAdapters.Add(tmpOneOSAdapterInfoData);
                }
            }
            return tmpListOfAdapters;
        }

        /// <summary>
        /// To query an indicated adapter status is present or not
        /// </summary>
        /// <param name="demAdapterIndex">The specified adapter index</param>
        /// <returns>To indicate the adapter status is present or not</returns>
        public bool GetPresent(int demAdapterIndex)
        {
            bool ret;
            lock (LockDriverCall)
            {
                // Unlike the other accessors, this matches on the stored DEMAdapterIndex field
                // rather than on list position. An unknown index gives false.
                ret = (this._OSAdapterInfoData.FindAll(delegate(OSAdapterInfoDataStruct oneTmpOSAdapter)
                                                            {
                                                                return (oneTmpOSAdapter.DEMAdapterIndex == demAdapterIndex &&
                                                                    oneTmpOSAdapter.Present);
                                                            })).Count > 0;
            }
            return ret;
        }

        /// <summary>
        /// Get the total count of adapters which are present in system!
        /// </summary>
        /// <returns>the total count of present adapters</returns>
        public int GetPresentAdapterCount()
        {
            lock (LockDriverCall)
            {
                return this._AdapterCountPresent;
            }
        }

        /// <summary>
        /// Get OS device name of indiated DEM adapter index 
        /// </summary>
        /// <param name="demAdapterIndex">An indicated DEM adapter index</param>
        /// <returns>OS device name</returns>
        internal String GetDeviceName(int demAdapterIndex)
        {
            String ret = null;
            try
            {
                lock (LockDriverCall)
                {
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                        ret = this._OSAdapterInfoData[demAdapterIndex].DispDeviceName;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// To get a specific adapter's demAdapterIndex
        /// </summary>
        /// <param name="deviceName">The specified adapter's device name </param>
        /// <returns>The specific adapter's demAdapterIndex</returns>
        public int GetDEMAdapterIndex(String deviceName)
        {
            int iIndex;
            int ret = (int)OSAdapterInfo_0602.DRIVER_INDEX_ERROR;

            try
            {
                lock (LockDriverCall)
                {
                    // The first entry whose display name matches wins. If two adapters share a
                    // name, the later ones can never be found by name.
                    for (iIndex = 0; iIndex < this._AdapterCountTotal; iIndex++)
                    {
                        // A cached entry with a null display name throws here, and the exception
                        // is rethrown as a plain Exception.
                        if (this._OSAdapterInfoData[iIndex].DispDeviceName.Equals(deviceName))
                        {
                            ret = iIndex;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// To get a specified adapter's driver index
        /// </summary>
        /// <param name="deviceName">The specified adapter's device name </param>
        /// <returns>The specified adapter's driver index</returns>
        public int GetDriverIndex(String deviceName)
        {
            int demAdapterIndex = (int)OSAdapterInfo_0602.DRIVER_INDEX_ERROR;
            int ret = (int)OSAdapterInfo_0602.DRIVER_INDEX_ERROR;
            try
            {
                lock (LockDriverCall)
                {
                    // This repeats the lookup in GetDEMAdapterIndex, but inline and under the same
                    // lock.
                    for (int iIndex = 0; iIndex < this._AdapterCountTotal; iIndex++)
                    {
                        if (this._OSAdapterInfoData[iIndex].DispDeviceName.Equals(deviceName))
                        {
                            demAdapterIndex = iIndex;
                            break;
                        }
                    }
                    // Only a found name yields a DriverIndex. Otherwise DRIVER_INDEX_ERROR (-1) is
                    // returned.
                    if (demAdapterIndex >= 0)
                        ret = this._OSAdapterInfoData[demAdapterIndex].DriverIndex;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return ret;
        }                

        /// <summary>
        /// To get a specified adapter's driver index
        /// </summary>
        /// <param name="demAdapterIndex">Specified adapter's demAdapterIndex</param>
        /// <returns>The specified adapter's driver index</returns>
        public int GetDriverIndex(int demAdapterIndex)
        {
            int ret = (int)OSAdapterInfo_0602.DRIVER_INDEX_ERROR;
            try
            {
                lock (LockDriverCall)
                {
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                        ret = this._OSAdapterInfoData[demAdapterIndex].DriverIndex;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ret;
        }        

        /// <summary>
        /// Get OS device name of indiated DEM adapter index 
        /// </summary>
        /// <param name="demAdapterIndex">An indicated DEM adapter index</param>
        /// <returns>OS device name</returns>
        internal String GetDeviceIDPath(int demAdapterIndex)
        {
            String ret = null;
            try
            {
                lock (LockDriverCall)
                {
                    /*CR 964*/
                    if ((demAdapterIndex >= 0) && (demAdapterIndex < this._AdapterCountTotal))
                        ret = this._OSAdapterInfoData[demAdapterIndex].DeviceIDPath;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// To calculate if an adapter is PRIRETIA supported or not
        /// </summary>
        /// <param name="pnpDevice">The PNP device</param>
        /// <returns>To indicate the adapter is PRIRETIA supported or not</returns>
        private bool IsPRIRETIADevice(String pnpDevice)
        {
            // This assumes the "PCI\VEN_xxxx" layout, where characters 8-11 hold the vendor ID in
            // hex. Example: "PCI\VEN_1234&DEV_..." gives "1234", which parses to 0x1234.
            pnpDevice = pnpDevice.Substring(8, 4);

            // The substring is parsed as base-16. Non-hex text throws FormatException, and a
            // string shorter than 12 characters throws before the parse.
            UInt16 vendor = Convert.ToUInt16(pnpDevice, 16);

            /*CR 964*/
            if (PRIRETIAVendorID == vendor)
                return true;
            else
                return false;            
        }

         /// <summary>
        /// To get all adapters on the system
        /// </summary>
        /// <returns>Total count of adpaters</returns>
        private ushort EnumerateDisplayDevices()
        {
            // Only devices whose ID contains "PCI\" get an entry. Each such device receives
            // consecutive DEM, driver and controller indexes starting at 0.
            int iDevNum = 0;
            int iDriverIndex = 0;
            UInt16 iDemAdapterIndex = 0;
            UInt16 iOSVideoControllerIndex = 0;

            User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();
            d.cb = Marshal.SizeOf(d);

            try
            {
                while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
                {

                    // The null check must come first, because Contains on a null DeviceID would
                    // throw. The length test is always true once Contains has matched.
                    if ((d.DeviceID != null) && 
                        (d.DeviceID.Contains("PCI\\"))
                        &&  d.DeviceID.Length > 0)
                    {
                        OSAdapterInfoDataStruct oneOSAdapterInfoData = new OSAdapterInfoDataStruct();
                        oneOSAdapterInfoData.DispDeviceName = d.DeviceName;
                        oneOSAdapterInfoData.OSVideoControllerIndex = iOSVideoControllerIndex;
                        oneOSAdapterInfoData.DriverIndex = iDriverIndex;
                        oneOSAdapterInfoData.DeviceIDPath = d.DeviceKey;
                        oneOSAdapterInfoData.AdapterName = d.DeviceString.Trim();
                        oneOSAdapterInfoData.DEMAdapterIndex = iDemAdapterIndex;
                        oneOSAdapterInfoData.Present = true;
                        oneOSAdapterInfoData.Exist = true;

                        // Entries are appended to the current list without clearing it first.
                        this._OSAdapterInfoData.Add(oneOSAdapterInfoData);
                        
                        iDemAdapterIndex++;
                        iDriverIndex++;
                        iOSVideoControllerIndex++;
                    }                   
                    iDevNum++;
                } 
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            // The return value is the number of PCI devices added, cut down to 16 bits.
            return iDemAdapterIndex;
        }        

        /// <summary>
        /// To deactive a specified adapter
        /// </summary>
        /// <param name="deviceName">The specified adapter's device name </param>
        /// <returns>To indicate the adapter is deactivate successful or not</returns>
        private bool DetachSecondaryDisplay(String deviceName)
        {
            int iDevNum = 0;
            bool ret = false;

            User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();
            d.cb = Marshal.SizeOf(d);

            // The scan does not stop at a matching name that is already detached or primary. It
            // keeps going, so a later device with the same name can still be detached.
            while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
            {
                if (d.DeviceName.Equals(deviceName))
                {                    
                    // The primary display is never detached. Asking to detach it, or a device that
                    // is already detached, counts as success.
                    if ((1 == (d.StateFlags & 1)) && (4 != (d.StateFlags & User32API.DISPLAY_DEVICE_PRIMARY_DEVICE)))
                    {
                        ret = this.DetachDisplay(deviceName);
                        break;
                    }
                    else
                        ret = true;
                }
                iDevNum++;
            }
            return ret;
        }

        /// <summary>
        /// To deactive a specified adapter display
        /// </summary>
        /// <param name="deviceName">The specified adapter's device name </param>
        /// <returns>To indicate the adapter is deactivate successful or not</returns>
        private bool DetachDisplay(String deviceName)
        {
            bool ret = false;
            int iReturnVal = (int)User32API.DISP_CHANGE.FAILED;
            DisplayModeInfoDataStruct oneDisplayMode = new DisplayModeInfoDataStruct();
            // A mode of all zeros with position 0,0 is what asks the shared helper to take the
            // device off the desktop.
            oneDisplayMode.XRes = 0;
            oneDisplayMode.YRes = 0;
            oneDisplayMode.XPos = 0;
            oneDisplayMode.YPos = 0;
            oneDisplayMode.ColourDepth = 0;
            oneDisplayMode.RefreshRate = 0;
            oneDisplayMode.ModeFlag = 0;
            oneDisplayMode.Orientation = 0;

            DemShare tmpDEMShare = new DemShare();
            // Mode code 4 selects detach in DemShare.OSChangeDisplaySetting. Attach calls in this
            // class pass 3.
            iReturnVal = tmpDEMShare.OSChangeDisplaySetting(deviceName, oneDisplayMode, 4, false);

            if (iReturnVal != (int)User32API.DISP_CHANGE.SUCCESSFUL)
                ret = false;
            else
                ret = true;

            return ret;
        }

        /// <summary>
        /// To active a specified adapter
        /// </summary>
        /// <param name="deviceName">The specified adapter's device name </param>
        /// <returns>To indicate the adapter is active successful or not</returns>
        private bool AttachSecondaryDisplay(String deviceName, out bool newlyActivate)
        {
            User32API.DEVMODE deviceMode = new User32API.DEVMODE();
            int iDevNum = 0;
            bool ret = false;            
            newlyActivate = false;

            User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();
            d.cb = Marshal.SizeOf(d);

            while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
            {
                if (d.DeviceName.Equals(deviceName))
                {                    
                    // The registry mode is read here but never used. AttachDisplay reads it again.
                    deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);                    
                    User32API.EnumDisplaySettings(deviceName, User32API.ENUM_REGISTRY_SETTINGS, ref deviceMode);
                    // Only a device not yet attached to the desktop is attached. An attached
                    // device counts as success and is not marked newly activated.
                    if ( 0 == (d.StateFlags & 1))
                    {
                        ret = this.AttachDisplay(deviceName, out newlyActivate);
                        break;
                    }
                    else
                    {
                        ret = true;
                        break;
                    }
                }
                iDevNum++;
            }

            // If the name is never enumerated, the result is false.
            return ret;
        }
        /// <summary>
        /// To active a specified adapter display
        /// </summary>
        /// <param name="deviceName">The specified adapter's device name </param>
        /// <returns>To indicate the adapter is active successful or not</returns>
        private bool AttachDisplay(String deviceName, out bool newlyActivate)
        {
            User32API.DEVMODE deviceMode = new User32API.DEVMODE();
            bool ret = false;
            int iReturnVal = (int)User32API.DISP_CHANGE.FAILED;
            int iRetryTimes = 0;
            int iTmpModeX;
            newlyActivate = false;

            try
            {
                // The saved registry mode is what the OS would restore. If it is missing or
                // invalid, the fallback path picks a mode instead.
                deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);                    
                User32API.EnumDisplaySettings(deviceName, User32API.ENUM_REGISTRY_SETTINGS, ref deviceMode);
                // A width below 100 means the device has no usable saved mode. A saved mode the
                // device no longer lists is rejected in the same way. Both cases take the
                // fallback, which marks the adapter as newly activated.
                if ((deviceMode.dmPelsWidth < 100) || !IsModeInTheList(deviceMode, deviceName))
                {
                    newlyActivate = true;
                    return this.AttachDisplayWhenNoOSRegistrySettings(deviceName);
                }

                // Position 0,0 belongs to the primary. A secondary at 0,0 would overlap it, so it
                // is moved to the right of the rightmost active display.
                if ((deviceMode.dmPositionX == 0) && (deviceMode.dmPositionY == 0))
                    this.AdjusModePosition(ref deviceMode.dmPositionX, ref deviceMode.dmPositionY);                
                // There are up to three attempts. If one fails, the next uses the resolution
                // swapped, and the one after that uses 800x600 at 16 bpp.
                while (iRetryTimes < 3)
                {
                    DisplayModeInfoDataStruct oneDisplayMode = new DisplayModeInfoDataStruct();
                    // A turned mode's sizes are swapped back. The rotation is carried by
                    // Orientation instead, so a portrait mode such as 768x1024 is sent as
                    // 1024x768 with orientation 90 or 270.
                    if ((deviceMode.dmDisplayOrientation != (int)User32API.DISPLAY_ORIENTATION.PORTRAIT) &&
                        (deviceMode.dmDisplayOrientation != (int)User32API.DISPLAY_ORIENTATION.PORTRAIT_FLIPPED))
                    {
                        oneDisplayMode.XRes = deviceMode.dmPelsWidth;
                        oneDisplayMode.YRes = deviceMode.dmPelsHeight;                                                
                    }
                    else
                    {
                        oneDisplayMode.XRes = deviceMode.dmPelsHeight;
                        oneDisplayMode.YRes = deviceMode.dmPelsWidth;                                                
                    }
                    oneDisplayMode.XPos = deviceMode.dmPositionX;
                    oneDisplayMode.YPos = deviceMode.dmPositionY;
                    oneDisplayMode.ColourDepth = deviceMode.dmBitsPerPel;
                    oneDisplayMode.RefreshRate = deviceMode.dmDisplayFrequency;
                    oneDisplayMode.ModeFlag = deviceMode.dmDisplayFlags;
                    switch (deviceMode.dmDisplayOrientation)
                    {
                        case ((int)User32API.DISPLAY_ORIENTATION.PORTRAIT):
                            // On LH systems the degrees for PORTRAIT and PORTRAIT_FLIPPED are
                            // swapped, so the same DEVMODE value maps to 270 rather than 90.
                            if (DemShare.IsLHOS)
                                oneDisplayMode.Orientation = 270;
                            else
                                oneDisplayMode.Orientation = 90;
                            break;
                        case ((int)User32API.DISPLAY_ORIENTATION.LANDSCAPE_FLIPPED):
                            oneDisplayMode.Orientation = 180;
                            break;
                        case ((int)User32API.DISPLAY_ORIENTATION.PORTRAIT_FLIPPED):
                            if (DemShare.IsLHOS)
                                oneDisplayMode.Orientation = 90;
                            else
                                oneDisplayMode.Orientation = 270;
                            break;
                        case ((int)User32API.DISPLAY_ORIENTATION.LANDSCAPE):
                        default:
                            oneDisplayMode.Orientation = 0;
                            break;

                    }
                    DemShare tmpDEMShare = new DemShare();
                    // Mode code 3 selects attach. The method returns success as soon as the OS
                    // reports DISP_CHANGE_SUCCESSFUL.
                    iReturnVal = tmpDEMShare.OSChangeDisplaySetting(deviceName, oneDisplayMode, 3, false);
                    if (iReturnVal == (int)User32API.DISP_CHANGE.SUCCESSFUL)
                    {
                        break;
                    }
                    else
                    {
                        switch (iRetryTimes)
                        {
                            // If it is failed to be attached, retry to swap the XRes and YRes
                            case 0:
                                // The swap changes the source DEVMODE, so the next attempt sends
                                // the sizes the other way round in the same orientation.
                                iTmpModeX = deviceMode.dmPelsWidth;
                                deviceMode.dmPelsWidth = deviceMode.dmPelsHeight;
                                deviceMode.dmPelsHeight = iTmpModeX;
                                break;

                            // If it is failed to be attached again, retry to get monitor's DEVMODE
                            // and use its XRes and YRes
                            case 1:
                                // GetDefaultMode sets the position to the right of the primary's
                                // width, and sets refresh and orientation. Its resolution and
                                // depth are then overwritten on the next lines.
                                this.GetDefaultMode(ref deviceMode);                                
                                // the last retry is to reset it to 800x600
                                deviceMode.dmPelsWidth = 800;
                                deviceMode.dmPelsHeight = 600;
                                deviceMode.dmBitsPerPel = 16;
                                break;
                            default:                                
                                break;
                        }
                        // After the third failure the loop ends and the last DISP_CHANGE code
                        // decides the result.
                        iRetryTimes++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            // Any code other than SUCCESSFUL, including restart-required codes, counts as failure.
            if (iReturnVal != (int)User32API.DISP_CHANGE.SUCCESSFUL)
                ret = false;
            else
                ret = true;

            return ret;
        }

        /// <summary>
        /// Attaches the display when no os registry settings.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>        
        private bool AttachDisplayWhenNoOSRegistrySettings(String deviceName)
        {
            User32API.DEVMODE deviceMode = new User32API.DEVMODE();
            int iOSMode;
            // This is a preference list, tried from top to bottom. The first entry the device
            // supports wins. Each row is X, Y, bpp, Hz, flags, and the row count must stay 14 to
            // match the two loops and the flag array.
            int[,] iCommonDisplayMode = new int[,]  {   
                                                    {1024, 768, 32, 59, 0 }, 
                                                    {1024, 768, 32, 59, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {1024, 768, 32, 29, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {1024, 768, 32, 60, 0 },
                                                    {1024, 768, 32, 25, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {800, 600, 32, 59 , 0 },
                                                    {800, 600, 32, 59, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {800, 600, 32, 29, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {800, 600, 32, 60 , 0 },
                                                    {800, 600, 32, 25, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {640, 480, 32, 59 , 0 },                                                    
                                                    {640, 480, 32, 59, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {640, 480, 32, 29, (int)User32API.DEVMODE_OPTION.DM_INTERLACED },
                                                    {640, 480, 32, 60 , 0 }
                                                    };          // X_Res, Y_Res, Colour Depth, Refresh Rate, Mode Flags
            int iCommonDisplayModeXY = 0;
            // The size must equal the number of rows in the mode table.
            bool[] CommonDisplaySettingFound = new bool[14];
            deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);

            DisplayModeInfoDataStruct ActiveModeInfo = new DisplayModeInfoDataStruct();
            DisplayModeInfoDataStruct DefaultModeInfo = new DisplayModeInfoDataStruct();

            // Mode indexes start at 0 and increase until EnumDisplaySettings returns 0, which
            // means there are no more modes.
            while (User32API.EnumDisplaySettings(deviceName, iCommonDisplayModeXY, ref deviceMode) > 0)
            {
                ActiveModeInfo.Orientation = 0;
                ActiveModeInfo.XRes = deviceMode.dmPelsWidth;
                ActiveModeInfo.YRes = deviceMode.dmPelsHeight;
                ActiveModeInfo.RefreshRate = deviceMode.dmDisplayFrequency;
                ActiveModeInfo.ColourDepth = deviceMode.dmBitsPerPel;
                ActiveModeInfo.ModeFlag = deviceMode.dmDisplayFlags;

                // make sure it is is supported
                if (ActiveModeInfo.XRes >= 640 &&
                    ActiveModeInfo.YRes >= 480 &&
                    ActiveModeInfo.ColourDepth > 8 &&
                    DefaultModeInfo.XRes == 0)
                {
                    DefaultModeInfo.Orientation = ActiveModeInfo.Orientation;
                    DefaultModeInfo.XRes = ActiveModeInfo.XRes;
                    DefaultModeInfo.YRes = ActiveModeInfo.YRes;
                    DefaultModeInfo.RefreshRate = ActiveModeInfo.RefreshRate;
                    DefaultModeInfo.ColourDepth = ActiveModeInfo.ColourDepth;
                    DefaultModeInfo.ModeFlag = ActiveModeInfo.ModeFlag;
                }

                // A table entry, once found, stays marked. Each device mode is compared against
                // every entry that is still unmarked.
                for (iOSMode = 0; iOSMode < 14; iOSMode++)
                {
                    ActiveModeInfo.XRes = iCommonDisplayMode[iOSMode, 0];
                    ActiveModeInfo.YRes = iCommonDisplayMode[iOSMode, 1];
                    ActiveModeInfo.ColourDepth = iCommonDisplayMode[iOSMode, 2];
                    ActiveModeInfo.RefreshRate = iCommonDisplayMode[iOSMode, 3];
                    ActiveModeInfo.ModeFlag = iCommonDisplayMode[iOSMode, 4];
                    if (!CommonDisplaySettingFound[iOSMode])
                        CommonDisplaySettingFound[iOSMode] = this.IsModeEqual(ActiveModeInfo, deviceMode);
                }

                // The scan stops early as soon as any 1024x768x32 at 59 Hz (non-interlaced or
                // interlaced) or the 29 Hz interlaced variant is found. Those three are the top
                // choices, so there is nothing better left to find.
                if (CommonDisplaySettingFound[0] || CommonDisplaySettingFound[1] || CommonDisplaySettingFound[2])
                    break;
                else
                {
                    // The DEVMODE is reset before the next query, so no fields from the previous
                    // mode survive when the driver fills in fewer of them.
                    deviceMode = new User32API.DEVMODE();
                    deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);
                }
                iCommonDisplayModeXY++;
            }

            // Common settings swap to real settings.
            bool bFound = false;
            DisplayModeInfoDataStruct ActiveDefaultModeInfo = new DisplayModeInfoDataStruct();
            // The first marked row wins, following table order, which prefers higher resolution
            // and then listed refresh order.
            for (iOSMode = 0; iOSMode < 14; iOSMode++)
            {
                if (CommonDisplaySettingFound[iOSMode])
                {
                    ActiveDefaultModeInfo.XRes = iCommonDisplayMode[iOSMode, 0];
                    ActiveDefaultModeInfo.YRes = iCommonDisplayMode[iOSMode, 1];
                    ActiveDefaultModeInfo.ColourDepth = iCommonDisplayMode[iOSMode, 2];
                    ActiveDefaultModeInfo.RefreshRate = iCommonDisplayMode[iOSMode, 3];
                    ActiveDefaultModeInfo.ModeFlag = iCommonDisplayMode[iOSMode, 4];
                    bFound = true;
                    break;
                }
            }

            // The new display goes to the right of the rightmost active display, so it does not
            // overlap the desktop.
            AdjusModePosition(ref ActiveDefaultModeInfo.XPos, ref ActiveDefaultModeInfo.YPos);
            DefaultModeInfo.XPos = ActiveDefaultModeInfo.XPos;
            DefaultModeInfo.YPos = ActiveDefaultModeInfo.YPos;

            int iReturnVal;
            DemShare tmpDEMShare = new DemShare();
            // If no common mode and no usable mode was found, DefaultModeInfo has all sizes zero
            // and the attach is attempted with it anyway.
            if (bFound)
                iReturnVal = tmpDEMShare.OSChangeDisplaySetting(deviceName, ActiveDefaultModeInfo,
                                            3, false);
            else
                iReturnVal = tmpDEMShare.OSChangeDisplaySetting(deviceName, DefaultModeInfo,
                                            3, false);

            if (iReturnVal != (int)User32API.DISP_CHANGE.SUCCESSFUL)
                return false;

            return true;
        }


        /// <summary>
        /// To check a specified modes is equal or not
        /// </summary>
        /// <param name="OneOSModeInfo">A OS mode info</param>
        /// <param name="DevMode">A device mode</param>
        /// <returns>To indicate the specified modes is equal</returns>
        private bool IsModeEqual( DisplayModeInfoDataStruct OneOSModeInfo, User32API.DEVMODE DevMode )
        {
            // This compares resolution, refresh, depth and flags exactly. Position and orientation
            // are ignored.
            if ( OneOSModeInfo.XRes == DevMode.dmPelsWidth
                && OneOSModeInfo.YRes == DevMode.dmPelsHeight
                && OneOSModeInfo.RefreshRate == DevMode.dmDisplayFrequency
                && OneOSModeInfo.ColourDepth == DevMode.dmBitsPerPel 
                && OneOSModeInfo.ModeFlag == DevMode.dmDisplayFlags)
                return true;

            return false;
        }

        /// <summary>
        /// Reports whether the device still lists a mode equal to InputDevMode. On systems that are
        /// not LH, the display flags are ignored in the comparison.
        /// </summary>
        private bool IsModeInTheList( User32API.DEVMODE InputDevMode, String deviceName )
        {
            bool  ret = false;

             User32API.DEVMODE TmpDevMode = new User32API.DEVMODE();
            TmpDevMode.dmSize = (short)Marshal.SizeOf(TmpDevMode);
            int iMode = 0;
            // EnumDisplaySettings returns 0 past the last mode, so a device with no modes yields
            // false.
            while (User32API.EnumDisplaySettings(deviceName, iMode, ref TmpDevMode) > 0)
            {
                if (InputDevMode.dmPelsWidth == TmpDevMode.dmPelsWidth
                        && InputDevMode.dmPelsHeight == TmpDevMode.dmPelsHeight
                        && InputDevMode.dmDisplayFrequency == TmpDevMode.dmDisplayFrequency
                        && InputDevMode.dmBitsPerPel == TmpDevMode.dmBitsPerPel
                        && (InputDevMode.dmDisplayFlags == TmpDevMode.dmDisplayFlags || !DemShare.IsLHOS))
                {
                    ret = true;
                    break;
                }

                // A fresh DEVMODE is made for each query, so no value from the previous mode is
                // carried into the comparison.
                TmpDevMode = new User32API.DEVMODE();
                TmpDevMode.dmSize = (short)Marshal.SizeOf(TmpDevMode);
                iMode++;
            }
            return ret;
        }
        /// <summary>
        /// To set a specified adapter to be primary
        /// </summary>
        /// <param name="newPrimaryDeviceName">The specified adapter's device name </param>
        /// <returns>To indicate the adapter is primary successful or not</returns>
        private bool SetPrimaryDevice(String newPrimaryDeviceName)
        {
            // This collects every attached display except the new primary. Each one gets moved so
            // the layout stays the same around the new origin.
            List<String> OldPrimaryDeviceNames = new List<String>();
            User32API.DISPLAY_DEVICE d = new User32API.DISPLAY_DEVICE();
            d.cb = Marshal.SizeOf(d);            
            int iDevNum = 0;
            int iReturnVal = (int)User32API.DISP_CHANGE.FAILED;
            while (User32API.EnumDisplayDevices(null, iDevNum, ref d, 0))
            {
                if ((1 == (d.StateFlags & 1)) && (!d.DeviceName.Equals(newPrimaryDeviceName)))
                    OldPrimaryDeviceNames.Add(d.DeviceName);
                iDevNum++;
            }
            IntPtr devMode = new IntPtr();
            User32API.DEVMODE DevMode = new User32API.DEVMODE();
            DevMode.dmSize = (short)Marshal.SizeOf(DevMode);
            // The new primary's current position becomes the shift that is applied to all the
            // others.
            User32API.EnumDisplaySettings(newPrimaryDeviceName, User32API.ENUM_CURRENT_SETTINGS, ref DevMode);
            int iOriginalOldPrimaryX = DevMode.dmPositionX;
            int iOriginalOldPrimaryY = DevMode.dmPositionY;
            // The primary must sit at 0,0. Only the position field is flagged, so resolution and
            // depth stay as they are.
            DevMode.dmPositionX = 0;
            DevMode.dmPositionY = 0;

            DevMode.dmFields = (int)User32API.DEVMODE_OPTION.DM_POSITION;

            // CDS_NORESET writes each change to the registry without applying it yet. The final
            // call applies them all together, which avoids a brief layout with two displays at the
            // origin.
            iReturnVal = User32API.ChangeDisplaySettingsEx(newPrimaryDeviceName, ref DevMode, devMode, User32API.CDS_SET_PRIMARY | (int)User32API.CDS_TYPE.CDS_UPDATEREGISTRY | (int)User32API.CDS_TYPE.CDS_NORESET, devMode);
            System.Threading.Thread.Sleep(100);

            foreach (String oneOldPrimaryName in OldPrimaryDeviceNames)
            {
                devMode = new IntPtr();
                DevMode = new User32API.DEVMODE();
                DevMode.dmSize = (short)Marshal.SizeOf(DevMode);
                User32API.EnumDisplaySettings(oneOldPrimaryName, User32API.ENUM_CURRENT_SETTINGS, ref DevMode);
                // Every display shifts by the same offset. Example: the new primary at 1280,0
                // makes the old primary at 0,0 move to -1280,0.
                DevMode.dmPositionX = DevMode.dmPositionX - iOriginalOldPrimaryX;
                DevMode.dmPositionY = DevMode.dmPositionY - iOriginalOldPrimaryY;
                DevMode.dmFields = (int)User32API.DEVMODE_OPTION.DM_POSITION;

                iReturnVal = User32API.ChangeDisplaySettingsEx( oneOldPrimaryName, ref DevMode, devMode, (int)User32API.CDS_TYPE.CDS_UPDATEREGISTRY | (int)User32API.CDS_TYPE.CDS_NORESET, devMode);
                System.Threading.Thread.Sleep(100);
            }
            System.Threading.Thread.Sleep(100);
            // A null device with no DEVMODE applies all the pending registry changes in one call.
            // This return code alone decides the result.
            iReturnVal = User32API.ChangeDisplaySettingsEx(null, devMode, devMode, 0, devMode);
            if (iReturnVal != (int)User32API.DISP_CHANGE.SUCCESSFUL)
                return false;
            return true;
        }

        /// <summary>
        /// To get default mode
        /// </summary>
        /// <param name="defaultMode">Reference value to get mode info</param>
        private void GetDefaultMode(ref User32API.DEVMODE defaultMode)
        {
            User32API.DEVMODE deviceMode = new User32API.DEVMODE();

            // The primary's current mode gives the X position. If there is no primary, the device
            // name lookup returns null.
            String InternalPrimaryName = this.GetDeviceName(this.GetPrimary());
            deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);
            User32API.EnumDisplaySettings(InternalPrimaryName, User32API.ENUM_CURRENT_SETTINGS, ref deviceMode);
            // The mode is forced to 60 Hz, 8 bpp and landscape. The switch below therefore always
            // picks 640x480.
            defaultMode.dmDisplayFrequency = 60;
            defaultMode.dmBitsPerPel = 8;
            defaultMode.dmDisplayOrientation = (int)User32API.DISPLAY_ORIENTATION.LANDSCAPE;
            switch (defaultMode.dmDisplayOrientation)
            {
                case (int)User32API.DISPLAY_ORIENTATION.PORTRAIT:
                    defaultMode.dmPelsWidth = 480;
                    defaultMode.dmPelsHeight = 640;
                    break;
                case (int)User32API.DISPLAY_ORIENTATION.LANDSCAPE_FLIPPED:
                    defaultMode.dmPelsWidth = 640;
                    defaultMode.dmPelsHeight = 480;
                    break;
                case (int)User32API.DISPLAY_ORIENTATION.PORTRAIT_FLIPPED:
                    defaultMode.dmPelsWidth = 480;
                    defaultMode.dmPelsHeight = 640;
                    break;
                case (int)User32API.DISPLAY_ORIENTATION.LANDSCAPE:
                default:
                    defaultMode.dmPelsWidth = 640;
                    defaultMode.dmPelsHeight = 480;
                    break;
            }

            // The display is placed right after the primary's width. Example: a 1280-wide primary
            // puts this display at X=1280, Y=0.
            defaultMode.dmPositionX = deviceMode.dmPelsWidth;
            defaultMode.dmPositionY = 0;
        }

        /// <summary>
        /// Adjus posisition of a specified position
        /// </summary>
        /// <param name="positionX">Return value for new position x</param>
        /// <param name="positionY">Return value for new position y</param>
        private void AdjusModePosition(ref int positionX, ref int positionY)
        {
            int iMaxPositionX = 0;
            int iXResOfMaxPositionX = 0;

            // Each GetActive call runs a full device enumeration. That is one enumeration per
            // cached adapter.
            for (int iIndex = 0; iIndex < _AdapterCountTotal; iIndex++)
            {
                if (this.GetActive(iIndex))
                {
                    String DeviceName = this._OSAdapterInfoData[iIndex].DispDeviceName;
                    User32API.DEVMODE deviceMode = new User32API.DEVMODE();
                    deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);
                    User32API.EnumDisplaySettings(DeviceName, User32API.ENUM_CURRENT_SETTINGS, ref deviceMode);
                    // The width is taken from the rightmost active display; the primary at 0 counts.
                    if (deviceMode.dmPositionX >= iMaxPositionX)
                    {
                        iMaxPositionX = deviceMode.dmPositionX;
                        iXResOfMaxPositionX = deviceMode.dmPelsWidth;
                        positionY = deviceMode.dmPositionY;
                    }
                }
            }
            // Example: the rightmost display at X=1280 with a width of 1024 gives X=2304. With
            // no active display the result is 0 and Y is left unchanged.
            positionX = iMaxPositionX + iXResOfMaxPositionX;
        }

        /// <summary>
        /// To update associate adapters to OS adapter, since no reliable API can give the correct OS adapter relationship!!!
        /// </summary>
        private void UpdateAssociateAllAdaptersToOSAdapter()
        {

            // Each entry is copied, changed and written back, because list elements are structs.
            for (int iIndex = 0; iIndex < this._OSAdapterInfoData.Count; iIndex++)
            {
                List<int> tmpAssociatedAllAdapters = new List<int>();
                String oneTmpUDID = this._OSAdapterInfoData[iIndex].UDID;
                OSAdapterInfoDataStruct oneTmpOSAdapterInfoData;
                oneTmpOSAdapterInfoData = new OSAdapterInfoDataStruct();
                oneTmpOSAdapterInfoData = this._OSAdapterInfoData[iIndex];
                // The UDID is matched against PNP strings with backslashes turned into underscores
                // and "A" added. If nothing matches, the result is -1 and the adapter gets an
                // empty association list.
                oneTmpOSAdapterInfoData.BusNumber = this.GetBusNoByUDID(oneTmpUDID);

                if (-1 != oneTmpOSAdapterInfoData.BusNumber)
                {
                    foreach (PNPVideoCLSDataStruct tmpOnePNPVideoCLSData in this._PNPVideoCLSData)
                    {
                        // PNP strings are turned into UDID form here so they can be compared
                        // against the UDID field.
                        String PnpBusUDID = tmpOnePNPVideoCLSData.PnpString.Replace("\\", "_") + "A";
                        Int32 iBusNo = tmpOnePNPVideoCLSData.BusNo;

                        // These are adapters on the same bus that are not this adapter. The
                        // self-check ignores case, but the lookup below uses exact string
                        // equality.
                        if ((oneTmpOSAdapterInfoData.BusNumber == iBusNo) && (!oneTmpUDID.Equals(PnpBusUDID, StringComparison.InvariantCultureIgnoreCase)))
                        {

                            foreach (OSAdapterInfoDataStruct tmpAssociatedOSAdapterInfoData in this._OSAdapterInfoData)
                            {
                                // Only the first entry with that UDID is added. A PNP entry shared
                                // by several adapters, however, can add the same index more than
                                // once.
                                if (tmpAssociatedOSAdapterInfoData.UDID == PnpBusUDID)
                                {
                                    tmpAssociatedAllAdapters.Add(tmpAssociatedOSAdapterInfoData.DEMAdapterIndex);
                                    break;
                                }
                            }

                        }
                    }
                }

                // Every entry ends up with a non-null array, possibly empty. The deep copies in
                // the getters depend on this.
                oneTmpOSAdapterInfoData.AssociatedAllAdapters = new int[tmpAssociatedAllAdapters.Count];
                tmpAssociatedAllAdapters.CopyTo(oneTmpOSAdapterInfoData.AssociatedAllAdapters);

                this._OSAdapterInfoData[iIndex] = oneTmpOSAdapterInfoData;

            }
        }

        /// <summary>
        /// Get Bus number based on the UDID
        /// </summary>
        /// <param name="UDID">UDID</param>
        /// <returns>Bus number</returns>
        private int GetBusNoByUDID(String UDID)
        {
            int iBusNo = -1;
            // To calculate the relationship between these OSAdapterInfoData and PNPVideoCLSData
            foreach (PNPVideoCLSDataStruct tmpOnePNPVideoCLSData in this._PNPVideoCLSData)
            {
                // This compares exactly and case-sensitively. The first PNP entry that matches
                // supplies the bus number.
                if ((tmpOnePNPVideoCLSData.PnpString.Replace("\\", "_") + "A") == UDID)
                {
                    iBusNo = tmpOnePNPVideoCLSData.BusNo;
                    break;
                }
            }
            return iBusNo;
        }
        /// <summary>
        /// Const, indicate the PRIRETIA vendor ID
        /// </summary>
        public static readonly int PRIRETIAVendorID = 0x1002;  //Default vendor id
        /// <summary>
        /// Const, indicate the max adapters in system
        /// </summary>
        public static readonly int MAX_ADAPTER_COUNT = 32;
        /// <summary>
        /// Const, indicate the driver index is error
        /// </summary>
        internal static readonly int DRIVER_INDEX_ERROR = -1;
        /// <summary>
        /// Const, indicate the device name is error
        /// </summary>
        internal static readonly int DISPLAY_DEVICE_NAME_ERROR = -2;
        /// <summary>
        /// Const, indicate the aspect name is error
        /// </summary>
        internal static readonly int ASPECT_NAME_ERROR = -3;
        /// <summary>
        /// Const, indicate the tree node is error
        /// </summary>
        internal static readonly int TREE_NODE_ERROR = -4;
        /// <summary>
        /// Const, indicate the HDC is error
        /// </summary>
        internal static readonly int HDC_null_ERROR = -5;
    }
}
