using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

/// <summary> Prototypes for class Kernel32. </summary>
public abstract class Kernel32API
{    
	/// <summary>Contains information about the current system.</summary>
	[StructLayout(LayoutKind.Sequential)]  public struct SYSTEM_INFO  
	{ 
		// This is a union of a DWORD and a nested
		// struct containing
		// WORD wProcessorArchitecture and WORD wReserved
		internal ushort wProcessorArchitecture; 
		/// <summary>
		/// This pads out the union with wProcessorArchitecture; both are WORDs, as natively.
		/// </summary>
		internal ushort wReserved; 
		// end union
		internal int dwPageSize; 
		internal IntPtr lpMinimumApplicationAddress; 
		internal IntPtr lpMaximumApplicationAddress; 
		/// <summary>
		/// The native field is pointer-sized, so it is an IntPtr on 32-bit and 64-bit alike.
		/// </summary>
		internal IntPtr dwActiveProcessorMask; 
		internal int dwNumberOfProcessors; 
		internal int dwProcessorType; 
		internal int dwAllocationGranularity; 
		internal ushort wProcessorLevel; 
		internal ushort wProcessorRevision; 
	} 
	// wProcessorArchitecture constants 
	internal const int PROCESSOR_ARCHITECTURE_INTEL     = 0; 
	internal const int PROCESSOR_ARCHITECTURE_MIPS      = 1; 
	internal const int PROCESSOR_ARCHITECTURE_ALPHA     = 2; 
	internal const int PROCESSOR_ARCHITECTURE_PPC       = 3; 
	internal const int PROCESSOR_ARCHITECTURE_SHX       = 4;  
	internal const int PROCESSOR_ARCHITECTURE_ARM       = 5;  
	internal const int PROCESSOR_ARCHITECTURE_IA64      = 6; 
	internal const int PROCESSOR_ARCHITECTURE_ALPHA64   = 7; 
	internal const int PROCESSOR_ARCHITECTURE_MSIL      = 8; 
	internal const int PROCESSOR_ARCHITECTURE_AMD64     = 9; 
	/// <summary>
	/// Reported when a 32-bit process runs on 64-bit Windows and calls GetSystemInfo;
	/// GetNativeSystemInfo reports the real architecture instead.
	/// </summary>
	internal const int PROCESSOR_ARCHITECTURE_IA32_ON_WIN64 = 10;

	/// <summary>Retrieves information about the current system to an application
	/// running under WOW64.</summary>
	/// <remarks>
	/// If the function is called from a 64-bit application, it
	/// is equivalent to the GetSystemInfo function.
	/// 
	/// http://msdn.microsoft.com/en-us/library/ms724340.aspx
	/// </remarks>
    [DllImport("Kernel32.Dll")]
	internal static extern bool GetNativeSystemInfo(ref SYSTEM_INFO SystemInfo);
} // class Kernel32API
