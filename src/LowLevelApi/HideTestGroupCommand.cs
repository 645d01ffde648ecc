/*
 * A step that hides the test group named by its first argument. It holds no config, variable or
 * connection reference, so every reference query returns false and every rename hook is empty.
 */
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class HideTestGroupCommand : LowLevelApiCommand
	{
		public HideTestGroupCommand(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(InvalidReason))
				return;

			// Only a missing argument makes the line invalid. Arguments after the first are
			// accepted, and Do ignores them.
			if (NumParameters < 1)
			{
				InvalidReason = "HideTestGroup requires one argument: test group name.\n\nExample: HideTestGroup '10G Tests";
			}
		}

		internal static bool Is(string commandLine)
		{
			return (commandLine.Equals("HideTestGroup") || commandLine.StartsWith("HideTestGroup "));
		}

		override protected string Do()
		{
			// The group name is passed to Tests.HideTestGroup exactly as parsed.
			Tests.HideTestGroup(GetParameter(1));
			return (string.Empty);
		}

		internal override bool ReferencesInternalVariable(string variableName)
		{
			return (false);
		}

		internal override bool ReferencesConfig(string configName)
		{
			return (false);
		}

		internal override bool ReferencesConnection(string connectionName)
		{
			return (false);
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
		}

		internal override void ChangeConfigReference(string currentName, string newName)
		{
		}

		internal override void ChangeConnectionReference(string currentName, string newName)
		{
		}
	}
}
