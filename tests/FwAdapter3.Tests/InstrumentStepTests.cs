/*
 * Tests instrument steps against simulated SICL connections: commands, command files, default
 * setup, file loading, queries, SCPI error reading and file transfer. Steps name their instrument,
 * and the tests read back what each simulated instrument received, along with its timeout and its
 * file store. Several tests change shared state such as the product platform, the host profile or
 * a connection; where they restore it, they do so in finally blocks. Command files and the setups
 * folder live next to the steps' assembly, so the tests create and remove them there.
 */
using System.IO;
using System.Linq;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Support.Dca;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class InstrumentStepTests : HostTest
    {
        /// <summary>
        /// Folder of the assembly that holds the steps; the command and setups folders used below
        /// sit beneath it.
        /// </summary>
        static readonly string AsmDir = Path.GetDirectoryName(typeof(UdaCommandStep).Assembly.Location);

        static Sicl Io(string name) { return FW.IO.GetConnection(name); }

        static string Setting(string name) { return Api.Singletons.Settings.GetSetting(name); }

        [Fact]
        public void CommandReachesInstrumentWithOpcAndTimeoutRestored()
        {
            // WaitForOperationComplete adds an *OPC? after the command, and the connection uses
            // 1234 ms only while the step runs.
            Step<UdaCommandStep>("<Command>:TIMebase:SCALe 2E-9</Command><Instrument>T4Cmd</Instrument><TimeoutInMilliseconds>1234</TimeoutInMilliseconds>"
                + "<WaitForOperationComplete_RequiresFsl15>True</WaitForOperationComplete_RequiresFsl15>").PerformStep();
            Assert.Equal(new[] { ":TIMebase:SCALe 2E-9", "*OPC?" }, Received("T4Cmd"));
            Assert.Equal(10000, Io("T4Cmd").Timeout);
        }

        [Fact]
        public void EmptyInstrumentTakesPlatformNameAndDsa90000RenamesChannels()
        {
            var step = Step<UdaCommandStep>("<Command>:CHANnel1:SCALe 0.1</Command>");
            step.PerformStep();
            // A step with no instrument is filled in with MP and sends its command there.
            Assert.Equal("MP", step.Instrument);
            Assert.Equal(":CHANnel1:SCALe 0.1", Received("MP").Last());
            // On the Dsa90000 platform the command goes to the Dsa90000 connection with CHANnel2
            // renamed to CHAN2A, and the renamed command also reaches the FlexDCA diff-mode list.
            GeneratedAppCore.Utils.ProductPlatform = GeneratedProductPlatform.Dsa90000;
            Step<UdaCommandStep>("<Command>:MEASure:SOURce CHANnel2</Command>").PerformStep();
            Assert.Equal(":MEASure:SOURce CHAN2A", Received("Dsa90000").Last());
            Assert.Equal(":MEASure:SOURce CHAN2A", FlexDcaModel.I.InfiniiSim.DiffModeCommands.Last());
        }

        [Fact]
        public void IgnoredErrorsAreCachedForGetScpiErrorElseCommandThrows()
        {
            const string bad = "<Command>1BAD 2</Command><Instrument>T4Err</Instrument>";
            // With IgnoreLeaveError, the bad command's error stays queued instead of failing the
            // step.
            Step<UdaCommandStep>(bad + "<IgnoreLeaveError>True</IgnoreLeaveError>").PerformStep();
            var get = Step<UdaGetScpiErrorStep>("<Instrument>T4Err</Instrument><VariableName>t4err</VariableName>");
            // Each run reads one error into t4err: first the syntax error, then No error from the
            // empty queue.
            get.PerformStep();
            Assert.Equal("-102,\"Syntax error\"", Setting("t4err"));
            get.PerformStep();
            Assert.Equal("+0,\"No error\"", Setting("t4err"));

            Step<UdaCommandStep>(bad + "<IgnoreLeaveError>True</IgnoreLeaveError>").PerformStep();
            // Without a variable name, the step clears every queued error and reports that it did.
            Assert.Equal("All errors cleared for T4Err", Step<UdaGetScpiErrorStep>("<Instrument>T4Err</Instrument>").Execute(null));
            Assert.Equal("+0,\"No error\"", get.Execute(Api.Singletons.IoManager.GetConnection("T4Err").RealSicl));

            // Without IgnoreLeaveError the error throws, and the 500 ms step timeout is still
            // undone afterwards.
            Assert.Throws<Sicl.SiclIOException>(() => Step<UdaCommandStep>(bad + "<TimeoutInMilliseconds>500</TimeoutInMilliseconds>").PerformStep());
            Assert.Equal(10000, Io("T4Err").Timeout);
        }

        [Fact]
        public void CommandFileSendsCommandsAsStepsOnMpElseWholeFile()
        {
            var folder = Path.Combine(AsmDir, "command");
            var file = Path.Combine(folder, "t4.scpi");
            // Only a folder this test created is deleted at the end.
            bool made = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            // Comment lines starting with # or //, blank and whitespace-only lines, and /x are
            // mixed with commands, some of them indented.
            File.WriteAllText(file, "*OPC?\n# note\n\n \t\n  // set\n/x\n:TIMebase:SCALe 1\n*opc?\n  :CHANnel1:DISPlay ON\n");
            try
            {
                Step<UdaCommandFileStep>("<FileName>t4.scpi</FileName><Instrument>T4File</Instrument>").PerformStep();
                // On the default platform only these three commands arrive, in file order and
                // without indentation.
                Assert.Equal(new[] { ":TIMebase:SCALe 1", "*OPC?", ":CHANnel1:DISPlay ON" }, Received("T4File"));
                GeneratedAppCore.Utils.ProductPlatform = GeneratedProductPlatform.FlexDca;
                // On FlexDca the file goes as a whole, beginning with its first line *OPC? and
                // ending with the display command.
                Step<UdaCommandFileStep>("<FileName>t4.scpi</FileName><Instrument>T4File2</Instrument>").PerformStep();
                Assert.Equal("*OPC?", Received("T4File2").First());
                Assert.Equal(":CHANnel1:DISPlay ON", Received("T4File2").Last());
            }
            finally
            {
                File.Delete(file);
                if (made) Directory.Delete(folder);
            }
        }

        [Fact]
        public void DefaultSetupPresetsScopeOrGivenConnection()
        {
            Step<UdaDefaultSetupStep>("").PerformStep();
            Assert.Equal("*RST", FW.IO.Scope.Received.Last());
            // Given a connection, the preset goes there instead of to the scope.
            Step<UdaDefaultSetupStep>("").Execute(Api.Singletons.IoManager.GetConnection("T4Preset").RealSicl);
            Assert.Equal(new[] { "*RST" }, Received("T4Preset"));
        }

        static string Load(string source, string more = "")
        {
            // Builds a setup-load step that sends :DISK:LOAD with the resolved path; more appends
            // extra XML.
            return "<FileType>Setup</FileType><ScpiPrefix>:DISK:LOAD</ScpiPrefix><SourceFullPath>" + source + "</SourceFullPath>" + more;
        }

        [Fact]
        public void LoadFileOnRemoteScopeTransfersUnderNewNameThenLoads()
        {
            var src = PathOf("src/my.set", "setup data");
            Api.Singletons.Settings.SetSetting("t4n", "7");
            // On the remote scope the file is first transferred under a new name, built from
            // transferred, the expanded suffix 7 and the original extension: transferred7.set.
            Step<UdaLoadFileStep>(Load(src, "<TransferSuffix>%STG:t4n%</TransferSuffix>")).PerformStep();
            var scope = FW.IO.Scope;
            Assert.Equal("setup data", File.ReadAllText(Path.Combine(scope.Instrument.FileStore, "transferred7.set")));
            // The transfer command is second to last and names the source, then a destination
            // under the public documents folder.
            Assert.StartsWith(":DISK:FILE \"" + src + "\",\"C:\\Users\\Public\\Documents\\", scope.Received[scope.Received.Count - 2]);
            Assert.StartsWith(":DISK:LOAD 'C:\\Users\\Public\\Documents\\", scope.Received.Last());
            Assert.EndsWith("transferred7.set'", scope.Received.Last());

            var command = FW.HostProfile.FileTransferCommand;
            FW.HostProfile.FileTransferCommand = string.Empty;
            // With no transfer command configured, the file name is appended to DebugPath and
            // loaded directly.
            try { Step<UdaLoadFileStep>(Load(src, "<DebugPath>/scope/setups</DebugPath>")).PerformStep(); }
            finally { FW.HostProfile.FileTransferCommand = command; }
            Assert.Equal(":DISK:LOAD '/scope/setups/my.set'", scope.Received.Last());
        }

        [Fact]
        public void LoadFileOnLocalConnectionLoadsInPlacePreferringDefaultFolder()
        {
            var src = PathOf("src/t4local.set", "x");
            var setups = Path.Combine(AsmDir, "setups");
            var preferred = Path.Combine(setups, "t4local.set");
            bool made = !Directory.Exists(setups);
            // A localhost address makes the connection local, so files are loaded in place without
            // a transfer.
            Api.Singletons.HardwareProfile.ConnectToInstrument("T4Local", "TCPIP0::localhost::inst0::INSTR");
            FW.Connection.ChangeConnection("T4Local");
            try
            {
                Step<UdaLoadFileStep>(Load(src)).PerformStep();
                Assert.Equal(":DISK:LOAD '" + src + "'", Received("T4Local").Last());
                Directory.CreateDirectory(setups);
                // Once the setups folder beside the assembly holds a file of the same name, that
                // copy is loaded instead.
                File.WriteAllText(preferred, "y");
                Step<UdaLoadFileStep>(Load(src)).PerformStep();
                Assert.Equal(":DISK:LOAD '" + preferred + "'", Received("T4Local").Last());
                // Given an explicit connection, the source path is used even though the preferred
                // copy exists.
                Step<UdaLoadFileStep>(Load(src)).Execute(Api.Singletons.IoManager.GetConnection("T4Local").RealSicl);
                Assert.Equal(":DISK:LOAD '" + src + "'", Received("T4Local").Last());
                // Exactly one command per load reached T4Local.
                Assert.Equal(3, Received("T4Local").Length);
            }
            finally
            {
                FW.Connection.ChangeConnection(null);
                File.Delete(preferred);
                if (made && Directory.Exists(setups)) Directory.Delete(setups);
            }
        }

        [Fact]
        public void LoadFileForInfiniiVisionSendsIeeeBlock()
        {
            var src = PathOf("v.scp", "abc");
            var nickname = FW.HostProfile.PrimaryInstrumentNickname;
            // The InfiniiVision nickname switches loading to an IEEE 488.2 definite-length block.
            FW.HostProfile.PrimaryInstrumentNickname = "InfiniiVision";
            try
            {
                Step<UdaLoadFileStep>("<ScpiPrefix>:SYSTem:SETup</ScpiPrefix><SourceFullPath>" + src + "</SourceFullPath>").PerformStep();
                // #13 is the block header: one length digit, then the length 3 for abc.
                Assert.Equal(":SYSTem:SETup #13", Received("InfiniiVision").Last());
                Assert.Equal("abc", File.ReadAllText(Path.Combine(Io("InfiniiVision").Instrument.FileStore, "SYSTEM_SETUP")));
            }
            finally { FW.HostProfile.PrimaryInstrumentNickname = nickname; }
        }

        [Fact]
        public void QueryStoresTrimmedAnswerUnderStepTimeoutThenRestoresIt()
        {
            const string xml = "<Instrument>T4Query</Instrument><TimeoutInMilliseconds>777</TimeoutInMilliseconds>";
            Io("T4Query").Output(":MEASure:VALue 42.5");
            Step<UdaQueryStep>(xml + "<Query>:MEASure:VALue?</Query><ReservedVariableName>t4q</ReservedVariableName>").PerformStep();
            Assert.Equal("42.5", Setting("t4q"));
            // A command that is not a query gets no answer, so the read fails within the step's
            // 777 ms timeout.
            var x = Assert.Throws<Sicl.SiclIOException>(() => Step<UdaQueryStep>(xml + "<Query>:TIMebase:SCALe 1</Query>").PerformStep());
            Assert.Contains("within 777 ms", x.Message);
            // The connection is back at 10000 ms after the failure.
            Assert.Equal(10000, Io("T4Query").Timeout);

            var make = Api.Adapter.FactoryMethods;
            var device = make.MakeSiclDeviceAdapter();
            device.DeviceName = "T4Trim";
            device.NoErrString = "+0,\"No error\"\n";
            // The query runs on the adapter made for T4Trim, and the expected answer lacks the
            // trailing newline of NoErrString.
            Assert.Equal("+0,\"No error\"", Step<UdaQueryStep>("<Query>:SYSTem:ERRor?</Query>").Execute(make.MakeSiclAdapter(device)));
        }

        static UdaTransferFileStep Transfer(string instrument, string direction, string from, string to)
        {
            // Uses :MMEMory:DATA as the transfer command and a 100 ms timeout.
            return Step<UdaTransferFileStep>("<Instrument>" + instrument + "</Instrument><Scpi>:MMEMory:DATA</Scpi><Direction>" + direction
                + "</Direction><SourceFullPath>" + from + "</SourceFullPath><DestinationFullPath>" + to + "</DestinationFullPath><TimeoutInMilliseconds>100</TimeoutInMilliseconds>");
        }

        [Fact]
        public void TransferFileCopiesForLocalFlexDcaElseTransfersWithScpi()
        {
            string src = PathOf("a.bin", "data"), copy = PathOf("copy.bin"), back = PathOf("back.bin");
            // FlexDca at a loopback address counts as local, so the transfer is a plain file copy
            // with no commands sent; the finally restores the SIM address.
            Api.Singletons.HardwareProfile.ConnectToInstrument("FlexDca", "TCPIP0::127.0.0.1::inst0::INSTR");
            int sent = Received("FlexDca").Length;
            try { Transfer("FlexDca", "ToFlash", src, copy).PerformStep(); }
            finally { Api.Singletons.HardwareProfile.ConnectToInstrument("FlexDca", "SIM::FlexDca::INSTR"); }
            Assert.Equal("data", File.ReadAllText(copy));
            Assert.Equal(sent, Received("FlexDca").Length);

            Transfer("T4Xfer", "ToFlash", src, "C:\\x\\t4.bin").PerformStep();
            // ToFlash sends the SCPI command with the quoted source and destination.
            Assert.Equal(":MMEMory:DATA \"" + src + "\",\"C:\\x\\t4.bin\"", Received("T4Xfer").Last());
            // ToExternal reads the file back from the simulated instrument into back.
            Transfer("T4Xfer", "ToExternal", "C:\\x\\t4.bin", back).Execute(Api.Singletons.IoManager.GetConnection("T4Xfer").RealSicl);
            Assert.Equal("data", File.ReadAllText(back));

            Transfer("Ocsp", "ToFlash", src, "t4.bin").PerformStep();
            // For Ocsp the host profile's file-transfer command is sent instead, followed by a
            // quoted path.
            Assert.StartsWith(FW.HostProfile.FileTransferCommand + " \"", Received("Ocsp").Last());
        }
    }
}
