// Part of the stand-in for the test-app framework host: Sicl connections to SimInstrument, which stands in for a device (no network).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Keysight.DigitalTestApps.Framework.AppUtils
{
    public class SiclDevice
    {
        public enum ConnectionType { Lan, Usb }

        public string Address { get; set; }
        public string DeviceName { get; set; }
        public string FormattedAddress { get; set; }
        public string FullErrorQuery { get; set; } = ":SYSTem:ERRor?";
        public bool DetermineErrorNumerically { get; set; }
        public string NoErrString { get; set; } = "+0,\"No error\"";
        public ConnectionType ConnectionMethod { get; set; }
    }

    /// <summary>A connection to the simulated instrument named by the device's DeviceName (else its Address); open when made.</summary>
    public class Sicl
    {
        public enum FileTransferDirection { ToExternal, ToFlash, HostToSicl, ToScopePc }

        public class SiclIOException : Exception
        {
            public SiclIOException(string message) : base(message) { }
        }

        readonly SiclDevice mDevice;
        readonly Queue<string> mCache = new Queue<string>();
        bool mConnected = true;

        Sicl(SiclDevice device, SimInstrument instrument)
        {
            mDevice = device;
            Instrument = instrument;
        }

        public static Sicl Create(SiclDevice device)
        {
            string key = !string.IsNullOrEmpty(device.DeviceName) ? device.DeviceName : !string.IsNullOrEmpty(device.Address) ? device.Address : "Instrument";
            var instrument = SimInstrument.Get(key);
            if (!string.IsNullOrEmpty(device.Address)) instrument.Address = device.Address;
            return new Sicl(device, instrument);
        }

        /// <summary>A connection to the instrument last given this address; none there fails as a real I/O timeout would.</summary>
        internal static Sicl ForAddress(string address)
        {
            var instrument = SimInstrument.FindByAddress(address);
            if (instrument == null) throw new SiclIOException("No instrument answers at " + address + ".");
            return Create(new SiclDevice { DeviceName = instrument.Name, Address = address });
        }

        public SimInstrument Instrument { get; }
        /// <summary>Every line the instrument received, from any connection.</summary>
        public List<string> Received { get { return Instrument.Received; } }
        public long Timeout { get; set; } = 10000;
        public string DeviceAddress { get { return mDevice.Address; } }
        public string DeviceName { get { return mDevice.DeviceName; } }

        public bool Connect() { mConnected = true; return true; }
        public void Disconnect() { mConnected = false; }

        public string Query(string query)
        {
            string error, answer = Send(query, out error);
            if (answer == null) throw new SiclIOException("No answer to \"" + query + "\" within " + Timeout + " ms.");
            return answer;
        }

        public void Output(string command)
        {
            string error;
            Send(command, out error);
        }

        /// <summary>Throws when this command queued an error (the error stays in the instrument's queue).</summary>
        public void CheckOutput(string command)
        {
            string error;
            Send(command, out error);
            if (error != null) throw new SiclIOException("\"" + command + "\" failed: " + error);
        }

        /// <summary>Pops the instrument's errors into this connection's cache, until the error query answers no error.</summary>
        public void ReadErrorQueueIntoCache()
        {
            while (true)
            {
                string error = Query(mDevice.FullErrorQuery);
                int number;
                if (error == mDevice.NoErrString || mDevice.DetermineErrorNumerically
                    && int.TryParse(error.Split(',')[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number == 0) return;
                lock (mCache) mCache.Enqueue(error);
            }
        }

        public string GetErrorFromCache()
        {
            lock (mCache) return mCache.Count > 0 ? mCache.Dequeue() : mDevice.NoErrString;
        }

        public void ClearCachedErrors()
        {
            lock (mCache) mCache.Clear();
        }

        /// <summary>Stores the file's bytes in the instrument's file store, under the command's quoted name (else its header).</summary>
        public void SendIeeeBlock(string scpi, string sourceFullPath, long timeoutInMilliSeconds)
        {
            CheckConnected();
            var bytes = File.ReadAllBytes(sourceFullPath);
            string length = bytes.Length.ToString(CultureInfo.InvariantCulture);
            Instrument.Record(scpi + " #" + length.Length + length);
            File.WriteAllBytes(Instrument.StorePath(BlockName(scpi)), bytes);
        }

        /// <summary>The stored bytes named by the query's quoted name (else its header), at most maxLength when that is positive;
        /// a missing file queues an error and gives no bytes.</summary>
        public byte[] GetIeeeBlock(string query, long timeoutInMilliSeconds, int maxLength, ref int actualLength)
        {
            CheckConnected();
            Instrument.Record(query);
            string path = Instrument.StorePath(BlockName(query));
            var bytes = new byte[0];
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else Instrument.QueueError("-256,\"File name not found\"");
            if (maxLength > 0 && bytes.Length > maxLength) Array.Resize(ref bytes, maxLength);
            actualLength = bytes.Length;
            return bytes;
        }

        /// <summary>ToExternal copies from the instrument's store to the host; every other direction copies from the host to the store.</summary>
        public void TransferBinaryFile(Sicl.FileTransferDirection direction, string scpi, string sourceFullPath, string destinationFullPath, int timeoutInMilliSeconds)
        {
            CheckConnected();
            Instrument.Record(scpi + " \"" + sourceFullPath + "\",\"" + destinationFullPath + "\"");
            if (direction != FileTransferDirection.ToExternal)
            {
                File.Copy(sourceFullPath, Instrument.StorePath(destinationFullPath), true);
                return;
            }
            string stored = Instrument.StorePath(sourceFullPath);
            if (!File.Exists(stored))
            {
                Instrument.QueueError("-256,\"File name not found\"");
                throw new SiclIOException("No file \"" + sourceFullPath + "\" on " + Instrument.Name + ".");
            }
            File.Copy(stored, destinationFullPath, true);
        }

        static string BlockName(string scpi)
        {
            var quoted = Regex.Match(scpi, "[\"']([^\"']+)[\"']");
            return quoted.Success ? quoted.Groups[1].Value : scpi.Trim().Split(' ')[0].TrimEnd('?').TrimStart(':').ToUpperInvariant().Replace(':', '_').Replace('*', '_');
        }

        void CheckConnected()
        {
            if (!mConnected) throw new SiclIOException("Not connected to " + Instrument.Name + ".");
        }

        string Send(string line, out string error)
        {
            CheckConnected();
            return Instrument.Handle(line, mDevice.FullErrorQuery, mDevice.NoErrString, out error);
        }
    }

    /// <summary>Stands in for a device: stores "HEADER args" under the upper-cased header and answers "HEADER?" with it,
    /// keeps an error queue and a file store (a temp folder), and records every line it receives.</summary>
    public class SimInstrument
    {
        static readonly Dictionary<string, SimInstrument> sAll = new Dictionary<string, SimInstrument>(StringComparer.OrdinalIgnoreCase);
        static readonly Regex sHeader = new Regex(@"^(\*[A-Za-z]+|:?[A-Za-z][A-Za-z0-9_]*(:[A-Za-z][A-Za-z0-9_]*)*)\??$");
        readonly Dictionary<string, string> mValues = new Dictionary<string, string>();
        readonly Queue<string> mErrors = new Queue<string>();
        readonly string mStore = Path.Combine(Path.GetTempPath(), "sim-instrument-" + Guid.NewGuid().ToString("N"));

        SimInstrument(string name) { Name = name; }

        /// <summary>Every simulated instrument made so far.</summary>
        public static List<SimInstrument> All { get { lock (sAll) return sAll.Values.ToList(); } }
        public string Name { get; }
        public string Address { get; internal set; }
        public List<string> Received { get; } = new List<string>();
        public string FileStore { get { Directory.CreateDirectory(mStore); return mStore; } }

        internal static SimInstrument Get(string name)
        {
            lock (sAll)
            {
                SimInstrument instrument;
                if (!sAll.TryGetValue(name, out instrument)) sAll[name] = instrument = new SimInstrument(name);
                return instrument;
            }
        }

        internal static SimInstrument FindByAddress(string address)
        {
            lock (sAll) return sAll.Values.FirstOrDefault(i => string.Equals(i.Address, address, StringComparison.OrdinalIgnoreCase));
        }

        internal void Record(string line)
        {
            lock (Received) Received.Add(line);
        }

        internal void QueueError(string error)
        {
            lock (mErrors) mErrors.Enqueue(error);
        }

        /// <summary>The store file for an instrument-side name or path (its last part).</summary>
        internal string StorePath(string name)
        {
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1).Trim(' ', '"', '\'');
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) throw new ArgumentException("Not a file name: \"" + name + "\"");
            return Path.Combine(FileStore, name);
        }

        /// <summary>The answer to a query (null for a command); error is what this line queued, else null.</summary>
        internal string Handle(string line, string errorQuery, string noError, out string error)
        {
            Record(line);
            error = null;
            line = line.Trim();
            int space = line.IndexOfAny(new[] { ' ', '\t' });
            string header = space < 0 ? line : line.Substring(0, space), args = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string key = header.TrimEnd('?').TrimStart(':').ToUpperInvariant();
            bool query = header.EndsWith("?", StringComparison.Ordinal);
            lock (mErrors)
            {
                if (!sHeader.IsMatch(header))
                    mErrors.Enqueue(error = "-102,\"Syntax error\"");
                else if (query && string.Equals(line, errorQuery, StringComparison.OrdinalIgnoreCase))
                    return mErrors.Count > 0 ? mErrors.Dequeue() : noError;
                else if (query && key == "*IDN")
                    return "Simulated," + Name + ",SIM0001,1.0";
                else if (query && key == "*OPC")
                    return "1";
                else if (query)
                {
                    string value;
                    lock (mValues) if (mValues.TryGetValue(key, out value)) return value;
                    mErrors.Enqueue(error = "-113,\"Undefined header\"");
                }
                else if (key == "*CLS")
                    mErrors.Clear();
                else
                {
                    lock (mValues)
                        if (key == "*RST") mValues.Clear();
                        else mValues[key] = args;
                }
            }
            return query ? string.Empty : null;
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.AppUtils.Utilities
{
    public class SignalReader
    {
        readonly Sicl mIo;
        readonly string mName;

        SignalReader(Sicl io, string measurementName)
        {
            mIo = io;
            mName = measurementName;
        }

        public static SignalReader NewSignalReader(Sicl io, string measurementName) { return new SignalReader(io, measurementName); }

        /// <summary>Queries ":MEASure:&lt;name&gt;:&lt;dataKind&gt;?" and parses its comma-separated numbers.</summary>
        public void ReadMeasurement(ref double[] data, ref ulong responseLength, string dataKind)
        {
            data = mIo.Query(":MEASure:" + mName + ":" + dataKind + "?").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0)
                .Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            responseLength = (ulong)data.Length;
        }
    }
}
