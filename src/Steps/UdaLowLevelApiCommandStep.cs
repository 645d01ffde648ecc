/*
 * Holds one low-level API command line and runs it as a test step. Setting CommandLine parses the
 * text into a command object, and all other members forward to that object. The step uses the
 * object for its own run, for Execute, for validation, and for finding and renaming references to
 * configs, connections and internal variables.
 */
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FwAdapter3.LowLevelApi;
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
	[Obfuscation(Exclude = true)]
	public class UdaLowLevelApiCommandStep : TestStep, IUdaLowLevelApiCommandStep
	{
		/// <summary>
		/// Starts as an empty NullCommand, so every member can be used before CommandLine is set.
		/// </summary>
		private LowLevelApiCommand mCommand = new NullCommand(string.Empty);

		public UdaLowLevelApiCommandStep()
		{
		}

		public UdaLowLevelApiCommandStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaLowLevelApiCommandStep, encountered a null xmlImplementation.");
			}
			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		public string CommandLine
		{
			get { return mCommand.CommandLine; }
			set
			{
				// Each command type's Is test is tried in this order and the first match wins, so
				// a line that more than one type accepts goes to the earlier one. Text that no
				// type accepts becomes a NullCommand, which keeps the line.
				if (ChangeConnectionCommand.Is(value))
				{
					mCommand = new ChangeConnectionCommand(value);
				}
				else if (HideTestGroupCommand.Is(value))
				{
					mCommand = new HideTestGroupCommand(value);
				}
				else if (HideTestsCommand.Is(value))
				{
					mCommand = new HideTestsCommand(value);
				}
				else if (HideConfigCommand.Is(value))
				{
					mCommand = new HideConfigCommand(value);
				}
				else if (LoadDynamicConfigs.Is(value))
				{
					mCommand = new LoadDynamicConfigs(value);
				}
				else if (CopyDynamicConfigValue.Is(value))
				{
					mCommand = new CopyDynamicConfigValue(value);
				}
				else if (WriteTaggedConfigsToFile.Is(value))
				{
					mCommand = new WriteTaggedConfigsToFile(value);
				}
				else if (ExecuteArslCommand.Is(value))
				{
					mCommand = new ExecuteArslCommand(value);
				}
				else if (HideTabCommand.Is(value))
				{
					mCommand = new HideTabCommand(value);
				}
				else
				{
					mCommand = new NullCommand(value);
				}
			}
		}

		public bool IsConnectionChangeCommand
		{
			get
			{
				return mCommand.IsConnectionChangeCommand;
			}
		}

		public string Command
		{
			get
			{
				return mCommand.Command;
			}
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// A step run calls DoCommand with false and discards its string, while Execute passes
			// true and returns it.
			mCommand.DoCommand(false);
			return true;
		}

		public string Execute()
		{
			return mCommand.DoCommand(true);
		}

		public string Validate()
		{
			return mCommand.Validate();
		}

		public bool ReferencesConfig(string variableName)
		{
			return mCommand.ReferencesConfig(variableName);
		}

		/// <summary>
		/// Renames come as current and new name pairs so the command can rewrite its own line.
		/// </summary>
		public void ChangeConfigReference(string currentName, string newName)
		{
			mCommand.ChangeConfigReference(currentName, newName);
		}

		public bool ReferencesConnection(string connectionName)
		{
			return mCommand.ReferencesConnection(connectionName);
		}

		public void ChangeConnectionReference(string currentName, string newName)
		{
			mCommand.ChangeConnectionReference(currentName, newName);
		}

		public bool ReferencesInternalVariable(string variableName)
		{
			return mCommand.ReferencesInternalVariable(variableName);
		}

		public void ChangeInternalVariable(string currentName, string newName)
		{
			mCommand.ChangeInternalVariableReference(currentName, newName);
		}

		public string GetParameter(int parmNum)
		{
			return mCommand.GetParameter(parmNum);
		}
	}
}
