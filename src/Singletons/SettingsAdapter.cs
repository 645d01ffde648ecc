/*
 * Exposes the framework settings store through IFwSettings. Directory paths and named string
 * settings are read from or written to the Settings singleton on each call. The add-in file name
 * and the user-defined subfolder are fixed strings held here.
 */
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
    public class SettingsAdapter : IFwSettings
    {
        public string ApplicationDataDir => Settings.GetInstance().ApplicationDataDir;
        public string ApplicationDataUdaDir => Settings.GetInstance().ApplicationDataUdaDir;
        public string ApplicationDataAppDir => Settings.GetInstance().ApplicationDataAppDir;
        public string ProgramFilesAppDir => Settings.GetInstance().ProgramFilesAppDir;
        /// <summary>
        /// These two values are constants and are not read from the settings store.
        /// </summary>
        public string UserDefinedAddInConfigFileName => "AddIn.xml";
        public string UserDefinedSubDir => "uda";
        public bool SetSetting(string settingName, string newVal)
        {
            return Settings.GetInstance().SetSetting(settingName, newVal);
        }

        public string GetSetting(string variableName)
        {
            return Settings.GetInstance().GetSetting(variableName);
        }
        /// <summary>
        /// The internal-string-var methods act on the same named settings that GetSetting and
        /// SetSetting use.
        /// </summary>
        public bool HasInternalStringVar(string variableName)
        {
            return Settings.GetInstance().HasSetting(variableName);
        }

        public void RemoveInternalStringVar(string variableName)
        {
            Settings.GetInstance().RemoveSetting(variableName);
        }
    }
}
