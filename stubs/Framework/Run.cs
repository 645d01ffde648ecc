// Part of the stand-in for the test-app framework host: connections, the run and its results, the hardware profile services.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.Remote;
using Keysight.DigitalTestApps.Framework.TestSteps.Objects;

namespace Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework
{
    public static partial class FW
    {
        /// <summary>Named connections, each to its own simulated instrument; made on first use.</summary>
        public static class IO
        {
            static readonly Dictionary<string, Sicl> sConnections = new Dictionary<string, Sicl>(StringComparer.OrdinalIgnoreCase);
            internal static string sCurrent;

            /// <summary>The connection chosen by Connection.ChangeConnection, else the one named by the profile's nickname.</summary>
            public static Sicl Scope { get { return GetConnection(sCurrent ?? HostProfile.PrimaryInstrumentNickname); } }

            /// <summary>A new name gets the address "SIM::&lt;name&gt;::INSTR" unless ConnectToInstrument gave it one.</summary>
            public static Sicl GetConnection(string name)
            {
                lock (sConnections)
                {
                    Sicl sicl;
                    return sConnections.TryGetValue(name, out sicl) ? sicl : Connect(name, "SIM::" + name + "::INSTR");
                }
            }

            internal static Sicl Connect(string name, string address)
            {
                var sicl = Sicl.Create(new SiclDevice { DeviceName = name, Address = address, FullErrorQuery = HostProfile.FullErrorQuery });
                lock (sConnections) sConnections[name] = sicl;
                return sicl;
            }
        }

        public static class Connection
        {
            public static void ChangeConnection(string connectionName) { IO.sCurrent = connectionName; }
        }

        public static class Run
        {
            /// <summary>What the run reported, in order; the host prints it.</summary>
            public static List<Result> Results { get; } = new List<Result>();
            public static bool UserStopped { get; set; }

            /// <summary>Sleeps in slices of at most 50 ms, returning early once UserStopped is set.</summary>
            public static void Sleep(int milliseconds)
            {
                var watch = Stopwatch.StartNew();
                for (long left; !UserStopped && (left = milliseconds - watch.ElapsedMilliseconds) > 0;)
                    Thread.Sleep((int)Math.Min(left, 50));
            }

            public static void DoScopePreset() { DoScopePreset(IO.Scope); }
            public static void DoScopePreset(Sicl io) { io.Output("*RST"); }

            public static void ReportTable(ReportTableOptions options) { Add(new Result { Descriptor = options.Caption, Table = options.Table }); }

            internal static void Add(Result result)
            {
                lock (Results) Results.Add(result);
            }

            /// <summary>One reported result: a value (with limits when checked), an image, or a table.</summary>
            public class Result
            {
                public string Descriptor, Value, Units, Limits, ImagePath;
                /// <summary>Null when no limits were checked.</summary>
                public bool? Passed;
                public TableData Table;

                public override string ToString()
                {
                    string text = Descriptor + ":";
                    if (Value != null) text += " " + Value + (string.IsNullOrEmpty(Units) ? string.Empty : " " + Units);
                    if (Passed != null) text += " [" + Limits + "] " + (Passed.Value ? "PASS" : "FAIL");
                    if (ImagePath != null) text += " image " + ImagePath;
                    if (Table != null)
                        text += " table " + string.Join("; ", new[] { Table.HeaderRow }.Concat(Table.Rows).Select(r => string.Join(" | ", r.Columns.Select(c => c.Text))));
                    return text;
                }
            }
        }

        /// <summary>The hardware profile the host keeps; ExecuteDynamicService answers from it.</summary>
        public static class HostProfile
        {
            public static string PrimaryInstrumentNickname { get; set; } = "Infiniium";
            public static bool UseStandardErrorQuery { get; set; } = true;
            public static string FullErrorQuery { get; set; } = ":SYSTem:ERRor?";
            public static Version AddInInterfaceVersion { get; set; } = new Version(17, 0);
            public static string FileTransferCommand { get; set; } = ":DISK:FILE";
            public static string FileTransferQuery { get; set; } = ":DISK:FILE?";
            public static string FileTransferFolder { get; set; } = @"C:\Users\Public\Documents";
            /// <summary>Minimum scope versions text per feature name.</summary>
            public static Dictionary<string, string> MinimumScopeVersions { get; } = new Dictionary<string, string>();
            public static bool LocalHostIsScope { get; set; }
            public static bool LocalHostIsDcaScope { get; set; }
            public static bool LocalHostIsInfiniiumRealTimeScope { get; set; }
            public static bool SingleInstrumentAppRunningLocally { get; set; }
            /// <summary>Service names ExecuteDynamicService answers with NotImplementedException, as an older host would.</summary>
            public static HashSet<string> Unanswered { get; } = new HashSet<string>();

            /// <summary>True for localhost, 127.0.0.1 and this machine's name, also as the host part of "TCPIP0::host::inst0::INSTR".</summary>
            internal static bool IsSiclAddressLocal(string siclAddress)
            {
                var parts = (siclAddress ?? string.Empty).Split(new[] { "::" }, StringSplitOptions.None);
                string host = (parts.Length > 1 ? parts[1] : parts[0]).Trim();
                return new[] { "localhost", "127.0.0.1", Environment.MachineName }.Contains(host, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>Host services the adapter looks up by name; an unknown name throws NotImplementedException.</summary>
        public static object[] ExecuteDynamicService(string name, object[] args)
        {
            if (HostProfile.Unanswered.Contains(name)) throw new NotImplementedException(name);
            switch (name)
            {
                case "PrimaryInstrumentNickname": return new object[] { HostProfile.PrimaryInstrumentNickname };
                case "UseStandardErrorQuery": return new object[] { HostProfile.UseStandardErrorQuery };
                case "FullErrorQuery": return new object[] { HostProfile.FullErrorQuery };
                case "AddInInterfaceVersion": return new object[] { HostProfile.AddInInterfaceVersion };
                // A local instrument reads host files itself, so it gets no transfer command or query.
                case "MakeFileTransferScpiCommand": return new object[] { HostProfile.IsSiclAddressLocal(((Sicl)args[0]).DeviceAddress) ? string.Empty : HostProfile.FileTransferCommand };
                case "MakeFileTransferScpiQuery": return new object[] { HostProfile.IsSiclAddressLocal(((Sicl)args[0]).DeviceAddress) ? string.Empty : HostProfile.FileTransferQuery };
                case "MakeFileTransferDestinationPath": return new object[] { HostProfile.FileTransferFolder.TrimEnd('\\') + "\\" + ((Sicl)args[0]).Instrument.Name };
                case "IsLocalHostAScope": return new object[] { HostProfile.LocalHostIsScope };
                case "IsLocalHostADcaScope": return new object[] { HostProfile.LocalHostIsDcaScope };
                case "IsLocalHostAnInfiniiumRealTimeScope": return new object[] { HostProfile.LocalHostIsInfiniiumRealTimeScope };
                case "IsSiclAddressLocal": return new object[] { HostProfile.IsSiclAddressLocal((string)args[0]) };
                case "GetMinimumScopeVersionsInfoForFeature":
                    string versions;
                    return new object[] { HostProfile.MinimumScopeVersions.TryGetValue((string)args[0], out versions) ? versions : string.Empty };
                // This host has one profile and no support layers to load.
                case "LoadSupportLayer":
                case "SetHardwareProfile": return new object[0];
                case "DetermineProfileCompatibility":
                    string identity = ((Sicl)args[0]).Query("*IDN?"), nickname = HostProfile.PrimaryInstrumentNickname;
                    bool compatible = identity.IndexOf(nickname, StringComparison.OrdinalIgnoreCase) >= 0;
                    return new object[] { compatible, compatible ? string.Empty : "The instrument \"" + identity + "\" does not match the hardware profile " + nickname + "." };
                case "ConnectToInstrument": return new object[] { IO.Connect((string)args[0], (string)args[1]).DeviceAddress };
                default: throw new NotImplementedException(name);
            }
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.TestSteps.Objects
{
    public class ReportTableOptions
    {
        public string Caption { get; set; }
        public TableData Table { get; set; }
    }
}

namespace Keysight.DigitalTestApps.Framework.Remote
{
    /// <summary>A header row and data rows of text columns.</summary>
    public class TableData
    {
        readonly List<Row> mRows = new List<Row>();

        public Row HeaderRow { get; } = new Row();
        public Row[] Rows { get { return mRows.ToArray(); } }

        public void AddRow(TableData.Row row) { mRows.Add(row); }

        public class Row
        {
            readonly List<Column> mColumns = new List<Column>();

            public Column[] Columns { get { return mColumns.ToArray(); } }

            public void AddColumn(TableData.Column column) { mColumns.Add(column); }
        }

        public class Column
        {
            public Column(string text) { Text = text; }

            public string Text { get; }
        }
    }
}
