/*
 * Launches a console program with redirected input and output, or writes a command line to one it
 * launched earlier, found through a static map keyed by full path that all step instances share.
 * When success or failure text is set, output lines arrive on event handlers that set shared
 * flags, and mCheckResponse polls those flags until success, failure, timeout or a user stop. Each
 * launch appends the process name to a log file; at startup and exit the log is read back so that
 * still-running programs can be reported and, if the user agrees, killed. Echo text goes to a
 * separate console process through SendKeys.
 */
namespace Keysight.N5467X.FwAdapter3.Steps
{
	using Basics;

	using FrameworkApi;
	using FrameworkApi.Framework;

	using System;
	using System.IO;
	using System.Reflection;
	using System.Xml.XPath;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Collections.ObjectModel;
	using System.Security.Permissions;
	using System.Windows.Forms;

	using GeneratedAppCore;

	using DigitalTestApps.Framework.TestSteps.Steps;

	/// <summary>
	/// Launches a console application or sends a command to an already running console application.  If the SuccessText, FailureText or TimeoutInMilliseconds properties are provided the step will wait and check for success or failure accordingly.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class UdaConsoleApplicationStep : TestStep, IUdaConsoleApplicationStep
	{
		#region Constants
		private const Int32 SwMinimize = 6;
		/// <summary>
		/// Poll interval in milliseconds for mCheckResponse; elapsed time is taken from the clock,
		/// so a 25 ms timeout is noticed on the first check after 25 ms have passed, about 30 ms
		/// in.
		/// </summary>
		public const Int32 TimeoutGranularity = 10;
		/// <summary>
		/// Holds one process name per line, appended on each launch and rewritten by
		/// CheckHandleOrphanedConsoleApps.
		/// </summary>
		public const string ConsoleAppLogFileName = "ConsoleAppLaunchLog.txt";
		#endregion

		#region Static Fields
		/// <summary>
		/// Keyed by the Path.GetFullPath form of the program path; an entry for an exited process
		/// stays until mGetProcess next looks it up and removes it.
		/// </summary>
		private static readonly Dictionary<string, Process> sProcesses = new Dictionary<string, Process>();
		#endregion

		#region Fields
		private string mApplicationFullPath;
		private string mArgs;
		private string mCommand;
		/// <summary>
		/// Optional; while it is null or has exited, mWriteEcho and mFlushEcho do nothing.
		/// </summary>
		private Process mEchoConsoleProcess;
		private String mFailureResponse;
		private string mFailureText;
		private GeneratedAppCore.GeneratedProductType mGeneratedProductType;
		/// <summary>
		/// These fields are written by the output handler on the process's reader threads and read
		/// by mCheckResponse and Execute.
		/// </summary>
		private String mMostRecentResponse;
		Boolean mResponseContainedFailureText;
		Boolean mResponseContainedSuccessText;
		private int mSleepInMilliSeconds;
		private String mSuccessResponse;
		private string mSuccessText;
		/// <summary>
		/// Zero or less means no time limit; mCheckResponse then behaves differently depending on
		/// whether SuccessText is set.
		/// </summary>
		private double mTimeoutInMilliseconds;
		/// <summary>
		/// ImplementPerformStep overwrites this before each run; callers of Execute directly use
		/// whatever value was set.
		/// </summary>
		private string mConsoleAppLogPath = string.Empty;
		#endregion

		#region Construction
		public UdaConsoleApplicationStep()
		{
			return;
		}

		public UdaConsoleApplicationStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaConsoleApplication, encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}
		#endregion

		#region Properties (IUdaConsoleApplicationStep: interface implementation)
		// IUdaStep members for use by object factory and scripting infrastructure.
		public string ApplicationRelativePath { get; set; }

		public string SuccessText 
		{
			// Variables are substituted on every read, so the output handler and the error
			// messages see the current values, not the text stored when the step was built.
			get { return Api.Singletons.Evaluator.SubstituteVars(mSuccessText); }
			set { mSuccessText = value; return; }
		}
		public string TimeoutInMilliseconds 
		{
			get { return this.mTimeoutInMilliseconds.ToString(); }
			// Parsed with the current culture; a non-numeric string throws FormatException.
			set { this.mTimeoutInMilliseconds = double.Parse(value); return; }
		}
		public string FailureText 
		{
			get { return Api.Singletons.Evaluator.SubstituteVars(mFailureText); }
			set { mFailureText = value; return; }
		}
		public string Command 
		{
			get { return Api.Singletons.Evaluator.SubstituteVars(mCommand); }
			set { mCommand = value; return; }
		}
		public string ConsoleAppLogPath
		{
            get
            {
                return mConsoleAppLogPath;
            }
            set
            {
                mConsoleAppLogPath = value;
            }
        }
		public string Args 
		{ 
			get { return Api.Singletons.Evaluator.SubstituteVars(mArgs); }
			set { mArgs = value; return; }
		}
		public string SleepInMilliSeconds
		{
			get { return this.mSleepInMilliSeconds.ToString(); }
			// Used as a pause at the end of every Execute call that reached a process.
			set { this.mSleepInMilliSeconds = int.Parse(value); }
		}
		public string GeneratedProductType
		{
			get { return mGeneratedProductType.ToString(); }
			// Enum.Parse is case-sensitive here and throws ArgumentException on unknown names;
			// only Dsa90000A and Infiniium are then accepted by ImplementPerformStep.
			set { this.mGeneratedProductType = (GeneratedAppCore.GeneratedProductType)Enum.Parse(typeof(GeneratedAppCore.GeneratedProductType), value); }
		}
		#endregion

		#region Methods (IUdaConsoleApplicationStep: interface implementation)
		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override Boolean ImplementPerformStep()
		{
		    string applicationPath;
		    // The product type picks the base folder for ApplicationRelativePath; any other value
		    // throws before anything is launched.
		    switch (mGeneratedProductType)
		    {
		        case GeneratedAppCore.GeneratedProductType.Dsa90000A:
		            applicationPath = Path.Combine(Api.Singletons.Settings.ApplicationDataUdaDir, "ConsoleApps");
		            break;
		        case GeneratedAppCore.GeneratedProductType.Infiniium:
		            applicationPath = Path.Combine(Api.Singletons.Settings.ApplicationDataAppDir, "ConsoleApps");
		            break;
		        default:
                    throw new ArgumentOutOfRangeException();
		    }

		    string applicationFullPath = Path.Combine(applicationPath, ApplicationRelativePath);

            ConsoleAppLogPath = Api.Singletons.Settings.ApplicationDataAppDir;

			// A null echo process means no echo text is sent during a sequence run.
			this.Execute(applicationFullPath, null);           

			return true;
		}

		#region IUdaConsoleApplicationStep implementation
		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public String Execute(String applicationFullPath, Process echoConsoleProcess)
		{
			// Normalising the path makes different spellings of the same program share one map
			// entry.
			this.mApplicationFullPath = Path.GetFullPath(applicationFullPath);
			this.mEchoConsoleProcess = echoConsoleProcess;
			// These are reset on each call because one step instance can run many times and the
			// handlers only ever set them.
			this.mMostRecentResponse = string.Empty;
			this.mSuccessResponse = this.mFailureResponse = string.Empty;

			this.mResponseContainedFailureText = false;
			this.mResponseContainedSuccessText = false;

			Process process = null;
			try
			{
				process = mGetProcess(this.mApplicationFullPath);
				if (string.IsNullOrEmpty(this.Command))
				{
					// No command string: User intends to launch the console application.

					if (process != null)
					{
						// No second instance is started; the finally block still runs for this
						// process, flushing the echo and sleeping.
						return "Already running.";
					}

					// Kill any other instances of the same console app (across machine).  Potentially on a launch, a console app is still running from a previous test.
					BasicUtils.KillProcessesWithSameName(Path.GetFileNameWithoutExtension(this.mApplicationFullPath));

				    // Redirecting the standard streams requires UseShellExecute to be false;
				    // output and error are decoded as ASCII.
				    process = new Process
				    {
				        StartInfo =
				        {
				            Arguments = this.Args,
				            FileName = this.mApplicationFullPath,
				            WorkingDirectory = Path.GetDirectoryName(this.mApplicationFullPath),
				            RedirectStandardInput = true,
				            RedirectStandardOutput = true,
				            RedirectStandardError = true,
				            StandardOutputEncoding = System.Text.Encoding.ASCII,
				            StandardErrorEncoding = System.Text.Encoding.ASCII,
				            CreateNoWindow = true,
				            UseShellExecute = false
				        }
				    };

				    Api.StaticMethods.LogEvent("Launching console app: " + this.mApplicationFullPath);
					this.mWriteEcho("> Launch " + this.mApplicationFullPath + ", Args=\"" + this.Args + "\"");
					process.Start();

					// Handlers are attached before reading starts, so the first lines of output
					// are checked against the texts.
					if(this.mNeedVerifyResult())
					{
						this.mSubscribeToOutput(process);
					}

					System.Threading.Thread.Sleep(100);
					// The asynchronous reads are started once, at launch; later command calls on
					// the same process only attach and detach handlers.
					process.BeginOutputReadLine();
					process.BeginErrorReadLine();

					this.mLogConsoleAppLaunch(process.ProcessName);

					NativeMethods.ShowWindow(process.MainWindowHandle, SwMinimize);

					// Stored so later command steps for the same path can find this process.
					mAddProcess(this.mApplicationFullPath, process);
				}
				else
				{
					// Command string provided: User expects the app to be launched (or already running).

					if (process == null)
					{
						// A command needs a live process held in this application's map; a
						// matching process started any other way is not found.
						throw new ArgumentException("Cannot send a command to the console app: " + this.mApplicationFullPath + "\n\nReason: Application is not running.");
					}

					string consoleAppName = Path.GetFileNameWithoutExtension(this.mApplicationFullPath);
					mWriteEcho("> " + this.Command + " \t[" + consoleAppName + "]");
					// Handlers are attached before the command is written, so its reply lines are
					// captured.
					if(this.mNeedVerifyResult())
					{
						this.mSubscribeToOutput(process);
					}

					process.StandardInput.WriteLine(this.Command);
					process.StandardInput.Flush();
				}

				// Wait for console program to finish command before proceeding.
				if(this.mNeedVerifyResult())
				{
					// Blocks until success, failure, timeout or a user stop; failure and a missed
					// success throw ArgumentException.
					this.mCheckResponse();
					if(Api.Singletons.RunManager.UserStopped)
					{
						return string.Empty;
					}
				}

				// Return priority is the matched success line, then the matched failure line, then
				// the last line received, which is empty when nothing was verified and can be null
				// at end of stream.
				if(!string.IsNullOrEmpty(this.mSuccessResponse))
				{
					return this.mSuccessResponse;
				}

				if(!String.IsNullOrEmpty(this.mFailureResponse))
				{
					return this.mFailureResponse;
				}

				return this.mMostRecentResponse;
			}
			finally
			{
				if (process != null)
				{
					if(this.mNeedVerifyResult())
					{
						// Detaching stops this step's handler from changing its fields when the
						// same process answers a later step.
						this.mUnsubscribeFromOutput(process);
					}

					this.mFlushEcho();
					// This pause follows every call that reached a process, including "Already
					// running." and calls that threw.
					System.Threading.Thread.Sleep(this.mSleepInMilliSeconds);
				}
			}
		}
		#endregion

		#region Log the launch
		/// <summary>
		/// Appends rather than overwrites, creating the log folder first if it is missing.
		/// </summary>
		private void mLogConsoleAppLaunch(String name)
		{
		    StreamWriter logger = null;

			try
			{
				string logFile = Path.Combine(this.ConsoleAppLogPath, ConsoleAppLogFileName);
				if(!Directory.Exists(this.ConsoleAppLogPath))
				{
					Directory.CreateDirectory(this.ConsoleAppLogPath);
				}

				logger = new StreamWriter(logFile, true);
				logger.WriteLine(name);
			}
			finally
			{
				if(logger != null)
				{
					logger.Close();
				}
			}

			return;
		}
		#endregion

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public static void OnAppStartup(Form parent)
		{
			// Startup and exit both use the same check against the application data folder.
			CheckHandleOrphanedConsoleApps(parent, Api.Singletons.Settings.ApplicationDataAppDir);
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public static void OnAppExit(Form parent)
		{
			CheckHandleOrphanedConsoleApps(parent, Api.Singletons.Settings.ApplicationDataAppDir);
		}

		private void mSubscribeToOutput(Process process)
		{
			// One handler serves both streams, so error lines are checked against the same texts
			// as normal output.
			process.OutputDataReceived += this.mOnDataReceivedFromConsoleApp;
			process.ErrorDataReceived += this.mOnDataReceivedFromConsoleApp;
		}

		private void mUnsubscribeFromOutput(Process process)
		{
			process.OutputDataReceived -= this.mOnDataReceivedFromConsoleApp;
			process.ErrorDataReceived -= this.mOnDataReceivedFromConsoleApp;
		}

		private static void mAddProcess(String fullPath, Process process)
		{
			// The indexer replaces any earlier entry for the same path.
			sProcesses[fullPath] = process;
		}

		private static Process mGetProcess(String applicationFullPath)
		{
			if(!sProcesses.ContainsKey(applicationFullPath))
			{
				return null;
			}

			Process process = sProcesses[applicationFullPath];
			// An exited process is dropped here, so the next call with an empty command launches a
			// new one.
			if(process.HasExited)
			{
				sProcesses.Remove(applicationFullPath);
				return null;
			}

			return process;
		}

		private Boolean mNeedVerifyResult()
		{
			return mNeedVerifySuccess() || mNeedVerifyFailure();
		}

		private Boolean mNeedVerifyFailure()
		{
			return !string.IsNullOrEmpty(this.FailureText);
		}

		private Boolean mNeedVerifySuccess()
		{
			return !string.IsNullOrEmpty(this.SuccessText);
		}

		private void mOnDataReceivedFromConsoleApp(Object o, DataReceivedEventArgs e)
		{
			// Called on a thread-pool thread. A null Data value marks the end of the stream. The
			// other stream's handler may overwrite the field at any time, so e.Data is read below.
			mMostRecentResponse = e.Data;

			// A null or empty line is echoed but never matched against the texts.
			if(string.IsNullOrEmpty(e.Data))
			{
				this.mWriteEcho(">\t" + e.Data);
				return;
			}

			// Both sides are lower-cased, so the match ignores case: a line "PASS: done" matches
			// SuccessText "pass".
			string mostRecentResponseLowerCase = e.Data.ToLower();
			// Failure is tested first, so a line containing both texts counts only as a failure.
			if(!String.IsNullOrEmpty(this.FailureText) && mostRecentResponseLowerCase.Contains(this.FailureText.ToLower()))
			{
				this.mFailureResponse = e.Data;
				this.mResponseContainedFailureText = true;
	 			this.mWriteEcho(">\t" + e.Data);
				return;
			}

			if(!string.IsNullOrEmpty(this.SuccessText) && mostRecentResponseLowerCase.Contains(this.SuccessText.ToLower()))
			{
				this.mSuccessResponse = e.Data;
				this.mResponseContainedSuccessText = true;
			}
			
			this.mWriteEcho(">\t" + e.Data);
		}

		private void mWriteEcho(string message)
		{
			// SendKeys types into whatever window has focus, so the echo window is brought to the
			// foreground first and Enter ends each line.
			if ((this.mEchoConsoleProcess != null) && (!this.mEchoConsoleProcess.HasExited))
			{
				NativeMethods.SetForegroundWindow(this.mEchoConsoleProcess.MainWindowHandle);
				SendKeys.SendWait(message + "{Enter}");
			}
		}

		private void mFlushEcho()
		{
			if ((this.mEchoConsoleProcess != null) && (!this.mEchoConsoleProcess.HasExited))
			{
				NativeMethods.SetForegroundWindow(this.mEchoConsoleProcess.MainWindowHandle);
				SendKeys.Flush();
			}
		}

		private void mCheckResponse()
		{
			// Each pass checks failure, then success, then the time limit, so a failure already
			// seen wins over a success in the same pass.
			DateTime started = DateTime.Now;
			
			do
			{
				TimeSpan elapsed = DateTime.Now - started;

				if(this.mNeedVerifyFailure() && mResponseContainedFailureText)
				{
					string errorMessage = "ConsoleApp command failed (response contained text: '" + this.FailureText + "').";
					errorMessage += "\nApp: " + this.mApplicationFullPath;
					errorMessage += "\nCommand: " + this.Command;
					errorMessage += "\nResponse: " + mFailureResponse;
					throw new ArgumentException(errorMessage);
				}

				if(mNeedVerifySuccess() && mResponseContainedSuccessText)
				{
					return; // success
				}

				// With TimeoutInMilliseconds 0 and only FailureText set, the first pass returns;
				// with 0 and SuccessText set, it loops until success, failure or a user stop; with
				// 5000 it stops once more than 5000 ms have elapsed.
				if(((this.mTimeoutInMilliseconds <= 0) && !this.mNeedVerifySuccess()) || ((this.mTimeoutInMilliseconds > 0) && (elapsed.TotalMilliseconds > this.mTimeoutInMilliseconds)))
				{
					if(this.mNeedVerifySuccess())
					{
						// An empty command means this call was a launch, which changes the wording
						// and omits the command line.
						bool launch = string.IsNullOrEmpty(this.Command);
						string launchOrCommand = launch ? "launch" : "command";
						string errorMessage = "ConsoleApp " + launchOrCommand + " timed out (response did not contain text: '" + this.SuccessText + "' within " + this.mTimeoutInMilliseconds + "ms).";
						errorMessage += "\nApp: " + this.mApplicationFullPath;
						if(!launch)
						{
							errorMessage += "\nCommand: " + this.Command;
						}

						throw new ArgumentException(errorMessage);
					}

					// With only failure text set, reaching the timeout without a failure counts as
					// a pass; with no timeout as well, there is nothing to wait for.
					return; // no success criteria: no need to timeout
				}

				System.Threading.Thread.Sleep(TimeoutGranularity);
			}
			while(!Api.Singletons.RunManager.UserStopped);
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public static void CheckHandleOrphanedConsoleApps(Form parent, String logFilePath)
		{
			// Each line of the log is treated as a process name and looked up among the running
			// processes.
			string logFile = Path.Combine(logFilePath, ConsoleAppLogFileName);
			if(!File.Exists(logFile))
			{
				return;
			}

			Collection<String> managedConsoleAppsCurrentlyRunning = new Collection<String>();
		    StreamReader reader = null;
			try
			{
			    reader = new StreamReader(logFile);

                while (!reader.EndOfStream)
                {
                    String candidateConsoleAppName = reader.ReadLine();
                    foreach (Process candidateProcess in Process.GetProcessesByName(candidateConsoleAppName))
                    {
                        // One entry is added per running instance, so a name can appear several
                        // times.
                        managedConsoleAppsCurrentlyRunning.Add(candidateProcess.ProcessName);
                    }
                }
			    // The reader is closed and cleared here so the finally block does not close it a
			    // second time.
			    reader.Close();
				reader = null;
			}
			finally
			{
			    if (reader != null) reader.Close();
			}

			bool clearLog = true;
			if(managedConsoleAppsCurrentlyRunning.Count > 0)
			{
			    StreamWriter writer = null;
				try
				{
					// The log is rewritten to hold only the names still running, so declining the
					// prompt keeps them for the next check.
					writer = new StreamWriter(logFile);
					foreach(string s in managedConsoleAppsCurrentlyRunning)
					{
						writer.WriteLine(s);
					}
				}
				finally
				{
					if(writer != null)
					{
						writer.Close();
					}
				}
				// The log is kept only when the user declines to kill the listed processes.
				clearLog = mPromptDeleteOrphanedConsoleApps(parent, managedConsoleAppsCurrentlyRunning);
			}

			if(clearLog)
			{
				File.Delete(logFile);
			}

			return;
		}

		private static Boolean mPromptDeleteOrphanedConsoleApps(Form parent, ICollection<String> managedConsoleAppsCurrentlyRunning)
		{
			if(managedConsoleAppsCurrentlyRunning == null)
			{
				throw new ArgumentNullException("managedConsoleAppsCurrentlyRunning");
			}

			// An empty list counts as handled, so the caller deletes the log.
			if(managedConsoleAppsCurrentlyRunning.Count <= 0)
			{
				return true;
			}

			bool plural = managedConsoleAppsCurrentlyRunning.Count > 1;

			string message = "The following console application" + (plural ? "s were" : " was") + " launched by a User Defined Application and " + (plural ? "are" : "is") + " still running:";
			foreach(string s in managedConsoleAppsCurrentlyRunning)
			{
				message += "\n\t" + s;
			}
			message += "\n\nThis will interfere with the remote interface of any User Defined or Compliance application launched on this machine until you reboot.";
			message += "\n\nDo you want to kill " + (plural ? "them" : "it") + " now?";
			message += "\n\tClick 'Yes' to KILL " + (plural ? "ALL of these processes" : "this process") + " now";
			message += "\n\tClick 'No' if you will manage " + (plural ? "these processes" : "this process") + " manually using Windows Task Manager";

			var title = "Kill Orphaned Console Application Process" + (plural ? "es" : string.Empty) + "?";

			// The No button is the default, so pressing Enter leaves the processes running.
			var result = Api.StaticMethods.Ask(parent, message, title, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2);

			if(result == DialogResult.Yes)
			{
				foreach(string s in managedConsoleAppsCurrentlyRunning)
				{
					BasicUtils.KillProcessesWithSameName(s);
				}
			}

			return (result == DialogResult.Yes);
		}
		#endregion
	}
}
