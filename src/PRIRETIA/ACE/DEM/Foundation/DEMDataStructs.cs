using System;

namespace PRIRETIA.ACE.DEM.Foundation
{
#pragma warning disable 1591	// Missing XML comment for publicly visible type or member
	/// <summary>
	/// One display adapter as OSAdapterInfo_0602 keeps it.
	/// </summary>
	public struct OSAdapterInfoDataStruct
	{
		public String UDID;
		public int DEMAdapterIndex;
		public bool Present;
		public int DriverIndex;
		public int OSVideoControllerIndex;
		public String PNPDeviceID;
		public String DeviceIDPath;
		public String AdapterName;
		public String DispDeviceName;
		public String DeviceIDPathExt;
		public bool Exist;
		/// <summary>
		/// DEM indexes of the other adapters on the same bus.
		/// </summary>
		public int[] AssociatedAllAdapters;
		public int BusNumber;
	}

	/// <summary>
	/// OS information; only the computer name is kept.
	/// </summary>
	public struct OSInfoDataStruct
	{
		public String ComputerName;
	}

	internal enum OSInfoTypeCodeConst
	{
		OSINFO_SUCCESS = 0,
		OSINFO_ERROR = -1,
	}

	internal enum OSModeTypeCodeConst
	{
		OSMODE_SUCCESS = 0,
		OSMODE_ERROR = -1,
	}
#pragma warning restore 1591	// Missing XML comment for publicly visible type or member
}
