/*
 * Holds one adapter's plug-and-play record as plain fields: identifying strings, an active flag,
 * and bus, driver and function numbers.
 */
namespace PRIRETIA.ACE.DEM.OS
{
#pragma warning disable 1591
	/// <summary>
	/// Summary description for PNPVideoCLSDataStruct.
	/// </summary>
	internal struct PNPVideoCLSDataStruct
	{
		internal string PnpString;
		internal string ClsGUID;
		internal string VideoGUID;
		internal bool Active;
		internal string AdapterName;
		internal int BusNo;
		internal int DriverNo;
		internal int FunctionNo;

	}
#pragma warning restore 1591
}
