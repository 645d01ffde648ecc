/*
 * Answers hardware-profile questions by calling the host by name through
 * Adapter.ExecuteDynamicFwCall and reading element 0 of the returned array as text. Most queries
 * catch NotImplementedException and fall back to a fixed answer or a local check, so a host
 * without that call still gets a value. The file-transfer, minimum-version, support-layer,
 * profile, compatibility and connect calls have no such fallback. Scope-specific queries branch on
 * PrimaryInstrumentNickname to pick the FlexDCA, Infiniium or InfiniiVision model.
 */
using System;
using System.Windows.Forms;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FwAdapter3;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Dca = Keysight.DigitalTestApps.Support.Dca;
using Infiniium = Keysight.DigitalTestApps.Support.Infiniium;
using Keysight.N5467X.Basics;
using Keysight.DigitalTestApps.Support.Scope;
using Keysight.DigitalTestApps.Support.InfiniiVision;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
	public class HardwareProfileAdapter : IFwHardwareProfile
	{
		/// <summary>
		/// If the host lacks this call, the nickname falls back to "Infiniium". Any other
		/// exception, such as an empty result array, is not caught and propagates.
		/// </summary>
		public string PrimaryInstrumentNickname
		{
			get
			{
				string primaryInstrumentNickname = string.Empty;

				try
				{
					primaryInstrumentNickname = Adapter.ExecuteDynamicFwCall("PrimaryInstrumentNickname")[0].ToString();
				}
				catch(NotImplementedException)
				{
					primaryInstrumentNickname = "Infiniium";
				}

				return (primaryInstrumentNickname);
			}
		}

		public bool UseStandardErrorQuery
		{
			get
			{
				try
				{
					// bool.Parse accepts "True" or "False" in any case. Other text throws
					// FormatException, which is not caught. Only a missing host call gives the
					// default of true.
					return (bool.Parse(Adapter.ExecuteDynamicFwCall("UseStandardErrorQuery")[0].ToString()));
				}
				catch (NotImplementedException)
				{
					return (true);
				}
			}
		}
		
		public string FullErrorQuery 
		{
			get 
			{
				string fullErrorQuery = string.Empty;

				try
				{
					fullErrorQuery = Adapter.ExecuteDynamicFwCall("FullErrorQuery")[0].ToString();
				}
				catch(NotImplementedException)
				{
					// This is the fixed error query used when the host cannot supply one.
					fullErrorQuery = ":SYSTEM:ERROR?";
				}

				return(fullErrorQuery);
			}
		}

		/// <summary>
		/// The switch reads PrimaryInstrumentNickname, which handles its own
		/// NotImplementedException. The catch here therefore only sees one raised from a scope
		/// model's Uda. Any nickname other than FlexDCA or Infiniium, InfiniiVision included, gives
		/// false.
		/// </summary>
		public bool IsScopeApplicationRunningLocally()
		{
			bool isScopeApplicationRunningLocally;

			try
			{
				switch(PrimaryInstrumentNickname)
				{
					case "FlexDCA" :
						// If Uda does not implement IScopeModelUda, the cast throws
						// InvalidCastException, and that exception is not caught here.
						isScopeApplicationRunningLocally = ((IScopeModelUda)Dca.FlexDcaModel.Uda).IsSingleInstrumentAppRunningLocally;
						break;
					case "Infiniium" :
						isScopeApplicationRunningLocally = ((IScopeModelUda)Infiniium.InfiniiumModel.Uda).IsSingleInstrumentAppRunningLocally;
						break;
					default :
						isScopeApplicationRunningLocally = false;
						break;
				}
			}
			catch (NotImplementedException)
			{
				// When the model cannot answer, the result falls back to the local Infiniium
				// real-time scope check.
				isScopeApplicationRunningLocally = BasicUtils.IsLocalHostAnInfiniiumRealTimeScope;
			}

			return (isScopeApplicationRunningLocally);
		}
			
		public Version GetHostAppMaxSupportedFsl()
		{
			Version interfaceVersion;

			try
			{
				// The host's version text is parsed into a Version, so "1.7" gives major 1 and
				// minor 7. Malformed text throws from the Version constructor and is not caught. A
				// host without the call yields 1.0.
				interfaceVersion = new Version(Adapter.ExecuteDynamicFwCall("AddInInterfaceVersion")[0].ToString());
			}
			catch(NotImplementedException)
			{
				interfaceVersion = new Version("1.0");
			}

			return (interfaceVersion);
		}

		public string MakeFileTransferScpiCommand_RequiresFsl14 (IFwSiclAdapter siclAdapter)
		{
			// The adapter is converted to the framework's Sicl type before being passed to the
			// host. There is no fallback, so a host without the call raises
			// NotImplementedException to the caller.
			Sicl sicl = ClassConverters.ToFwType(siclAdapter);
			string command = Adapter.ExecuteDynamicFwCall("MakeFileTransferScpiCommand", sicl)[0].ToString();
			return (command);
		}

		public string MakeFileTransferDestinationPath_RequiresFsl14 (IFwSiclAdapter siclAdapter)
		{
			Sicl sicl = ClassConverters.ToFwType(siclAdapter);
			return Adapter.ExecuteDynamicFwCall("MakeFileTransferDestinationPath", sicl)[0].ToString();
		}

		public string MakeFileTransferScpiQuery_RequiresFsl16 (IFwSiclAdapter siclAdapter)
		{
			Sicl sicl = ClassConverters.ToFwType(siclAdapter);
			return Adapter.ExecuteDynamicFwCall("MakeFileTransferScpiQuery", sicl)[0].ToString();
		}

		public bool IsLocalHostAScope ()
		{
			bool isScope;
			try
			{
				isScope = bool.Parse(Adapter.ExecuteDynamicFwCall("IsLocalHostAScope")[0].ToString());
			}
			catch (NotImplementedException)
			{
				// The fallback here is the local Infiniium check, so on a host without the call,
				// this method and IsLocalHostAnInfiniiumRealTimeScope give the same answer.
				isScope = BasicUtils.IsLocalHostAnInfiniiumRealTimeScope;
			}
			return isScope;
		}

		public bool IsLocalHostADcaScope()
		{
			bool isDca;
			try
			{
				isDca = bool.Parse(Adapter.ExecuteDynamicFwCall("IsLocalHostADcaScope")[0].ToString());
			}
			catch (NotImplementedException)
			{
				// Unlike the generic scope and Infiniium checks, the DCA check has no local test
				// and simply answers false.
				isDca = false;
			}
			return isDca;
		}

		public bool IsLocalHostAnInfiniiumRealTimeScope ()
		{
			bool isInfiniium;
			try
			{
				isInfiniium = bool.Parse(Adapter.ExecuteDynamicFwCall("IsLocalHostAnInfiniiumRealTimeScope")[0].ToString());
			}
			catch (NotImplementedException)
			{
				isInfiniium = BasicUtils.IsLocalHostAnInfiniiumRealTimeScope;
			}
			return isInfiniium;
		}

		public bool IsSiclAddressLocal(string siclAddress)
		{
			bool isSiclAddressLocal;
			try
			{
				isSiclAddressLocal = bool.Parse(Adapter.ExecuteDynamicFwCall("IsSiclAddressLocal", siclAddress)[0].ToString());
			}
			catch (NotImplementedException)
			{
				// A host without this call treats every address as local.
				isSiclAddressLocal = true;
			}
			return isSiclAddressLocal;
		}

		public ScopeVersionContainer GetMinimumScopeVersionInfoForFeature_RequiresFsl15(string featureName)
		{
			// The host's text is handed to ScopeVersionContainer to parse. There is no fallback
			// for a host without the call.
			string minimumVersionsOfScope = Adapter.ExecuteDynamicFwCall("GetMinimumScopeVersionsInfoForFeature", featureName)[0].ToString();
			return new ScopeVersionContainer(minimumVersionsOfScope);
		}

		public ScopeVersionContainer GetVersionInfoOfScope_RequiresFsl15(string siclAddress)
		{
			ScopeVersionContainer scopeVersionContainer;

			try
			{
				string scopeVersionContainerString = string.Empty;
				// A nickname not listed below leaves the string empty, and that empty string is
				// still passed to ScopeVersionContainer.
				switch(PrimaryInstrumentNickname)
				{
					case "FlexDCA" :
						scopeVersionContainerString = ((IScopeModelUda)Dca.FlexDcaModel.Uda).GetVersionInfoOfScope(siclAddress);
						break;
					case "Infiniium" :
						scopeVersionContainerString = ((IScopeModelUda)Infiniium.InfiniiumModel.Uda).GetVersionInfoOfScope(siclAddress);
						break;
					case "InfiniiVision" :
						scopeVersionContainerString = ((IScopeModelUda)InfiniiVisionModel.Uda).GetVersionInfoOfScope(siclAddress);
						break;
				}

				scopeVersionContainer = new ScopeVersionContainer(scopeVersionContainerString);
			}
			catch (Sicl.SiclIOException)
			{
				// A SICL I/O failure while querying the scope yields a default-constructed
				// container instead of an exception. Other exceptions still propagate.
				scopeVersionContainer = new ScopeVersionContainer();
			}

			return scopeVersionContainer;
		}

		public void LoadSupportLayer(string assemblyDir)
		{
			// Any result from the host is ignored, and only exceptions reach the caller.
			Adapter.ExecuteDynamicFwCall("LoadSupportLayer", assemblyDir);
		}

		public void SetHardwareProfile(string profile)
		{
			Adapter.ExecuteDynamicFwCall("SetHardwareProfile", profile);
		}

		public bool DetermineProfileCompatibility_RequiresFsl14(IFwSiclAdapter siclAdapter, out string errorMessage)
		{
			Sicl sicl = ClassConverters.ToFwType(siclAdapter);
			// Element 0 is parsed as the compatibility flag and element 1 becomes the error
			// message, so the host must return at least two items.
			object[] results = Adapter.ExecuteDynamicFwCall("DetermineProfileCompatibility", sicl);
			var retVal = bool.Parse(results[0].ToString());
			errorMessage = results[1].ToString();
			return retVal;
		}

		public string ConnectToInstrument (string deviceLabel, string siclAddress)
		{
			// Only the first result element is used, converted to text.
			object[] results = Adapter.ExecuteDynamicFwCall("ConnectToInstrument", deviceLabel, siclAddress);
			return results[0].ToString();
		}
	}
}
