using System;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.Remote;
using Keysight.N5467X.FwAdapter3.Classes;
using Keysight.N5467X.FwAdapter3.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;

namespace Keysight.N5467X.FwAdapter3
    {
    /// <summary>
    /// Creates the adapter and step objects that the application asks for through
    /// IFwFactoryMethods. Every call returns a new instance, so callers never share state through
    /// this factory.
    /// </summary>
    [Serializable]
    public class FactoryMethods : IFwFactoryMethods
        {

        #region Methods - Public
        public IFwTellArgsAdapter MakeTellArgsAdapter()
            {
            var result = new TellArgsAdapter(new TellArgs());
            return result;
            }

        /// <summary>
        /// The dialog result and the data string are passed to the wrapped response pair exactly as
        /// given.
        /// </summary>
        public IFwUserResponsePairAdapter MakeUserResponsePairAdapter(DialogResult dr, string data)
            {
            var result = new UserResponsePairAdapter(new Keysight.DigitalTestApps.Framework.AppUtils.UserMsg.UserResponsePair(dr, data));
            return result;
            }

        public IFwAskForDataArgsAdapter MakeAskForDataArgsAdapter()
            {
            var result = new AskForDataArgsAdapter(new AskForDataArgs());
            return result;
            }

        public IFwMessageEventArgsAdapter MakeMessageEventArgsAdapter()
            {
            var result = new MessageEventArgsAdapter(new MessageEventArgs());
            return result;
            }

        public IFwUserMsgDlgAdapter MakeUserMsgDlgAdapter()
            {
            var result = new UserMsgDlgAdapter(new UserMsgDlg());
            return result;
            }

        public IFwDataInputDlgAdapter MakeDataInputDlgAdapter()
            {
            var result = new DataInputDlgAdapter(new DataInputDlg());
            return result;
            }

        public IUdaPauseStep MakeUdaPauseStep()
            {
            var result = new UdaPauseStep();
            return result;
            }

        public IUdaDefaultSetupStep MakeUdaDefaultSetupStep()
            {
            var result = new UdaDefaultSetupStep();
            return result;
            }

        public IUdaGetScpiErrorStep MakeUdaGetScpiErrorStep()
            {
            var result = new UdaGetScpiErrorStep();
            return result;
            }

        public IUdaQueryStep MakeUdaQueryStep()
            {
            var result = new UdaQueryStep();
            return result;
            }

        /// <summary>
        /// The abort step returned here always throws when it runs, ending either the current test
        /// or the whole run.
        /// </summary>
        public IUdaAbortStep MakeUdaAbortStep()
            {
            var result = new UdaAbortStep();
            return result;
            }

        /// <summary>
        /// The command-file step resolves its file name against the command folder next to this
        /// assembly when it runs.
        /// </summary>
        public IUdaCommandFileStep MakeUdaCommandFileStep()
            {
            var result = new UdaCommandFileStep();
            return result;
            }

        public IUdaTransferFileStep MakeUdaTransferFileStep()
            {
            var result = new UdaTransferFileStep();
            return result;
            }

        public IUdaCommandStep MakeUdaCommandStep()
            {
            var result = new UdaCommandStep();
            return result;
            }

        public IUdaHtmlTableStep MakeUdaHtmlTableStep()
            {
            var result = new UdaHtmlTableStep();
            return result;
            }

        public IUdaLoadFileStep MakeUdaLoadFileStep()
            {
            var result = new UdaLoadFileStep();
            return result;
            }

        public IUdaConsoleApplicationStep MakeUdaConsoleApplicationStep()
            {
            var result = new UdaConsoleApplicationStep();
            return result;
            }

        public IUdaExternalApplicationStep MakeUdaExternalApplicationStep()
            {
            var result = new UdaExternalApplicationStep();
            return result;
            }

        public IUdaFinalResultStep MakeUdaFinalResultStep()
            {
            var result = new UdaFinalResultStep();
            return result;
            }

        public IUdaReportStep MakeUdaReportStep()
            {
            var result = new UdaReportStep();
            return result;
            }

        public IUdaSetVariableStep MakeUdaSetVariableStep()
            {
            var result = new UdaSetVariableStep();
            return result;
            }

        public IUdaLowLevelApiCommandStep MakeUdaLowLevelApiCommandStep()
            {
            var result = new UdaLowLevelApiCommandStep();
            return result;
            }

        public IUdaSleepStep MakeUdaSleepStep()
            {
            var result = new UdaSleepStep();
            return result;
            }

        public IUdaUserMessageStep MakeUdaUserMessageStep()
            {
            var result = new UdaUserMessageStep();
            return result;
            }

        public IUdaListSelectionStep MakeUdaListSelectionStep()
            {
            var result = new UdaListSelectionStep();
            return result;
            }

        public IUdaWriteFileStep MakeUdaWriteFileStep()
            {
            var result = new UdaWriteFileStep();
            return result;
            }

        public IUdaVerifyConditionStep MakeUdaVerifyConditionStep()
            {
            var result = new UdaVerifyConditionStep();
            return result;
            }

        /// <summary>
        /// Device errors are determined numerically for every device adapter made here.
        /// </summary>
        public IFwSiclDeviceAdapter MakeSiclDeviceAdapter()
            {
            var result = new SiclDeviceAdapter(new SiclDevice()){DetermineErrorNumerically = true};
            return result;
            }

        /// <summary>
        /// The Sicl object wraps the framework device converted from the given adapter, so that
        /// adapter must have been created by MakeSiclDeviceAdapter for the conversion to hold.
        /// </summary>
        public IFwSiclAdapter MakeSiclAdapter(IFwSiclDeviceAdapter fwSiclDeviceAdapter)
            {
            var result = new SiclAdapter(Sicl.Create(ClassConverters.ToFwType(fwSiclDeviceAdapter)));
            return result;
            }

        public IFwChoiceAdapter MakeChoiceAdapter()
            {
            var result = new ChoiceAdapter(new Choice());
            return result;
            }

        public IFwOneOfNComboAdapter MakeOneOfNComboAdapter()
            {
            var result = new OneOfNComboAdapter(new OneOfNCombo());
            return result;
            }
        #endregion
        }
    }
