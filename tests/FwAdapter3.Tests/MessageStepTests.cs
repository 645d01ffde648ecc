/*
 * Tests the user message step, which can tell, post, ask a button question, or ask for data and
 * store the answer. Depending on the variable type, the answer goes to settings, the evaluator or
 * the config store. Msg builds a step from XML, executes it and returns its result text. Data
 * builds and runs an ask-for-data step, and Answer wraps Data so the input dialog is filled and
 * confirmed as soon as it opens. Tests that need a dialog turn remote suppression off first; the
 * rest use the step's suppression responses or values.
 */
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils.Utilities;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Test;
using Keysight.N5467X.FwAdapter3.Forms;
using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class MessageStepTests : HostTest
    {
        static string Msg(string body)
        {
            // Executing with null arguments returns the step's result text instead of running it
            // as part of a test.
            return Step<UdaUserMessageStep>(body).Execute(null, null);
        }

        static UdaUserMessageStep Data(string type, string name, string extra = "")
        {
            // The variable type picks where the answer is stored. The extra parameter appends
            // further XML elements, such as validation or suppression settings.
            var step = Step<UdaUserMessageStep>("<AskForData>True</AskForData><AskForDataVariableType>" + type + "</AskForDataVariableType><AskForDataVariableName>" +
                name + "</AskForDataVariableName><Message>Value?</Message>" + extra);
            step.PerformStep();
            return step;
        }

        static void Answer(string type, string name, string extra, string text)
        {
            // WhenShown sets the dialog's text and an OK result once the dialog opens, while Data
            // runs the step that opens it.
            WhenShown<DataInputDlg>(d => { d.Data = text; d.DialogResult = DialogResult.OK; }, () => Data(type, name, extra));
        }

        [Fact]
        public void UserMessageTellsPostsAndAsks()
        {
            Settings.GetInstance().SetSetting("t5who", "Ann");
            // The %STG:name% token is replaced by the setting's value in the logged text, and a
            // plain tell returns OK.
            Assert.Equal("OK", Msg("<Message>Hi %STG:t5who%</Message><MessageType>warning</MessageType>"));
            Assert.Contains("[Warning] Hi Ann", Log);
            // Posting returns the caption-prefixed text before substitution, while the log gets
            // the substituted text.
            Assert.Equal("Cap: Posted %STG:t5who%", Msg("<Post>True</Post><Caption>Cap</Caption><Message>Posted %STG:t5who%</Message>"));
            Assert.Contains("Cap: Posted Ann", Log);
            const string ask = "<Ask>True</Ask><Buttons>YesNo</Buttons><DefaultButtonName>No</DefaultButtonName><Message>Go?</Message>";
            // With messages suppressed, the ask answers with its default button, No, and stores
            // that answer under the ask variable name.
            Assert.Equal("No", Msg(ask + "<AskVariableName>t5a1</AskVariableName>"));
            // An enabled suppression response overrides the default button, and lowercase yes is
            // stored as Yes.
            Msg(ask + "<AskVariableName>t5a2</AskVariableName><AskSuppressionResponseEnabled>true</AskSuppressionResponseEnabled><AskSuppressionResponse>yes</AskSuppressionResponse>");
            Assert.Equal("No", Settings.GetInstance().GetSetting("t5a1"));
            Assert.Equal("Yes", Settings.GetInstance().GetSetting("t5a2"));
        }

        [Fact]
        public void AskForDataSuppressedUsesSuppressionValue()
        {
            const string on = "<AskForDataSuppressionValueEnabled>True</AskForDataSuppressionValueEnabled><AskForDataSuppressionValue>";
            Data("String", "t5q1", on + "v1</AskForDataSuppressionValue>");
            Data("Integer", "t5q2", on + "5</AskForDataSuppressionValue>");
            Data("Config", "t5q3", on + "a</AskForDataSuppressionValue>");
            // Without the Enabled flag, the suppression value is ignored and no setting is
            // created.
            Data("FilePath", "t5q4", "<AskForDataSuppressionValue>v4</AskForDataSuppressionValue>");
            Assert.Equal("v1", Settings.GetInstance().GetSetting("t5q1"));
            // String answers go to settings, Integer answers to the evaluator as numbers, and
            // Config answers to the config store.
            Assert.Equal(5, Evaluator.Instance.GetVar("t5q2"));
            Assert.Equal("a", Config.GetInstance().GetVariable("t5q3"));
            Assert.False(Settings.GetInstance().HasSetting("t5q4"));
        }

        [Fact]
        public void AskForDataPromptsAndStoresAnswers()
        {
            UserMsg.RemoteSuppressAllMessages = false;
            Answer("FilePath", "t5d1", "", "/tmp/typed");
            // The Double validation decides how the text is parsed, so 2.5 is kept even though the
            // variable type is Integer.
            Answer("Integer", "t5d2", "<DataValidation>Double</DataValidation>", "2.5");
            Answer("Integer", "t5d3", "<DataValidation>Integer</DataValidation>", "7");
            Assert.Equal("/tmp/typed", Settings.GetInstance().GetSetting("t5d1"));
            Assert.Equal(2.5, Evaluator.Instance.GetVar("t5d2"));
            Assert.Equal(7, Evaluator.Instance.GetVar("t5d3"));
        }

        [Fact]
        public void AskForConfigOffersChoicesAndCancelStops()
        {
            // A choice config makes the ask show a combo dialog instead of a text box. Picking
            // index 1 stores B's value, b.
            UserConfigs.GetInstance().AddConfig(new OneOfNCombo
            {
                VariableName = "t5cfg", Choices = new[] { new Choice { Name = "A", Value = "a" }, new Choice { Name = "B", Value = "b" } }
            });
            UserMsg.RemoteSuppressAllMessages = false;
            WhenShown<UserConfigComboDialog>(d =>
            {
                Find<ComboBox>(d, "cmbUserData").SelectedIndex = 1;
                Find<Button>(d, "btnOK").PerformClick();
            }, () => Data("Config", "t5cfg"));
            Assert.Equal("b", Config.GetInstance().GetVariable("t5cfg"));
            // Cancelling the combo throws UserCancelledTestException and leaves the stored config
            // at b.
            Assert.Throws<UserCancelledTestException>(() => WhenShown<UserConfigComboDialog>(d => d.Cancel(), () => Data("Config", "t5cfg")));
            Assert.Equal("b", Config.GetInstance().GetVariable("t5cfg"));
            string kept = null;
            // Cancelling the text dialog makes HandleAskForData return an empty string, not the
            // initial value old.
            WhenShown<DataInputDlg>(d => d.DialogResult = DialogResult.Cancel,
                () => kept = Step<UdaUserMessageStep>("<AskForDataVariableType>String</AskForDataVariableType>").HandleAskForData(null, "Again?", "old", null));
            Assert.Equal(string.Empty, kept);
        }
    }
}
