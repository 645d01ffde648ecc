/*
 * Creates adapters and test steps through IFwFactoryMethods, so callers that work against
 * FrameworkApi interfaces get instances without naming framework types. Each adapter maker builds
 * a new framework object, wraps it in its adapter and returns it as the interface. Each step maker
 * returns a new Uda step. The class has no fields, so every call is independent and returns a new
 * object.
 */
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
    /// Marked Serializable so an instance can be serialized; with no fields, there is no state to
    /// carry.
    /// </summary>
    [Serializable]
    public class FactoryMethods : IFwFactoryMethods
        {

        #region Methods - Public
        /// <summary>
        /// Each adapter maker pairs one new framework object with one adapter, so two calls never
        /// share a wrapped object.
        /// </summary>
        public IFwTellArgsAdapter MakeTellArgsAdapter()
            {
            return new TellArgsAdapter(new TellArgs());
            }

        /// <summary>
        /// Unlike the other makers, this one takes its data up front. The dialog result and the
        /// string go straight into the framework UserResponsePair constructor.
        /// </summary>
        public IFwUserResponsePairAdapter MakeUserResponsePairAdapter(DialogResult dr, string data)
            {
            return new UserResponsePairAdapter(new Keysight.DigitalTestApps.Framework.AppUtils.UserMsg.UserResponsePair(dr, data));
            }

        public IFwAskForDataArgsAdapter MakeAskForDataArgsAdapter()
            {
            return new AskForDataArgsAdapter(new AskForDataArgs());
            }

        public IFwMessageEventArgsAdapter MakeMessageEventArgsAdapter()
            {
            return new MessageEventArgsAdapter(new MessageEventArgs());
            }

        public IFwUserMsgDlgAdapter MakeUserMsgDlgAdapter()
            {
            return new UserMsgDlgAdapter(new UserMsgDlg());
            }

        public IFwDataInputDlgAdapter MakeDataInputDlgAdapter()
            {
            return new DataInputDlgAdapter(new DataInputDlg());
            }

        /// <summary>
        /// Step makers use the parameterless constructors, so nothing is restored from XML and
        /// every property starts at its default.
        /// </summary>
        public IUdaPauseStep MakeUdaPauseStep()
            {
            return new UdaPauseStep();
            }

        public IUdaDefaultSetupStep MakeUdaDefaultSetupStep()
            {
            return new UdaDefaultSetupStep();
            }

        public IUdaGetScpiErrorStep MakeUdaGetScpiErrorStep()
            {
            return new UdaGetScpiErrorStep();
            }

        public IUdaQueryStep MakeUdaQueryStep()
            {
            return new UdaQueryStep();
            }

        public IUdaAbortStep MakeUdaAbortStep()
            {
            return new UdaAbortStep();
            }

        public IUdaCommandFileStep MakeUdaCommandFileStep()
            {
            return new UdaCommandFileStep();
            }

        public IUdaTransferFileStep MakeUdaTransferFileStep()
            {
            return new UdaTransferFileStep();
            }

        public IUdaCommandStep MakeUdaCommandStep()
            {
            return new UdaCommandStep();
            }

        public IUdaHtmlTableStep MakeUdaHtmlTableStep()
            {
            return new UdaHtmlTableStep();
            }

        public IUdaLoadFileStep MakeUdaLoadFileStep()
            {
            return new UdaLoadFileStep();
            }

        public IUdaConsoleApplicationStep MakeUdaConsoleApplicationStep()
            {
            return new UdaConsoleApplicationStep();
            }

        public IUdaExternalApplicationStep MakeUdaExternalApplicationStep()
            {
            return new UdaExternalApplicationStep();
            }

        public IUdaFinalResultStep MakeUdaFinalResultStep()
            {
            return new UdaFinalResultStep();
            }

        public IUdaReportStep MakeUdaReportStep()
            {
            return new UdaReportStep();
            }

        public IUdaSetVariableStep MakeUdaSetVariableStep()
            {
            return new UdaSetVariableStep();
            }

        public IUdaLowLevelApiCommandStep MakeUdaLowLevelApiCommandStep()
            {
            return new UdaLowLevelApiCommandStep();
            }

        public IUdaSleepStep MakeUdaSleepStep()
            {
            return new UdaSleepStep();
            }

        public IUdaUserMessageStep MakeUdaUserMessageStep()
            {
            return new UdaUserMessageStep();
            }

        public IUdaListSelectionStep MakeUdaListSelectionStep()
            {
            return new UdaListSelectionStep();
            }

        public IUdaWriteFileStep MakeUdaWriteFileStep()
            {
            return new UdaWriteFileStep();
            }

        public IUdaVerifyConditionStep MakeUdaVerifyConditionStep()
            {
            return new UdaVerifyConditionStep();
            }

        /// <summary>
        /// The object initializer sets DetermineErrorNumerically to true before the adapter is
        /// returned, so every device adapter from this factory starts with that setting on.
        /// </summary>
        public IFwSiclDeviceAdapter MakeSiclDeviceAdapter()
            {
            return new SiclDeviceAdapter(new SiclDevice()){DetermineErrorNumerically = true};
            }

        /// <summary>
        /// Takes an existing device adapter rather than creating one. The adapter is converted
        /// through ClassConverters.ToFwType and passed to Sicl.Create, and the resulting Sicl is
        /// wrapped in a new SiclAdapter. An adapter from MakeSiclDeviceAdapter above fits this
        /// parameter.
        /// </summary>
        public IFwSiclAdapter MakeSiclAdapter(IFwSiclDeviceAdapter fwSiclDeviceAdapter)
            {
            return new SiclAdapter(Sicl.Create(ClassConverters.ToFwType(fwSiclDeviceAdapter)));
            }

        /// <summary>
        /// Follows the plain pattern: a new framework object wrapped in a new adapter.
        /// </summary>
        public IFwChoiceAdapter MakeChoiceAdapter()
            {
            return new ChoiceAdapter(new Choice());
            }

        public IFwOneOfNComboAdapter MakeOneOfNComboAdapter()
            {
            return new OneOfNComboAdapter(new OneOfNCombo());
            }
        #endregion
        }
    }
