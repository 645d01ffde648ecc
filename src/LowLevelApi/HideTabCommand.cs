/*
 * A step that hides a generated app tab named by its single argument. It refers to no config,
 * internal variable or connection, so every reference query returns false and every rename hook
 * does nothing.
 */
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class HideTabCommand : LowLevelApiCommand
	{
		internal HideTabCommand(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(InvalidReason))
				return;

			// This command needs exactly one argument, not at least one like the other hide
			// commands. Two or more arguments are rejected as well as none.
			if (NumParameters != 1)
			{
				InvalidReason = "HideTab requires one argument: name of generated app tab. Currently suported: \"Set Up\" and \"Select Tests\".\n\nExample: HideTab 'Set Up'\n\nNote: Argument quotes are required if the tab name contains spaces.";
			}
		}

		internal static bool Is(string commandLine)
		{
			return (commandLine.Equals("HideTab") || commandLine.StartsWith("HideTab "));
		}

		override protected string Do()
		{
			// The tab name goes to View.HideTab unchanged. This step does not check it against the
			// supported names listed in the message.
			View.HideTab(GetParameter(1));
			return (string.Empty);
		}

		internal override bool ReferencesConnection(string connectionName)
		{
			return (false);
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
		}

		internal override void ChangeConnectionReference(string currentName, string newName)
		{
		}

		internal override bool ReferencesInternalVariable(string variableName)
		{
			return (false);
		}

		internal override bool ReferencesConfig(string variableName)
		{
			return (false);
		}

		internal override void ChangeConfigReference(string currentName, string newName)
		{
		}
	}
}
