/*
 * Checks the display-mode queries of OSModeInfo_0602 and DemShare against display state built by
 * Machine.Load, with displays indexed from 0. Machine.ModeOf reads a display's current mode back.
 * The set-mode facts use it to confirm that a change was applied, and the refusal facts use it to
 * confirm that the old mode stayed. Every query made with index 3 fails with -1.
 */
using System.Linq;

using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;
using PRIRETIA.ACE.DEM.Foundation;
using PRIRETIA.ACE.DEM.OS;
using Xunit;

namespace PRIRETIA.ACE.DEM.Tests
{
    public class OSModeInfoTests
    {
        [Fact]
        public void CurrentModeOfAttachedDetachedAndMisbehavingDisplays()
        {
            // DISPLAY2's driver answers 0x0; DISPLAY3 keeps a turned mode in the registry.
            OSModeInfo_0602 modes = new OSModeInfo_0602(Machine.Load(
                "1024 768 32 60 0 0 1280 0\nregistry", "0 0 0 0 0 0 1280 0\nregistry",
                "K3 Card B\n", "K3 Card B\nregistry 600 800 16 75 0 1 0 0\n"));
            Assert.Equal(new DisplayModeInfoDataStruct { XRes = 1280, YRes = 1024, ColourDepth = 32, RefreshRate = 60 }, Machine.ModeOf(modes, 0));
            // Although display 1's driver answers 0x0, the reported mode is 640x480 at 8 bits and
            // 60 Hz rather than a zero mode.
            Assert.Equal(new DisplayModeInfoDataStruct { XRes = 640, YRes = 480, ColourDepth = 8, RefreshRate = 60 }, Machine.ModeOf(modes, 1));
            // Display 2's registry mode comes back as 800x600 at 16 bits and 75 Hz, with
            // Orientation 90.
            Assert.Equal(new DisplayModeInfoDataStruct { XRes = 800, YRes = 600, Orientation = 90, ColourDepth = 16, RefreshRate = 75 }, Machine.ModeOf(modes, 2));
            DisplayModeInfoDataStruct mode = new DisplayModeInfoDataStruct();
            Assert.Equal(-1, modes.GetOSModeInfo(3, ref mode));
        }

        [Fact]
        public void ModeListDropsSmallAndSlowModesAndTurnsRotatedOnes()
        {
            OSModeInfo_0602 modes = new OSModeInfo_0602(Machine.Load());
            DisplayModeInfoDataStruct[] list;
            // The returned count equals the list length, and the two 1024x768 entries differ only
            // in Orientation, 0 and 90.
            Assert.Equal(3, modes.GetOSAllPossibleModeListInfo(0, out list));
            Assert.Equal(new[] { "1280x1024/0", "1024x768/0", "1024x768/90" }, list.Select(m => m.XRes + "x" + m.YRes + "/" + m.Orientation));
            Assert.Equal(-1, modes.GetOSAllPossibleModeListInfo(3, out list));
        }

        [Fact]
        public void SetModeAppliesAListedTurnedMode()
        {
            OSModeInfo_0602 modes = new OSModeInfo_0602(Machine.Load());
            DisplayModeInfoDataStruct mode = new DisplayModeInfoDataStruct { XRes = 1024, YRes = 768, Orientation = 90, ColourDepth = 32, RefreshRate = 60 };
            // A listed mode with Orientation 90 is accepted with 0, and ModeOf then reads back the
            // same values field for field.
            Assert.Equal(0, modes.SetOSModeInfo(0, mode));
            Assert.Equal(mode, Machine.ModeOf(modes, 0));
        }

        [Fact]
        public void SetModeRefusesUnlistedModesDetachedDisplaysAndBadIndexes()
        {
            OSModeInfo_0602 modes = new OSModeInfo_0602(Machine.Load());
            DisplayModeInfoDataStruct mode = new DisplayModeInfoDataStruct { XRes = 1600, YRes = 1200, ColourDepth = 32, RefreshRate = 60 };
            // 1600x1200 is not among display 0's three listed modes, so the call returns nonzero
            // and the width stays 1280.
            Assert.NotEqual(0, modes.SetOSModeInfo(0, mode));
            Assert.Equal(1280, Machine.ModeOf(modes, 0).XRes);
            mode.XRes = 800;
            mode.YRes = 600;
            // Display 2 refuses even 800x600 with -1 under the default load, and index 3 fails the
            // same way.
            Assert.Equal(-1, modes.SetOSModeInfo(2, mode));
            Assert.Equal(-1, modes.SetOSModeInfo(3, mode));
        }

        [Fact]
        public void GdiRotationIsNotReportedBelowXP()
        {
            // DISPLAY1 lists a turned mode, but this OS is OTHEROS, below XP.
            Assert.False(new OSModeInfo_0602(Machine.Load()).IsGDIRotationSupported(0));
        }

        [Fact]
        public void GdiRotationSupportNeedsAnAttachedDisplayWithATurnedMode()
        {
            Machine.Load();
            // With the default load DemShare reports GDI rotation support; after the second load,
            // with these strings, it reports none.
            Assert.True(new DemShare().IsGDIRotationSupport());
            Machine.Load("mode 768 1024 32 60 0 1\n", "", "K3 Card B\n", "K3 Card B\nmode 768 1024 32 60 0 1\n");
            Assert.False(new DemShare().IsGDIRotationSupport());
        }
    }
}
