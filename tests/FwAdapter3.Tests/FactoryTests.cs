using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Classes;
using Keysight.N5467X.GeneratedAppCore;
using Xunit;
using FwLimits = Keysight.DigitalTestApps.Framework.TestSteps.Steps.ComplianceLimits;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class FactoryTests : HostTest
    {
        static readonly IFwFactoryMethods F = new Adapter().FactoryMethods;

        static IFwSiclAdapter MakeIo(string name)
        {
            var device = F.MakeSiclDeviceAdapter();
            device.DeviceName = name;
            device.Address = "SIM::" + name + "::INSTR";
            Assert.True(device.DetermineErrorNumerically);
            return F.MakeSiclAdapter(device);
        }

        [Fact]
        public void StepMakersGiveNewUdaSteps()
        {
            var makers = typeof(IFwFactoryMethods).GetMethods().Where(m => m.Name.EndsWith("Step")).ToList();
            Assert.NotEmpty(makers);
            foreach (var m in makers)
            {
                var step = m.Invoke(F, null);
                Assert.IsAssignableFrom(m.ReturnType, step);
                Assert.IsAssignableFrom<TestStep>(step);
                Assert.Equal(Api.UdaStepNamespace, step.GetType().Namespace);
                Assert.NotSame(step, m.Invoke(F, null));
            }
        }

        [Fact]
        public void MadeStepsExecuteOnMadeSicl()
        {
            var io = MakeIo("T3Fac");
            var cmd = F.MakeUdaCommandStep();
            cmd.Command = ":TIMebase:SCALe 2E-9";
            cmd.Execute(io);
            Assert.Contains(":TIMebase:SCALe 2E-9", Received("T3Fac"));
            var query = F.MakeUdaQueryStep();
            query.Query = ":TIMebase:SCALe?";
            query.ReservedVariableName = "t3fac.q";
            Assert.Equal("2E-9", query.Execute(io));
            Assert.Equal("2E-9", Api.Singletons.Settings.GetSetting("t3fac.q"));
            var sleep = F.MakeUdaSleepStep();
            sleep.Duration = "1+2.9";
            Assert.Equal("3", sleep.Execute(MainModel.MathLibraryExecutor));
        }

        [Fact]
        public void SiclAdapterTalksToDevice()
        {
            var io = MakeIo("T3Io");
            Assert.Equal("Simulated,T3Io,SIM0001,1.0", io.Query("*IDN?"));
            Assert.Equal("SIM::T3Io::INSTR", io.SiclAddress);
            io.Output("BAD(");
            Assert.Throws<Sicl.SiclIOException>(() => io.CheckOutput("BAD("));
            io.Timeout = 1234;
            Assert.Equal(1234, ((Sicl)io.FwObject).Timeout);
            io.Disconnect();
            Assert.Throws<Sicl.SiclIOException>(() => io.Query("*OPC?"));
            Assert.True(io.Connect());
            var bytes = new byte[] { 1, 2, 0, 255 };
            var src = PathOf("blk.bin");
            File.WriteAllBytes(src, bytes);
            io.SendIeeeBlock(":DISK:DATA \"t3.bin\"", src, 1000);
            int len = 0;
            Assert.Equal(bytes, io.GetIeeeBlock(":DISK:DATA? \"t3.bin\"", 1000, 0, ref len));
            Assert.Equal(4, len);
        }

        [Fact]
        public void ArgsAdaptersCarryIdAndBrowseToFramework()
        {
            var tell = F.MakeTellArgsAdapter();
            tell.ID = null;
            Assert.Equal("", tell.ID);
            tell.ID = "t1";
            tell.MessageType = FrameworkApi.Framework.EMsgType.Warning;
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
            Assert.True(ask.BrowseEnabled);
            var fwAsk = ClassConverters.ToFwType(ask);
            Assert.Equal(new object[] { "a1", true, "*.csv" }, new object[] { fwAsk.ID, fwAsk.BrowseEnabled, fwAsk.BrowseFileType });
            var pair = F.MakeUserResponsePairAdapter(DialogResult.Retry, "d");
            Assert.Equal(DialogResult.Retry, pair.DialogResult);
            Assert.Equal("d", pair.Data);
        }

        [Fact]
        public void DialogAdaptersShowAndClose()
        {
            var args = F.MakeMessageEventArgsAdapter();
            args.Caption = "T3 ask";
            args.Buttons = MessageBoxButtons.YesNo;
            var msgDlg = F.MakeUserMsgDlgAdapter();
            msgDlg.Args = args;
            Assert.Equal("T3 ask", msgDlg.Args.Caption);
            var result = DialogResult.None;
            WhenShown<UserMsgDlg>(f => ((Button)f.CancelButton).PerformClick(), () => result = msgDlg.ShowDialog(null));
            Assert.Equal(DialogResult.No, result);
            msgDlg.Dispose();
            var dataDlg = F.MakeDataInputDlgAdapter();
            dataDlg.Data = "old";
            WhenShown<DataInputDlg>(f => { f.Data = "typed"; f.DialogResult = DialogResult.OK; }, () => result = dataDlg.ShowDialog(null));
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("typed", dataDlg.Data);
            dataDlg.Dispose();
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
            choice.Value = "changed";
            var fw = ClassConverters.ToFwType(combo);
            Assert.Equal("Speed", fw.LabelString);
            Assert.Equal("Fast=f", string.Join(";", fw.Choices.Select(c => c.Name + "=" + c.Value)));
            Assert.Equal(DigitalTestApps.Framework.TestSteps.EditType.Browse, fw.CanEdit);
            Assert.Equal("f", combo.Choices.Single().Value);
            Assert.Null(ClassConverters.ToFwType((IFwOneOfNComboAdapter)null));
            var valueOnly = new OneOfNComboAdapter(new OneOfNCombo { CanEdit = DigitalTestApps.Framework.TestSteps.EditType.ValueOnly });
            Assert.Throws<ArgumentOutOfRangeException>(() => valueOnly.CanEdit);
        }

        [Fact]
        public void ComplianceLimitsEvaluatePerType()
        {
            // pass for 1..5 (min 2, max 4), then margin at 5
            var expected = new[] { "TTTTF1", "FTTTT3", "FTTTF1", "TFFFT1", "FTFFF3", "FTFTF1", "TTTTTx" };
            var types = new[] { LimitsType.HighLimit, LimitsType.LowLimit, LimitsType.Inband, LimitsType.Outband, LimitsType.EqualLimit, LimitsType.EitherLimit, LimitsType.NeitherLimit };
            for (int t = 0; t < types.Length; t++)
            {
                var limits = new ComplianceLimitsAdapter(new FwLimits()) { Type = types[t], Min = "1+1", Max = "4" };
                Assert.Equal(types[t], limits.Type);
                string got = "";
                double margin = -1;
                for (int v = 1; v <= 5; v++) got += limits.Evaluate(Api.Singletons.Evaluator, v, ref margin) ? "T" : "F";
                Assert.Equal(expected[t], got + (margin < 0 ? "x" : margin.ToString()));
            }
        }
    }
}
