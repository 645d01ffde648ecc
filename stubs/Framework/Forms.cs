// Part of the stand-in for the test-app framework host: the two plain dialogs, built in code.
using System;
using System.Drawing;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.Remote;

namespace Keysight.DigitalTestApps.Framework.AppUtils.Forms
{
    /// <summary>Instructions, a text box and OK/Cancel; a Browse button when BrowseFileType is set.</summary>
    public class DataInputDlg : Form
    {
        readonly Label mInstructions = new Label { Location = new Point(10, 10), Size = new Size(360, 45) };
        readonly TextBox mData = new TextBox { Location = new Point(10, 60), Width = 360 };
        readonly Button mBrowse = new Button { Text = "Browse...", Location = new Point(10, 95), Width = 80, Visible = false };
        string mFilter;

        public DataInputDlg()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(210, 95), Width = 75 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(295, 95), Width = 75 };
            mBrowse.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog { Filter = mFilter.Contains("|") ? mFilter : "Files|" + (mFilter.Length > 0 ? mFilter : "*.*"), FileName = Data })
                    if (dlg.ShowDialog(this) == DialogResult.OK) Data = dlg.FileName;
            };
            Controls.AddRange(new Control[] { mInstructions, mData, mBrowse, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(380, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public string Caption { get { return Text; } set { Text = value; } }
        public string Instructions { get { return mInstructions.Text; } set { mInstructions.Text = value; } }
        public string Data { get { return mData.Text; } set { mData.Text = value; } }

        /// <summary>A file-dialog filter ("Name|*.ext") or a pattern ("*.ext"); setting it shows the Browse button.</summary>
        internal string BrowseFileType
        {
            set
            {
                mFilter = value;
                mBrowse.Visible = true;
            }
        }
    }

    /// <summary>Shows Args: caption, message and the buttons of Args.Buttons, Args.DefaultButton as accept button.</summary>
    public class UserMsgDlg : Form
    {
        readonly Label mMessage = new Label { Dock = DockStyle.Fill, Padding = new Padding(10) };
        readonly FlowLayoutPanel mButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
        MessageEventArgs mArgs;

        public UserMsgDlg()
        {
            Controls.Add(mMessage);
            Controls.Add(mButtons);
            ClientSize = new Size(400, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public MessageEventArgs Args
        {
            get { return mArgs; }
            set
            {
                mArgs = value ?? new MessageEventArgs();
                Text = mArgs.Caption ?? string.Empty;
                mMessage.Text = mArgs.Message ?? string.Empty;
                if (!mArgs.Wrap) ClientSize = new Size(Math.Max(400, TextRenderer.MeasureText(mMessage.Text, Font).Width + 30), ClientSize.Height);
                mButtons.Controls.Clear();
                AcceptButton = CancelButton = null;
                var names = StringUtils.ParseMessageBoxButtonNames(mArgs.Buttons.ToString());
                var accept = UserMsg.DefaultResult(mArgs.Buttons, mArgs.DefaultButton);
                for (int i = names.Count - 1; i >= 0; i--)
                {
                    var result = (DialogResult)Enum.Parse(typeof(DialogResult), names[i]);
                    var button = new Button { Text = names[i], DialogResult = result };
                    mButtons.Controls.Add(button);
                    if (result == accept) AcceptButton = button;
                    if (result == DialogResult.Cancel || result == DialogResult.No && CancelButton == null) CancelButton = button;
                }
            }
        }
    }
}
