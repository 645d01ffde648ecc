/*
 * Forwards run control to the framework: Sleep and UserStopped act on or read the live framework
 * run state.
 */
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
    public class RunManagerAdapter : IFwRunManager
    {
        public void Sleep(int milliseconds)
        {
            Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW.Run.Sleep(milliseconds);
        }

        /// <summary>
        /// Unlike the other members, this value is kept only on the adapter and is never passed to
        /// the framework.
        /// </summary>
        public double TestStepProgress { get; set; }
        public bool UserStopped => Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW.Run.UserStopped;
    }
}
