/*
 * A step that loads config definitions from the file whose full path is its first argument. If the
 * file is missing, the step fails when it runs with an ArgumentException that names both the
 * command line and the path.
 */
using System;
using Fw = Keysight.N5467X.FrameworkApi.Framework.Api;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
	public class LoadDynamicConfigs : LowLevelApiCommand
	{
		public LoadDynamicConfigs(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(InvalidReason))
				return;

			// A missing path makes the line invalid when it is parsed. Whether the file exists is
			// not checked until Do runs.
			if (NumParameters < 1)
			{
				InvalidReason = "LoadDynamicConfigs requires one argument: full path to config definition file.\\n\\nExample: LoadDynamicConfigs c:\\temp\\MyConfigDefinitions.xml";
			}
		}

		internal static bool Is(string commandLine)
		{
			return (commandLine.Equals("LoadDynamicConfigs") || commandLine.StartsWith("LoadDynamicConfigs "));
		}

		override protected string Do()
		{
			string fullPath = GetParameter(1);
			// The check runs at execution time, so a file that appears between parsing and running
			// will still load. The exception message includes the whole command line.
			if(!System.IO.File.Exists(fullPath))
                throw new System.ArgumentException("Cannot execute step: " + CommandLine + "\nReason: File does not exist: " + fullPath);


			// The path reaches the framework only after the existence check has passed.
			Fw.Singletons.Config.LoadDynamicConfigs_RequiresFsl17 (fullPath);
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
