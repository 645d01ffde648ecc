// Part of the stand-in for the test-app framework host: event sink, message args, remote helpers.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Keysight.DigitalTestApps.Framework.Basics
{
    /// <summary>The host finds the sink class marked [ATEApplication] and calls these events on it.</summary>
    public abstract class AppEventSink
    {
        public virtual void OnNeedUserDefinedAppInfo() { }
        public virtual void OnAppStartup() { }
        public virtual void OnAppStarted() { }
        public virtual void OnDeviceAddressChanged(string devicename) { }
        public virtual ProjectAccess OnLoadProject(Version appVersion, bool hasTestResults) { return ProjectAccess.LoadAndAccept; }
        public virtual ProjectAccess OnLoadAddInProject(string addInName, Version addInVersion) { return ProjectAccess.LoadAndAccept; }
        public virtual void OnUserDebugModeChanged(bool isDebugMode) { }
        public virtual void OnControlChanging(TestSteps.OneOfNCombo cbo) { }
        public virtual void OnStartingTrial() { }
        public virtual void OnStartingTestGroup(string testGroupName, int testID) { }
        public virtual void OnUserDefinedTestGroupEnded() { }
        public virtual void OnRunEnded() { }
        public virtual void OnAppExit() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ATEApplicationAttribute : Attribute { }

    public enum EMsgType { Debug, Error, Information, Log, Warning, Caution, Event }

    public enum PostType { Both, Connect, Disconnect }

    public enum ProjectAccess { LoadAndAccept, RejectNoLoad }

    public class PostArgs
    {
        public string Summary { get; set; }
        public string Message { get; set; }
        public PostType Type { get; set; }
    }

    public class TellArgs
    {
        public string Caption { get; set; }
        public string Message { get; set; }
        public bool Wrap { get; set; }
        public string ID { get; set; }
        public EMsgType MessageType { get; set; } = EMsgType.Information;
    }
}

namespace Keysight.DigitalTestApps.Framework.Remote
{
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public string Caption { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxIcon Icon { get; set; }
        public MessageBoxDefaultButton DefaultButton { get; set; }
        public bool Wrap { get; set; }
        public bool DataRequired { get; set; }
        public DialogResult SuppressionResponse { get; set; }
        public string ID { get; set; }
    }

    public static class StringUtils
    {
        static readonly string[] sButtonNames = { "OK", "Cancel", "Abort", "Retry", "Ignore", "Yes", "No" };

        public static string TrimStart(string text, string prefix)
        {
            return !string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, StringComparison.Ordinal) ? text.Substring(prefix.Length) : text;
        }

        public static string TrimEnd(string text, string suffix)
        {
            return !string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, StringComparison.Ordinal) ? text.Substring(0, text.Length - suffix.Length) : text;
        }

        /// <summary>"OKCancel" gives OK, Cancel; an unknown name throws ArgumentException.</summary>
        public static List<string> ParseMessageBoxButtonNames(string messageBoxButtons)
        {
            MessageBoxButtons buttons;
            if (!Enum.TryParse(messageBoxButtons, true, out buttons) || !Enum.IsDefined(typeof(MessageBoxButtons), buttons))
                throw new ArgumentException("Not a MessageBoxButtons name: " + messageBoxButtons);
            var text = buttons.ToString();
            var names = new List<string>();
            for (int i = 0; i < text.Length;)
            {
                var name = Array.Find(sButtonNames, n => string.CompareOrdinal(text, i, n, 0, n.Length) == 0);
                names.Add(name);
                i += name.Length;
            }
            return names;
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.Remote.Exceptions
{
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message) : base(message) { }
    }
}
