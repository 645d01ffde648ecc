// Part of the stand-in for the application core (Keysight.N5467X.*): Utils, MainModel, the libraries, HostPlatformModel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;

namespace Keysight.N5467X.GeneratedAppCore
{
    public static class Utils
    {
        static readonly Regex sMeasData = new Regex(@"^\s*:?MEAS[A-Z]*:(?<name>[^\s;?]+?):DATA\?(\s.*)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static bool UserDefinedApp { get; set; }

        /// <summary>The platform this build runs on; MP unless set.</summary>
        public static GeneratedProductPlatform ProductPlatform { get; set; }

        /// <summary>Each child element names a public property of target; its text, converted to the property's type, is assigned.</summary>
        public static void SetPropertiesFromXmlImplementation(object target, IXPathNavigable xmlImplementation)
        {
            var nav = xmlImplementation.CreateNavigator();
            if (nav.NodeType == XPathNodeType.Root) nav.MoveToChild(XPathNodeType.Element);
            if (!nav.MoveToChild(XPathNodeType.Element)) return;
            do
            {
                var p = FindProperty(target.GetType(), nav.LocalName);
                if (p == null) continue;
                var conv = TypeDescriptor.GetConverter(p.PropertyType);
                object value;
                if (p.PropertyType == typeof(string)) value = nav.Value;
                else if (conv.CanConvertFrom(typeof(string))) value = conv.ConvertFromInvariantString(nav.Value.Trim());
                else if (nav.SelectChildren(XPathNodeType.Element).Count == 0) continue;
                // An object-typed property (e.g. a step's limits) is built from its own child elements.
                else SetPropertiesFromXmlImplementation(value = Activator.CreateInstance(p.PropertyType), nav.Clone());
                try { p.SetValue(target, value, null); }
                catch (TargetInvocationException x) { throw x.InnerException; }
            } while (nav.MoveToNext(XPathNodeType.Element));
        }

        // The most derived writable property of that name (a "new" property hides its base's).
        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        public static string GetParsedValue(string text, string parseCharacters, int indexZeroBased, string context)
        {
            var fields = GetAllParsedValues(text, parseCharacters);
            if (indexZeroBased < 0 || indexZeroBased >= fields.Length)
                throw new ArgumentException(string.Format("{0}: cannot take field {1} of \"{2}\" split on \"{3}\" ({4} fields).",
                    context, indexZeroBased + 1, text, parseCharacters, fields.Length));
            return fields[indexZeroBased];
        }

        public static string[] GetAllParsedValues(string text, string parseCharacters)
        {
            var chars = (parseCharacters ?? "").ToCharArray();
            var parts = chars.Length == 0 ? new[] { text ?? "" } : (text ?? "").Split(chars);
            return parts.Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        /// <summary>True for a real-time scope measurement data query such as ":MEASure:VAVerage:DATA?".</summary>
        public static bool IsInfiniiumRealtimeMeasureDataCommand(string interaction)
        {
            return interaction != null && sMeasData.IsMatch(interaction);
        }

        /// <summary>The measurement between ":MEAS…:" and ":DATA?", e.g. "VAVerage"; empty when not such a command.</summary>
        public static string GetMeasNameFromMeasureDataCommand(string interaction)
        {
            var m = sMeasData.Match(interaction ?? "");
            return m.Success ? m.Groups["name"].Value : string.Empty;
        }

        public static InstrumentConditionInfo CheckInstrumentCondition(IFwComplianceLimits limits, double value)
        {
            double margin = 0;
            bool met = limits.Evaluate(Api.Singletons.Evaluator, value, ref margin);
            string summary = Api.StaticMethods.MakeLimitSummary(limits.Type, limits.Min, limits.Max);
            string message = string.Format(CultureInfo.InvariantCulture, "Value {0} {1} the limits {2} (margin {3}).",
                value, met ? "meets" : "violates", summary, margin);
            return new InstrumentConditionInfo(met, margin, message);
        }
    }

    public class InstrumentConditionInfo
    {
        public InstrumentConditionInfo(bool conditionMet, double margin, string message)
        {
            ConditionMet = conditionMet;
            Message = message;
        }
        public bool ConditionMet { get; private set; }
        public string Message { get; private set; }
    }

    public class MainModel
    {
        static readonly List<string> sEvents = new List<string>();

        public static IMathModel MathLibraryExecutor { get; } = new MathLibrary();
        public static IStringModel StringLibraryExecutor { get; } = new StringLibrary();

        /// <summary>Every event the model was told of, in order, e.g. "OnConfigChanging(Var=Value)".</summary>
        public static List<string> Events { get { return sEvents; } }

        static Assembly Core { get { return typeof(MainModel).Assembly; } }

        /// <summary>AddIn when the add-in configuration file is installed, else Uda.</summary>
        public Basics.GeneratedProductType BuildProductType
        {
            get
            {
                var s = Api.Singletons.Settings;
                return File.Exists(Path.Combine(s.ProgramFilesAppDir, s.UserDefinedSubDir, s.UserDefinedAddInConfigFileName))
                    ? Basics.GeneratedProductType.AddIn : Basics.GeneratedProductType.Uda;
            }
        }

        public void OnNeedUserDefinedAppInfo()
        {
            Record("OnNeedUserDefinedAppInfo()");
            var info = Api.Singletons.AppInfo;
            info.ApplicationName = Core.GetName().Name;
            info.ApplicationVersion = Core.GetName().Version;
        }

        public Version GetMinimumCompatibleAddInVersion() { return Core.GetName().Version; }

        public void OnAppStartup()
        {
            Record("OnAppStartup()");
            Api.StaticMethods.SetUserMsgUdaFlag();
            Api.StaticMethods.UdaConsoleAppStepOnAppStartup(Api.Adapter.StaticProperties.ParentDialog);
        }

        public void OnAppExit()
        {
            Record("OnAppExit()");
            Api.StaticMethods.UdaConsoleAppStepOnAppExit(Api.Adapter.StaticProperties.ParentDialog);
        }

        public void OnAppStarted() { Record("OnAppStarted()"); }
        public void OnDeviceAddressChanged(string devicename) { Record("OnDeviceAddressChanged(" + devicename + ")"); }
        public void OnUserDebugModeChanged(bool isDebugMode) { Record("OnUserDebugModeChanged(" + isDebugMode + ")"); }
        public void OnConfigChanging(string variableName, string value) { Record("OnConfigChanging(" + variableName + "=" + value + ")"); }
        public void OnStartingTrial() { Record("OnStartingTrial()"); }

        static void Record(string e) { lock (sEvents) sEvents.Add(e); }

        /// <summary>The math library holds no functions: the expression goes to the evaluator as it is.</summary>
        class MathLibrary : IMathModel
        {
            public string Execute(string expression, IFwEvaluator evaluator) { return expression; }
        }

        /// <summary>Text expressions: "quoted" pieces joined with +; variable clauses are quoted first.</summary>
        class StringLibrary : IStringModel
        {
            public string SurroundVariableClausesInDoubleQuotes(string text)
            {
                return text == null ? null : Regex.Replace(text, "%[^%\"\r\n]+%", "\"$0\"");
            }

            public string Execute(string expression, IFwEvaluator evaluator)
            {
                if (expression == null) return null;
                return Join(evaluator == null ? expression : evaluator.SubstituteVars(expression), true);
            }

            public string RemoveOperators(string text) { return text == null ? null : Join(text, false); }

            // Concatenates "a" + "b" + … into one piece (quoted again when keepQuotes); other text is kept.
            static string Join(string s, bool keepQuotes)
            {
                var sb = new StringBuilder();
                int i = 0;
                while (i < s.Length)
                {
                    if (s[i] != '"') { sb.Append(s[i++]); continue; }
                    var run = new StringBuilder();
                    while (true)
                    {
                        int end = s.IndexOf('"', i + 1);
                        if (end < 0) end = s.Length;
                        run.Append(s, i + 1, end - i - 1);
                        i = Math.Min(end + 1, s.Length);
                        int j = Skip(s, i);
                        if (j < s.Length && s[j] == '+' && (j = Skip(s, j + 1)) < s.Length && s[j] == '"') { i = j; continue; }
                        break;
                    }
                    if (keepQuotes) sb.Append('"').Append(run).Append('"'); else sb.Append(run);
                }
                return sb.ToString();
            }

            static int Skip(string s, int i)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                return i;
            }
        }
    }

    public static class HostPlatformModel
    {
        public static IHostPlatformProfile CurrentProfile { get; } = new Profile();

        /// <summary>Forwards file transfers to the framework's hardware profile; NaN is SCPI's not-a-number.</summary>
        class Profile : IHostPlatformProfile
        {
            public double NaN { get { return 9.91E37; } }
            public string MakeFileTransferScpiCommand_RequiresFsl14(IFwSiclAdapter siclAdapter)
            {
                return Api.Singletons.HardwareProfile.MakeFileTransferScpiCommand_RequiresFsl14(siclAdapter);
            }
            public string MakeFileTransferDestinationPath_RequiresFsl14(IFwSiclAdapter siclAdapter)
            {
                return Api.Singletons.HardwareProfile.MakeFileTransferDestinationPath_RequiresFsl14(siclAdapter);
            }
            public string MakeFileTransferScpiQuery_RequiresFsl16(IFwSiclAdapter siclAdapter)
            {
                return Api.Singletons.HardwareProfile.MakeFileTransferScpiQuery_RequiresFsl16(siclAdapter);
            }
        }
    }
}
