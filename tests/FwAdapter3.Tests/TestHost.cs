using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi.Framework;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    /// <summary>
    /// Shared setup: each test gets a fresh host folder, unattended messages and an empty run; the
    /// helpers build steps from XML as the framework does and answer dialogs under Xvfb.
    /// </summary>
    public abstract class HostTest
    {
        protected readonly string Folder;

        protected HostTest()
        {
            Folder = Path.Combine(Path.GetTempPath(), "fwadapter3-tests", Guid.NewGuid().ToString("N"));
            Settings.GetInstance().UseFolder(Folder);
            UserMsg.RemoteSuppressAllMessages = true;
            UserMsg.RemoteSuppressSimpleMessages = false;
            FW.Run.Results.Clear();
            FW.Run.UserStopped = false;
            GeneratedAppCore.Utils.ProductPlatform = default(Keysight.N5467X.Basics.GeneratedProductPlatform);
        }

        /// <summary>A path under the test's folder, with its directory made.</summary>
        protected string PathOf(string relative, string content = null)
        {
            var path = Path.Combine(Folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (content != null) File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Builds a step from its XML body, as run.xml gives it, in the adapter's step namespace.</summary>
        protected static T Step<T>(string body) where T : TestStep
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Step>" + body + "</Step>");
            return (T)TestStep.MakeStepFromXml(typeof(T).Name, doc.DocumentElement, Api.UdaStepNamespace);
        }

        /// <summary>The lines a simulated instrument received so far.</summary>
        protected static string[] Received(string instrument)
        {
            return FW.IO.GetConnection(instrument).Received.ToArray();
        }

        protected string Log
        {
            get { return File.Exists(UserMsg.LogPath) ? File.ReadAllText(UserMsg.LogPath) : string.Empty; }
        }

        /// <summary>The one control of that name on a dialog, as its designer names it.</summary>
        protected static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Runs run under the named culture, as on a machine with those regional settings.</summary>
        protected static void InCulture(string name, Action run)
        {
            var thread = System.Threading.Thread.CurrentThread;
            var culture = thread.CurrentCulture;
            thread.CurrentCulture = new CultureInfo(name);
            try { run(); }
            finally { thread.CurrentCulture = culture; }
        }

        /// <summary>Runs answer on the first visible form of type T that opens while run runs.</summary>
        protected static void WhenShown<T>(Action<T> answer, Action run) where T : Form
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    timer.Stop();
                    answer(form);
                };
                timer.Start();
                run();
            }
        }
    }
}
