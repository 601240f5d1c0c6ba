using System;
using System.Runtime.InteropServices;

/// <summary>Prototypes for class AdvApi32: the service control manager calls.</summary>
public sealed class AdvApi32
{
    /// <summary>
    /// The head of the Win32 QUERY_SERVICE_CONFIG, up to dwStartType. A class, so that
    /// Marshal.PtrToStructure(IntPtr, object) can fill it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class QUERY_SERVICE_CONFIG
    {
        internal uint dwServiceType;
        internal uint dwStartType;
    }

    public enum SCM_ACCESS : uint
    {
        SC_MANAGER_CONNECT = 0x0001,
    }

    public enum SERVICE_ACCESS : uint
    {
        SERVICE_QUERY_CONFIG = 0x0001,
        SERVICE_CHANGE_CONFIG = 0x0002,
    }

    public enum SERVICE_START : uint
    {
        SERVICE_BOOT_START = 0,
        SERVICE_SYSTEM_START = 1,
        SERVICE_AUTO_START = 2,
        SERVICE_DEMAND_START = 3,
        SERVICE_DISABLED = 4,
    }

    public enum MemoryOperationType_
    {
        /// <summary>Bytes given to QueryServiceConfig: the largest config Windows returns is 8K.</summary>
        MEMORY_ALLOC_SIZE = 8192,
    }

    [DllImport("advapi32.dll")]
    internal static extern IntPtr OpenSCManager(
        string lpMachineName,   // null for this computer
        string lpDatabaseName,  // null for the active database
        uint dwDesiredAccess
        );

    [DllImport("advapi32.dll")]
    internal static extern IntPtr OpenService(
        IntPtr hSCManager,
        string lpServiceName,
        uint dwDesiredAccess
        );

    /// <summary>
    /// Fails when cbBufSize is smaller than the config with its strings; pcbBytesNeeded then
    /// tells the size.
    /// </summary>
    [DllImport("advapi32.dll")]
    internal static extern bool QueryServiceConfig(
        IntPtr hService,
        IntPtr lpServiceConfig,
        uint cbBufSize,
        out uint pcbBytesNeeded
        );

    /// <summary>
    /// uint.MaxValue (SERVICE_NO_CHANGE) and null leave a setting as it is.
    /// </summary>
    [DllImport("advapi32.dll")]
    internal static extern bool ChangeServiceConfig(
        IntPtr hService,
        uint nServiceType,
        uint nStartType,
        uint nErrorControl,
        string lpBinaryPathName,
        string lpLoadOrderGroup,
        IntPtr lpdwTagId,
        string lpDependencies,
        string lpServiceStartName,
        string lpPassword,
        string lpDisplayName
        );

    [DllImport("advapi32.dll")]
    internal static extern bool CloseServiceHandle(
        IntPtr hSCObject
        );
} // class AdvApi32
