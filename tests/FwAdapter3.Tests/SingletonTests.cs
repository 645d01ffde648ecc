/*
 * Checks that each singleton exposed through the framework API reads and writes the host's own
 * state: settings, evaluator, run manager, internal settings, I/O manager, app info and hardware
 * profile. Most tests write through one side and read through the other. Shared host state that a
 * test changes is put back in a finally block. ResetProfile restores the host profile, including
 * emptying the set of queries the host leaves unanswered. While that set is filled, the hardware
 * profile returns its own fallback values.
 */
using System;
using System.IO;
using System.Xml;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class SingletonTests : HostTest
    {
        /// <summary>
        /// Hardware profile from the API, whose answers come from FW.HostProfile.
        /// </summary>
        static IFwHardwareProfile Hp { get { return Api.Singletons.HardwareProfile; } }

        /// <summary>
        /// Restores every profile field the tests below change, so later tests see the default
        /// nickname, error query and local-host flags, and no unanswered queries.
        /// </summary>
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
        public void SettingsEvaluatorAndRunManagerReachHost()
        {
            var s = Api.Singletons.Settings;
            // SetSetting returns true, and the value is then visible both on the host and through
            // the API. It counts as an internal string variable until it is removed.
            Assert.True(s.SetSetting("t2.s", "v1"));
            Assert.Equal("v1", Settings.GetInstance().GetSetting("t2.s"));
            Assert.Equal("v1", s.GetSetting("t2.s"));
            Assert.True(s.HasInternalStringVar("t2.s"));
            s.RemoveInternalStringVar("t2.s");
            Assert.False(s.HasInternalStringVar("t2.s"));
            Api.Singletons.Evaluator.SetVar("t2x", 4.0);
            Assert.Equal(4.0, Evaluator.Instance.GetVar("t2x"));
            try
            {
                // Both flags are set on the host and read through the API. The finally puts them
                // back to false so other tests don't run as stopped or without a scope.
                FW.Run.UserStopped = FW.InternalSettings.NoScope = true;
                Assert.True(Api.Singletons.RunManager.UserStopped && Api.Singletons.InternalSettings.NoScope);
            }
            finally
            {
                FW.Run.UserStopped = FW.InternalSettings.NoScope = false;
            }
        }

        [Fact]
        public void IoManagerGivesWorkingConnections()
        {
            var io = Api.Singletons.IoManager;
            // RealSicl is the connection's SICL side. The simulated instrument returns a set value
            // on the matching query, so 2E-9 comes back.
            var conn = io.GetConnection("t2Io").RealSicl;
            conn.Output(":TIMebase:SCALe 2E-9");
            Assert.Equal("2E-9", conn.Query(":TIMebase:SCALe?"));
            // A simulated connection's address is built from the connection name.
            Assert.Equal("SIM::t2Io::INSTR", conn.SiclAddress);
            Assert.Same(FW.IO.GetConnection("t2Io"), conn.FwObject);
            // The API's scope wraps the same host object as FW.IO.Scope.
            Assert.Same(FW.IO.Scope, io.Scope.RealSicl.FwObject);
        }

        [Fact]
        public void AppInfoReachesHost()
        {
            var info = Api.Singletons.AppInfo;
            // The add-in name is saved here and put back in the finally.
            var oldName = FW.AppInfo.UdaAddInName;
            try
            {
                info.ApplicationName = "t2App";
                info.ApplicationVersion = new Version(2, 3);
                info.UdaAddInName = "t2AddIn";
                info.UdaAddInUserDefinedVersion = new Version(4, 5);
                Assert.Equal("t2App 2.3 t2AddIn 4.5", string.Join(" ", FW.AppInfo.ApplicationName, FW.AppInfo.ApplicationVersion,
                    FW.AppInfo.UdaAddInName, FW.AppInfo.UdaAddInUserDefinedVersion));
                // Both lists are cleared first so the single-entry assertions below hold whatever
                // was there before.
                info.ClearScopeCompatibilityInfo_RequiresFsl14();
                info.ClearScopeCompatibilityInfoAddIn_RequiresFsl14();
                info.AddScopeCompatibilityInfo_RequiresFsl14(3, new Version(6, 1));
                info.AddScopeCompatibilityInfoAddIn_RequiresFsl14(5, new Version(7, 2));
                // Each add call fills its own list: the plain one maps key 3 to 6.1, and the
                // add-in one maps key 5 to 7.2.
                Assert.Equal(new Version(6, 1), Assert.Single(FW.AppInfo.ScopeCompatibility).Value);
                Assert.Equal(5, Assert.Single(FW.AppInfo.ScopeCompatibilityAddIn).Key);
                // Clearing one list leaves the other one intact.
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
        public void ScopeRunningLocallyAsksTheNicknamedModel()
        {
            try
            {
                // When a single-instrument app runs locally, the result depends on the nickname:
                // the first name set gives true and the second gives false.
                FW.HostProfile.SingleInstrumentAppRunningLocally = true;
                FW.HostProfile.PrimaryInstrumentNickname = "FlexDCA";
                Assert.True(Hp.IsScopeApplicationRunningLocally());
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
                // Marks each profile query as unanswered, so the host values set below are ignored
                // and the fallbacks appear instead.
                FW.HostProfile.Unanswered.UnionWith(new[] { "PrimaryInstrumentNickname", "UseStandardErrorQuery", "FullErrorQuery",
                    "AddInInterfaceVersion", "IsLocalHostAScope", "IsLocalHostADcaScope", "IsLocalHostAnInfiniiumRealTimeScope",
                    "IsSiclAddressLocal", "GetMinimumScopeVersionsInfoForFeature" });
                FW.HostProfile.PrimaryInstrumentNickname = "InfiniiVision";
                FW.HostProfile.UseStandardErrorQuery = false;
                FW.HostProfile.LocalHostIsScope = FW.HostProfile.LocalHostIsDcaScope = true;
                FW.HostProfile.LocalHostIsInfiniiumRealTimeScope = FW.HostProfile.SingleInstrumentAppRunningLocally = true;
                // The fallback nickname differs from the one set on the host.
                Assert.Equal("Infiniium", Hp.PrimaryInstrumentNickname);
                Assert.True(Hp.IsScopeApplicationRunningLocally());
                Assert.True(Hp.UseStandardErrorQuery);
                // The fallback error query is the upper-case form of the host's default, and the
                // fallback FSL is 1.0.
                Assert.Equal(":SYSTEM:ERROR?", Hp.FullErrorQuery);
                Assert.Equal(new Version(1, 0), Hp.GetHostAppMaxSupportedFsl());
                // Each local-host scope check falls back to false, even though the host flags were
                // set to true.
                Assert.False(Hp.IsLocalHostAScope() || Hp.IsLocalHostADcaScope() || Hp.IsLocalHostAnInfiniiumRealTimeScope());
                // Address locality falls back to true, even for a remote TCP/IP address.
                Assert.True(Hp.IsSiclAddressLocal("TCPIP0::10.9.9.9::inst0::INSTR"));
                // The feature version lookup has no fallback and throws NotImplementedException.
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
            // The version info is the simulated instrument's identification reply. An address with
            // no connection gives an empty string.
            Assert.Equal("Simulated,t2Infiniium,SIM0001,1.0", Hp.GetVersionInfoOfScope_RequiresFsl15(match.SiclAddress).VersionInfo);
            Assert.Equal(string.Empty, Hp.GetVersionInfoOfScope_RequiresFsl15("TCPIP0::t2nowhere::inst0::INSTR").VersionInfo);
            string error;
            // The first connection passes with an empty error. For t2Other the check fails, and
            // its identification reply appears in the error.
            Assert.True(Hp.DetermineProfileCompatibility_RequiresFsl14(match, out error));
            Assert.Equal(string.Empty, error);
            Assert.False(Hp.DetermineProfileCompatibility_RequiresFsl14(Api.Singletons.IoManager.GetConnection("t2Other").RealSicl, out error));
            Assert.Contains("Simulated,t2Other", error);
        }
    }
}
