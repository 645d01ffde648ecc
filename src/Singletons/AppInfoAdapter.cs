/*
 * Reads and writes the application and add-in names and versions, and adds or clears scope
 * compatibility entries, all on the framework's static AppInfo. The adapter holds nothing itself,
 * so every instance sees and changes the same data.
 */
using System;
using Keysight.N5467X.FrameworkApi;
using Fw = Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
	public class AppInfoAdapter : IFwAppInfo
	{
		public string ApplicationName
		{
			get { return (Fw.AppInfo.ApplicationName); }
			set { Fw.AppInfo.ApplicationName = value; }
		}

		public Version ApplicationVersion 
		{
			get { return (Fw.AppInfo.ApplicationVersion); }
			set { Fw.AppInfo.ApplicationVersion = value; }
		}

		public Version UdaAddInUserDefinedVersion 
		{
			get { return Fw.AppInfo.UdaAddInUserDefinedVersion; }
			set { Fw.AppInfo.UdaAddInUserDefinedVersion = value; }
		}

		public string UdaAddInName
		{
			get { return Fw.AppInfo.UdaAddInName; }
			set { Fw.AppInfo.UdaAddInName = value; }
		}

		public void ClearScopeCompatibilityInfo_RequiresFsl14() 
		{
			Fw.AppInfo.ClearScopeCompatibilityInfo();
		}

		/// <summary>
		/// The AddIn variants call AppInfo's separate AddIn methods rather than the plain ones.
		/// </summary>
		public void ClearScopeCompatibilityInfoAddIn_RequiresFsl14() 
		{
			Fw.AppInfo.ClearScopeCompatibilityInfoAddIn();
		}

		public void AddScopeCompatibilityInfo_RequiresFsl14(int frameVersion, Version minimumVersion) 
		{
			// Each call passes one frame version together with the minimum Version for it.
			Fw.AppInfo.AddScopeCompatibilityInfo(frameVersion, minimumVersion);
		}

		public void AddScopeCompatibilityInfoAddIn_RequiresFsl14(int frameVersion, Version minimumVersion) 
		{
			Fw.AppInfo.AddScopeCompatibilityInfoAddIn(frameVersion, minimumVersion);
		}
	}
}
