using System;
using System.IO;
using System.Linq;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class AppEventsTests : HostTest
    {
        /// <summary>A StepSequence of one command step per line to instrument.</summary>
        internal static string Seq(string instrument, params string[] commands)
        {
            // Commands go into the XML unescaped, so they must not contain markup characters. The
            // xsi prefix only resolves inside the Run root that RunXml writes, which declares it.
            // For example, Seq("X", "A", "B") gives one StepSequence with two UdaCommandStep
            // children, each naming instrument X.
            return "<Step xsi:type='StepSequence'>" + string.Concat(commands.Select(c =>
                "<Step xsi:type='UdaCommandStep'><Command>" + c + "</Command><Instrument>" + instrument + "</Instrument></Step>")) + "</Step>";
        }

        /// <summary>Writes run.xml into dir/config with the given RunEvents body.</summary>
        internal static void RunXml(string dir, string events)
        {
            Directory.CreateDirectory(Path.Combine(dir, "config"));
            // A null events argument leaves out RunEvents entirely;
            // MalformedRunFileIsToldThenThrown relies on this to get the "missing element:
            // RunEvents" error.
            File.WriteAllText(Path.Combine(dir, "config", "run.xml"),
                "<Run xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>" + (events == null ? "" : "<RunEvents>" + events + "</RunEvents>") + "</Run>");
        }

        void MakeAddIn()
        {
            var s = Api.Singletons.Settings;
            // The file only has to exist, with "<AddIn/>" as its content. Once it exists, the
            // later calls behave differently: LoadProject checks the version, and run.xml is read
            // from the program folder.
            PathOf(Path.Combine(s.ProgramFilesAppDir, s.UserDefinedSubDir, s.UserDefinedAddInConfigFileName), "<AddIn/>");
        }

        [Fact]
        public void UdaRunsGroupStepsAfterUserDefinedAndEndStepsOnce()
        {
            RunXml(Settings.GetInstance().ApplicationDataUdaDir,
                "<OnTestGroupStarting Name='User Defined'>" + Seq("AeUda", "UD 1") + "</OnTestGroupStarting>" +
                "<OnTestGroupStarting Name='Amp'>" + Seq("AeUda", "AMP 1", "AMP 2") + "</OnTestGroupStarting>" +
                "<OnUserDefinedTestGroupEnded>" + Seq("AeUda", "END 1") + "</OnUserDefinedTestGroupEnded>");
            var ev = new AppEvents();
            ev.OnAppStarted();
            ev.OnStartingTestGroup("Amp", 1);
            // The User Defined group has not started yet, so starting the Amp group sends nothing.
            Assert.Empty(Received("AeUda"));
            try
            {
                // The finally block calls OnRunEnded even when an assertion fails, so
                // UserDefinedApp does not stay true for later tests.
                ev.OnStartingTestGroup("User Defined", 0);
                Assert.True(GeneratedAppCore.Utils.UserDefinedApp);
                ev.OnStartingTestGroup("Amp", 2);
                ev.OnUserDefinedTestGroupEnded();
            }
            finally { ev.OnRunEnded(); }
            Assert.False(GeneratedAppCore.Utils.UserDefinedApp);
            // Lines containing "?" are queries sent alongside the commands, so they are filtered
            // out. AMP appears once: it comes from the id 2 call only, not the earlier id 1 call.
            Assert.Equal(new[] { "UD 1", "AMP 1", "AMP 2", "END 1" }, Received("AeUda").Where(l => !l.Contains("?")));
        }

        [Fact]
        public void AddInRunsExitStepsOnlyFromProgramFolder()
        {
            MakeAddIn();
            // On its own, a UDA run.xml with no RunEvents makes OnAppStarted throw. Here it does
            // not throw, so with the add-in present the program-folder file is the one read.
            RunXml(Settings.GetInstance().ApplicationDataUdaDir, null);
            RunXml(Settings.GetInstance().ProgramFilesAppDir,
                "<OnTestGroupStarting Name='User Defined'>" + Seq("AeAddIn", "UD 1") + "</OnTestGroupStarting>" +
                "<OnAppExit>" + Seq("AeAddIn", "EXIT 1") + "</OnAppExit>");
            var ev = new AppEvents();
            ev.OnAppStarted();
            ev.OnStartingTestGroup("User Defined", 0);
            ev.OnRunEnded();
            // The program-folder file also holds a User Defined sequence, yet nothing is sent
            // before OnAppExit.
            Assert.Empty(Received("AeAddIn"));
            ev.OnAppExit();
            Assert.Equal(new[] { "EXIT 1" }, Received("AeAddIn").Where(l => !l.Contains("?")));
            Assert.Equal("OnAppExit()", MainModel.Events.Last());
            RunXml(Settings.GetInstance().ProgramFilesAppDir, "<OnAppExit><Step xsi:type='UdaCommandStep'><Command>X</Command></Step></OnAppExit>");
            ev = new AppEvents();
            ev.OnAppStarted();
            int count = MainModel.Events.Count;
            ev.OnAppExit();
            // This step names no instrument, and the model still receives exactly one event,
            // OnAppExit().
            Assert.Equal("OnAppExit()", MainModel.Events.Skip(count).Single());
        }

        [Fact]
        public void MalformedRunFileIsToldThenThrown()
        {
            var dir = Settings.GetInstance().ApplicationDataUdaDir;
            RunXml(dir, null);
            Assert.Throws<FormatException>(() => new AppEvents().OnAppStarted());
            Assert.Contains("[Information] A run option is malformed. Details:\nrun.xml missing element: RunEvents", Log);
            RunXml(dir, "<OnTestGroupStarting Name='User Defined'><Step xsi:type='NoSuchStep'/></OnTestGroupStarting>");
            // MakeStepFromXml throws ArgumentException for a step type it cannot resolve.
            Assert.Throws<ArgumentException>(() => new AppEvents().OnAppStarted());
            RunXml(dir, "<OnTestGroupStarting Name='User Defined'>" + Seq("AeBad", "UD 1") + "</OnTestGroupStarting>");
            new AppEvents().OnAppStarted();
            // Across the three files, exactly two "malformed" messages are logged; the third file
            // starts without throwing.
            Assert.Equal(2, Log.Split(new[] { "[Information] A run option is malformed" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void LoadProjectAcceptsByBuildNameAndVersion()
        {
            var ev = new AppEvents();
            Version min = new Version(1, 0, 0, 0), older = new Version(0, 9, 9, 9);
            string name = FW.AppInfo.UdaAddInName;
            FW.AppInfo.UdaAddInName = "Uda AddIn";
            try
            {
                // Without the add-in file, OnLoadProject accepts any version. OnLoadAddInProject
                // matches the name ignoring case ("UDA ADDIN" against "Uda AddIn") and rejects
                // older versions and other names.
                Assert.Equal(ProjectAccess.LoadAndAccept, ev.OnLoadProject(older, false));
                Assert.Equal(ProjectAccess.LoadAndAccept, ev.OnLoadAddInProject("UDA ADDIN", min));
                Assert.Equal(ProjectAccess.RejectNoLoad, ev.OnLoadAddInProject("UDA ADDIN", older));
                Assert.Equal(ProjectAccess.RejectNoLoad, ev.OnLoadAddInProject("Other", min));
                MakeAddIn();
                // With the add-in present and the second argument true, OnLoadProject rejects
                // older, and an add-in of any name is accepted.
                Assert.Equal(ProjectAccess.LoadAndAccept, ev.OnLoadProject(min, true));
                Assert.Equal(ProjectAccess.RejectNoLoad, ev.OnLoadProject(older, true));
                Assert.Equal(ProjectAccess.LoadAndAccept, ev.OnLoadAddInProject("Other", older));
            }
            finally { FW.AppInfo.UdaAddInName = name; }
        }

        [Fact]
        public void EventsReachTheModel()
        {
            var ev = new AppEvents();
            int start = MainModel.Events.Count;
            ev.OnControlChanging(new OneOfNCombo { VariableName = "Lane", Value = "2" });
            ev.OnUserDebugModeChanged(true);
            ev.OnDeviceAddressChanged("Scope2");
            ev.OnStartingTrial();
            // A OneOfNCombo change reaches the model as OnConfigChanging with a Name=Value pair.
            Assert.Equal(new[] { "OnConfigChanging(Lane=2)", "OnUserDebugModeChanged(True)", "OnDeviceAddressChanged(Scope2)", "OnStartingTrial()" },
                MainModel.Events.Skip(start));
        }
    }
}
