/*
 * Exercises OSInfo_0602 and DemShare through xUnit facts that compare their answers either with
 * the running process or with state set up by Machine.Load. Several facts call Machine.Load before
 * building the objects under test, so those objects see whatever state that call left. The service
 * facts read a start mode, change it, and read it again to confirm the change held.
 */
using System;

using PRIRETIA.ACE.DEM.Foundation;
using PRIRETIA.ACE.DEM.OS;
using Xunit;

namespace PRIRETIA.ACE.DEM.Tests
{
    public class OSInfoTests
    {
        [Fact]
        public void GetOSInfoGivesTheComputerName()
        {
            OSInfoDataStruct info = new OSInfoDataStruct();
            // GetOSInfo fills the struct passed by ref and returns 0 on success, so the name check
            // only means something after that call.
            Assert.Equal(0, new OSInfo_0602().GetOSInfo(ref info));
            Assert.Equal(Environment.MachineName, info.ComputerName);
        }

        [Fact]
        public void UserIsNotRestrictedWhereHKLMIsWritable()
        {
            Assert.False(new OSInfo_0602().IsRestrictedUser());
        }

        [Fact]
        public void OSTypeAnswersComeFromTheRuntime()
        {
            OSInfo_0602 os = new OSInfo_0602();
            bool isWMISupport = false;
            // GetWMISupport reports through its ref argument, so the flag starts false to show
            // that the call set it to true.
            os.GetWMISupport(ref isWMISupport);
            Assert.Equal(OSTypeCodeConst.OTHEROS, os.GetOSType());
            Assert.True(os.IsOSTypeBelowXP());
            Assert.False(os.IsOSTypeLHOrAbove());
            Assert.True(isWMISupport);
            Assert.False(os.RebootSystem());
        }

        [Fact]
        public void BitnessComesFromTheNativeSystemInfo()
        {
            int osType = -1, appArchType = -1;
            Machine.Load();
            new DemShare().GetOsAndBinaryType(ref osType, ref appArchType);
            Assert.Equal(1, osType);
            // appArchType follows the pointer size of the test process: 1 when IntPtr.Size is 8,
            // and 0 in a 32-bit process.
            Assert.Equal(IntPtr.Size == 8 ? 1 : 0, appArchType);
            // IsOS64AndACE32 is expected to be true exactly when the process is 32-bit while
            // osType reported 1.
            Assert.Equal(appArchType == 0, new OSInfo_0602().IsOS64AndACE32());
            // The fields after the architecture keep the native layout.
            Kernel32API.SYSTEM_INFO systemInfo = new Kernel32API.SYSTEM_INFO();
            Kernel32API.GetNativeSystemInfo(ref systemInfo);
            // Both values are checked against Environment, which reads the same system facts
            // independently of the struct.
            Assert.Equal(Environment.SystemPageSize, systemInfo.dwPageSize);
            Assert.Equal(Environment.ProcessorCount, systemInfo.dwNumberOfProcessors);
            // After reloading with these arguments, osType drops to 0 and IsOS64AndACE32 turns
            // false whatever the process bitness.
            Machine.Load("arch 64", "arch 32");
            new DemShare().GetOsAndBinaryType(ref osType, ref appArchType);
            Assert.Equal(0, osType);
            Assert.False(new OSInfo_0602().IsOS64AndACE32());
        }

        [Fact]
        public void RemoteSessionFollowsTheSessionMetric()
        {
            Machine.Load();
            Assert.False(new OSInfo_0602().IsRemoteSession());
            Machine.Load("remote 0", "remote 1");
            Assert.True(new OSInfo_0602().IsRemoteSession());
        }

        [Fact]
        public void ServiceStartModeIsReadAndChanged()
        {
            Machine.Load();
            OSInfo_0602 os = new OSInfo_0602();
            string mode = null;
            // After Machine.Load() with no arguments, the start mode of "Svc" is expected to be
            // Manual.
            Assert.Equal(0, os.GetServiceStartMode("Svc", ref mode));
            Assert.Equal("Manual", mode);
            Assert.Equal(0, os.ChangeServiceStartMode("Svc", "Disable"));
            Assert.Equal(0, os.GetServiceStartMode("Svc", ref mode));
            Assert.Equal("Disable", mode);
            // Setting the mode the service already has still returns 0, so repeating a change is
            // not an error.
            Assert.Equal(0, os.ChangeServiceStartMode("Svc", "Disable"));
        }

        [Fact]
        public void ServiceStartModeRefusesUnknownServicesAndModes()
        {
            Machine.Load();
            OSInfo_0602 os = new OSInfo_0602();
            string mode = "unread";
            // An unknown service gives -1, and mode keeps its sentinel value, showing that the ref
            // argument is left untouched on failure.
            Assert.Equal(-1, os.GetServiceStartMode("None", ref mode));
            Assert.Equal("unread", mode);
            Assert.Equal(-1, os.ChangeServiceStartMode("None", "Manual"));
            // An unknown service returns a code, but an unknown mode name throws instead of
            // returning -1.
            Exception ex = Assert.Throws<Exception>(() => os.ChangeServiceStartMode("Svc", "Sometimes"));
            Assert.Equal("Invalid service start mode", ex.Message);
        }
    }
}
