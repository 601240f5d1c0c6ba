/*
 * Lists each display adapter with its state and current mode, then the OS information. One
 * OSAdapterInfo_0602 object serves as the adapter interface and also backs the mode object, so
 * both work on the same adapter list. The refresh runs first; the per-index loop and the OS calls
 * come after it.
 */
using System;

using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;
using PRIRETIA.ACE.DEM.Foundation;
using PRIRETIA.ACE.DEM.OS;

/// <summary>
/// Example: lists the display adapters with their state and modes, then the OS information.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        OSAdapterInfo_0602 adapterInfo = new OSAdapterInfo_0602();
        IDEMOSAdapterInfo_0602 adapters = adapterInfo;
        // The mode object is given the same adapter object that the refresh below fills, not a
        // second one.
        IDEMOSModeInfo_0602 modes = new OSModeInfo_0602(adapterInfo);
        IDEMOSInfo_0602 os = new OSInfo_0602();

        // Runs before any count or index call reads the adapter list; true is the refreshADL
        // argument.
        adapters.RefreshAdapterInfo(true);
        Console.WriteLine("{0} adapters, {1} present", adapters.GetAdapterCount(), adapters.GetPresentAdapterCount());
        // Valid indexes run from 0 to count - 1; in the tests, GetOSAdapterInfo throws for an
        // index equal to the count.
        for (int i = 0; i < adapters.GetAdapterCount(); i++)
        {
            OSAdapterInfoDataStruct info = new OSAdapterInfoDataStruct();
            DisplayModeInfoDataStruct mode = new DisplayModeInfoDataStruct();
            // This is only the out target for the mode list; the printed value is the call's int
            // result.
            DisplayModeInfoDataStruct[] modeList;
            adapters.GetOSAdapterInfo(i, ref info);
            modes.GetOSModeInfo(i, ref mode);
            Console.WriteLine("[{0}] {1} {2}: present {3}, active {4}, primary {5}, vendor adapter {6}",
                i, adapters.GetAdapterName(i), info.DispDeviceName, adapters.GetPresent(i),
                adapters.GetActive(i), adapters.IsPrimary(i), adapters.IsPRIRETIAAdapter(i));
            // XRes and YRes stay landscape sizes, so a display turned 90 degrees prints its sizes
            // unswapped next to the turn.
            Console.WriteLine("    mode {0}x{1} {2} bpp {3} Hz at {4},{5} turned {6}; {7} modes",
                mode.XRes, mode.YRes, mode.ColourDepth, mode.RefreshRate, mode.XPos, mode.YPos,
                mode.Orientation, modes.GetOSAllPossibleModeListInfo(i, out modeList));
        }

        OSInfoDataStruct osInfo = new OSInfoDataStruct();
        os.GetOSInfo(ref osInfo);
        Console.WriteLine("computer {0}, OS type {1}, 64-bit OS with 32-bit process {2}, remote session {3}",
            osInfo.ComputerName, os.GetOSType(), os.IsOS64AndACE32(), os.IsRemoteSession());
    }
}
