/*
 * Drives the dialogs behind the user-message, config-combo and list-selection steps. WhenShown
 * answers each dialog as it appears and Find locates its controls by name. The tests then check
 * the value each step stores in Config, in Settings or in a result file. AddConfig and most tests
 * turn message suppression off so that the real dialogs open.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Forms;
using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class FormTests : HostTest
    {
        /// <summary>
        /// Replaces any existing selection with the given indexes and confirms with OK; with no
        /// indexes it confirms an empty selection.
        /// </summary>
        static void Pick(Form f, params int[] indexes)
        {
            var list = Find<ListBox>(f, "lstItemNames");
            list.ClearSelected();
            foreach (var i in indexes) list.SetSelected(i, true);
            Find<Button>(f, "btnOK").PerformClick();
        }

        string AddConfig(string name, string canEdit)
        {
            // Loads a config with choices A=a and B=b, current value a, and the given CanEdit
            // mode.
            FW.Configs.AddConfigs(PathOf(name + ".xml", "<Configs><Config Name=\"" + name + "\" Value=\"a\" CanEdit=\"" + canEdit
                + "\"><Choice Name=\"A\" Value=\"a\"/><Choice Name=\"B\" Value=\"b\"/></Config></Configs>"));
            // Turns suppression off so the prompt opens as a dialog instead of being answered in
            // the log.
            UserMsg.RemoteSuppressAllMessages = false;
            return name;
        }

        static UdaUserMessageStep Prompt(string name)
        {
            // Asks for a new value of the config variable name.
            return Step<UdaUserMessageStep>("<Message>Pick</Message><AskForData>True</AskForData><AskForDataVariableName>" + name
                + "</AskForDataVariableName><AskForDataVariableType>Config</AskForDataVariableType>");
        }

        static void Answer(Action<UserConfigComboDialog, ComboBox> act, Action run)
        {
            // Hands the action the dialog and its cmbUserData combo box.
            WhenShown<UserConfigComboDialog>(f => act(f, Find<ComboBox>(f, "cmbUserData")), run);
        }

        [Fact]
        public void ConfigComboValueOnlyTakesFreeText()
        {
            var name = AddConfig("t3.cfgFree", "ValueOnly");
            var style = ComboBoxStyle.Simple;
            Answer((f, c) => { style = c.DropDownStyle; c.Text = "free 1"; Find<Button>(f, "btnOK").PerformClick(); }, () => Prompt(name).PerformStep());
            // ValueOnly gives an editable DropDown combo, and the typed text becomes the config
            // value even though it matches no choice.
            Assert.Equal(ComboBoxStyle.DropDown, style);
            Assert.Equal("free 1", Config.GetInstance().GetVariable(name));
            // Shown directly, the dialog reports typed free text as SelectedChoiceValue, replacing
            // the preset b.
            var dialog = new UserConfigComboDialog { Choices = new[] { new Choice { Name = "A", Value = "a" }, new Choice { Name = "B", Value = "b" } }.ToList(), CanEdit = Keysight.DigitalTestApps.Framework.TestSteps.EditType.ValueOnly, SelectedChoiceValue = "b" };
            Answer((f, c) => { c.Text = "free 2"; Find<Button>(f, "btnOK").PerformClick(); }, () => dialog.ShowDialog());
            Assert.Equal("free 2", dialog.SelectedChoiceValue);
        }

        [Fact]
        public void ConfigComboReopenedShowsGivenValueAndKeepsVariable()
        {
            var name = AddConfig("t3.cfgAgain", "Constant");
            var f = new Adapter().FactoryMethods;
            var adapter = f.MakeOneOfNComboAdapter();
            adapter.Choices = new[] { "A", "B" }.Select(n => { var c = f.MakeChoiceAdapter(); c.Name = n; c.Value = n.ToLower(); return c; }).ToArray();
            string shown = null, result = null;
            Answer((d, c) => { shown = c.Text; Find<Button>(d, "btnOK").PerformClick(); },
                () => result = Prompt(name).HandleAskForData(null, "Again", "b", adapter));
            // The combo shows the choice name B for the value b.
            Assert.Equal("B", shown);
            Assert.Equal("b", result);
            // The answer is only returned, and the config variable keeps a.
            Assert.Equal("a", Config.GetInstance().GetVariable(name));
            Answer((d, c) => d.Cancel(), () => result = Prompt(name).HandleAskForData(null, "Again", "b", adapter));
            // Cancelling returns an empty string.
            Assert.Equal("", result);
        }

        [Fact]
        public void ListSelectionFromTextStoresPickInConfig()
        {
            UserMsg.RemoteSuppressAllMessages = false;
            Api.Singletons.Settings.SetSetting("t3.item", "Gamma");
            // Items come one per line from SourceItems, with %STG:t3.item% expanded to Gamma.
            var step = Step<UdaListSelectionStep>("<Instructions>Choose</Instructions><SourceItems>Alpha\nBeta\n%STG:t3.item%</SourceItems>"
                + "<VariableName>t3.list</VariableName><VariableType>String</VariableType><ButtonResponseVariableName>t3.btn</ButtonResponseVariableName>");
            Form shown = null;
            string items = null;
            WhenShown<Form>(f => { shown = f; items = Find<TextBox>(f, "txtInstructions").Text + ":" + string.Join(",", Find<ListBox>(f, "lstItemNames").Items.Cast<object>());
                Pick(f, 2); }, () => step.PerformStep());
            Assert.Equal("UdaListSelectionDialog", shown.GetType().Name);
            Assert.Equal("Choose:Alpha,Beta,Gamma", items);
            // Index 2 picks Gamma, and each pick is stored followed by a newline.
            Assert.Equal("Gamma\n", Config.GetInstance().GetVariable("t3.list"));
            // The pressed button is stored as text in the response setting.
            Assert.Equal("OK", Api.Singletons.Settings.GetSetting("t3.btn"));
        }

        [Fact]
        public void ListSelectionFromFileMultiSelectsIntoSettingAndFile()
        {
            UserMsg.RemoteSuppressAllMessages = false;
            // The blank line is dropped from the list, so indexes 0 and 2 are One and Three.
            var src = PathOf("items.txt", "One\n\nTwo\nThree\n");
            var result = PathOf("out/picked.txt");
            var xml = "<GetItemsFromFile>True</GetItemsFromFile><SourceFullPath>" + src + "</SourceFullPath><AllowMultipleResults>True</AllowMultipleResults>"
                + "<ButtonResponseVariableName>t3.mbtn</ButtonResponseVariableName><VariableName>t3.multi</VariableName><VariableType>Setting</VariableType><ResultFullPath>" + result + "</ResultFullPath>";
            string got = null;
            WhenShown<Form>(f => Pick(f, 0, 2), () => got = Step<UdaListSelectionStep>(xml).Execute(null));
            Assert.Equal("One\nThree\n", got);
            Assert.Equal("One\nThree\n", Api.Singletons.Settings.GetSetting("t3.multi"));
            // With StoreResultInFile, the picks Two and Three are written one per line to the
            // result file.
            WhenShown<Form>(f => Pick(f, 1, 2), () => Step<UdaListSelectionStep>(xml + "<StoreResultInFile>True</StoreResultInFile>").PerformStep());
            Assert.Equal(new[] { "Two", "Three" }, File.ReadAllLines(result));
        }

        [Fact]
        public void ListSelectionCancelNoPickAndMissingFile()
        {
            UserMsg.RemoteSuppressAllMessages = false;
            Api.Singletons.Settings.SetSetting("t3.keep", "old");
            var step = Step<UdaListSelectionStep>("<SourceItems>X\nY</SourceItems><VariableName>t3.keep</VariableName><VariableType>Setting</VariableType>"
                + "<ButtonResponseVariableName>t3.cbtn</ButtonResponseVariableName>");
            string got = null;
            // Cancel returns an empty string, records Cancel and leaves the variable at old.
            WhenShown<Form>(f => Find<Button>(f, "btnCancel").PerformClick(), () => got = step.Execute(null));
            Assert.Equal("", got);
            Assert.Equal("Cancel", Api.Singletons.Settings.GetSetting("t3.cbtn"));
            Assert.Equal("old", Api.Singletons.Settings.GetSetting("t3.keep"));
            WhenShown<Form>(f => Pick(f), () => got = step.Execute(null));
            // Confirming with nothing picked yields a lone newline.
            Assert.Equal("\n", got);
            var missing = Step<UdaListSelectionStep>("<GetItemsFromFile>True</GetItemsFromFile><SourceFullPath>" + PathOf("none.txt") + "</SourceFullPath>");
            // A missing source file throws ArgumentException, and no dialog is left visible.
            Assert.Contains("does not exist", Assert.Throws<ArgumentException>(() => missing.PerformStep()).Message);
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible);
        }
    }
}
