/*
 * Declares the adapter, mode and OS interfaces that OSAdapterInfo_0602, OSModeInfo_0602 and
 * OSInfo_0602 implement. Most adapter and mode members take a DEM adapter index, an index into the
 * list that RefreshAdapterInfo builds. Name lookups work on OS device names such as \\.\DISPLAY1.
 */
using System;
using System.Collections.Generic;

using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;
using PRIRETIA.ACE.DEM.OS;

namespace PRIRETIA.ACE.DEM.Foundation
{
#pragma warning disable 1591	// Missing XML comment for publicly visible type or member
	/// <summary>
	/// Marker of every DEM object.
	/// </summary>
	public interface IDEMI
	{
	}

	/// <summary>
	/// The display adapters of the OS, see OSAdapterInfo_0602.
	/// </summary>
	public interface IDEMOSAdapterInfo_0602
	{
		/// <summary>
		/// The tests refresh right after construction, before calling any other member.
		/// </summary>
		void RefreshAdapterInfo(bool refreshADL);
		int GetAdapterCount();
		/// <summary>
		/// In the tests, an index at or past GetAdapterCount throws.
		/// </summary>
		int GetOSAdapterInfo(int demAdapterIndex, ref OSAdapterInfoDataStruct oneOSAdapterInfoData);
		bool GetActive(int demAdapterIndex);
		bool GetActive(string deviceName);
		int GetPrimary();
		/// <summary>
		/// In the tests, a detached display may become primary and the attached secondary may not.
		/// </summary>
		bool IsSetToPrimaryAvailable(int demAdapterIndex);
		/// <summary>
		/// In the tests, the new primary ends at XPos 0, the other displays shift by the same
		/// amount, and a detached display is attached first.
		/// </summary>
		bool SetPrimary(int demAdapterIndex);
		bool IsPrimary(int demAdapterIndex);
		/// <summary>
		/// newlyActivate comes back false when the display had a registry mode and true when a
		/// common mode was chosen. Detaching the primary returns true but leaves it active. An
		/// index past the list returns false.
		/// </summary>
		bool SetActive(int demAdapterIndex, bool adapterStatus, ref bool newlyActivate);
		String GetAdapterName(int demAdapterIndex);
		void EnumAllOSMode();
		/// <summary>
		/// Decided by the vendor id in the PNP device id; in the tests, a PNP id cut off before
		/// that id throws.
		/// </summary>
		bool IsPRIRETIAAdapter(int demAdapterIndex);
		Int32 GetAccelerationLevel(int demAdapterIndex);
		/// <summary>
		/// In the tests, this drops the registry mode of detached displays only.
		/// </summary>
		void CleanUnattachedDevicesModeInRegistery();
		List<OSAdapterInfoDataStruct> GetListOfAdapters();
		bool GetPresent(int demAdapterIndex);
		int GetPresentAdapterCount();
		/// <summary>
		/// Returns -1 for a device name that is not in the list.
		/// </summary>
		int GetDEMAdapterIndex(String deviceName);
		/// <summary>
		/// Returns -1 for a device name that is not in the list.
		/// </summary>
		int GetDriverIndex(String deviceName);
		int GetDriverIndex(int demAdapterIndex);
	}

	/// <summary>
	/// The display modes of the OS, see OSModeInfo_0602.
	/// </summary>
	public interface IDEMOSModeInfo_0602
	{
		bool IsGDIRotationSupported(int demAdapterIndex);
		/// <summary>
		/// The tests treat 0 as success.
		/// </summary>
		int GetOSModeInfo(int demAdapterIndex, ref DisplayModeInfoDataStruct osModeInfo);
		int SetOSModeInfo(int demAdapterIndex, DisplayModeInfoDataStruct osModeInfo);
		int GetOSAllPossibleModeListInfo(int demAdapterIndex, out DisplayModeInfoDataStruct[] osModeInfoList);
	}

	/// <summary>
	/// OS information, see OSInfo_0602.
	/// </summary>
	public interface IDEMOSInfo_0602
	{
		int GetOSInfo(ref OSInfoDataStruct osInfoData);
		bool IsRestrictedUser();
		bool RebootSystem();
		int GetServiceStartMode(string serviceName, ref string ServiceStartMode);
		int ChangeServiceStartMode(string serviceName, string ServiceStartMode);
		void GetWMISupport(ref bool isWMISupport);
		bool IsOSTypeBelowXP();
		bool IsOSTypeLHOrAbove();
		bool IsOS64AndACE32();
		bool IsRemoteSession();
		OSTypeCodeConst GetOSType();
	}
#pragma warning restore 1591	// Missing XML comment for publicly visible type or member
}
