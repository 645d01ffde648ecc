/*
 * Queries an instrument, reads one number from the reply and checks it against min/max limits,
 * repeating while the configured violation action calls for a retry. Limits and the violation
 * action are parsed once per run, while Query and ViolationMessage are re-substituted on each
 * read, so each retry sees current variable values. When the condition fails, the action either
 * throws, sleeps and retries with an optional timeout, or asks the user to retry, cancel or
 * ignore. ImplementPerformStep and Execute both go through mExecute, which runs the check on the
 * debug dialog's UI thread when one is given.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.AppUtils.Utilities;
using Keysight.DigitalTestApps.Framework.Remote.Exceptions;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.DigitalTestApps.Framework.TestSteps.Test;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Classes;
using Keysight.N5467X.GeneratedAppCore;
using DateTime = System.DateTime;
using Sicl = Keysight.DigitalTestApps.Framework.AppUtils.Sicl;

namespace Keysight.N5467X.FwAdapter3.Steps
{
	[Obfuscation(Exclude = true)]
	public class UdaVerifyConditionStep : TestStep, IUdaVerifyConditionStep
	{
		private int mAutoRetryIntervalInMilliSeconds;

		private int mAutoRetryTimeoutInMilliSeconds;

		private bool mAutoRetryUseTimeout;

		/// <summary>
		/// Set once before the retry loop, so the auto-retry timeout counts from the first query,
		/// not from the latest retry.
		/// </summary>
		private DateTime mStartingTimeStamp;

		private string mIndexToUseOneBased = string.Empty;
		private string mLimitsMax = string.Empty;

		private string mLimitsMin = string.Empty;
		private string mLimitsType = string.Empty;

		private string mParseCharacters = string.Empty;

		private string mPrecisionLevel = string.Empty;

		private string mQuery = string.Empty;

		private string mTarget = string.Empty;

		private string mViolationAction = string.Empty;

		private string mViolationMessage = string.Empty;

		public UdaVerifyConditionStep()
		{
		}

		public UdaVerifyConditionStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaVerifyConditionStep, encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		#region Step Properties (used via reflection); must not be renamed without updating reflection by string names

		public string Query
		{
			get { return Api.Singletons.Evaluator.SubstituteVars(mQuery); }
			set { mQuery = value; }
		}

		public string Target
		{
			get { return mTarget; }
			set { mTarget = value; }
		}

		public string ParseCharacters
		{
			get { return mParseCharacters; }
			set { mParseCharacters = value; }
		}

		public string IndexToUseOneBased
		{
			get { return mIndexToUseOneBased; }
			set { mIndexToUseOneBased = value; }
		}

		public string LimitsMin
		{
			get { return mLimitsMin; }
			set { mLimitsMin = value; }
		}

		public string LimitsMax
		{
			get { return mLimitsMax; }
			set { mLimitsMax = value; }
		}

		public string LimitsType
		{
			get { return mLimitsType; }
			set { mLimitsType = value; }
		}

		public string PrecisionLevel
		{
			get { return mPrecisionLevel; }
			set { mPrecisionLevel = value; }
		}

		public string ViolationMessage
		{
			get { return Api.Singletons.Evaluator.SubstituteVars(mViolationMessage); }
			set { mViolationMessage = value; }
		}

		public string ViolationAction
		{
			get { return mViolationAction; }
			set { mViolationAction = value; }
		}

		public string AutoRetryIntervalInMilliSeconds
		{
			get { return mAutoRetryIntervalInMilliSeconds.ToString(); }
			set { mAutoRetryIntervalInMilliSeconds = int.Parse(value); }
		}

		public string AutoRetryUseTimeout
		{
			get { return mAutoRetryUseTimeout.ToString(); }
			set { mAutoRetryUseTimeout = bool.Parse(value); }
		}

		public string AutoRetryTimeoutInMilliSeconds
		{
			get { return mAutoRetryTimeoutInMilliSeconds.ToString(); }
			set { mAutoRetryTimeoutInMilliSeconds = int.Parse(value); }
		}

		#endregion

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// Get the Transport Adapter for our instrument
			SiclWrapper sicl = Api.Singletons.IoManager.GetConnection(Target);

			// Convert from FW type
			Sicl fwsicl = ClassConverters.ToFwType(sicl.RealSicl);
			
			// Returns true whenever mExecute returns: a met condition, an ignored violation, or a
			// user stop during auto-retry. Every other outcome is an exception.
			mExecute(null, fwsicl);
			return true;
		}

		public void Execute(Form debugRunDialog, IFwSiclAdapter io)
		{
			// A FwObject that is not a Sicl becomes null here and is rejected by mInUiExecute with
			// an ArgumentException.
			mExecute(debugRunDialog, io.FwObject as Sicl);
		}

		private void mExecute(Form debugRunDialog, Sicl io)
		{
			if (debugRunDialog != null)
			{
				// Invoke blocks until the check has run on the dialog's UI thread, and exceptions
				// thrown there surface to this caller.
				debugRunDialog.Invoke((Action<Form, Sicl>)((parent, connection) => mInUiExecute(parent, connection)), debugRunDialog, io);
			}
			else
			{
				mInUiExecute(null, io);
			}
		}

		private void mInUiExecute(Form parent, Sicl io)
		{
			if (io == null)
			{
				throw new ArgumentException("Cannot execute UdaVerifyConditionStep...io is null");
			}

			// get a native limits object from the UI properties
			ComplianceLimitsAdapter complianceLimits = new ComplianceLimitsAdapter(new ComplianceLimits())
			{
 				Min =  LimitsMin, Max =  LimitsMax, Type = (LimitsType)Enum.Parse(typeof(LimitsType), LimitsType), PrecisionLevel = int.Parse(PrecisionLevel)
			};

			// convert violation action string to enum
			ConditionViolationAction violationAction = (ConditionViolationAction) Enum.Parse(typeof (ConditionViolationAction), ViolationAction);

			// The limit and action parsing above happens before the first query, so a bad
			// LimitsType, PrecisionLevel or ViolationAction throws without touching the
			// instrument.
			mStartingTimeStamp = DateTime.Now;

			// loop-able to implement auto-retry algorithm
			while (true)
			{
				// query our instrument
				string queryText = Query;

                // translate signal name on FlexDCA
                if (GeneratedAppCore.Utils.ProductPlatform == GeneratedProductPlatform.FlexDca)
                {
                    // On FlexDCA, the substituted query also goes through the signal-name
                    // substituter on each iteration.
                    queryText = new FlexDcaSignalNameSubstituter().Execute(queryText, Eval);
                }

                // get instrument response
                string instrResponse = io.Query(queryText);

				double doubleToCompare;

				if (string.IsNullOrEmpty(ParseCharacters))
				{
					// With no parse characters, the whole reply must be a single number, or
					// double.Parse throws. Instrument numbers use a dot, whatever the culture.
					doubleToCompare = double.Parse(instrResponse, CultureInfo.InvariantCulture);
				}
				else
				{
					// IndexToUseOneBased "2" becomes zero-based 1 for GetParsedValue. The picked
					// text must then parse as an invariant-culture double, or double.Parse throws.
					int indexToUseZeroBased = int.Parse(IndexToUseOneBased) - 1;
					doubleToCompare = double.Parse(Utils.GetParsedValue(instrResponse, ParseCharacters, indexToUseZeroBased, Query), CultureInfo.InvariantCulture);
				}

				// check instrument condition
			    InstrumentConditionInfo instrumentCondition;
			    // A reply equal to the profile's NaN value counts as a failure without consulting
			    // the limits, passing double.NegativeInfinity and a fixed message.
			    if (doubleToCompare == HostPlatformModel.CurrentProfile.NaN)
			    {
			        instrumentCondition = new InstrumentConditionInfo(false, double.NegativeInfinity, "Invalid value received from instrument");
			    }
			    else
			    {
			        instrumentCondition = Utils.CheckInstrumentCondition(complianceLimits, doubleToCompare);
			        // Only a met condition ends the loop normally here; every failure falls
			        // through to the violation action.
			        if (instrumentCondition.ConditionMet)
			        {
			            return;
			        }
			    }

			    // condition NOT met

				// setup message for user
				string message = ViolationMessage + "\n\n" + instrumentCondition.Message;

				// handle violation action
				switch (violationAction)
				{
					// Stop throws AbortRunException. AbortTest and a timed-out auto-retry both
					// throw InvalidConfigurationException with the same message.
					case ConditionViolationAction.Stop:
						throw new AbortRunException(message, null);

					case ConditionViolationAction.AbortTest:
						throw new InvalidConfigurationException(message);

					case ConditionViolationAction.AutoRetry:
						// Without a timeout, this branch never gives up. It retries until the
						// condition is met or the run manager reports a user stop, which returns
						// without error, so the step still passes.
						if (mAutoRetryTimedOut())
						{
							throw new InvalidConfigurationException(message);
						}
						else
						{
							Api.Singletons.RunManager.Sleep(mAutoRetryIntervalInMilliSeconds);
                            // Halt this retry since user stopped - Continue test and next steps can address accordingly
						    if (Api.Singletons.RunManager.UserStopped) return; 
						}
						break;

					case ConditionViolationAction.StopAskContinueAbort:
					case ConditionViolationAction.StopAskContinueNeverMind: // "prompt and continue" is a legacy alt name for this case
						// StopAskContinueAbort offers Retry/Cancel and StopAskContinueNeverMind
						// offers Abort/Retry/Ignore. Abort or Cancel throws
						// UserCancelledTestException, Ignore accepts the failure and returns, and
						// Retry loops to query again.
						DialogResult response = mPromptRetry(parent, violationAction, message);
						if ((response == DialogResult.Abort) || (response == DialogResult.Cancel))
						{
							throw new UserCancelledTestException();
						}
						else if (response == DialogResult.Ignore)
						{
							return;
						}	// we continue to retry if (response == DialogResult.Retry) 
						break;
                    default:
                        // Reached only for a value not named above, which Enum.Parse yields when
                        // ViolationAction holds an undefined number.
                        throw new InvalidEnumArgumentException("violationAction");
				}
			}
		}

		private static DialogResult mPromptRetry(Form parent, ConditionViolationAction action, string message)
		{
			MessageBoxButtons buttons = mMakeButtons(action);

			MessageBoxDefaultButton button = mMakeDefaultButton(action);
			return Api.StaticMethods.Ask(parent, message, "Problem Detected", buttons, button);
		}

		/// <summary>
		/// Button1 of Retry/Cancel and Button2 of Abort/Retry/Ignore are both Retry, so pressing
		/// Enter retries in both prompts; other actions get Button1.
		/// </summary>
		private static MessageBoxDefaultButton mMakeDefaultButton(ConditionViolationAction action)
		{
			if (action == ConditionViolationAction.StopAskContinueAbort)
			{
				return MessageBoxDefaultButton.Button1;
			}

			if (action == ConditionViolationAction.StopAskContinueNeverMind)
			{
				return MessageBoxDefaultButton.Button2;
			}

			return MessageBoxDefaultButton.Button1;
		}

		/// <summary>
		/// Other actions get a single OK button.
		/// </summary>
		private static MessageBoxButtons mMakeButtons(ConditionViolationAction action)
		{
			if (action == ConditionViolationAction.StopAskContinueAbort)
			{
				return MessageBoxButtons.RetryCancel;
			}

			if (action == ConditionViolationAction.StopAskContinueNeverMind)
			{
				return MessageBoxButtons.AbortRetryIgnore;
			}

			return MessageBoxButtons.OK;
		}

		/// <summary>
		/// Reports a timeout when no more than one retry interval of the timeout remains, so the
		/// step fails instead of sleeping past it. Example: with a 5000 ms timeout and a 1000 ms
		/// interval, 4200 ms elapsed gives 800 ≤ 1000, which is timed out. At 3500 ms elapsed the
		/// difference is 1500 &gt; 1000, so it sleeps and retries. Always false when UseTimeout is
		/// off.
		/// </summary>
		private bool mAutoRetryTimedOut()
		{
			if (!mAutoRetryUseTimeout)
			{
				return false;
			}

			TimeSpan elapsedTime = DateTime.Now - mStartingTimeStamp;
			double difference = mAutoRetryTimeoutInMilliSeconds - elapsedTime.TotalMilliseconds;

			return (difference <= mAutoRetryIntervalInMilliSeconds);
		}
	}
}
