/*
 * A step that hides the config variable named by its first argument. Because it refers only to a
 * config, only a config rename changes its argument, and the variable and connection hooks do
 * nothing.
 */
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class HideConfigCommand : LowLevelApiCommand
	{
		public HideConfigCommand(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(InvalidReason))
				return;

			// A line with no argument is marked invalid. Extra arguments are accepted, but Do
			// reads only the first.
			if (NumParameters < 1)
			{
				InvalidReason = "HideConfig requires one argument: config variable name.\n\nExample: HideConfig SignalType";
			}
		}

		internal static bool Is(string commandLine)
		{
			return (commandLine.Equals("HideConfig") || commandLine.StartsWith("HideConfig "));
		}

		override protected string Do()
		{
			// The second argument to Hide is always true here, and the command offers no way to
			// pass anything else.
			Configs.Hide(GetParameter(1), true);
			return (string.Empty);
		}

		internal override bool ReferencesInternalVariable(string variableName)
		{
			return (false);
		}

		internal override bool ReferencesConfig(string configName)
		{
			return (GetParameter(1) == configName);
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
		}

		internal override void ChangeConfigReference(string currentName, string newName)
		{
			// A rename only takes effect when parameter 1 equals currentName exactly.
			if (!ReferencesConfig(currentName))
				return;
			ChangeParameter(1, newName);
		}

		internal override bool ReferencesConnection(string connectionName)
		{
			return (false);
		}

		internal override void ChangeConnectionReference(string currentName, string newName)
		{
		}
	}
}
