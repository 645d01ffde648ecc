// Part of the stand-in for the test-app framework host: user messages and the host log.
using System;
using System.IO;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils.Utilities;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.Remote;
using Keysight.DigitalTestApps.Framework.TestSteps;

namespace Keysight.DigitalTestApps.Framework.AppUtils
{
    public class AskForDataArgs
    {
        public bool Wrap { get; set; }
        public string Message { get; set; }
        public string Caption { get; set; }
        public string InitialData { get; set; }
        public string ID { get; set; }
        public bool BrowseEnabled { get; set; }
        public string BrowseFileType { get; set; }
    }

    /// <summary>Shows messages with WinForms dialogs unless a Remote switch suppresses them, and logs every message
    /// to LogPath. Debug, Log and Event messages are only logged.</summary>
    public static class UserMsg
    {
        static readonly object sLock = new object();
        static bool sUda;

        public static bool RemoteSuppressAllMessages { get; set; }
        public static bool RemoteSuppressSimpleMessages { get; set; }

        /// <summary>The host log: host.log in the Settings ApplicationDataDir.</summary>
        public static string LogPath { get { return Path.Combine(Settings.GetInstance().ApplicationDataDir, "host.log"); } }

        static bool Suppressed { get { return RemoteSuppressAllMessages || RemoteSuppressSimpleMessages; } }

        public static void Tell(string message) { Tell(null, message, string.Empty, EMsgType.Information); }

        public static void Tell(string message, EMsgType msgType) { Tell(null, message, string.Empty, msgType); }

        public static void Tell(Form parent, string message, string caption, EMsgType msgType)
        {
            Tell(parent, new TellArgs { Message = message, Caption = caption, MessageType = msgType });
        }

        public static void Tell(Form parent, TellArgs args)
        {
            Log(ToString(args.MessageType), args.Caption, args.Message);
            if (Suppressed || args.MessageType == EMsgType.Debug || args.MessageType == EMsgType.Log || args.MessageType == EMsgType.Event) return;
            MessageBox.Show(parent, args.Message, args.Caption ?? string.Empty, MessageBoxButtons.OK, ToIcon(args.MessageType));
        }

        public static void Post(PostArgs args)
        {
            Log("Post " + args.Type, args.Summary, args.Message);
            if (!Suppressed) MessageBox.Show(args.Message, args.Summary ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult Ask(Form parent, string message, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            var result = Suppressed ? DefaultResult(buttons, defaultButton) : MessageBox.Show(parent, message, caption ?? string.Empty, buttons, MessageBoxIcon.Question, defaultButton);
            Log("Ask", caption, message + " -> " + result);
            return result;
        }

        /// <summary>Suppressed: the args' SuppressionResponse unless None, else the default button's result.</summary>
        public static DialogResult Ask(Form parent, MessageEventArgs args)
        {
            var result = args.SuppressionResponse != DialogResult.None ? args.SuppressionResponse : DefaultResult(args.Buttons, args.DefaultButton);
            if (!Suppressed)
                using (var dlg = new UserMsgDlg { Args = args }) result = dlg.ShowDialog(parent);
            Log("Ask", args.Caption, args.Message + " -> " + result);
            return result;
        }

        /// <summary>Suppressed: InitialData. Cancelling the dialog throws UserCancelledTestException.</summary>
        public static string AskForData(Form parent, AskForDataArgs args)
        {
            var data = args.InitialData;
            if (!Suppressed)
                using (var dlg = new DataInputDlg { Caption = args.Caption, Instructions = args.Message, Data = args.InitialData })
                {
                    if (args.BrowseEnabled) dlg.BrowseFileType = args.BrowseFileType ?? string.Empty;
                    if (dlg.ShowDialog(parent) != DialogResult.OK)
                    {
                        Log("AskForData", args.Caption, args.Message + " -> cancelled");
                        throw new UserCancelledTestException();
                    }
                    data = dlg.Data;
                }
            Log("AskForData", args.Caption, args.Message + " -> " + data);
            return data;
        }

        public static string ToString(EMsgType msgType) { return msgType.ToString(); }

        public static MessageBoxIcon ToIcon(EMsgType msgType)
        {
            switch (msgType)
            {
                case EMsgType.Error: return MessageBoxIcon.Error;
                case EMsgType.Warning:
                case EMsgType.Caution: return MessageBoxIcon.Warning;
                case EMsgType.Information: return MessageBoxIcon.Information;
                default: return MessageBoxIcon.None;
            }
        }

        /// <summary>Later log lines start with "UDA: ".</summary>
        public static void SetUdaFlag() { sUda = true; }

        public static void WriteToLog(string message)
        {
            lock (sLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
                File.AppendAllText(LogPath, (sUda ? "UDA: " : string.Empty) + message + Environment.NewLine);
            }
        }

        internal static DialogResult DefaultResult(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            var names = StringUtils.ParseMessageBoxButtonNames(buttons.ToString());
            var name = names[Math.Min((int)defaultButton / (int)MessageBoxDefaultButton.Button2, names.Count - 1)];
            return (DialogResult)Enum.Parse(typeof(DialogResult), name);
        }

        static void Log(string kind, string caption, string message)
        {
            WriteToLog("[" + kind + "] " + (string.IsNullOrEmpty(caption) ? string.Empty : caption + ": ") + message);
        }

        public class UserResponsePair
        {
            public UserResponsePair(DialogResult dialogResult, string data)
            {
                DialogResult = dialogResult;
                Data = data;
            }

            public DialogResult DialogResult { get; }
            public string Data { get; }
        }
    }
}
