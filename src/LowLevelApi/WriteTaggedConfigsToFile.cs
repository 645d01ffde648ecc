/*
 * A step that writes the configs carrying the tag given as its first argument to the file path
 * given as its second. It refers to no config, internal variable or connection by name, so every
 * reference query returns false and every rename hook does nothing.
 */
using Fw = Keysight.N5467X.FrameworkApi.Framework.Api;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class WriteTaggedConfigsToFile : LowLevelApiCommand
	{
		public WriteTaggedConfigsToFile(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(InvalidReason))
				return;

			// Fewer than two arguments marks the line invalid. Any arguments beyond two are
			// ignored.
			if (NumParameters < 2)
			{
				InvalidReason = "WriteTaggedConfigsToFile requires two arguments: tag and full path.\\n\\nExample: WriteTaggedConfigsToFile myTag c:\\temp\\myfile.txt";
			}
		}

		internal static bool Is(string commandLine)
		{
			return (commandLine.Equals("WriteTaggedConfigsToFile") || commandLine.StartsWith("WriteTaggedConfigsToFile "));
		}

		override protected string Do()
		{
			// Tag and path are handed on as parsed. Unlike LoadDynamicConfigs, this step does no
			// check on the path first.
			Fw.Singletons.Config.WriteTaggedConfigsToFile_RequiresFsl17 (GetParameter(1), GetParameter(2));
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

		internal override void ChangeConfigReference(string currentName, string newName)
		{
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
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
