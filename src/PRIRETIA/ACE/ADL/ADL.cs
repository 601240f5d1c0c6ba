using System;
using System.Runtime.InteropServices;

namespace PRIRETIA.ACE.ADL
{
	/// <summary>
	/// Prototypes for the adapter library (ADL) calls that the adapter refresh makes.
	/// </summary>
	internal sealed class ADL
	{
		private const string ADL_DLL = "PRIRETIAADL.dll";

		internal enum ADL_ERR
		{
			OK = 0,
		} // ADL_ERR

		internal enum PresentValues
		{
			ADL_TRUE = 1,
		} // PresentValues

		internal enum ExistValues
		{
			ADL_TRUE = 1,
		} // ExistValues

		/// <summary>Asks the driver to detect its adapters again.</summary>
		[DllImport(ADL_DLL)]
		internal static extern int ADL_Main_Control_Refresh();

		[DllImport(ADL_DLL)]
		internal static extern int ADL_Adapter_NumberOfAdapters_Get(ref int lpNumAdapters);

		/// <summary>Fills lpInfo, iInputSize bytes long, with ADLAdapterInfo entries.</summary>
		[DllImport(ADL_DLL)]
		internal static extern int ADL_Adapter_AdapterInfo_Get(IntPtr lpInfo, int iInputSize);
	} // ADL
}
