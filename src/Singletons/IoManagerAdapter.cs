/*
 * Hands out framework I/O connections wrapped for API callers. Each request fetches the framework
 * Sicl, wraps it in a SiclAdapter and then wraps that in a SiclWrapper.
 */
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Classes;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
    public class IoManagerAdapter : IFwIoManager
    {
        /// <summary>
        /// A new wrapper pair is built on every read rather than cached.
        /// </summary>
        public SiclWrapper Scope => new SiclWrapper(new SiclAdapter(FW.IO.Scope));

        public SiclWrapper GetConnection(string name)
        {
            var sicl = FW.IO.GetConnection(name);
            var adapter = new SiclAdapter(sicl);
            return new SiclWrapper(adapter);
        }
    }
}
