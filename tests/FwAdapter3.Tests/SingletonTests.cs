using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class SingletonTests : HostTest
    {
        static IFwHardwareProfile Hp { get { return Api.Singletons.HardwareProfile; } }

        static void ResetProfile()
        {
            FW.HostProfile.Unanswered.Clear();
            FW.HostProfile.PrimaryInstrumentNickname = "Infiniium";
            FW.HostProfile.UseStandardErrorQuery = true;
            FW.HostProfile.FullErrorQuery = ":SYSTem:ERRor?";
            FW.HostProfile.AddInInterfaceVersion = new Version(17, 0);
            FW.HostProfile.LocalHostIsScope = FW.HostProfile.LocalHostIsDcaScope = false;
            FW.HostProfile.LocalHostIsInfiniiumRealTimeScope = FW.HostProfile.SingleInstrumentAppRunningLocally = false;
        }

        [Fact]
        public void AdapterGivesConstantsAndStepNamespace()
        {
            var fw = new Adapter();
            Assert.Equal(1e6, fw.Constants.Mega);
            Assert.Equal(10, fw.Constants.UdaConsoleApplicationStepTimeoutGranularity);
            Assert.Equal("\n", fw.Constants.UdaListSelectionStepItemSeparator);
            Assert.Null(fw.StaticProperties.ParentDialog);
            var doc = new XmlDocument();
            doc.LoadXml("<Step><Duration>1</Duration></Step>");
            Assert.IsType<UdaSleepStep>(TestStep.MakeStepFromXml("UdaSleepStep", doc.DocumentElement, fw.UdaStepNamespace));
        }

        [Fact]
        public void SettingsReachHostStoreAndFolders()
        {
            var s = Api.Singletons.Settings;
            Assert.True(s.SetSetting("t2.s", "v1"));
            Assert.Equal("v1", Settings.GetInstance().GetSetting("t2.s"));
            Assert.Equal("v1", s.GetSetting("t2.s"));
            Assert.True(s.HasInternalStringVar("t2.s"));
            s.RemoveInternalStringVar("t2.s");
            Assert.False(s.HasInternalStringVar("t2.s"));
            var app = Path.Combine(Folder, "AppData");
            Assert.Equal(new[] { app, Path.Combine(app, "Uda"), Path.Combine(app, "App"), Path.Combine(Folder, "Program") },
                new[] { s.ApplicationDataDir, s.ApplicationDataUdaDir, s.ApplicationDataAppDir, s.ProgramFilesAppDir });
            Assert.Equal("uda/AddIn.xml", s.UserDefinedSubDir + "/" + s.UserDefinedAddInConfigFileName);
        }

        [Fact]
        public void EvaluatorSharesHostVariables()
        {
            var ev = Api.Singletons.Evaluator;
            ev.SetVar("t2x", 4.0);
            ev.SetVar("t2t", "hi");
            Assert.Equal(4.0, Evaluator.Instance.GetVar("t2x"));
            Assert.Equal(4.0, ev.GetVar("t2x"));
            Assert.True(ev.IsVarDefined("t2t"));
            Assert.Equal(-3.0, ev.Evaluate("-(t2x + 2) / 2"));
            Assert.Equal("hi=4", ev.SubstituteVars("%EV:t2t%=%EV:t2x%"));
            ev.RemoveVar("t2x");
            Assert.False(ev.IsVarDefined("t2x"));
            Assert.Throws<FormatException>(() => ev.Evaluate("1 +"));
        }

        [Fact]
        public void IoManagerGivesWorkingConnections()
        {
            var io = Api.Singletons.IoManager;
            var conn = io.GetConnection("t2Io").RealSicl;
            conn.Output(":TIMebase:SCALe 2E-9");
            Assert.Equal("2E-9", conn.Query(":TIMebase:SCALe?"));
            Assert.Equal("SIM::t2Io::INSTR", conn.SiclAddress);
            Assert.Same(FW.IO.GetConnection("t2Io"), conn.FwObject);
            Assert.Same(FW.IO.Scope, io.Scope.RealSicl.FwObject);
        }

        [Fact]
        public void RunManagerAndInternalSettingsReadHostLive()
        {
            var run = Api.Singletons.RunManager;
            var watch = Stopwatch.StartNew();
            run.Sleep(300);
            Assert.InRange(watch.ElapsedMilliseconds, 280, 3000);
            Assert.False(run.UserStopped);
            try
            {
                FW.Run.UserStopped = true;
                FW.InternalSettings.NoScope = true;
                Assert.True(run.UserStopped);
                Assert.True(Api.Singletons.InternalSettings.NoScope);
                watch.Restart();
                run.Sleep(5000);
                Assert.True(watch.ElapsedMilliseconds < 1000);
            }
            finally
            {
                FW.Run.UserStopped = FW.InternalSettings.NoScope = false;
            }
            Assert.False(Api.Singletons.InternalSettings.NoScope);
        }

        [Fact]
        public void AppInfoReachesHost()
        {
            var info = Api.Singletons.AppInfo;
            var oldName = FW.AppInfo.UdaAddInName;
            try
            {
                info.ApplicationName = "t2App";
                info.ApplicationVersion = new Version(2, 3);
                info.UdaAddInName = "t2AddIn";
                info.UdaAddInUserDefinedVersion = new Version(4, 5);
                Assert.Equal("t2App 2.3 t2AddIn 4.5", string.Join(" ", FW.AppInfo.ApplicationName, FW.AppInfo.ApplicationVersion,
                    FW.AppInfo.UdaAddInName, FW.AppInfo.UdaAddInUserDefinedVersion));
                info.ClearScopeCompatibilityInfo_RequiresFsl14();
                info.ClearScopeCompatibilityInfoAddIn_RequiresFsl14();
                info.AddScopeCompatibilityInfo_RequiresFsl14(3, new Version(6, 1));
                info.AddScopeCompatibilityInfoAddIn_RequiresFsl14(5, new Version(7, 2));
                Assert.Equal(new Version(6, 1), Assert.Single(FW.AppInfo.ScopeCompatibility).Value);
                Assert.Equal(5, Assert.Single(FW.AppInfo.ScopeCompatibilityAddIn).Key);
                info.ClearScopeCompatibilityInfo_RequiresFsl14();
                Assert.Empty(FW.AppInfo.ScopeCompatibility);
                Assert.Single(FW.AppInfo.ScopeCompatibilityAddIn);
                info.ClearScopeCompatibilityInfoAddIn_RequiresFsl14();
                Assert.Empty(FW.AppInfo.ScopeCompatibilityAddIn);
            }
            finally
            {
                FW.AppInfo.UdaAddInName = oldName;
            }
        }

        [Fact]
        public void HardwareProfileAsksHost()
        {
            try
            {
                FW.HostProfile.PrimaryInstrumentNickname = "FlexDCA";
                FW.HostProfile.UseStandardErrorQuery = false;
                FW.HostProfile.FullErrorQuery = ":SYST:ERR:NEXT?";
                FW.HostProfile.AddInInterfaceVersion = new Version(16, 2);
                FW.HostProfile.LocalHostIsScope = FW.HostProfile.LocalHostIsDcaScope = true;
                FW.HostProfile.LocalHostIsInfiniiumRealTimeScope = FW.HostProfile.SingleInstrumentAppRunningLocally = true;
                FW.HostProfile.MinimumScopeVersions["t2Feature"] = "9:6.10";
                Assert.Equal("FlexDCA", Hp.PrimaryInstrumentNickname);
                Assert.False(Hp.UseStandardErrorQuery);
                Assert.Equal(":SYST:ERR:NEXT?", Hp.FullErrorQuery);
                Assert.Equal(new Version(16, 2), Hp.GetHostAppMaxSupportedFsl());
                Assert.True(Hp.IsLocalHostAScope() && Hp.IsLocalHostADcaScope() && Hp.IsLocalHostAnInfiniiumRealTimeScope());
                Assert.True(Hp.IsScopeApplicationRunningLocally());
                Assert.True(Hp.IsSiclAddressLocal("TCPIP0::localhost::inst0::INSTR"));
                Assert.False(Hp.IsSiclAddressLocal("TCPIP0::10.9.9.9::inst0::INSTR"));
                Assert.Equal("9:6.10", Hp.GetMinimumScopeVersionInfoForFeature_RequiresFsl15("t2Feature").VersionInfo);
                var sicl = Api.Singletons.IoManager.GetConnection("t2Hp").RealSicl;
                Assert.Equal(":DISK:FILE", Hp.MakeFileTransferScpiCommand_RequiresFsl14(sicl));
                Assert.Equal(":DISK:FILE?", Hp.MakeFileTransferScpiQuery_RequiresFsl16(sicl));
                Assert.Equal(@"C:\Users\Public\Documents\t2Hp", Hp.MakeFileTransferDestinationPath_RequiresFsl14(sicl));
                Hp.LoadSupportLayer("t2Dir");
                Hp.SetHardwareProfile("t2Profile");
                Assert.Equal("t2Dir t2Profile", FW.HostProfile.SupportLayerDir + " " + FW.HostProfile.HardwareProfile);
                Assert.Equal("TCPIP0::t2host::inst0::INSTR", Hp.ConnectToInstrument("t2Label", "TCPIP0::t2host::inst0::INSTR"));
                Assert.Equal("TCPIP0::t2host::inst0::INSTR", FW.IO.GetConnection("t2Label").DeviceAddress);
                FW.HostProfile.PrimaryInstrumentNickname = "InfiniiVision";
                Assert.False(Hp.IsScopeApplicationRunningLocally());
            }
            finally
            {
                ResetProfile();
            }
        }

        [Fact]
        public void HardwareProfileFallsBackWhenHostLacksService()
        {
            try
            {
                FW.HostProfile.Unanswered.UnionWith(new[] { "PrimaryInstrumentNickname", "UseStandardErrorQuery", "FullErrorQuery",
                    "AddInInterfaceVersion", "IsLocalHostAScope", "IsLocalHostADcaScope", "IsLocalHostAnInfiniiumRealTimeScope",
                    "IsSiclAddressLocal", "GetMinimumScopeVersionsInfoForFeature" });
                FW.HostProfile.PrimaryInstrumentNickname = "InfiniiVision";
                FW.HostProfile.UseStandardErrorQuery = false;
                FW.HostProfile.LocalHostIsScope = FW.HostProfile.LocalHostIsDcaScope = true;
                FW.HostProfile.LocalHostIsInfiniiumRealTimeScope = FW.HostProfile.SingleInstrumentAppRunningLocally = true;
                Assert.Equal("Infiniium", Hp.PrimaryInstrumentNickname);
                Assert.True(Hp.IsScopeApplicationRunningLocally());
                Assert.True(Hp.UseStandardErrorQuery);
                Assert.Equal(":SYSTEM:ERROR?", Hp.FullErrorQuery);
                Assert.Equal(new Version(1, 0), Hp.GetHostAppMaxSupportedFsl());
                Assert.False(Hp.IsLocalHostAScope() || Hp.IsLocalHostADcaScope() || Hp.IsLocalHostAnInfiniiumRealTimeScope());
                Assert.True(Hp.IsSiclAddressLocal("TCPIP0::10.9.9.9::inst0::INSTR"));
                Assert.Throws<NotImplementedException>(() => Hp.GetMinimumScopeVersionInfoForFeature_RequiresFsl15("x"));
            }
            finally
            {
                ResetProfile();
            }
        }

        [Fact]
        public void ScopeVersionAndProfileCompatibilityQueryInstrument()
        {
            var match = Api.Singletons.IoManager.GetConnection("t2Infiniium").RealSicl;
            Assert.Equal("Simulated,t2Infiniium,SIM0001,1.0", Hp.GetVersionInfoOfScope_RequiresFsl15(match.SiclAddress).VersionInfo);
            Assert.Equal(string.Empty, Hp.GetVersionInfoOfScope_RequiresFsl15("TCPIP0::t2nowhere::inst0::INSTR").VersionInfo);
            string error;
            Assert.True(Hp.DetermineProfileCompatibility_RequiresFsl14(match, out error));
            Assert.Equal(string.Empty, error);
            Assert.False(Hp.DetermineProfileCompatibility_RequiresFsl14(Api.Singletons.IoManager.GetConnection("t2Other").RealSicl, out error));
            Assert.Contains("Simulated,t2Other", error);
        }
    }
}
