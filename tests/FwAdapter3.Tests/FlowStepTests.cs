/*
 * Exercises the flow-control steps: abort, pause, sleep, HTML table and condition verification
 * against a simulated instrument named T4Vc. The verify tests stage answers with Io.Output, build
 * steps through Verify with limits 0 to 10, and count the queries T4Vc received to see how often a
 * step re-queried. Prompts are answered in the log while messages are suppressed, or through
 * WhenShown setting the dialog result when they are shown.
 */
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AppUtils.Utilities;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.Remote.Exceptions;
using Keysight.DigitalTestApps.Framework.TestSteps.Test;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Steps;
using Keysight.N5467X.GeneratedAppCore;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class FlowStepTests : HostTest
    {
        [Fact]
        public void AbortThrowsRunOrTestAbortWithSubstitutedMessage()
        {
            Api.Singletons.Settings.SetSetting("t4why", "door open");
            // AbortRun true ends the whole run and false ends only the test; both expand %STG:% in
            // the message.
            var run = Assert.Throws<AbortRunException>(() => Step<UdaAbortStep>("<AbortRun>true</AbortRun><Message>Stop: %STG:t4why%</Message>").PerformStep());
            Assert.Equal("Stop: door open", run.Message);
            var test = Assert.Throws<AbortTestException>(() => Step<UdaAbortStep>("<AbortRun>false</AbortRun><Message>%STG:t4why%</Message>").PerformStep());
            Assert.Equal("door open", test.Message);
        }

        [Fact]
        public void PauseContinuesOnOkAndCancelThrows()
        {
            // With messages suppressed, the pause prompt is answered OK in the log and the step
            // returns.
            Step<UdaPauseStep>("").PerformStep();
            Assert.Contains("[Ask] Continue?: Test paused.", Log);
            Assert.EndsWith("-> OK", Log.Trim());
            UserMsg.RemoteSuppressAllMessages = false;
            Assert.Throws<UserCancelledTestException>(() =>
                WhenShown<Form>(f => f.DialogResult = DialogResult.Cancel, () => Step<UdaPauseStep>("").PerformStep()));
        }

        [Fact]
        public void SleepEvaluatesDurationAndSleeps()
        {
            Api.Singletons.Evaluator.SetVar("t4ms", 150);
            var watch = Stopwatch.StartNew();
            // The duration is an expression: 150 * 2 gives 300 ms, inside the 280 to 3000 ms
            // window.
            Step<UdaSleepStep>("<Duration>t4ms * 2</Duration>").PerformStep();
            Assert.InRange(watch.ElapsedMilliseconds, 280, 3000);
            // A fractional duration of 20.9 is cut to 20 ms.
            Assert.Equal("20", Step<UdaSleepStep>("<Duration>20.9</Duration>").Execute(MainModel.MathLibraryExecutor));
        }

        [Fact]
        public void HtmlTableReportsHeaderAndRowsAndSkipsEmptyFile()
        {
            // The first line becomes the header, and "b||" splits into b and two empty cells,
            // which rejoin to the same text.
            var step = Step<UdaHtmlTableStep>("<SourceFullPath>" + PathOf("t.txt", "Name|Value\na|1\nb||\n") + "</SourceFullPath><ColumnDivider>|</ColumnDivider>");
            step.PerformStep();
            var table = FW.Run.Results.Single().Table;
            Assert.Equal(new[] { "Name", "Value" }, table.HeaderRow.Columns.Select(c => c.Text));
            Assert.Equal(new[] { "a|1", "b||" }, table.Rows.Select(r => string.Join("|", r.Columns.Select(c => c.Text))));
            Assert.Equal("2 columns, 2 data rows", step.Execute());
            // An empty source adds no result, so exactly one result remains.
            Step<UdaHtmlTableStep>("<SourceFullPath>" + PathOf("e.txt", "") + "</SourceFullPath><ColumnDivider>|</ColumnDivider>").PerformStep();
            Assert.Single(FW.Run.Results);
        }

        const string Errors = ":SYSTem:ERRor?", Value = ":MEASure:VALue?";
        /// <summary>
        /// Parse takes the first comma-separated field of an answer, so an error reply such as
        /// -102,"Syntax error" yields -102; retries come every 20 ms.
        /// </summary>
        const string Parse = "<ParseCharacters>,</ParseCharacters><IndexToUseOneBased>1</IndexToUseOneBased><AutoRetryIntervalInMilliSeconds>20</AutoRetryIntervalInMilliSeconds>";

        /// <summary>
        /// Each access fetches the T4Vc connection, and Output on it stages what the simulator
        /// answers or records.
        /// </summary>
        static Sicl Io { get { return FW.IO.GetConnection("T4Vc"); } }

        static UdaVerifyConditionStep Verify(string query, string limits, string action, string more = "")
        {
            // The limits are fixed at 0 to 10, and the violation message expands %STG:t4v%.
            return Step<UdaVerifyConditionStep>("<Target>T4Vc</Target><Query>" + query + "</Query><LimitsType>" + limits + "</LimitsType><LimitsMin>0</LimitsMin><LimitsMax>10</LimitsMax>"
                + "<PrecisionLevel>3</PrecisionLevel><ViolationAction>" + action + "</ViolationAction><ViolationMessage>Bad %STG:t4v%</ViolationMessage>" + more);
        }

        static string Timeout(int ms)
        {
            // Adds a retry timeout of ms to the 20 ms retry interval.
            return "<AutoRetryIntervalInMilliSeconds>20</AutoRetryIntervalInMilliSeconds><AutoRetryUseTimeout>True</AutoRetryUseTimeout><AutoRetryTimeoutInMilliSeconds>" + ms + "</AutoRetryTimeoutInMilliSeconds>";
        }

        static int QueriesAfter(int count, string query)
        {
            // Counts how often the query reached T4Vc after the first count lines, which ignores
            // earlier traffic.
            return Received("T4Vc").Skip(count).Count(l => l == query);
        }

        [Fact]
        public void VerifyPassesElseStopsOrAbortsTestAndRejectsNanSentinel()
        {
            Api.Singletons.Settings.SetSetting("t4v", "level");
            Io.Output(":MEASure:VALue 5");
            Verify(Value, "Inband", "Stop").PerformStep();
            Io.Output(":MEASure:VALue 12");
            var stop = Assert.Throws<AbortRunException>(() => Verify(Value, "Inband", "Stop").PerformStep());
            // The message is the expanded violation text, a blank line, and then the limits
            // description.
            Assert.StartsWith("Bad level\n\nValue 12 violates the limits 0 <= Value <= 10", stop.Message);
            Assert.Throws<InvalidConfigurationException>(() => Verify(Value, "Inband", "AbortTest").PerformStep());
            // 9.91E37 is the SCPI not-a-number value; it is rejected even with NeitherLimit.
            Io.Output(":MEASure:VALue 9.91E37");
            var nan = Assert.Throws<AbortRunException>(() => Verify(Value, "NeitherLimit", "Stop").PerformStep());
            Assert.EndsWith("\n\nInvalid value received from instrument", nan.Message);
            Io.Output(":MEASure:VALue 9.5");
            // 9.5 must parse the same way under a culture whose decimal separator is a comma.
            InCulture("de-DE", () => Verify(Value, "Inband", "Stop").PerformStep());
        }

        [Fact]
        public void AutoRetryRequeriesUntilConditionHoldsOrTimesOut()
        {
            int count = Received("T4Vc").Length;
            // The first two error queries return negative codes that fail LowLimit 0, and the
            // third returns 0, which passes, giving three queries in all.
            Io.Output("1BAD");
            Io.Output("2BAD");
            Verify(Errors, "LowLimit", "AutoRetry", Parse).PerformStep();
            Assert.Equal(3, QueriesAfter(count, Errors));

            Io.Output(":MEASure:VALue 12");
            count = Received("T4Vc").Length;
            var watch = Stopwatch.StartNew();
            // 12 never satisfies Inband, so retries continue for about 200 ms before the step
            // fails.
            Assert.Throws<InvalidConfigurationException>(() => Verify(Value, "Inband", "AutoRetry", Timeout(200)).PerformStep());
            Assert.InRange(watch.ElapsedMilliseconds, 150, 2000);
            // With a 20 ms interval, a range rather than an exact count allows for timing jitter.
            Assert.InRange(QueriesAfter(count, Value), 3, 10);

            // With UserStopped set, the retry loop ends without an exception.
            FW.Run.UserStopped = true;
            try { Verify(Value, "Inband", "AutoRetry", Timeout(3000)).PerformStep(); }
            finally { FW.Run.UserStopped = false; }
        }

        [Fact]
        public void PromptActionsRetryOnSuppressedAnswerUntilConditionHolds()
        {
            foreach (var action in new[] { "StopAskContinueAbort", "StopAskContinueNeverMind" })
            {
                Io.Output("1BAD");
                // The suppressed prompt is answered Retry, and the re-query then finds the error
                // queue clear.
                Verify(Errors, "LowLimit", action, Parse).PerformStep();
            }
            // One logged Retry answer is expected for each action.
            Assert.Equal(2, Regex.Matches(Log, @"\[Ask\] Problem Detected: Bad [^\[]*violates[^\[]*-> Retry").Count);
        }

        [Fact]
        public void PromptAnswersCancelThrowsAndIgnoreAcceptsValue()
        {
            UserMsg.RemoteSuppressAllMessages = false;
            Io.Output(":MEASure:VALue 12");
            Assert.Throws<UserCancelledTestException>(() =>
                WhenShown<Form>(f => f.DialogResult = DialogResult.Cancel, () => Verify(Value, "Inband", "StopAskContinueAbort").PerformStep()));
            // Ignore accepts the failing value, and the step returns.
            WhenShown<Form>(f => f.DialogResult = DialogResult.Ignore, () => Verify(Value, "Inband", "StopAskContinueNeverMind").PerformStep());
            Assert.EndsWith("-> Ignore", Log.Trim());
        }
    }
}
