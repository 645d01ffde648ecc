/*
 * The fallback step for a line that no command recognizes. It is always invalid, refers to
 * nothing, and throws its own reason if it is ever run.
 */
namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class NullCommand : LowLevelApiCommand
	{
		public NullCommand(string commandLine) : base(commandLine, false)
		{
			// The reason is set unconditionally, replacing any reason the base constructor may
			// have found. The original line text is kept in the message.
			InvalidReason = "Unknown or invalid command: " + commandLine;
		}

		internal override bool ReferencesInternalVariable(string variableName)
		{
			return (false);
		}

		internal override bool ReferencesConfig(string variableName)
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

		override protected string Do()
		{
			// Running this step raises an ArgumentException carrying the "Unknown or invalid
			// command" text.
			throw new System.ArgumentException(InvalidReason);
		}
	}
}
