/*
 * Starts an external program, given either by full path or as a script file under the product's
 * ExternalAppScripts folder, and then waits for an output file to appear and become writable as
 * its completion signal. The optional timeout is counted down in whole seconds by mSleep. When a
 * debug dialog is passed in, the work runs on that dialog's thread through Invoke and each wait
 * pumps its messages. During a sequence run, delimited configuration tokens in the arguments are
 * replaced with the script folder.
 */
namespace Keysight.N5467X.FwAdapter3.Steps
{
	using Basics;

	using FrameworkApi;
	using FrameworkApi.Framework;

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml.XPath;
	using System.Diagnostics;
	using System.Threading;
	using System.Security.Permissions;
	using System.Reflection;

	using GeneratedAppCore;

	using DigitalTestApps.Framework.AppUtils;
	using DigitalTestApps.Framework.TestSteps.Steps;

	/// <summary>
	/// Launches an external application.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class UdaExternalApplicationStep : TestStep, IUdaExternalApplicationStep
	{
		#region Constants
		private const string UserStoppedMessage = "The test will be stopped, but the external application will not be notified.";
		#endregion

		#region Fields
		private string mArgs = string.Empty;
		private string mExecuteFullPath = string.Empty;
		private GeneratedAppCore.GeneratedProductType mGeneratedProductType;
		private string mScriptFileName = string.Empty;
		private string mOutputFullPath = string.Empty;
		/// <summary>
		/// Counted down by 1000 on each mSleep when UseTimeout is true and reset from
		/// mTimeoutInMilliseconds at the start of every run.
		/// </summary>
		private int mTimeInMilliSecondsRemaining;
		private int mTimeoutInMilliseconds;
		private bool mUseTimeout;
		private string mWorkingDirectory = string.Empty;
		#endregion

		#region Construction
		public UdaExternalApplicationStep()
		{
			return;
		}

		public UdaExternalApplicationStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaExternalApplicationStep, encountered a null xmlImplementation.");
			}

			GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}
		#endregion

		#region Properties (IUdaExternalApplicationStep: interface implementation)
		public string Args 
		{ 
			get 
			{
				return Api.Singletons.Evaluator.SubstituteVars(this.mArgs);
			}
			set { this.mArgs = value; }
		}

		public string ExecuteFullPath
		{
			get 
			{
				if (this.mExecuteFullPath == null)
				{
					return string.Empty;
				}

				string substitutedPath = Api.Singletons.Evaluator.SubstituteVars(this.mExecuteFullPath);
				// Variables are substituted and surrounding whitespace trimmed on each read; a
				// null stored value gives an empty string.
				return substitutedPath.Trim();
			}
			set
			{
				this.mExecuteFullPath = value;
				return;
			}
		}

		public string OutputFullPath
		{
			get
			{
				if(this.mOutputFullPath == null)
				{
					return string.Empty;
				}

				string substitutedOutputPath = Api.Singletons.Evaluator.SubstituteVars(this.mOutputFullPath);
				return substitutedOutputPath.Trim();
			}
			set
			{
				this.mOutputFullPath = value;
				return;
			}
		}

		public string UseTimeout 
		{
			get { return this.mUseTimeout.ToString(); }
			// Boolean.Parse accepts "True" or "false" in any case and throws on other text.
			set { this.mUseTimeout = Boolean.Parse(value); }
		}

		public string TimeoutInMilliseconds 
		{
			get { return this.mTimeoutInMilliseconds.ToString(); }
			set { this.mTimeoutInMilliseconds = int.Parse(value); }
		}

		public string WorkingDirectory
		{
			get
			{
				if(this.mWorkingDirectory == null)
				{
					return string.Empty;
				}

				string substitutedWorkingDirectory = Api.Singletons.Evaluator.SubstituteVars(this.mWorkingDirectory);
				return substitutedWorkingDirectory.Trim();
			}
			set
			{
				this.mWorkingDirectory = value;
				return;
			}
		}

		public string GeneratedProductType { get => mGeneratedProductType.ToString();
			set => this.mGeneratedProductType = (GeneratedAppCore.GeneratedProductType) Enum.Parse(typeof(GeneratedAppCore.GeneratedProductType), value); }

		public string ScriptFileName
		{
			get
			{
				if(this.mScriptFileName == null)
				{
					return string.Empty;
				}

				string substitutedScriptFileName = Api.Singletons.Evaluator.SubstituteVars(this.mScriptFileName);
				return substitutedScriptFileName.Trim();
			}
			set { this.mScriptFileName = value; return; }
		}

		/// <summary>
		/// Must be exactly one character because char.Parse is applied to it; "/" also turns
		/// backslashes in the script folder path into slashes.
		/// </summary>
		public string DirectoryChar { get; set; }
		#endregion

		#region Methods (IUdaExternalApplicationStep: interface implementation)
		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override Boolean ImplementPerformStep()
		{
			// A sequence run passes true, which enables the argument substitution; the debug
			// dialog path passes false.
			this.mExecute(null, true);

			return true;
		}

		#region IUdaExternalApplicationStep implementation
		public String Execute(Form debugRunDialog)
		{
			this.mExecute(debugRunDialog, false);

			return String.Empty;
		}

		private void mExecute(Form debugRunDialog, bool launched)
		{
			if(debugRunDialog != null)
			{
				// Invoke blocks until mInUiExecute finishes on the dialog's thread, and exceptions
				// raised there come back to this caller.
				debugRunDialog.Invoke(new Action<Form, bool>(this.mInUiExecute), debugRunDialog, launched);
				return;
			}

			this.mInUiExecute(null, launched);
		}

		private void mInUiExecute(Form parent, bool launched)
		{
			Process process = new Process();

			try
			{
				// An old output file is removed first so that it cannot be taken as the signal
				// from this run.
				if(File.Exists(this.OutputFullPath))
				{
					File.Delete(this.OutputFullPath);
				}

				String executeFullPath;
				if (string.IsNullOrEmpty(this.ScriptFileName))
				{
					executeFullPath = this.ExecuteFullPath;

					// Launch Global Script if the External App is uninitialized.
					if (launched)
					{
						string globalArgsPath;
						switch (mGeneratedProductType)
						{
						    case GeneratedAppCore.GeneratedProductType.Dsa90000A:
                                globalArgsPath = Path.Combine(Api.Singletons.Settings.ApplicationDataUdaDir, "ExternalAppScripts");
						        break;
						    case GeneratedAppCore.GeneratedProductType.Infiniium:
				                globalArgsPath = Path.Combine(Api.Singletons.Settings.ApplicationDataAppDir, "ExternalAppScripts");
						        break;
						    default:
						        throw new ArgumentOutOfRangeException();
						}

                        if (this.DirectoryChar == "/")
                        {
                            globalArgsPath = globalArgsPath.Replace(@"\", "/");
                        }
        				// The token replacement below reads mArgs, the raw unsubstituted text, and
        				// stores its result back through the setter, so the stored arguments
        				// change for every later run of this step.
        				globalArgsPath = BasicStringUtils.TerminateStringWithOneInstanceOf(globalArgsPath, char.Parse(this.DirectoryChar));

						// Substitutes Configuration paths: e.g. %CFG:Datasets/%
                        this.Args = BasicStringUtils.ReplaceDelimitedSubstring('%', 
							new List<string>(new string[] {"%CFG:", "%EV:", "%STG:"}), this.mArgs, globalArgsPath);

						//Replace Double slashes with one
						this.Args = this.mArgs.Replace(this.DirectoryChar + this.DirectoryChar, this.DirectoryChar);
					}
				}
				else
				{
                    switch (mGeneratedProductType)
                    {
                        case GeneratedAppCore.GeneratedProductType.Dsa90000A:
                            executeFullPath = Path.Combine(Api.Singletons.Settings.ApplicationDataUdaDir, "ExternalAppScripts");
                            break;
                        case GeneratedAppCore.GeneratedProductType.Infiniium:
                            executeFullPath = Path.Combine(Api.Singletons.Settings.ApplicationDataAppDir, "ExternalAppScripts");
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // With a script name set, ExecuteFullPath is ignored and the arguments are
                    // passed without the token replacement.
                    executeFullPath = Path.Combine(executeFullPath, this.ScriptFileName);
				}

				// A null or empty Args value is passed as an empty string.
				process.StartInfo.Arguments = string.IsNullOrEmpty(this.Args) ? "" : this.Args;
				process.StartInfo.FileName = executeFullPath;
				process.StartInfo.WorkingDirectory = this.WorkingDirectory;
				
				this.mTimeInMilliSecondsRemaining = this.mTimeoutInMilliseconds;

				process.Start();
				
				bool outputFileIsReady = false;
				// The loop ends when the file is ready or the countdown runs out; with UseTimeout
				// false it waits until the file appears or the user stops.
				while(!outputFileIsReady && !this.mTimedOut())
				{
					if(!File.Exists(this.OutputFullPath))
					{
						this.mSleep(parent);

						if(Api.Singletons.RunManager.UserStopped)
						{
							Api.StaticMethods.Tell(parent, UserStoppedMessage, EMsgType.Warning);
							return;
						}
					}
					else
					{
						UserMsg.WriteToLog("(External App Step) Output file created:" + this.OutputFullPath);
						try
						{
							// Opening for append throws IOException while another process still
							// holds the file, which is taken as "not finished yet" and retried
							// after a sleep.
							var writer = new StreamWriter(this.OutputFullPath, true);
							UserMsg.WriteToLog("(External App Step) Output file writeable.");
							writer.Close();
							outputFileIsReady = true;
						}
						catch(IOException)
						{
							this.mSleep(parent);

							if(Api.Singletons.RunManager.UserStopped)
							{
								Api.StaticMethods.Tell(parent, UserStoppedMessage, EMsgType.Warning);
								return;
							}
						}
					}
				}

				// This is true only when the loop ended on the countdown: with
				// TimeoutInMilliseconds 2500 the remaining time goes 1500, 500, -500, so the step
				// gives up after about three seconds.
				if(this.mTimedOut())
				{
					throw new ConstraintException("Timed out (exceeded " + this.TimeoutInMilliseconds + " ms)");
				}
			}
			finally
			{
				// Dispose only releases this object's handle; the external program is not stopped,
				// even on timeout or user stop.
				process.Dispose();
			}
		}
		#endregion

	    /// <summary>
	    /// With UseTimeout false this is never true, whatever TimeoutInMilliseconds holds.
	    /// </summary>
	    private bool mTimedOut()
		{
			if(!this.mUseTimeout)
			{
				return false;
			}
			
			return(this.mTimeInMilliSecondsRemaining <= 0);
		}

		private void mSleep(Form parent)
		{
			// Sleeping 1 second per iteration will avoid a spin-wait, but can allow something to sneak in and interfere with the External App file system handshake.
			Thread.Sleep(1000);
			// On the debug dialog's thread its messages are handled, so it stays live and can stop the run.
			if (parent != null) Application.DoEvents();
			// The countdown moves only when the timeout is enabled, always in steps of 1000 to
			// match the sleep above.
			if(this.mUseTimeout)
			{
				this.mTimeInMilliSecondsRemaining -= 1000;
			}
		}
	}
	#endregion
}
