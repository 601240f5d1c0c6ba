using System;
using System.IO;

using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;
using PRIRETIA.ACE.DEM.OS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRETIA.ACE.DEM.Tests
{
    /// <summary>
    /// Writes the machine file that the stand-in of stubs/ plays. The base machine: DISPLAY1
    /// (primary) and DISPLAY2 (secondary, right of it) on the vendor card's bus 1, DISPLAY3
    /// detached with no registry mode on another vendor's bus 2, its adapter not present.
    /// </summary>
    internal static class Machine
    {
        private const string Base = @"arch 64
remote 0
display \\.\DISPLAY1 5 PCI\VEN_1002&DEV_0001 K1 Card A
current 1280 1024 32 60 0 0 0 0
registry 1280 1024 32 60 0 0 0 0
mode 1280 1024 32 60 0 0
mode 1024 768 32 60 0 0
mode 1024 768 32 5 0 0
mode 320 240 32 60 0 0
mode 768 1024 32 60 0 1
display \\.\DISPLAY2 1 PCI\VEN_1002&DEV_0001 K2 Card A
current 1024 768 32 60 0 0 1280 0
registry 1024 768 32 60 0 0 1280 0
mode 1024 768 32 60 0 0
mode 800 600 32 60 0 0
display \\.\DISPLAY3 0 PCI\VEN_1234&DEV_0002 K3 Card B
mode 1024 768 32 60 0 0
mode 800 600 32 60 0 0
adapter 0 1 0 0 1 1 0 \\.\DISPLAY1 PCI_VEN_1002&DEV_0001_1A PCI\VEN_1002&DEV_0001\1 \Registry\Machine\System\DemTest\A1 X Card A
adapter 1 1 0 1 1 1 1 \\.\DISPLAY2 PCI_VEN_1002&DEV_0001_2A PCI\VEN_1002&DEV_0001\2 \Registry\Machine\System\DemTest\A2 X Card A
adapter 2 2 0 0 0 1 5 \\.\DISPLAY3 PCI_VEN_1234&DEV_0002_1A PCI\VEN_1234&DEV_0002\1 \Registry\Machine\System\DemTest\B1 X Card B
service Svc 3
";

        static Machine()
        {
            Environment.SetEnvironmentVariable("DEM_MACHINE", Path.Combine(Path.GetTempPath(), "dem-tests.machine"));
        }

        /// <summary>
        /// Writes the base machine with each pair of texts replaced (old, new, old, new, ...) and
        /// returns the adapters refreshed from it.
        /// </summary>
        internal static OSAdapterInfo_0602 Load(params string[] replacements)
        {
            string text = Base;
            for (int i = 0; i < replacements.Length; i += 2)
            {
                Assert.Contains(replacements[i], text);
                text = text.Replace(replacements[i], replacements[i + 1]);
            }
            File.WriteAllText(Environment.GetEnvironmentVariable("DEM_MACHINE"), text);
            OSAdapterInfo_0602 adapters = new OSAdapterInfo_0602();
            adapters.RefreshAdapterInfo(true);
            return adapters;
        }

        /// <summary>A display's current mode, read through the library.</summary>
        internal static DisplayModeInfoDataStruct ModeOf(OSModeInfo_0602 modes, int demAdapterIndex)
        {
            DisplayModeInfoDataStruct mode = new DisplayModeInfoDataStruct();
            Assert.Equal(0, modes.GetOSModeInfo(demAdapterIndex, ref mode));
            return mode;
        }

        /// <summary>The base machine's DISPLAY3 with a registry mode at 0,0.</summary>
        internal static readonly string[] Display3Registry = { "K3 Card B\n", "K3 Card B\nregistry 800 600 32 60 0 0 0 0\n" };
    }
}
