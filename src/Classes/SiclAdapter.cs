/*
 * Wraps a framework Sicl connection behind the IFwSiclAdapter interface, so API callers can query,
 * write, connect, move IEEE binary blocks and read or set the timeout. Every member forwards
 * directly to the one Sicl passed to the constructor, and the adapter adds no state of its own.
 */
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class SiclAdapter : IFwSiclAdapter
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every call on this adapter reaches
        /// the same Sicl object.
        /// </summary>
        private readonly Sicl mFwObject;

        public SiclAdapter(Sicl fwObject)
        {
            mFwObject = fwObject;
        }

        /// <summary>
        /// Returns the wrapped Sicl as a plain object, for code that needs the framework object
        /// itself.
        /// </summary>
        public object FwObject => mFwObject;

        public string Query(string query)
        {
            return mFwObject.Query(query);
        }

        public void Output(string command)
        {
            mFwObject.Output(command);
        }

        public void CheckOutput(string command)
        {
            mFwObject.CheckOutput(command);
        }

        public bool Connect()
        {
            return mFwObject.Connect();
        }

        public void Disconnect()
        {
            mFwObject.Disconnect();
        }

        /// <summary>
        /// actualLength is passed by reference so that the framework call can report how many bytes
        /// it read. That count can differ from maxLength.
        /// </summary>
        public byte[] GetIeeeBlock(string query, long timeoutInMilliSeconds, int maxLength, ref int actualLength)
        {
            return mFwObject.GetIeeeBlock(query, timeoutInMilliSeconds, maxLength, ref actualLength);
        }

        public void SendIeeeBlock(string scpi, string sourceFullPath, long timeoutInMilliSeconds)
        {
            mFwObject.SendIeeeBlock(scpi, sourceFullPath, timeoutInMilliSeconds);
        }

        public long Timeout
        {
            get
            {
                return mFwObject.Timeout;
            }

            set
            {
                mFwObject.Timeout = value;
            }
        }

        public string SiclAddress => mFwObject.DeviceAddress;
    }
}
