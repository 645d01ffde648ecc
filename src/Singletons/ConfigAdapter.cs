/*
 * Gives config access by two routes. Variable get and set go through Config.GetInstance(). Loading
 * dynamic config definitions and writing tagged configs go through the framework's static Configs.
 */
using Keysight.N5467X.FrameworkApi;
using Fw = Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;
using Keysight.DigitalTestApps.Framework.TestSteps;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
	public class ConfigAdapter : IFwConfig
	{
		public bool SetVariable(string var, string value)
		{
			// The bool from Config.SetVariable is returned unchanged.
			return Config.GetInstance().SetVariable(var, value);
		}

		public string GetVariable(string var)
		{
			return Config.GetInstance().GetVariable(var);
		}

		public void LoadDynamicConfigs_RequiresFsl17 (string fullPath)
		{
			// The path arrives here exactly as given.
			Fw.Configs.AddConfigs (fullPath);
		}

		public void WriteTaggedConfigsToFile_RequiresFsl17 (string tag, string fullPath)
		{
			Fw.Configs.WriteTaggedConfigsToFile (tag, fullPath);
		}
	}
}
