// Part of the stand-in for the application core (Keysight.N5467X.*): the interfaces the adapter implements.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FrameworkApi
{
    public interface IFwAppInfo
    {
        string ApplicationName { get; set; }
        string UdaAddInName { get; set; }
        Version ApplicationVersion { get; set; }
        Version UdaAddInUserDefinedVersion { get; set; }
        void ClearScopeCompatibilityInfo_RequiresFsl14();
        void ClearScopeCompatibilityInfoAddIn_RequiresFsl14();
        void AddScopeCompatibilityInfo_RequiresFsl14(int frameVersion, Version minimumVersion);
        void AddScopeCompatibilityInfoAddIn_RequiresFsl14(int frameVersion, Version minimumVersion);
    }

    public interface IFwAskForDataArgsAdapter
    {
        bool Wrap { get; set; }
        bool BrowseEnabled { get; set; }
        string Message { get; set; }
        string Caption { get; set; }
        string InitialData { get; set; }
        string ID { get; set; }
        string BrowseFileType { get; set; }
    }

    public interface IFwChoiceAdapter
    {
        string Name { get; set; }
        string Value { get; set; }
    }

    public interface IFwComplianceLimits
    {
        LimitsType Type { get; set; }
        string Max { get; set; }
        string Min { get; set; }
        int PrecisionLevel { get; set; }
        bool Evaluate(IFwEvaluator eval, double value, ref double margin);
    }

    public interface IFwConfig
    {
        bool SetVariable(string var, string value);
        string GetVariable(string var);
        void LoadDynamicConfigs_RequiresFsl17(string fullPath);
        void WriteTaggedConfigsToFile_RequiresFsl17(string tag, string fullPath);
    }

    public interface IFwConstants
    {
        double Mega { get; }
        int UdaConsoleApplicationStepTimeoutGranularity { get; }
        string UdaListSelectionStepItemSeparator { get; }
    }

    public interface IFwDataInputDlgAdapter
    {
        bool TopMost { get; set; }
        FormStartPosition StartPosition { get; set; }
        string Caption { get; set; }
        string Data { get; set; }
        string Instructions { get; set; }
        DialogResult ShowDialog(IWin32Window form);
        void Dispose();
    }

    public interface IFwEvaluator
    {
        double Evaluate(string str);
        double GetVar(string var);
        bool IsVarDefined(string var);
        string SubstituteVars(string input);
        void SetVar(string var, string val);
        void SetVar(string var, double val);
        void RemoveVar(string var);
    }

    public interface IFwFactoryMethods
    {
        IFwTellArgsAdapter MakeTellArgsAdapter();
        IFwUserResponsePairAdapter MakeUserResponsePairAdapter(DialogResult dr, string data);
        IFwAskForDataArgsAdapter MakeAskForDataArgsAdapter();
        IFwMessageEventArgsAdapter MakeMessageEventArgsAdapter();
        IFwUserMsgDlgAdapter MakeUserMsgDlgAdapter();
        IFwDataInputDlgAdapter MakeDataInputDlgAdapter();
        IUdaPauseStep MakeUdaPauseStep();
        IUdaDefaultSetupStep MakeUdaDefaultSetupStep();
        IUdaGetScpiErrorStep MakeUdaGetScpiErrorStep();
        IUdaQueryStep MakeUdaQueryStep();
        IUdaAbortStep MakeUdaAbortStep();
        IUdaCommandFileStep MakeUdaCommandFileStep();
        IUdaTransferFileStep MakeUdaTransferFileStep();
        IUdaCommandStep MakeUdaCommandStep();
        IUdaHtmlTableStep MakeUdaHtmlTableStep();
        IUdaLoadFileStep MakeUdaLoadFileStep();
        IUdaConsoleApplicationStep MakeUdaConsoleApplicationStep();
        IUdaExternalApplicationStep MakeUdaExternalApplicationStep();
        IUdaFinalResultStep MakeUdaFinalResultStep();
        IUdaReportStep MakeUdaReportStep();
        IUdaSetVariableStep MakeUdaSetVariableStep();
        IUdaLowLevelApiCommandStep MakeUdaLowLevelApiCommandStep();
        IUdaSleepStep MakeUdaSleepStep();
        IUdaUserMessageStep MakeUdaUserMessageStep();
        IUdaListSelectionStep MakeUdaListSelectionStep();
        IUdaWriteFileStep MakeUdaWriteFileStep();
        IUdaVerifyConditionStep MakeUdaVerifyConditionStep();
        IFwSiclDeviceAdapter MakeSiclDeviceAdapter();
        IFwSiclAdapter MakeSiclAdapter(IFwSiclDeviceAdapter fwSiclDeviceAdapter);
        IFwChoiceAdapter MakeChoiceAdapter();
        IFwOneOfNComboAdapter MakeOneOfNComboAdapter();
    }

    public interface IFwHardwareProfile
    {
        string PrimaryInstrumentNickname { get; }
        string FullErrorQuery { get; }
        bool UseStandardErrorQuery { get; }
        bool IsScopeApplicationRunningLocally();
        Version GetHostAppMaxSupportedFsl();
        string MakeFileTransferScpiCommand_RequiresFsl14(IFwSiclAdapter siclAdapter);
        string MakeFileTransferDestinationPath_RequiresFsl14(IFwSiclAdapter siclAdapter);
        string MakeFileTransferScpiQuery_RequiresFsl16(IFwSiclAdapter siclAdapter);
        bool IsLocalHostAScope();
        bool IsLocalHostADcaScope();
        bool IsLocalHostAnInfiniiumRealTimeScope();
        bool IsSiclAddressLocal(string siclAddress);
        ScopeVersionContainer GetMinimumScopeVersionInfoForFeature_RequiresFsl15(string featureName);
        ScopeVersionContainer GetVersionInfoOfScope_RequiresFsl15(string siclAddress);
        void LoadSupportLayer(string assemblyDir);
        void SetHardwareProfile(string profile);
        bool DetermineProfileCompatibility_RequiresFsl14(IFwSiclAdapter siclAdapter, out string errorMessage);
        string ConnectToInstrument(string deviceLabel, string siclAddress);
    }

    public interface IFwInternalSettings { bool NoScope { get; } }

    public interface IFwIoManager
    {
        SiclWrapper Scope { get; }
        SiclWrapper GetConnection(string name);
    }

    public interface IFwMessageEventArgsAdapter
    {
        string Message { get; set; }
        string Caption { get; set; }
        string ID { get; set; }
        MessageBoxButtons Buttons { get; set; }
        MessageBoxIcon Icon { get; set; }
        MessageBoxDefaultButton DefaultButton { get; set; }
        bool Wrap { get; set; }
        bool DataRequired { get; set; }
        DialogResult SuppressionResponse { get; set; }
    }

    public interface IFwNode
    {
        int ChildCount { get; }
        IFwNode this[int i] { get; }
    }

    public interface IFwOneOfNComboAdapter
    {
        object FwObject { get; }
        string LabelString { get; set; }
        IFwChoiceAdapter[] Choices { get; set; }
        EditType CanEdit { get; set; }
    }

    public interface IFwRunManager
    {
        double TestStepProgress { get; set; }
        bool UserStopped { get; }
        void Sleep(int milliseconds);
    }

    public interface IFwSettings
    {
        string ApplicationDataDir { get; }
        string ApplicationDataUdaDir { get; }
        string ApplicationDataAppDir { get; }
        string ProgramFilesAppDir { get; }
        string UserDefinedAddInConfigFileName { get; }
        string UserDefinedSubDir { get; }
        bool SetSetting(string settingName, string newVal);
        string GetSetting(string variableName);
        bool HasInternalStringVar(string variableName);
        void RemoveInternalStringVar(string variableName);
    }

    public interface IFwSiclAdapter
    {
        object FwObject { get; }
        long Timeout { get; set; }
        string SiclAddress { get; }
        string Query(string query);
        void Output(string command);
        void CheckOutput(string command);
        bool Connect();
        void Disconnect();
        byte[] GetIeeeBlock(string query, long timeoutInMilliSeconds, int maxLength, ref int actualLength);
        void SendIeeeBlock(string scpi, string sourceFullPath, long timeoutInMilliSeconds);
    }

    public interface IFwSiclDeviceAdapter
    {
        string Address { get; set; }
        string DeviceName { get; set; }
        string FormattedAddress { get; set; }
        string FullErrorQuery { get; set; }
        string NoErrString { get; set; }
        bool DetermineErrorNumerically { get; set; }
        ConnectionType ConnectionMethod { get; set; }
    }

    public interface IFwSingletons
    {
        IFwIoManager IoManager { get; }
        IFwRunManager RunManager { get; }
        IFwSettings Settings { get; }
        IFwEvaluator Evaluator { get; }
        IFwConfig Config { get; }
        IFwAppInfo AppInfo { get; }
        IFwHardwareProfile HardwareProfile { get; }
        IFwInternalSettings InternalSettings { get; }
    }

    public interface IFwStaticMethods
    {
        string TrimStart(string text, string prefix);
        string TrimEnd(string text, string suffix);
        string MessageTypeToString(EMsgType e);
        MessageBoxIcon MessageTypeToIcon(EMsgType e);
        List<string> ReadFileIntoList(string s);
        void LogEvent(string s);
        void Post(PostArgsWrapper argsWrapper);
        void Tell(Form parent, string s, EMsgType msgType);
        void Tell(Form parent, TellArgsWrapper argsWrapper);
        DialogResult Ask(Form parent, string message, string caption, MessageBoxButtons mbb, MessageBoxDefaultButton mbdb);
        DialogResult Ask(Form parent, MessageEventArgsWrapper argsWrapper);
        string AskForData(Form parent, AskForDataArgsWrapper argsWrapper);
        double AskForDouble(Form parent, AskForDataArgsWrapper argsWrapper);
        long AskForLong(Form parent, AskForDataArgsWrapper argsWrapper);
        List<string> ParseMessageBoxButtonNames(string messageBoxButtons);
        string FormatSci(double num, int NumSigFigs);
        IFwNode Parse(string expression, bool forUda);
        void SetUserMsgUdaFlag();
        void CheckHandleOrphanedConsoleApps(Form parent, string logFilePath);
        void UdaConsoleAppStepOnAppStartup(Form parent);
        void UdaConsoleAppStepOnAppExit(Form parent);
        string MakeLimitSummary(LimitsType type, string min, string max);
        string FormatCsv(object[] parms);
        void WriteToLog(string message);
        double RoundToDouble(double value, int roundToPlace);
    }

    public interface IFwStaticProperties { Form ParentDialog { get; } }

    public interface IFwSymbolNode : IFwNode { string Symbol { get; } }

    public interface IFwTellArgsAdapter
    {
        EMsgType MessageType { get; set; }
        string Message { get; set; }
        string Caption { get; set; }
        string ID { get; set; }
        bool Wrap { get; set; }
    }

    public interface IFwUserMsgDlgAdapter
    {
        Form Owner { get; set; }
        IFwMessageEventArgsAdapter Args { get; set; }
        bool TopMost { get; set; }
        FormStartPosition StartPosition { get; set; }
        DialogResult ShowDialog(Form form);
        void Dispose();
    }

    public interface IFwUserResponsePairAdapter
    {
        DialogResult DialogResult { get; }
        string Data { get; }
    }

    public interface IMathModel
    {
        string Execute(string expression, IFwEvaluator evaluator);
    }

    public interface IStringModel
    {
        string Execute(string expression, IFwEvaluator evaluator);
        string SurroundVariableClausesInDoubleQuotes(string text);
        string RemoveOperators(string text);
    }

    public interface IUdaAbortStep
    {
        bool AbortRun { get; set; }
        string Message { get; set; }
    }

    public interface IUdaCommandFileStep
    {
        string FileName { get; set; }
        string ScpiSetName { get; set; }
        string Instrument { get; set; }
        string TimeoutInMilliseconds { get; set; }
    }

    public interface IUdaCommandStep
    {
        string IgnoreLeaveError { get; set; }
        string WaitForOperationComplete_RequiresFsl15 { get; set; }
        string Command { get; set; }
        string Instrument { get; set; }
        string ScpiSetName { get; set; }
        string TimeoutInMilliseconds { get; set; }
        void Execute(IFwSiclAdapter siclAdapter);
    }

    public interface IUdaConsoleApplicationStep
    {
        string ApplicationRelativePath { get; set; }
        string SuccessText { get; set; }
        string TimeoutInMilliseconds { get; set; }
        string FailureText { get; set; }
        string Command { get; set; }
        string ConsoleAppLogPath { get; set; }
        string Args { get; set; }
        string SleepInMilliSeconds { get; set; }
        string GeneratedProductType { get; set; }
        string Execute(string applicationFullPath, Process echoConsoleProcess);
    }

    public interface IUdaDefaultSetupStep { void Execute(IFwSiclAdapter siclAdapter); }

    public interface IUdaExternalApplicationStep
    {
        string Args { get; set; }
        string ExecuteFullPath { get; set; }
        string OutputFullPath { get; set; }
        string UseTimeout { get; set; }
        string TimeoutInMilliseconds { get; set; }
        string WorkingDirectory { get; set; }
        string GeneratedProductType { get; set; }
        string ScriptFileName { get; set; }
        string DirectoryChar { get; set; }
        string Execute(Form debugRunDialog);
    }

    public interface IUdaFinalResultStep
    {
        string Label { get; set; }
        string ReportText { get; set; }
        string ReportValue { get; set; }
        string FormatNumericResult { get; set; }
        string IncludeImage { get; set; }
        string ImageFullPath { get; set; }
        string ImageSizeParm { get; set; }
        string Precision { get; set; }
        string UnitsText { get; set; }
    }

    public interface IUdaGetScpiErrorStep
    {
        string Instrument { get; set; }
        string VariableName { get; set; }
        string Execute(IFwSiclAdapter ioAdapter);
    }

    public interface IUdaHtmlTableStep
    {
        string SourceFullPath { get; set; }
        string ColumnDivider { get; set; }
        string Execute();
    }

    public interface IUdaListSelectionStep
    {
        string Instructions { get; set; }
        string SourceItems { get; set; }
        string SourceFullPath { get; set; }
        string ButtonResponseVariableName { get; set; }
        string VariableName { get; set; }
        string VariableType { get; set; }
        string ResultFullPath { get; set; }
        bool GetItemsFromFile { get; set; }
        bool AllowMultipleResults { get; set; }
        bool StoreResultInFile { get; set; }
        string Execute(Form debugRunDialog);
    }

    public interface IUdaLoadFileStep : IUdaCommandStep
    {
        string FileType { get; set; }
        string DebugPath { get; set; }
        string ScpiPrefix { get; set; }
        string SourceFullPath { get; set; }
        string TransferSuffix { get; set; }
    }

    public interface IUdaLowLevelApiCommandStep
    {
        string CommandLine { get; set; }
        bool IsConnectionChangeCommand { get; }
        string Command { get; }
        string Execute();
        string Validate();
        bool ReferencesConfig(string variableName);
        void ChangeConfigReference(string currentName, string newName);
        bool ReferencesConnection(string connectionName);
        void ChangeConnectionReference(string currentName, string newName);
        bool ReferencesInternalVariable(string variableName);
        void ChangeInternalVariable(string currentName, string newName);
        string GetParameter(int parmNum);
    }

    public interface IUdaPauseStep { void Execute(Form debugRunDialog); }

    public interface IUdaQueryStep
    {
        string Instrument { get; set; }
        string Query { get; set; }
        string ReservedVariableName { get; set; }
        long TimeoutInMilliseconds { get; set; }
        string Execute(IFwSiclAdapter ioAdapter);
    }

    public interface IUdaReportStep
    {
        string Label { get; set; }
        string ReportText { get; set; }
        string ParseCharacters { get; set; }
        string IndexToUseOneBased { get; set; }
        string ReportValue { get; set; }
        string FormatNumericResult { get; set; }
        string Precision { get; set; }
        string IncludeImage { get; set; }
        string ImageFullPath { get; set; }
        string ImageSizeParm { get; set; }
        string UnitsText { get; set; }
    }

    public interface IUdaSetVariableStep : IUdaUseValueStep
    {
        string VariableName { get; set; }
        string VariableType { get; set; }
        bool ValueIsNumeric { get; set; }
    }

    public interface IUdaSleepStep
    {
        string Duration { get; set; }
        string Execute(IMathModel functionExecutor);
    }

    public interface IUdaTransferFileStep
    {
        string Instrument { get; set; }
        string Scpi { get; set; }
        string Direction { get; set; }
        string SourceFullPath { get; set; }
        string DestinationFullPath { get; set; }
        string TimeoutInMilliseconds { get; set; }
        void Execute(IFwSiclAdapter io);
    }

    public interface IUdaUserMessageStep
    {
        string Post { get; set; }
        string Ask { get; set; }
        string AskForData { get; set; }
        string AskForDataSuppressionValue { get; set; }
        string AskForDataSuppressionValueEnabled { get; set; }
        string AskVariableName { get; set; }
        string AskForDataVariableName { get; set; }
        string AskForDataVariableType { get; set; }
        string AskSuppressionResponse { get; set; }
        string Buttons { get; set; }
        string DataValidation { get; set; }
        string DefaultButtonName { get; set; }
        string PostType { get; set; }
        string MessageType { get; set; }
        string Caption { get; set; }
        string Message { get; set; }
        string AskForDataBrowseFileType { get; set; }
        string MessageIdGuid { get; set; }
        bool AskSuppressionResponseEnabled { get; set; }
        bool AskForDataBrowseEnabled { get; set; }
        string Execute(Form debugRunDialog, IFwOneOfNComboAdapter config);
        string HandleAskForData(Form debugRunDialog, string substitutedMessage, string data, IFwOneOfNComboAdapter askForDataConfig);
    }

    public interface IUdaUseValueStep
    {
        string IndexToUseOneBased { get; set; }
        string Interaction { get; set; }
        string InteractionType { get; set; }
        string ParseCharacters { get; set; }
        string Target { get; set; }
        string UseAllParsedValues { get; set; }
        long TimeoutInMilliseconds { get; set; }
        string DoExecute(string debugRunMessage, string scalarResult, double[] doubleArrayResult, string[] stringArrayResult);
        string Execute();
        string Execute(IFwSiclAdapter io);
        string Execute(IMathModel mathModel, IStringModel stringModel);
    }

    public interface IUdaVerifyConditionStep
    {
        string Query { get; set; }
        string Target { get; set; }
        string ParseCharacters { get; set; }
        string IndexToUseOneBased { get; set; }
        string LimitsMin { get; set; }
        string LimitsMax { get; set; }
        string LimitsType { get; set; }
        string PrecisionLevel { get; set; }
        string ViolationMessage { get; set; }
        string ViolationAction { get; set; }
        string AutoRetryIntervalInMilliSeconds { get; set; }
        string AutoRetryUseTimeout { get; set; }
        string AutoRetryTimeoutInMilliSeconds { get; set; }
        void Execute(Form debugRunDialog, IFwSiclAdapter io);
    }

    public interface IUdaWriteFileStep : IUdaUseValueStep
    {
        string OutputFullPath { get; set; }
        string WriteMode { get; set; }
    }
}

namespace Keysight.N5467X.FrameworkApi.Framework
{
    public interface IFwAdapter { }

    public interface IFw
    {
        IFwConstants Constants { get; }
        IFwStaticProperties StaticProperties { get; }
        IFwStaticMethods StaticMethods { get; }
        IFwSingletons Singletons { get; }
        IFwFactoryMethods FactoryMethods { get; }
        string UdaStepNamespace { get; }
    }

    public interface IFwFxNode : IFwNode
    {
        FxType Fx { get; }
        string Name { get; }
    }

    public interface IFwPostArgsAdapter
    {
        string Summary { get; }
        string Message { get; }
        PostType PostType { get; }
    }
}

namespace Keysight.N5467X.GeneratedAppCore
{
    public interface IHostPlatformProfile
    {
        double NaN { get; }
        string MakeFileTransferScpiCommand_RequiresFsl14(IFwSiclAdapter siclAdapter);
        string MakeFileTransferDestinationPath_RequiresFsl14(IFwSiclAdapter siclAdapter);
        string MakeFileTransferScpiQuery_RequiresFsl16(IFwSiclAdapter siclAdapter);
    }
}
