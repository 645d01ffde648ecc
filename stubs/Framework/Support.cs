// Part of the stand-in for the test-app framework host: the support layer's scope models.
using System.Collections.Generic;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Support.Scope;

namespace Keysight.DigitalTestApps.Support.Scope
{
    public interface IScopeModelUda
    {
        bool IsSingleInstrumentAppRunningLocally { get; }
        string GetVersionInfoOfScope(string siclAddress);
    }

    /// <summary>What each scope model tells the user-defined application.</summary>
    internal class ScopeModelUda : IScopeModelUda
    {
        public bool IsSingleInstrumentAppRunningLocally { get { return FW.HostProfile.SingleInstrumentAppRunningLocally; } }

        /// <summary>The "*IDN?" answer of the instrument at that address.</summary>
        public string GetVersionInfoOfScope(string siclAddress) { return Sicl.ForAddress(siclAddress).Query("*IDN?"); }
    }
}

namespace Keysight.DigitalTestApps.Support.Dca
{
    public class FlexDcaModel
    {
        public static FlexDcaModel I { get; } = new FlexDcaModel();
        public static object Uda { get; } = new ScopeModelUda();
        public InfiniiSim InfiniiSim { get; } = new InfiniiSim();
    }

    public class InfiniiSim
    {
        /// <summary>The diff-mode commands handed to the host, in order.</summary>
        public List<string> DiffModeCommands { get; } = new List<string>();

        public void HandleFlexDcaDiffModeCommand(string interaction)
        {
            lock (DiffModeCommands) DiffModeCommands.Add(interaction);
        }
    }
}

namespace Keysight.DigitalTestApps.Support.Infiniium
{
    public class InfiniiumModel
    {
        public static object Uda { get; } = new ScopeModelUda();
    }
}

namespace Keysight.DigitalTestApps.Support.InfiniiVision
{
    public class InfiniiVisionModel
    {
        public static object Uda { get; } = new ScopeModelUda();
    }
}
