// Part of the stand-in for the test-app framework host: FW app info, automation, configs and view state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Test;

namespace Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework
{
    public static partial class FW
    {
        public static class AppInfo
        {
            static readonly SortedDictionary<int, Version> sScopes = new SortedDictionary<int, Version>(), sScopesAddIn = new SortedDictionary<int, Version>();

            public static string ApplicationName { get; set; }
            public static Version ApplicationVersion { get; set; }
            public static Version UdaAddInUserDefinedVersion { get; set; }
            public static string UdaAddInName { get; set; }

            /// <summary>Minimum scope version per frame version, for the application and for the add-in.</summary>
            public static IReadOnlyDictionary<int, Version> ScopeCompatibility { get { return sScopes; } }
            public static IReadOnlyDictionary<int, Version> ScopeCompatibilityAddIn { get { return sScopesAddIn; } }

            public static void ClearScopeCompatibilityInfo() { sScopes.Clear(); }
            public static void ClearScopeCompatibilityInfoAddIn() { sScopesAddIn.Clear(); }
            public static void AddScopeCompatibilityInfo(int frameVersion, Version minimumVersion) { sScopes[frameVersion] = minimumVersion; }
            public static void AddScopeCompatibilityInfoAddIn(int frameVersion, Version minimumVersion) { sScopesAddIn[frameVersion] = minimumVersion; }
        }

        public static class Automation
        {
            /// <summary>Test ids of the last "SelectedTests id,…" command.</summary>
            public static IReadOnlyList<int> SelectedTests { get; private set; } = new int[0];

            /// <summary>Known commands: SelectedTests id,id,… (ids split on commas and spaces). Others throw ArgumentException.</summary>
            public static void ExecuteArsl(string arslCommand)
            {
                var parser = new ArslParser();
                parser.Parse(arslCommand);
                if (parser.Command != "SelectedTests") throw new ArgumentException("Unknown ARSL command: " + parser.Command);
                SelectedTests = string.Join(",", parser.Parameters).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => int.Parse(id, CultureInfo.InvariantCulture)).ToArray();
            }
        }

        // AddConfigs reads <Configs><Config Name="n" Value="v" Tag="t" CanEdit="Constant"><Choice Name="A" Value="a"/>…</Config>…</Configs>;
        // only Name is required (Value defaults to the first choice's value, a choice's Value to its Name).
        public static class Configs
        {
            static readonly Dictionary<string, string> sTags = new Dictionary<string, string>();
            static readonly HashSet<string> sHidden = new HashSet<string>();

            public static IReadOnlyCollection<string> Hidden { get { return sHidden; } }

            public static void AddConfigs(string fullPath)
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(fullPath);
                foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("Config"))
                {
                    var name = element.GetAttribute("Name");
                    if (name.Length == 0) throw new FormatException("A Config without Name in " + fullPath);
                    var choices = element.GetElementsByTagName("Choice").Cast<XmlElement>()
                        .Select(c => new Choice { Name = c.GetAttribute("Name"), Value = c.HasAttribute("Value") ? c.GetAttribute("Value") : c.GetAttribute("Name") }).ToArray();
                    var canEdit = element.GetAttribute("CanEdit");
                    UserConfigs.GetInstance().AddConfig(new OneOfNCombo
                    {
                        VariableName = name,
                        LabelString = name,
                        Choices = choices,
                        CanEdit = canEdit.Length == 0 ? EditType.Constant : (EditType)Enum.Parse(typeof(EditType), canEdit, true)
                    });
                    lock (sTags) sTags[name] = element.GetAttribute("Tag");
                    Config.GetInstance().SetVariable(name, element.HasAttribute("Value") ? element.GetAttribute("Value") : choices.Select(c => c.Value).FirstOrDefault() ?? string.Empty);
                }
            }

            /// <summary>One name=value line per config whose Tag equals tag.</summary>
            public static void WriteTaggedConfigsToFile(string tag, string fullPath)
            {
                List<string> names;
                lock (sTags) names = sTags.Where(t => t.Value == tag).Select(t => t.Key).ToList();
                File.WriteAllLines(fullPath, names.Select(n => n + "=" + Config.GetInstance().GetVariable(n)));
            }

            public static void Hide(string variableName, bool hide)
            {
                lock (sHidden)
                    if (hide) sHidden.Add(variableName);
                    else sHidden.Remove(variableName);
            }
        }

        public static class InternalSettings
        {
            public static bool NoScope { get; set; }
        }

        public static class Tests
        {
            static readonly HashSet<string> sGroups = new HashSet<string>();
            static readonly HashSet<int> sIds = new HashSet<int>();

            public static IReadOnlyCollection<string> HiddenTestGroups { get { return sGroups; } }
            public static IReadOnlyCollection<int> HiddenTests { get { return sIds; } }

            public static void HideTestGroup(string testGroupName) { lock (sGroups) sGroups.Add(testGroupName); }
            public static void HideTests(List<int> testIds) { lock (sIds) sIds.UnionWith(testIds); }
        }

        public static class View
        {
            static readonly HashSet<string> sTabs = new HashSet<string>();

            public static IReadOnlyCollection<string> HiddenTabs { get { return sTabs; } }

            public static void HideTab(string tabName) { lock (sTabs) sTabs.Add(tabName); }
        }
    }
}
