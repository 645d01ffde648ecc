/*
 * Pauses a running test with an OK/Cancel prompt: OK returns and the test continues, while Cancel
 * throws UserCancelledTestException to abort. From a debug dialog, the prompt is marshalled onto
 * that dialog's UI thread with the dialog as parent. A performed step shows it with no parent.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using Keysight.N5467X.FrameworkApi;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using System.Xml.XPath;
using static Keysight.N5467X.FrameworkApi.Framework.Api;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    [Obfuscation(Exclude = true)]
    public class UdaPauseStep : Keysight.DigitalTestApps.Framework.TestSteps.Steps.TestStep, IUdaPauseStep
    {
        public UdaPauseStep()
        {
        }

        /// <summary>
        /// Accepts the XML form of the step but sets nothing from it.
        /// </summary>
        public UdaPauseStep(IXPathNavigable xmlImplementation)
        {
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            this.mExecute( null);
            return true;
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public void Execute(Form debugRunDialog)
        {
            this.mExecute( debugRunDialog);
        }

        private void mExecute(Form debugRunDialog)
        {
            // Support calls from outside the UI thread by requesting them to be performed within it
            if( debugRunDialog != null)
            {
                // Control.Invoke runs the prompt synchronously on the dialog's thread, so this
                // call waits for the answer, and an exception thrown there reaches the caller.
                debugRunDialog.Invoke( new Action<Form>( this.mInUiExecute), new object[] { debugRunDialog});
                return;
            }
            this.mInUiExecute( null);
        }

        private void mInUiExecute(Form parent)
        {
            var result = StaticMethods.Ask( parent,
@"Test paused.

Press OK to resume or Cancel to abort", "Continue?", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1);
            // OK is the default button; only Cancel aborts.
            if( result == DialogResult.Cancel)
            {
                throw new Keysight.DigitalTestApps.Framework.AppUtils.Utilities.UserCancelledTestException();
            }
        }
    }
}
