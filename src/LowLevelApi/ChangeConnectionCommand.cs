/*
 * A low-level API step that switches the active connection to the one named by its first argument.
 * The constructor rejects a line with no argument. The reference methods let a connection rename
 * rewrite that argument, and the step reports that it refers to no config or internal variable.
 */
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class ChangeConnectionCommand : LowLevelApiCommand
	{
		internal ChangeConnectionCommand(string commandLine) : base(commandLine, false)
		{
			// If the base constructor has already set an InvalidReason, that reason stands, and
			// the argument count is only checked on a line that parsed.
			if (! string.IsNullOrEmpty(InvalidReason))
				return;

			if (NumParameters < 1)
			{
				InvalidReason = "ChangeConnection requires one argument: connection name.\n\nExample: ChangeConnection ConnInstructionsForModeB\n\nNote: Argument quotes are optional.";
			}
		}

		internal static bool Is(string commandLine)
		{
			// The keyword is matched bare or followed by a space, so a line such as
			// "ChangeConnectionX" is not taken as this command.
			return (commandLine.Equals("ChangeConnection") || commandLine.StartsWith("ChangeConnection "));
		}

		override protected string Do()
		{
			Connection.ChangeConnection(GetParameter(1));
			return (string.Empty);
		}

		internal override bool ReferencesConnection(string connectionName)
		{
			return (GetParameter(1) == connectionName);
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
		}

		internal override void ChangeConnectionReference(string currentName, string newName)
		{
			// Only parameter 1 is rewritten, and only when it equals currentName exactly, case
			// included.
			if (ReferencesConnection(currentName))
				ChangeParameter(1, newName);
		}

		public override bool IsConnectionChangeCommand
		{
			get { return true; }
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
