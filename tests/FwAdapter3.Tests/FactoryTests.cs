/*
 * Checks the adapter's factory methods and the ClassConverters that map adapter objects to
 * framework objects and back. All tests share one Adapter's FactoryMethods instance. Each test
 * builds adapters from it, sets properties on the API side, and then inspects the framework-side
 * object or dialog the adapter produces.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Classes;
using Xunit;
using FwLimits = Keysight.DigitalTestApps.Framework.TestSteps.Steps.ComplianceLimits;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class FactoryTests : HostTest
    {
        static readonly IFwFactoryMethods F = new Adapter().FactoryMethods;

        [Fact]
        public void StepMakersGiveNewUdaSteps()
        {
            // Picks every factory method whose name ends in Step; invoking them with no arguments
            // below requires each one to be parameterless.
            var makers = typeof(IFwFactoryMethods).GetMethods().Where(m => m.Name.EndsWith("Step")).ToList();
            Assert.NotEmpty(makers);
            foreach (var m in makers)
            {
                var step = m.Invoke(F, null);
                Assert.IsAssignableFrom(m.ReturnType, step);
                Assert.IsAssignableFrom<TestStep>(step);
                // Each step that is made must come from the UDA step namespace.
                Assert.Equal(Api.UdaStepNamespace, step.GetType().Namespace);
                // A second call must give a different instance, so makers never hand out a cached
                // step.
                Assert.NotSame(step, m.Invoke(F, null));
            }
        }

        [Fact]
        public void MadeSiclReachesDevice()
        {
            var device = F.MakeSiclDeviceAdapter();
            device.DeviceName = "T3Io";
            // A SIM address routes output to the simulated device, whose received lines are read
            // back by device name.
            device.Address = "SIM::T3Io::INSTR";
            F.MakeSiclAdapter(device).Output(":TIMebase:SCALe 2E-9");
            Assert.Equal(new[] { ":TIMebase:SCALe 2E-9" }, Received("T3Io"));
        }

        [Fact]
        public void ArgsAdaptersCarryIdAndBrowseToFramework()
        {
            var tell = F.MakeTellArgsAdapter();
            // A null ID is stored as an empty string.
            tell.ID = null;
            Assert.Equal("", tell.ID);
            tell.ID = "t1";
            tell.MessageType = FrameworkApi.Framework.EMsgType.Warning;
            // The warning type maps to the framework enum member of the same name, and the ID
            // survives the round trip back through ToUdaType.
            var fwTell = ClassConverters.ToFwType(tell);
            Assert.Equal("t1", fwTell.ID);
            Assert.Equal(Keysight.DigitalTestApps.Framework.Basics.EMsgType.Warning, fwTell.MessageType);
            Assert.Equal("t1", ClassConverters.ToUdaType(fwTell).ID);
            var msg = F.MakeMessageEventArgsAdapter();
            msg.ID = "m1";
            msg.Buttons = MessageBoxButtons.YesNo;
            var fwMsg = ClassConverters.ToFwType(msg);
            Assert.Equal("m1", fwMsg.ID);
            Assert.Equal("m1", ClassConverters.ToUdaType(fwMsg).ID);
            var ask = F.MakeAskForDataArgsAdapter();
            ask.ID = "a1";
            ask.BrowseEnabled = true;
            ask.BrowseFileType = "*.csv";
            var fwAsk = ClassConverters.ToFwType(ask);
            // The browse settings pass through together with the ID.
            Assert.Equal(new object[] { "a1", true, "*.csv" }, new object[] { fwAsk.ID, fwAsk.BrowseEnabled, fwAsk.BrowseFileType });
        }

        [Fact]
        public void DialogAdaptersShowFrameworkDialogs()
        {
            var msgDlg = F.MakeUserMsgDlgAdapter();
            var args = F.MakeMessageEventArgsAdapter();
            args.Caption = "T3 ask";
            msgDlg.Args = args;
            string caption = null;
            // The message dialog is the framework's UserMsgDlg, and its title comes from the args'
            // Caption.
            WhenShown<UserMsgDlg>(f => { caption = f.Text; f.DialogResult = DialogResult.OK; }, () => msgDlg.ShowDialog(null));
            Assert.Equal("T3 ask", caption);
            var dataDlg = F.MakeDataInputDlgAdapter();
            var result = DialogResult.None;
            // Data typed into the framework dialog is read back through the adapter after OK.
            WhenShown<DataInputDlg>(f => { f.Data = "typed"; f.DialogResult = DialogResult.OK; }, () => result = dataDlg.ShowDialog(null));
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("typed", dataDlg.Data);
        }

        [Fact]
        public void ComboAdaptersConvertChoicesAndEditType()
        {
            var choice = F.MakeChoiceAdapter();
            choice.Name = "Fast";
            choice.Value = "f";
            var combo = F.MakeOneOfNComboAdapter();
            combo.LabelString = "Speed";
            combo.Choices = new[] { choice };
            combo.CanEdit = FrameworkApi.Framework.EditType.Browse;
            // The value changes after assignment, but the combo keeps "f", so setting Choices
            // takes the values as they are at that moment.
            choice.Value = "changed";
            var fw = ClassConverters.ToFwType(combo);
            Assert.Equal("Speed", fw.LabelString);
            Assert.Equal("Fast=f", string.Join(";", fw.Choices.Select(c => c.Name + "=" + c.Value)));
            Assert.Equal(DigitalTestApps.Framework.TestSteps.EditType.Browse, fw.CanEdit);
            Assert.Equal("f", combo.Choices.Single().Value);
            // A null adapter converts to null.
            Assert.Null(ClassConverters.ToFwType((IFwOneOfNComboAdapter)null));
            var valueOnly = new OneOfNComboAdapter(new OneOfNCombo { CanEdit = DigitalTestApps.Framework.TestSteps.EditType.ValueOnly });
            // Reading CanEdit while the wrapped framework combo is ValueOnly throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => valueOnly.CanEdit);
        }

        [Fact]
        public void ComplianceLimitsConvertTypeAndEvaluateOnFramework()
        {
            var fw = new FwLimits();
            // Setting Type through the adapter writes straight to the wrapped framework limits.
            var limits = new ComplianceLimitsAdapter(fw) { Type = LimitsType.Outband, Min = "1+1", Max = "4" };
            Assert.Equal(FwLimits.LimitsType.Outband, fw.Type);
            double margin = -1;
            // Min "1+1" is evaluated as an expression to 2, so Outband means outside 2..4; the
            // value 5 lies outside that range and passes.
            Assert.True(limits.Evaluate(Api.Singletons.Evaluator, 5, ref margin));
        }
    }
}
