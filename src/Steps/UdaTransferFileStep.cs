using System;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;
using Sicl = Keysight.DigitalTestApps.Framework.AppUtils.Sicl;


namespace Keysight.N5467X.FwAdapter3.Steps
{
	/// <summary>
	/// Step that moves a file between the computer and the instrument named by Instrument. Its
	/// public properties are set by name from the step XML, so renaming one breaks restoring saved
	/// sequences.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class UdaTransferFileStep : TestStep, IUdaTransferFileStep
	{
		private string mDestinationFullPath;
		private FileTransferDirection mDirection;
		private string mSourceFullPath;
		private int mTimeoutInMilliseconds;

		public UdaTransferFileStep()
		{
		}

		public UdaTransferFileStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaTransferFileStep, encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// Get the Transport Adapter for our instrument 
			SiclWrapper io = Api.Singletons.IoManager.GetConnection(Instrument);

			// delegate execute
			Execute(io.RealSicl);

			return true;
		}

		#region Step Properties (used via reflection)

		public string Instrument { get; set; } // Instrument to transfer file (UD10481)

		public string Scpi { get; set; } // Required for direct SICL connection to support file transfers

		public string Direction
		{
			get { return mDirection.ToString(); }
			// Enum.Parse is case-sensitive here and throws on an unknown name, so the saved text
			// must match a FileTransferDirection member exactly.
			set { mDirection = (FileTransferDirection)Enum.Parse(typeof(FileTransferDirection), value); }
		}

		public string SourceFullPath
		{
			get
			{
				// Variables are substituted on every read, not when the value is set, so a path
				// can follow values that change during the run.
				return Api.Singletons.Evaluator.SubstituteVars(mSourceFullPath);
			}
			set { mSourceFullPath = value; }
		}

		public string DestinationFullPath
		{
			get
			{
				return Api.Singletons.Evaluator.SubstituteVars(mDestinationFullPath);
			}
			set { mDestinationFullPath = value; }
		}

		public string TimeoutInMilliseconds
		{
			get { return mTimeoutInMilliseconds.ToString(global::System.Globalization.CultureInfo.InvariantCulture); }
			// int.Parse uses the current culture, while the getter writes with InvariantCulture.
			// Non-digit text throws during restore.
			set { mTimeoutInMilliseconds = int.Parse(value); }
		}

		#endregion

		public void Execute(IFwSiclAdapter io)
		{
			// convert to Framework type
			Sicl realSicl = ClassConverters.ToFwType(io);

            // handle direct transfer (if connected directly and locally to Flex DCA or OCSP, do not send an SCPI command to SSA that would invoke a SICL transfer which would fail!
            bool instrumentSupportsDirectTransfer =
                (realSicl.DeviceName == GeneratedProductPlatform.FlexDca.ToString()) ||
                (realSicl.DeviceName == GeneratedProductPlatform.Ocsp.ToString());
			// Only FlexDCA and OCSP connections can skip the SCPI-driven transfer. Every other
			// device always goes through the SCPI path below.
			if (instrumentSupportsDirectTransfer)
			{
				// for direct file transfer, we don't need to translate to SICL either (file is getting copied locally)
				if (Api.Singletons.HardwareProfile.IsSiclAddressLocal(realSicl.DeviceAddress))
				{
					// Overwrites an existing destination file. The direction is not used here: the
					// substituted source is always copied to the substituted destination.
					File.Copy(SourceFullPath, DestinationFullPath, true);
					return;
				}
			}
			// convert to Fw-type (SICL)
			Sicl.FileTransferDirection direction = ClassConverters.ToFwType(mDirection);
			string fileScpi;
			// For FlexDCA or OCSP at a non-local address, the platform builds the transfer command
			// and the user's Scpi property is ignored. The direction decides whether a query or a
			// command is used.
			if (instrumentSupportsDirectTransfer)
			{
				// we send platform-specific file transfer commands
				fileScpi = direction == Sicl.FileTransferDirection.ToScopePc
					? HostPlatformModel.CurrentProfile.MakeFileTransferScpiQuery_RequiresFsl16(io)
					: HostPlatformModel.CurrentProfile.MakeFileTransferScpiCommand_RequiresFsl14(io);
			}
			else
			{
				// follow user instructions
				fileScpi = Scpi;
			}

			// same as IO call (test it with instance of Pump to see how)
			realSicl.TransferBinaryFile(direction, fileScpi, SourceFullPath, DestinationFullPath, mTimeoutInMilliseconds);
		}
	}
}
