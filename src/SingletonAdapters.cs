/*
 * Hands out the framework's singleton services as adapter interfaces. Each property read
 * constructs a new adapter rather than caching one, so two reads never return the same object. The
 * class has no fields of its own.
 */
using System;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3
{
	/// <summary>
	/// Because the class has no instance fields, serializing it carries no data.
	/// </summary>
	[Serializable]
	public class SingletonAdapters : IFwSingletons
	{
		public IFwIoManager IoManager 
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.IoManagerAdapter()); }
		}

		public IFwRunManager RunManager
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.RunManagerAdapter()); }
		}

		public IFwSettings Settings
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.SettingsAdapter()); }
		}

		public IFwEvaluator Evaluator
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.EvaluatorAdapter()); }
		}

		public IFwConfig Config
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.ConfigAdapter()); }
		}

		public IFwAppInfo AppInfo
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.AppInfoAdapter()); }
		}

		public IFwHardwareProfile HardwareProfile
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.HardwareProfileAdapter()); }
		}

		public IFwInternalSettings InternalSettings
		{
			get { return (new Keysight.N5467X.FwAdapter3.Singletons.InternalSettingsAdapter()); }
		}
	}
}
