/*
 * Runs a sleep step whose duration is an expression, evaluated through a math model and the
 * variable evaluator. Both entry points set the math model before the duration is read: a step run
 * uses the main library executor, while Execute takes one as a parameter.
 */
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using System;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
	[Obfuscation(Exclude = true)]
	public class UdaSleepStep : SleepStep, IUdaSleepStep
	{
		private IMathModel mMathModel;
		private string mDuration;

		public UdaSleepStep()
		{
		}

		public UdaSleepStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaSleepStep, encountered a null xmlImplementation.");
			}
			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		/// <summary>
		/// Hides the base Duration with new, so code that reads it through a SleepStep reference
		/// gets the base property, not this evaluated one.
		/// </summary>
		public new string Duration
		{
			get
			{
				string mathResult = mMathModel.Execute(mDuration, Api.Singletons.Evaluator);
				double value = Api.Singletons.Evaluator.Evaluate(mathResult);
				// The cast truncates toward zero, so 2.9 gives "2" and -1.5 gives "-1". A leading
				// plus sign from formatting is then removed.
				string text = ((int)value).ToString(CultureInfo.InvariantCulture);
				return text.Trim().TrimStart('+');
			}
			set { mDuration = value; }
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			mMathModel = MainModel.MathLibraryExecutor;
			mExecute();
			return true;
		}

		public string Execute(IMathModel functionExecutor)
		{
			mMathModel = functionExecutor;
			return mExecute();
		}

		private string mExecute()
		{
			// The evaluated duration is written to StepDescriptor before the base sleep runs, and
			// StepDescriptor is returned as it stands after that call.
			StepDescriptor = Duration;
			base.ImplementPerformStep();
			return StepDescriptor;
		}
	}
}
