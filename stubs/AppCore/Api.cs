// Part of the stand-in for the application core (Keysight.N5467X.*): Api, the argument wrappers, SiclWrapper, ScopeVersionContainer.
using System;
using System.Windows.Forms;

namespace Keysight.N5467X.FrameworkApi.Framework
{
    /// <summary>The core's only way to the framework: the adapter, loaded by name on first use.</summary>
    public static class Api
    {
        const string AdapterTypeName = "Keysight.N5467X.FwAdapter3.Adapter, FwAdapter3";
        static IFw sAdapter;

        public static IFw Adapter
        {
            get { return sAdapter ?? (sAdapter = (IFw)Activator.CreateInstance(Type.GetType(AdapterTypeName, true))); }
        }

        public static IFwSingletons Singletons { get { return Adapter.Singletons; } }
        public static IFwStaticMethods StaticMethods { get { return Adapter.StaticMethods; } }
        public static string UdaStepNamespace { get { return Adapter.UdaStepNamespace; } }
    }

    public class AskForDataArgsWrapper : IFwAskForDataArgsAdapter
    {
        public bool Wrap { get; set; }
        public string Message { get; set; }
        public string Caption { get; set; }
        public string InitialData { get; set; }
        public string ID { get; set; }
        public bool BrowseEnabled { get; set; }
        public string BrowseFileType { get; set; }
    }

    public class MessageEventArgsWrapper : IFwMessageEventArgsAdapter
    {
        public string Message { get; set; }
        public string Caption { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxIcon Icon { get; set; }
        public MessageBoxDefaultButton DefaultButton { get; set; }
        public bool Wrap { get; set; }
        public bool DataRequired { get; set; }
        public DialogResult SuppressionResponse { get; set; }
        public string ID { get; set; }
    }

    public class PostArgsWrapper : IFwPostArgsAdapter
    {
        public string Summary { get; set; }
        public string Message { get; set; }
        public PostType PostType { get; set; }
    }

    public class TellArgsWrapper : IFwTellArgsAdapter
    {
        public EMsgType MessageType { get; set; }
        public string Message { get; set; }
        public string Caption { get; set; }
        public bool Wrap { get; set; }
        public string ID { get; set; }
    }

    public class SiclWrapper
    {
        public SiclWrapper(IFwSiclAdapter realSicl) { RealSicl = realSicl; }
        public IFwSiclAdapter RealSicl { get; private set; }
    }
}

namespace Keysight.N5467X.FrameworkApi
{
    /// <summary>Version text of a scope (or of the minimum a feature needs), kept as given.</summary>
    public class ScopeVersionContainer
    {
        public ScopeVersionContainer() : this(string.Empty) { }
        public ScopeVersionContainer(string versionInfo) { VersionInfo = versionInfo ?? string.Empty; }
        public string VersionInfo { get; private set; }
        public override string ToString() { return VersionInfo; }
    }
}
