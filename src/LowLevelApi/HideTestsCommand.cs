/*
 * A step that hides the tests whose numeric IDs appear in its first argument as a comma-separated
 * list. The text is parsed into integers and handed over as one list. The step refers to no
 * config, variable or connection.
 */
using System.Collections.Generic;
using System.Linq;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class HideTestsCommand : LowLevelApiCommand
	{
		public HideTestsCommand(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(InvalidReason))
				return;

			// Only a missing argument is caught here. The list itself is not parsed until the step
			// runs.
			if (NumParameters < 1)
			{
				InvalidReason = "HideTests requires one argument: comma-separted list of test IDs.\n\nExample: HideTests 100,101";
			}
		}

		internal static bool Is(string commandLine)
		{
			return (commandLine.Equals("HideTests") || commandLine.StartsWith("HideTests "));
		}

		override protected string Do()
		{
			string idList = GetParameter(1);
			// For example, "100,101" splits into "100" and "101" and becomes the list [100, 101].
			// A piece that is not an integer makes int.Parse throw FormatException. That includes
			// the empty piece left by "100,,101" or by a trailing comma.
			string[] idTexts = idList.Split(',');
			var ids = idTexts.Select(id => int.Parse(id));
			// The Select is lazy, so every int.Parse runs while this List is being filled. That
			// happens before HideTests is called, so a bad ID means no tests are hidden.
			Tests.HideTests(new List<int>(ids));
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
