/*
 * Exercises the low-level API command step, which splits a one-line command into a command name
 * and bare or quoted parameters. Cmd wraps a line in a CommandLine element and builds a step from
 * it for direct use. InSeq puts the same element inside a typed Step node so commands can sit in
 * an event sequence. The tests cover validation messages, finding and renaming references, running
 * commands against the host, and a config chain run through application events.
 */
using System;
using System.IO;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class LowLevelApiTests : HostTest
    {
        /// <summary>
        /// Builds a step straight from a command line. The line is concatenated in as is, so its
        /// quotes reach the step's own argument parser unchanged.
        /// </summary>
        static UdaLowLevelApiCommandStep Cmd(string line)
        {
            return Step<UdaLowLevelApiCommandStep>("<CommandLine>" + line + "</CommandLine>");
        }

        static string InSeq(string line)
        {
            // Same CommandLine content as Cmd, but wrapped in a typed Step element, which is the
            // shape a StepSequence in an events file holds.
            return "<Step xsi:type='UdaLowLevelApiCommandStep'><CommandLine>" + line + "</CommandLine></Step>";
        }

        [Fact]
        public void CommandLinePicksEachCommandAndChecksArguments()
        {
            foreach (var line in new[] { "ChangeConnection c", "HideTestGroup 'g 1'", "HideTests 1,2", "HideConfig c", "LoadDynamicConfigs f",
                "CopyDynamicConfigValue c v", "WriteTaggedConfigsToFile t f", "ExecuteArsl 'SelectedTests 1'", "HideTab 'Set Up'" })
            {
                // The first space-separated token is the command name. Building a step from that
                // token alone gives a step with no arguments, and that step must fail validation.
                var name = line.Split(' ')[0];
                Assert.Null(Cmd(line).Validate());
                var bare = Cmd(name);
                Assert.Equal(name, bare.Command);
                // Of the nine commands, only ChangeConnection is flagged as a connection change.
                Assert.Equal(name == "ChangeConnection", bare.IsConnectionChangeCommand);
                // The message drops the Execute prefix, so a bare ExecuteArsl reports "Arsl
                // requires ...", while the other commands keep their full name.
                Assert.StartsWith(name.Replace("Execute", "") + " requires", bare.Validate());
            }
            // Without quotes, Set Up splits into two arguments. HideTab rejects that as well as no
            // argument, while the quoted form in the list above passes.
            Assert.StartsWith("HideTab requires", Cmd("HideTab Set Up").Validate());
            // CopyDynamicConfigValue needs both a source config and a target variable, so one
            // argument is not enough.
            Assert.StartsWith("CopyDynamicConfigValue requires", Cmd("CopyDynamicConfigValue c").Validate());
        }

        [Fact]
        public void ReferencesAreFoundAndRenamed()
        {
            // Parameter 1 is the config and parameter 2 the internal variable. Each reference
            // check looks only at its own slot, so varB is not seen as a config and cfgA is not
            // seen as a connection.
            var copy = Cmd("CopyDynamicConfigValue cfgA varB");
            Assert.True(copy.ReferencesConfig("cfgA") && copy.ReferencesInternalVariable("varB"));
            Assert.False(copy.ReferencesConfig("varB") || copy.ReferencesConnection("cfgA"));
            copy.ChangeConfigReference("cfgA", "cfgC");
            // The new name is padded with spaces, and the assertion below expects varD, so the
            // rename trims it.
            copy.ChangeInternalVariable("varB", " varD ");
            // Renaming a config called varD changes nothing, because varD sits in the variable
            // slot, not the config slot.
            copy.ChangeConfigReference("varD", "x");
            // A parameter index past the last argument yields an empty string.
            Assert.Equal(new[] { "cfgC", "varD", "" }, new[] { copy.GetParameter(1), copy.GetParameter(2), copy.GetParameter(3) });

            var conn = Cmd("ChangeConnection ConnA");
            // A connection argument is not reported as a config reference.
            Assert.False(conn.ReferencesConfig("ConnA"));
            conn.ChangeConnectionReference("ConnA", "ConnB");
            Assert.True(conn.ReferencesConnection("ConnB"));

            var hide = Cmd("HideConfig cfgA");
            hide.ChangeConfigReference("cfgA", "cfgC");
            Assert.Equal("cfgC", hide.GetParameter(1));

            var group = Cmd("HideTestGroup cfgA");
            // The HideTestGroup argument is a group name, not a config, so a config rename leaves
            // it untouched even though the text matches.
            group.ChangeConfigReference("cfgA", "x");
            Assert.False(group.ReferencesConfig("cfgA"));
            Assert.Equal("cfgA", group.GetParameter(1));
        }

        [Fact]
        public void UnknownLinesAreInvalidAndDebugRunDoesNothing()
        {
            var unknown = Cmd("HideTestsX 1");
            // An unknown command name gives this message with the whole line. PerformStep then
            // throws an ArgumentException that carries the same text.
            Assert.Equal("Unknown or invalid command: HideTestsX 1", unknown.Validate());
            Assert.Equal(unknown.Validate(), Assert.Throws<ArgumentException>(() => unknown.PerformStep()).Message);

            // Execute returns this notice instead of acting, so the tab never reaches the host's
            // hidden list.
            Assert.Equal("Valid command, but can only be executed inside a live application.", Cmd("HideTab DebugTab").Execute());
            Assert.DoesNotContain("DebugTab", FW.View.HiddenTabs);
        }

        [Fact]
        public void RunTakesEffectOnHost()
        {
            // The finally resets the connection, because ChangeConnection changes the host's
            // current scope for every later test.
            try
            {
                // Each command really runs. The arguments cover single quotes, a comma list and
                // double quotes.
                foreach (var line in new[] { "ChangeConnection LlConn", "HideTestGroup 'Ll Group'", "HideTests 9101,9102", "HideConfig LlCfg",
                    "HideTab 'Ll Tab'", "ExecuteArsl \"SelectedTests 91,92\"" })
                    Cmd(line).PerformStep();
                // ChangeConnection makes the named connection the host's scope.
                Assert.Same(FW.IO.GetConnection("LlConn"), FW.IO.Scope);
                Assert.Contains("Ll Group", FW.Tests.HiddenTestGroups);
                // Subset instead of equality, because the hidden list is shared host state and may
                // already hold other entries.
                Assert.Subset(new System.Collections.Generic.HashSet<int> { 9101, 9102 }, new System.Collections.Generic.HashSet<int>(FW.Tests.HiddenTests));
                Assert.Contains("LlCfg", FW.Configs.Hidden);
                Assert.Contains("Ll Tab", FW.View.HiddenTabs);
                // The quoted ARSL text becomes one argument. Running it sets the automation's
                // selected tests to 91 and 92.
                Assert.Equal(new[] { 91, 92 }, FW.Automation.SelectedTests);
            }
            finally { FW.Connection.ChangeConnection(null); }
        }

        [Fact]
        public void ConfigCommandsRunInSequence()
        {
            // Three configs, two of them tagged LlTag, so the tagged output should list exactly
            // those two.
            var defs = PathOf("defs.xml", "<Configs><Config Name='LlLane' Value='3' Tag='LlTag'/><Config Name='LlRate' Value='8G' Tag='LlTag'/>"
                + "<Config Name='LlOther' Value='x' Tag='Else'/></Configs>");
            var output = PathOf("out/tagged.txt");
            // The events file runs load, copy and write in that order when the user-defined group
            // starts. The copy and the write both need the configs that the load defines.
            AppEventsTests.RunXml(Settings.GetInstance().ApplicationDataUdaDir, "<OnTestGroupStarting Name='User Defined'><Step xsi:type='StepSequence'>"
                + InSeq("LoadDynamicConfigs '" + defs + "'") + InSeq("CopyDynamicConfigValue LlRate LlVar") + InSeq("WriteTaggedConfigsToFile LlTag '" + output + "'")
                + "</Step></OnTestGroupStarting><OnUserDefinedTestGroupEnded/>");
            // Events load on app start, and starting the named group triggers the sequence.
            // OnRunEnded is in finally so the run ends even if a step throws.
            var ev = new AppEvents();
            ev.OnAppStarted();
            try { ev.OnStartingTestGroup("User Defined", 0); }
            finally { ev.OnRunEnded(); }
            Assert.Equal("3", Api.Singletons.Config.GetVariable("LlLane"));
            // The copied value is stored as a setting named with a reserved prefix before the
            // target variable name.
            Assert.Equal("8G", Api.Singletons.Settings.GetSetting("RESERVED_UDA_STR_LlVar"));
            // Each tagged config is written as name=value, in the order the configs were defined.
            Assert.Equal(new[] { "LlLane=3", "LlRate=8G" }, File.ReadAllLines(output));

            var missing = Path.Combine(Folder, "none.xml");
            // A missing definitions file makes PerformStep throw, and the message includes the
            // path.
            Assert.Contains(missing, Assert.Throws<ArgumentException>(() => Cmd("LoadDynamicConfigs '" + missing + "'").PerformStep()).Message);
        }
    }
}
