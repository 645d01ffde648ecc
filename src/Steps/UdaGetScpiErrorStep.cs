/*
 * Test step that either clears or reads the cached SCPI errors of one instrument connection.
 * Instrument and VariableName are restored from the step's XML. Execute resolves the connection,
 * then clears the cache when no variable is named, or otherwise stores the cached error under that
 * setting name.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;

using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    [Obfuscation(Exclude = true)]
    public class UdaGetScpiErrorStep : TestStep, IUdaGetScpiErrorStep
    {
        #region Properties

        public string Instrument { get; set; }
        public string VariableName { get; set; }
        #endregion
        #region Construction, set and restore

        public UdaGetScpiErrorStep()
        {
        }

        public UdaGetScpiErrorStep(IXPathNavigable xmlImplementation)
        {
            if (xmlImplementation == null)
            {
                throw new ArgumentException("While restoring a UdaGetScpiErrorStep, encountered a null xmlImplementation.");
            }

            GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }
        #endregion

        #region TestStep functions
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            // Passing null makes Execute look up the connection by Instrument. The returned text
            // is not used here.
            Execute(null);
            return true;
        }

        public string Execute(IFwSiclAdapter ioAdapter)
        {
            Sicl sicl;

            // A supplied adapter takes precedence over Instrument. With null, the connection is
            // looked up by name through the API I/O manager.
            if (ioAdapter == null)
            {
                var siclWrapper = Api.Singletons.IoManager.GetConnection(Instrument);
                sicl = siclWrapper.RealSicl.ToFwType();
            }
            else
            {
                sicl = ioAdapter.ToFwType();
            }

            string retVal;

            // If variable name not specified, reset the error cache (that is, user cleared errors).
            if (string.IsNullOrEmpty(VariableName))
            {
                sicl.ClearCachedErrors();
                retVal = "All errors cleared for " + Instrument;
            }
            else
            {
                retVal = sicl.GetErrorFromCache();
                // The error text is both returned and saved as a setting, so it can be read back
                // through GetSetting under the same name.
                Api.Singletons.Settings.SetSetting(VariableName, retVal);
            }

            return retVal;
        }
        #endregion

    }
}
