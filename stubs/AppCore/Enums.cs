// Part of the stand-in for the application core (Keysight.N5467X.*): the enums the adapter uses.
namespace Keysight.N5467X.Basics
{
    public enum GeneratedProductPlatform { MP, Dsa90000, FlexDca, Ocsp }
    public enum GeneratedProductType { Uda, AddIn }
    public enum InteractionType { AppResource, ScopeResource, FileResource, MathExpression, ReadVariable, Literal, TextExpression }
}

namespace Keysight.N5467X.FrameworkApi.Framework
{
    public enum AskForDataValidation { Double, Integer }
    public enum ConditionViolationAction { Stop, AbortTest, AutoRetry, StopAskContinueAbort, StopAskContinueNeverMind }
    public enum ConnectionType { Lan, Usb }
    public enum EditType { Constant, Bracket, Browse }
    public enum EMsgType { Debug, Error, Information, Log, Warning, Event }
    public enum FileTransferDirection { ToExternal, ToFlash }
    public enum LimitsType { HighLimit, NeitherLimit, LowLimit, EqualLimit, EitherLimit, Inband, Outband }
    public enum PostType { Both, Connect, Disconnect }
    public enum WriteFileMode { Write, WriteWithLineDelimiter, Append }
}

namespace Keysight.N5467X.GeneratedAppCore
{
    public enum FxType { All, Constant, Dependent, Independent, Unknown }
    public enum GeneratedProductType { Dsa90000A, Infiniium }
    public enum VariableType { String, Setting, PersistentSetting, Text, Boolean, Integer, Config, FilePath }
}
