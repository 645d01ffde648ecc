/*
 * Checks FlexDCA command rewriting: the signal-name substituter renames channel and differential
 * sources through a callback, and the diff handler forwards differential-mode commands to the
 * simulated InfiniiSim model.
 */
using System.Linq;
using Keysight.DigitalTestApps.Support.Dca;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi.Framework;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class FlexDcaTests : HostTest
    {
        static string Rename(string text)
        {
            // The callback wraps each renamed source in angle brackets, which makes every
            // substitution visible in the expected strings.
            return new FlexDcaSignalNameSubstituter().Execute(text, n => "<" + n + ">", Evaluator.Instance);
        }

        [Fact]
        public void SubstituterRenamesChannelsAndDiffsInHeaderAndParameters()
        {
            Api.Singletons.Settings.SetSetting("t3.ch", "channel3");
            Assert.Equal(":<CHAN1A>:DISPlay ON", Rename(":CHAN1:DISPlay ON"));
            Assert.Equal(":<CHAN2B>:SCALe? <DIFF1>", Rename(":CHANnel2B:SCALe? DIFF1"));
            // The setting expands to channel3 before renaming, and its lower case is kept in
            // chan3A; CHAN9 after a space stays as written.
            Assert.Equal(":MEASure:SOURce <chan3A>,<DIFF2c>, CHAN9", Rename(":MEASure:SOURce %STG:t3.ch%,DIFF2c, CHAN9"));
            // Names inside quoted strings are left alone.
            Assert.Equal(":DISPlay:LABel \"CHAN1 'x'\",<CHAN4A>,\"my DIFF1 eye\"", Rename(":DISPlay:LABel \"CHAN1 'x'\",CHAN4,\"my DIFF1 eye\""));
            // A DIFF header, a header without a leading colon, and a common command all pass
            // through unchanged.
            Assert.Equal(":DIFF1:DMODe CHAN1", Rename(":DIFF1:DMODe CHAN1"));
            Assert.Equal("MEASure CHAN1", Rename("MEASure CHAN1"));
            Assert.Equal("*RST", Rename("*RST"));
        }

        [Fact]
        public void DiffHandlerForwardsColonCommandsOnly()
        {
            var sent = FlexDcaModel.I.InfiniiSim.DiffModeCommands;
            // The command list is shared, so only entries added after this count are compared.
            int before = sent.Count;
            Api.Singletons.Settings.SetSetting("t3.mode", "ON");
            var handler = new FlexDcaDiffHandler();
            handler.Execute(":DIFF1:DMODe %STG:t3.mode%", Evaluator.Instance);
            handler.Execute("*RST", Evaluator.Instance);
            handler.Execute("", Evaluator.Instance);
            // The setting is expanded in the forwarded command, while *RST and the empty command
            // are not forwarded.
            Assert.Equal(new[] { ":DIFF1:DMODe ON" }, sent.Skip(before));
        }
    }
}
