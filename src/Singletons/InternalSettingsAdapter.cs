/*
 * Exposes the framework's internal NoScope flag through IFwInternalSettings, reading the live
 * framework value on each access.
 */
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
    public class InternalSettingsAdapter : IFwInternalSettings
    {
        #region Convert framework types to Api types

        public bool NoScope => Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW.InternalSettings.NoScope;

        #endregion
    }
}
