/*
 * Test step that presets the scope. When performed as a step, it uses the framework's default
 * scope connection; through Execute, it presets the connection the caller supplies. It keeps no
 * state, and the XML constructor reads nothing from its argument.
 */
using System.Security.Permissions;
using System.Reflection;
using System.Xml.XPath;

using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    [Obfuscation(Exclude = true)]
    public class UdaDefaultSetupStep : TestStep, IUdaDefaultSetupStep
    {
        #region construction, set and restore

        public UdaDefaultSetupStep()
        {
        }

        public UdaDefaultSetupStep(IXPathNavigable xmlImplementation)
        {
        }

        #endregion

        #region TestStep functions.
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            FW.Run.DoScopePreset();
            return true;
        }

        public void Execute(IFwSiclAdapter siclAdapter)
        {
            FW.Run.DoScopePreset(siclAdapter.ToFwType());
        }
        #endregion
    }
}
