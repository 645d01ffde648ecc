/*
 * A step that reads the dynamic config variable named by its first argument and stores its value
 * as a setting tied to the internal text variable named by its second. Renaming a config rewrites
 * argument 1, and renaming an internal variable rewrites argument 2.
 */
using Fw = Keysight.N5467X.FrameworkApi.Framework.Api;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class CopyDynamicConfigValue : LowLevelApiCommand
	{
		public CopyDynamicConfigValue(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(InvalidReason))
				return;

			// With fewer than two arguments the line is marked invalid. Any extra arguments are
			// ignored by Do.
			if (NumParameters < 2)
			{
				InvalidReason = "CopyDynamicConfigValue requires two arguments: source (dynamic config variable name) and target (internal text variable name).\n\nExample: CopyDynamicConfig myConfigVar myTextVar";
			}
		}

		internal static bool Is(string commandLine)
		{
			return (commandLine.Equals("CopyDynamicConfigValue") || commandLine.StartsWith("CopyDynamicConfigValue "));
		}

		override protected string Do()
		{
			string val = Fw.Singletons.Config.GetVariable(GetParameter(1));
			// The setting key is a fixed prefix plus the target name. For example, target
			// myTextVar gives the key RESERVED_UDA_STR_myTextVar, which receives the config value
			// read on the line above.
			string key = "RESERVED_UDA_STR_" + GetParameter(2);
			Fw.Singletons.Settings.SetSetting(key, val);
			return (string.Empty);
		}

		internal override bool ReferencesInternalVariable(string variableName)
		{
			// Parameter 2 holds the internal variable and parameter 1 holds the config, so each
			// rename hook only touches its own slot.
			return (GetParameter(2) == variableName);
		}

		internal override bool ReferencesConfig(string configName)
		{
			return (GetParameter(1) == configName);
		}

		internal override void ChangeConfigReference(string currentName, string newName)
		{
			if (!ReferencesConfig(currentName))
				return;
			ChangeParameter(1, newName);
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
			if (ReferencesInternalVariable(currentName))
				ChangeParameter(2, newName);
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
