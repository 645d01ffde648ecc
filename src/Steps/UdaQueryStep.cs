/*
 * Sends one query to an instrument and returns the trimmed reply. The reply is also stored in a
 * named setting when ReservedVariableName is set. A step run looks up the connection by Instrument
 * name, while Execute can be given an I/O adapter directly.
 */
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
	[Obfuscation(Exclude = true)]
	public class UdaQueryStep : TestStep, IUdaQueryStep
	{
		public UdaQueryStep()
		{
		}

		public UdaQueryStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaQueryStep, encountered a null xmlImplementation.");
			}
			GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		public string Instrument { get; set; }

		public string Query { get; set; }

		public long TimeoutInMilliseconds { get; set; }

		public string ReservedVariableName { get; set; }

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			Execute(null);
			return true;
		}

		public string Execute(IFwSiclAdapter ioAdapter)
		{
			// A supplied adapter takes priority. Only when it is null is the connection looked up
			// by the Instrument name.
			Sicl sicl;
			if (ioAdapter == null)
			{
				SiclWrapper connection = Api.Singletons.IoManager.GetConnection(Instrument);
				sicl = ClassConverters.ToFwType(connection.RealSicl);
			}
			else
			{
				sicl = ClassConverters.ToFwType(ioAdapter);
			}
			// The connection's own timeout is saved so this step's timeout applies to this one
			// query only. The finally block restores it even when the query throws.
			long originalTimeoutInMilliseconds = sicl.Timeout;
			string result;
			try
			{
				sicl.Timeout = TimeoutInMilliseconds;
				result = sicl.Query(Query).Trim();
				mSetReservedVariable(result);
			}
			finally
			{
				sicl.Timeout = originalTimeoutInMilliseconds;
			}
			return result;
		}

		public void mSetReservedVariable(string value)
		{
			// An empty or null name means the reply is returned but not stored.
			if (string.IsNullOrEmpty(ReservedVariableName))
			{
				return;
			}
			Api.Singletons.Settings.SetSetting(ReservedVariableName, value);
		}
	}
}
