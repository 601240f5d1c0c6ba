/*
 * Declares internal integer code sets for display change purposes, binary width and orientation
 * data kind.
 */
namespace PRIRETIA.ACE.DEM.OS
{
#pragma warning disable 1591	// Missing XML comment for publicly visible type or member
	internal enum PurposeCode
	{
		NORMAL = 0,
		HIDE_MODE_SWITCH = 1,
		MODE_SWITCH = 2,
		ATTATCH_DEVICE = 3,
		DETACH_DEVICE = 4,
		SETPRIMARY_DEVICE = 5,
		GDI_ROTATION = 6,
		PRIRETIA_ROTATION = 7,
		
	}
	internal enum OSBinTypeCodeConst
	{
		/// <summary>
		/// OTHERBIT takes -1 so it stays outside the 32-bit and 64-bit codes 0 and 1.
		/// </summary>
		OTHERBIT = -1, OSBINTYPE_32BIT =0, OSBINTYPE_64BIT =1,
	}

	internal enum OrientationDataType
	{
		OSDATATYPE = 0,
		NONOSDATATYPE = 1,
	}

	

#pragma warning restore 1591	// Missing XML comment for publicly visible type or member
}
