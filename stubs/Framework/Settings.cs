// Part of the stand-in for the test-app framework host: settings, configs and config combos.
using System;
using System.Collections.Generic;
using System.IO;

namespace Keysight.DigitalTestApps.Framework.TestSteps
{
    /// <summary>Host folders and a string store; unknown names read as null.</summary>
    public class Settings
    {
        static readonly Settings sInstance = new Settings();
        readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

        Settings() { UseFolder(Path.Combine(Path.GetTempPath(), "FwHostStandIn")); }

        public static Settings GetInstance() { return sInstance; }

        public string ApplicationDataDir { get; set; }
        public string ApplicationDataUdaDir { get; set; }
        public string ApplicationDataAppDir { get; set; }
        public string ProgramFilesAppDir { get; set; }

        /// <summary>Points the four folders at root/AppData, root/AppData/Uda, root/AppData/App and root/Program, creating them.</summary>
        public void UseFolder(string root)
        {
            ApplicationDataDir = Directory.CreateDirectory(Path.Combine(root, "AppData")).FullName;
            ApplicationDataUdaDir = Directory.CreateDirectory(Path.Combine(ApplicationDataDir, "Uda")).FullName;
            ApplicationDataAppDir = Directory.CreateDirectory(Path.Combine(ApplicationDataDir, "App")).FullName;
            ProgramFilesAppDir = Directory.CreateDirectory(Path.Combine(root, "Program")).FullName;
        }

        public bool SetSetting(string settingName, string newVal)
        {
            lock (mValues) mValues[settingName] = newVal;
            return true;
        }

        public string GetSetting(string variableName)
        {
            string value;
            lock (mValues) return mValues.TryGetValue(variableName, out value) ? value : null;
        }

        public bool HasSetting(string variableName)
        {
            lock (mValues) return mValues.ContainsKey(variableName);
        }

        public void RemoveSetting(string variableName)
        {
            lock (mValues) mValues.Remove(variableName);
        }
    }

    /// <summary>Config variables; an unknown name reads as null. Setting one also updates its registered combo.</summary>
    public class Config
    {
        static readonly Config sInstance = new Config();
        readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

        public static Config GetInstance() { return sInstance; }

        public bool SetVariable(string var, string value)
        {
            lock (mValues) mValues[var] = value;
            var combo = Test.UserConfigs.GetInstance().GetConfig(var);
            if (combo != null) combo.Value = value;
            return true;
        }

        public string GetVariable(string var)
        {
            string value;
            lock (mValues) return mValues.TryGetValue(var, out value) ? value : null;
        }
    }

    public enum EditType { Constant, Bracket, Browse, ValueOnly }

    public class Choice
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class OneOfNCombo
    {
        public string VariableName { get; set; }
        public string LabelString { get; set; }
        public Choice[] Choices { get; set; } = new Choice[0];
        public EditType CanEdit { get; set; }
        public string Value { get; set; }

        public string GetComboValue() { return Value; }
    }
}

namespace Keysight.DigitalTestApps.Framework.TestSteps.Test
{
    public class AbortRunException : Exception
    {
        public AbortRunException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class AbortTestException : Exception
    {
        public AbortTestException(string message) : base(message) { }
    }

    /// <summary>Config combos by variable name (FW.Configs.AddConfigs registers them); an unknown name gives null.</summary>
    public class UserConfigs
    {
        static readonly UserConfigs sInstance = new UserConfigs();
        readonly Dictionary<string, OneOfNCombo> mConfigs = new Dictionary<string, OneOfNCombo>();

        public static UserConfigs GetInstance() { return sInstance; }

        public void AddConfig(OneOfNCombo config)
        {
            lock (mConfigs) mConfigs[config.VariableName] = config;
        }

        public OneOfNCombo GetConfig(string variableName)
        {
            OneOfNCombo config;
            lock (mConfigs) return mConfigs.TryGetValue(variableName, out config) ? config : null;
        }
    }
}
