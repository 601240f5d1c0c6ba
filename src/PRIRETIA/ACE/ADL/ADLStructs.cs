using System;
using System.Runtime.InteropServices;

namespace PRIRETIA.ACE.ADL
{
	#region ADL 2 API related structures

	/// <summary>
	/// One adapter as the adapter library reports it. Strings are fixed ADL_MAX_PATH (256) char
	/// fields marshalled inline, so the native layout must match field for field.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct ADLAdapterInfo
	{
		internal int AdapterIndex;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		internal string UDID;
		internal int BusNumber;
		internal int DriverNumber;
		internal int FunctionNumber;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		internal string AdapterName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		internal string DisplayName;
		internal int Present;
		internal int Exist;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		internal string DriverPath;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		internal string DriverPathExt;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		internal string PNPString;
		internal int OSDisplayIndex;
	} // ADLAdapterInfo

	/// <summary>
	/// Fixed block of 32 adapter infos, marshalled inline; ADL fills at most that many.
	/// </summary>
	internal struct ADLAdapterInfoArray
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		internal ADLAdapterInfo[] ADLAdapterInfo;
	} // ADLAdapterInfoArray

	/// <summary>
	/// Fixed block of eight LED colours, marshalled inline; the array must hold exactly eight
	/// entries when passed to native code.
	/// </summary>
	internal struct GlSyncLEDInfoArray
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		internal GLSYNC_LEDCOLOR[] GlSyncLEDsInfo;
	} // 	GlSyncLEDInfoArray

	/// <summary>
	/// Fixed block of eight ints, marshalled inline; a shorter or longer array breaks the native
	/// layout.
	/// </summary>
	internal struct XDAdapterInfoArray
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		internal int[] XDAdapterInfo;
	} // XDAdapterInfoArray 

	#endregion ADL 2 API related structures

	#region ADL 2 API CONSTANTS

	// Definition of CrossDisplay State
	internal enum CROSSDISPLAY_STATE
	{
		MULTIPLEADAPTER = 0,
		CROSSDISPLAY = 1,
	} // CROSSDISPLAY_STATE

	/// <summary>
	/// Bits select which genlock settings a request applies; combine with OR, and only the set bits
	/// are acted on.
	/// </summary>
	[Flags]
	internal enum GLSYNC_CONFIGMASK
	{
		NONE = 0,
		SIGNALSOURCE = 1,    // bit 0
		SYNCFIELD = 2,       // bit 1
		SAMPLERATE = 4,      // bit 2
		SYNCDELAY = 8,       // bit 3
		TRIGGEREDGE = 16,    // bit 4
		SCANRATECOEFF = 32,   // bit 5
		FRAMELOCKCNTL = 64    // bit 6
	} // GLSYNC_CONFIGMASK

	// GlSync LED 2  colors definition
	internal enum GLSYNC_LEDCOLOR
	{
		UNDEFINED = 0,
		NOLIGHT = 1,
		YELLOW = 2,
		RED = 3,
		GREEN = 4,
		FLASH_GREEN = 5,
	} // GLSYNC_LEDCOLOR
	
	// GlSync LED 2  type definition
	internal enum GLSYNC_LEDTYPE
	{
		BNC = 0,
		/// <summary>
		/// Shares value 0 with BNC, so a value of 0 cannot tell the BNC LED from the left RJ45 LED.
		/// </summary>
		RJ45_LEFT = BNC,
		RJ45_RIGHT = 1
	} // GLSYNC_LEDTYPE

	// GlSync framelock settings definition
	[Flags]
	internal enum GLSYNC_FRAMELOCKCNTL
	{
		NONE = 0,
		ENABLE = 1,          // bit 0     
	} // GLSYNC_FRAMELOCKCNTL

	// The bitmask GlSync mode control
	[Flags]
	internal enum GLSYNC_MODECNTL
	{
		NONE = 0,
		GENLOCK = 1,         // bit 0
		TIMINGSERVER = 2,    // bit 1     
	} // GLSYNC_MODECNTL

	[Flags]
	internal enum GLSYNC_MODECNTL_STATUS
	{
		NONE = 0,
		GENLOCK = 1,         // bit 0
		/// <summary>
		/// Separate from GLSYNC_MODECNTL: bit 1 here reports a status rather than requesting
		/// timing-server mode.
		/// </summary>
		SETMODE_REQUIRED = 2,    // bit 1     
	} // GLSYNC_MODECNTL_STATUS

	//  GlSync port type definition
	internal enum GLSYNC_PORT
	{
		UNKNOWN = 0,
		BNC = 1,
		RJ45PORT1 = 2,
		RJ45PORT2 = 3
	} // GLSYNC_PORT

	// GlSync port control settings definition
	internal enum GLSYNC_PORTCNTL
	{
		NONE = 0,
		OUTPUT = 1,
	} // GLSYNC_PORTCNTL

	// GlSync port state definition
	internal enum GLSYNC_PORTSTATE
	{
		UNDEFINED = 0,
		NOCABLE = 1,
		IDLE = 2,
		INPUT = 3,
		OUTPUT = 4,
	} // GLSYNC_PORTSTATE

	// GlSync scan rate  definition. 
	internal enum GLSYNC_SCANRATECOEFF
	{
		UNDEFINED = 0,
		/// <summary>
		/// Codes are ordered from largest to smallest coefficient, not by value; x1 is 8.
		/// </summary>
		x5 = 1,
		x4 = 2,
		x3 = 3,
		x5_DIV_2 = 4,
		x2 = 5,
		x3_DIV_2 = 6,
		x5_DIV_4 = 7,
		x1 = 8,
		x4_DIV_5 = 9,
		x2_DIV_3 = 10,
		x1_DIV_2 = 11,
		x2_DIV_5 = 12,
		x1_DIV_3 = 13,
		x1_DIV_4 = 14,
		x1_DIV_5 = 15

	} // GLSYNC_SCANRATECOEFF

	// GlSync control Signal Source definition
	internal enum GLSYNC_SIGNALSOURCE
	{
		/// <summary>
		/// Values start at 0x100, not 0, so a zero field is not a valid signal source.
		/// </summary>
		UNDEFINED = 0x100,
		FREERUN = 0x101,
		BNCPORT = 0x102,
		RJ45PORT1 = 0x103,
		RJ45PORT2 = 0x104,
	} // GLSYNC_SIGNALSOURCE

	// GlSync mode signal type. 
	internal enum GLSYNC_SIGNALTYPE
	{
		UNDEFINED = 0,
		T480I = 1,
		T576I = 2,
		T480P = 3,
		T576P = 4,
		T720P = 5,
		T1080P = 6,
		T1080I = 7,
		SDI = 8,
		TTL = 9,
		ANALOG = 10,
	} // GLSYNC_SIGNALTYPE

	// Genlock control signal Type definition
	internal enum GLSYNC_SYNCFIELD
	{
		UNDEFINED = 0,
		BOTH = 1,
		FIELD1 = 2,
	} // GLSYNC_SYNCFIELD

	// Genlock control trigger edge definition
	internal enum GLSYNC_TRIGGEREDGE
	{
		UNDEFINED = 0,
		RISING = 1,
		FALLING = 2,
		BOTH = 3,
	} // GLSYNC_TRIGGEREDGE

	#endregion ADL 2 API CONSTANTS

}
