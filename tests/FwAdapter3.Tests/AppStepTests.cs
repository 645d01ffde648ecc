/*
 * Drives the console and external application steps against real processes: a copy of cat stands
 * in for a console app, and small shell scripts stand in for external apps. Launch starts the copy
 * through a step and returns its path, and Send uses that path to reach the running process, so
 * every console test calls Launch first. Each test instance gets its own process name, and Dispose
 * kills whatever processes with that name remain. Results are read from the step's return value,
 * the shared Log, the console-app log file and the process table.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class AppStepTests : HostTest, IDisposable
    {
        // A uniquely named copy of cat: prints its banner file, then echoes each command.
        readonly string mName = "t5c" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Kills every process still running under this test's name, waiting up to two seconds for
        /// each to exit.
        /// </summary>
        public void Dispose()
        {
            foreach (var p in Process.GetProcessesByName(mName)) { p.Kill(); p.WaitForExit(2000); }
        }

        string Launch()
        {
            // The step is given only the name, so the copy must sit in ConsoleApps; the full path
            // returned here is what the launch log and later Send calls use.
            string path = PathOf("AppData/App/ConsoleApps/" + mName);
            File.Copy("/bin/cat", path);
            PathOf("AppData/App/ConsoleApps/banner.txt", "T5 Ready\n");
            // The success text "ready" is found in the banner's "T5 Ready", so the launch check
            // ignores case; the arguments make cat print the banner and then echo commands read
            // from standard input.
            Step<UdaConsoleApplicationStep>("<ApplicationRelativePath>" + mName + "</ApplicationRelativePath><Args>banner.txt -</Args>" +
                "<SuccessText>ready</SuccessText><TimeoutInMilliseconds>5000</TimeoutInMilliseconds><GeneratedProductType>Infiniium</GeneratedProductType>").PerformStep();
            return path;
        }

        /// <summary>
        /// Sends one command to the app at path and returns its response; checks holds the extra
        /// step XML such as SuccessText, FailureText and TimeoutInMilliseconds.
        /// </summary>
        static string Send(string path, string command, string checks)
        {
            return Step<UdaConsoleApplicationStep>("<Command>" + command + "</Command>" + checks).Execute(path, null);
        }

        string Script(string relative, string body)
        {
            // The shebang line makes the file run as a shell script once chmod marks it
            // executable; waiting for chmod ensures the mode is set before any step runs it.
            string path = PathOf(relative, "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        [Fact]
        public void ConsoleAppLaunchesLogsAndAnswersCommand()
        {
            string path = Launch();
            Assert.Contains(mName, File.ReadAllText(PathOf("AppData/App/" + UdaConsoleApplicationStep.ConsoleAppLogFileName)));
            Assert.Contains("[Event] Launching console app: " + path, Log);
            Settings.GetInstance().SetSetting("t5arg", "42");
            // %STG:t5arg% expands to 42 before sending, and cat's echo "ping 42" satisfies the
            // success text PING regardless of case.
            Assert.Equal("ping 42", Send(path, "ping %STG:t5arg%", "<SuccessText>PING</SuccessText><TimeoutInMilliseconds>5000</TimeoutInMilliseconds>"));
            // Running the step again for the same path does not start a second copy; the step
            // reports that the app is already running.
            Assert.Equal("Already running.", Step<UdaConsoleApplicationStep>("").Execute(path, null));
        }

        [Fact]
        public async Task ConsoleAppFailureTimeoutAndNotRunningAreErrors()
        {
            string path = Launch();
            // The echoed line contains both the success and the failure text, and the failure
            // wins, with the error quoting the response.
            var failed = Assert.Throws<ArgumentException>(() => Send(path, "ok Error 7",
                "<SuccessText>ok</SuccessText><FailureText>error</FailureText><TimeoutInMilliseconds>5000</TimeoutInMilliseconds>"));
            Assert.Contains("command failed", failed.Message);
            Assert.Contains("Response: ok Error 7", failed.Message);
            // The echo never contains "never", so the step waits out its 300 ms and reports a
            // timeout.
            var late = Assert.Throws<ArgumentException>(() => Send(path, "hello", "<SuccessText>never</SuccessText><TimeoutInMilliseconds>300</TimeoutInMilliseconds>"));
            Assert.Contains("command timed out", late.Message);
            // With only a failure text given, a response that lacks it is returned as success.
            Assert.Equal("fine", Send(path, "fine", "<FailureText>error</FailureText><TimeoutInMilliseconds>300</TimeoutInMilliseconds>"));
            // No process runs at this altered path.
            var idle = Assert.Throws<ArgumentException>(() => Send(path + "x", "hi", ""));
            Assert.Contains("Application is not running", idle.Message);
            // No timeout is given here; the test only requires the call to finish within five
            // seconds instead of hanging.
            var open = Task.Run(() => Send(path, "still", "<FailureText>error</FailureText>"));
            Assert.Same(open, await Task.WhenAny(open, Task.Delay(5000)));
        }

        [Fact]
        public void OrphanedConsoleAppKeptOnNoKilledOnYes()
        {
            Launch();
            string log = PathOf("AppData/App/" + UdaConsoleApplicationStep.ConsoleAppLogFileName);
            // With messages suppressed the startup prompt about the leftover app is answered No,
            // so both the process and its log entry stay.
            UdaConsoleApplicationStep.OnAppStartup(null);
            Assert.Contains("-> No", Log);
            Assert.Equal(mName, File.ReadAllText(log).Trim());
            Assert.NotEmpty(Process.GetProcessesByName(mName));
            UserMsg.RemoteSuppressAllMessages = false;
            // Showing the exit prompt and answering Yes kills the orphan and deletes the
            // console-app log.
            WhenShown<Form>(f => f.DialogResult = DialogResult.Yes, () => UdaConsoleApplicationStep.OnAppExit(null));
            Assert.Empty(Process.GetProcessesByName(mName));
            Assert.False(File.Exists(log));
        }

        [Fact]
        public void ExternalAppWritesOutputFileAtCfgPath()
        {
            // The script writes its first argument into the file that argument names, so the
            // output file's content shows how the argument was expanded.
            string run = Script("run.sh", "echo \"$1\" > \"$1\"");
            string output = PathOf("AppData/App/ExternalAppScripts/out.txt");
            // %CFG:/out.txt% expands, with DirectoryChar "/", to the output path under
            // ExternalAppScripts, as the assertion below checks.
            Step<UdaExternalApplicationStep>("<ExecuteFullPath>" + run + "</ExecuteFullPath><Args>%CFG:/out.txt%</Args><OutputFullPath>" + output +
                "</OutputFullPath><DirectoryChar>/</DirectoryChar><GeneratedProductType>Infiniium</GeneratedProductType><UseTimeout>True</UseTimeout><TimeoutInMilliseconds>10000</TimeoutInMilliseconds>").PerformStep();
            Assert.Equal(output, File.ReadAllText(output).Trim());
            Assert.Contains("Output file writeable", Log);
        }

        [Fact]
        public void ExternalScriptFolderTimeoutAndUserStop()
        {
            // The output starts as "stale" so a successful run is seen replacing it.
            string output = PathOf("out.txt", "stale");
            // For the Dsa90000A product type, ScriptFileName is found in
            // AppData/Uda/ExternalAppScripts.
            Script("AppData/Uda/ExternalAppScripts/t5.sh", "echo fresh > \"" + output + "\"");
            Script("AppData/Uda/ExternalAppScripts/idle.sh", "exit 0");
            Func<string, string, UdaExternalApplicationStep> step = (script, timeout) => Step<UdaExternalApplicationStep>("<ScriptFileName>" + script +
                "</ScriptFileName><OutputFullPath>" + output + "</OutputFullPath><GeneratedProductType>Dsa90000A</GeneratedProductType><UseTimeout>True</UseTimeout><TimeoutInMilliseconds>" + timeout + "</TimeoutInMilliseconds>");
            step("t5.sh", "10000").PerformStep();
            Assert.Equal("fresh", File.ReadAllText(output).Trim());
            // idle.sh exits at once without writing output, yet the step still times out, and the
            // old output file is gone; the step waits for the output file, not only the process.
            var late = Assert.Throws<ConstraintException>(() => step("idle.sh", "1000").PerformStep());
            Assert.Equal("Timed out (exceeded 1000 ms)", late.Message);
            Assert.False(File.Exists(output));
            using (var dialog = new Form())
            using (var stop = new Timer { Interval = 100 })
            {
                stop.Tick += (s, e) => FW.Run.UserStopped = true;
                stop.Start();
                // Reading Handle creates the window handle before the form is passed to Execute.
                Assert.NotEqual(IntPtr.Zero, dialog.Handle);
                // No exception is expected: a user stop ends the wait quietly, and the finally
                // clears the flag for later tests.
                try { step("idle.sh", "3000").Execute(dialog); }
                finally { FW.Run.UserStopped = false; }
            }
            Assert.Contains("external application will not be notified", Log);
        }
    }
}
