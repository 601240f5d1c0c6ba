/*
 * Checks OSAdapterInfo_0602 against machine files written by Machine.Load. Each test rewrites the
 * shared file, refreshes a new adapter object from it and asserts lookups, attach, detach, primary
 * switches, the acceleration level or the registry clean-up. Positions are read back through
 * OSModeInfo_0602. The expected XPos values follow from the base layout: DISPLAY1 sits at 0 and is
 * 1280 wide, and DISPLAY2 sits at 1280 and is 1024 wide. Every test writes the same file, so
 * Machine turns off parallel test runs.
 */
using System;
using System.Collections.Generic;

using Microsoft.Win32;
using PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared;
using PRIRETIA.ACE.DEM.Foundation;
using PRIRETIA.ACE.DEM.OS;
using Xunit;

namespace PRIRETIA.ACE.DEM.Tests
{
    public class OSAdapterInfoTests
    {
        /// <summary>
        /// Builds a new mode object over the same adapters on each call; Machine.ModeOf also
        /// asserts a 0 return.
        /// </summary>
        private static DisplayModeInfoDataStruct ModeOf(OSAdapterInfo_0602 adapters, int demAdapterIndex)
        {
            return Machine.ModeOf(new OSModeInfo_0602(adapters), demAdapterIndex);
        }

        [Fact]
        public void RefreshReadsTheAdaptersWithTheirBusAssociation()
        {
            OSAdapterInfo_0602 adapters = Machine.Load();
            Assert.Equal(3, adapters.GetAdapterCount());
            // Only DISPLAY3's adapter is not present, so 2 of the 3 count.
            Assert.Equal(2, adapters.GetPresentAdapterCount());
            Assert.True(adapters.GetPresent(1));
            Assert.False(adapters.GetPresent(2));
            List<OSAdapterInfoDataStruct> list = adapters.GetListOfAdapters();
            // Adapters 0 and 1 share bus 1, so each lists the other; adapter 2 is alone on bus 2
            // and lists none.
            Assert.Equal(new[] { 1 }, list[0].AssociatedAllAdapters);
            Assert.Equal(new[] { 0 }, list[1].AssociatedAllAdapters);
            Assert.Empty(list[2].AssociatedAllAdapters);
            Assert.Equal(2, list[2].BusNumber);
            Assert.Equal("Card B", adapters.GetAdapterName(2));
            Assert.Equal(1, adapters.GetDEMAdapterIndex(@"\\.\DISPLAY2"));
            // 5 is the driver index that the machine file gives DISPLAY3's adapter.
            Assert.Equal(5, adapters.GetDriverIndex(@"\\.\DISPLAY3"));
            Assert.Equal(5, adapters.GetDriverIndex(2));
            Assert.Equal(-1, adapters.GetDEMAdapterIndex("none"));
            Assert.Equal(-1, adapters.GetDriverIndex("none"));
            OSAdapterInfoDataStruct info = new OSAdapterInfoDataStruct();
            Assert.Throws<Exception>(() => adapters.GetOSAdapterInfo(3, ref info));
        }

        [Fact]
        public void TellsTheVendorAdapterByItsPnpVendorId()
        {
            // Cuts adapter 1's PNP device id to "PCI\VEN ", so it carries no vendor id; adapter 2
            // has another vendor's id.
            OSAdapterInfo_0602 adapters = Machine.Load(@"PCI\VEN_1002&DEV_0001\2 ", @"PCI\VEN ");
            Assert.True(adapters.IsPRIRETIAAdapter(0));
            Assert.False(adapters.IsPRIRETIAAdapter(2));
            Assert.Throws<Exception>(() => adapters.IsPRIRETIAAdapter(1));
        }

        [Fact]
        public void ReportsActiveAndPrimaryDisplays()
        {
            // DISPLAY2 is removable.
            OSAdapterInfo_0602 adapters = Machine.Load("DISPLAY2 1 ", "DISPLAY2 33 ");
            Assert.True(adapters.GetActive(1));
            Assert.False(adapters.GetActive(2));
            Assert.True(adapters.GetActive(@"\\.\DISPLAY1"));
            Assert.False(adapters.GetActive(@"\\.\DISPLAY3"));
            Assert.Equal(0, adapters.GetPrimary());
            Assert.True(adapters.IsPrimary(0));
            Assert.False(adapters.IsPrimary(1));
            Assert.True(adapters.IsSetToPrimaryAvailable(2));
            Assert.False(adapters.IsSetToPrimaryAvailable(1));
        }

        [Fact]
        public void AttachUsesTheRegistryModeRightOfTheRightmostDisplay()
        {
            // DISPLAY2 stands left of the primary.
            string[] leftOfPrimary = { " 1280 0\n", " -1024 0\n" };
            // DISPLAY2's right edge is -1024 + 1024 = 0 and DISPLAY1's is 0 + 1280 = 1280.
            // DISPLAY3 therefore lands at 1280 with its 800x600 registry mode.
            OSAdapterInfo_0602 adapters = Machine.Load(leftOfPrimary[0], leftOfPrimary[1], Machine.Display3Registry[0], Machine.Display3Registry[1]);
            bool newlyActivate = true;
            Assert.True(adapters.SetActive(2, true, ref newlyActivate));
            Assert.False(newlyActivate);
            Assert.True(adapters.GetActive(2));
            Assert.Equal(new DisplayModeInfoDataStruct { XPos = 1280, XRes = 800, YRes = 600, ColourDepth = 32, RefreshRate = 60 }, ModeOf(adapters, 2));
        }

        [Fact]
        public void AttachWithoutRegistryModeTakesACommonMode()
        {
            OSAdapterInfo_0602 adapters = Machine.Load();
            bool newlyActivate = false;
            Assert.True(adapters.SetActive(2, true, ref newlyActivate));
            Assert.True(newlyActivate);
            // With no registry mode, DISPLAY3 goes right of DISPLAY2 at 1280 + 1024 = 2304, in
            // 1024x768 at 32 bpp and 60 Hz. All three displays list that mode.
            Assert.Equal(new DisplayModeInfoDataStruct { XPos = 2304, XRes = 1024, YRes = 768, ColourDepth = 32, RefreshRate = 60 }, ModeOf(adapters, 2));
        }

        [Fact]
        public void DetachTakesASecondaryOffButNeverThePrimary()
        {
            OSAdapterInfo_0602 adapters = Machine.Load();
            bool newlyActivate = false;
            Assert.True(adapters.SetActive(1, false, ref newlyActivate));
            Assert.False(adapters.GetActive(1));
            Assert.True(adapters.SetActive(0, false, ref newlyActivate));
            Assert.True(adapters.GetActive(0));
            // Index 3 is past the three adapters.
            Assert.False(adapters.SetActive(3, false, ref newlyActivate));
        }

        [Fact]
        public void SetPrimaryMovesTheOthersAroundTheNewPrimary()
        {
            OSAdapterInfo_0602 adapters = Machine.Load();
            // DISPLAY1, 1280 wide, moves to -1280 so that its right edge meets the new primary at
            // 0.
            Assert.True(adapters.SetPrimary(1));
            Assert.Equal(1, adapters.GetPrimary());
            Assert.Equal(0, ModeOf(adapters, 1).XPos);
            Assert.Equal(-1280, ModeOf(adapters, 0).XPos);
            // The current primary's display is not in the adapter list.
            adapters = Machine.Load(@"0 \\.\DISPLAY1 ", @"0 \\.\DISPLAY9 ");
            // The switch still succeeds even though the current primary's display is not in the
            // list.
            Assert.True(adapters.SetPrimary(1));
            Assert.Equal(1, adapters.GetPrimary());
        }

        [Fact]
        public void SetPrimaryAttachesADetachedDisplayFirst()
        {
            OSAdapterInfo_0602 adapters = Machine.Load();
            // DISPLAY3 is first attached at 2304. Shifting every display by -2304 puts DISPLAY3 at
            // 0, DISPLAY1 at -2304 and DISPLAY2 at 1280 - 2304 = -1024.
            Assert.True(adapters.SetPrimary(2));
            Assert.True(adapters.IsPrimary(2));
            Assert.Equal(0, ModeOf(adapters, 2).XPos);
            Assert.Equal(-2304, ModeOf(adapters, 0).XPos);
            Assert.Equal(-1024, ModeOf(adapters, 1).XPos);
        }

        [Fact]
        public void AccelerationLevelComesFromTheDriverKey()
        {
            OSAdapterInfo_0602 adapters = Machine.Load();
            // A1 is the key named in adapter 0's line; adapter 1's key A2 gets no value, so its
            // level reads 0.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"System\DemTest\A1"))
                key.SetValue("Acceleration.Level", 2);
            try
            {
                Assert.Equal(2, adapters.GetAccelerationLevel(0));
                Assert.Equal(0, adapters.GetAccelerationLevel(1));
            }
            finally
            {
                // Removes the whole DemTest tree so that no value carries into later runs.
                Registry.LocalMachine.DeleteSubKeyTree(@"System\DemTest");
            }
        }

        [Fact]
        public void CleanClearsTheRegistryModeOfDetachedDisplays()
        {
            // DISPLAY3 starts detached with an 800x600 registry mode, which ModeOf reads before
            // the clean-up.
            OSAdapterInfo_0602 adapters = Machine.Load(Machine.Display3Registry);
            Assert.Equal(800, ModeOf(adapters, 2).XRes);
            adapters.EnumAllOSMode();
            adapters.CleanUnattachedDevicesModeInRegistery();
            Assert.Equal(640, ModeOf(adapters, 2).XRes);
            Assert.False(adapters.GetActive(2));
            // DISPLAY2 is attached, so its 1024-wide mode stays.
            Assert.Equal(1024, ModeOf(adapters, 1).XRes);
        }
    }
}
