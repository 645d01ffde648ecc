namespace Keysight.N5467X.FwAdapter3.Steps
{
	using Basics;

	using FrameworkApi;
	using FrameworkApi.Framework;

	using System;
	using System.Reflection;
	using System.Xml.XPath;
	using System.Security.Permissions;
	using System.Globalization;

	using GeneratedAppCore;

	using DigitalTestApps.Framework.AppUtils;
	using DigitalTestApps.Framework.TestSteps.Steps;

	/// <summary>
	/// Sends SCPI or SPARK commands to the selected instrument.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class UdaCommandStep : CommandStep, IUdaCommandStep
	{
		#region Construction
		public UdaCommandStep()
		{
			return;
		}

		public UdaCommandStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaCommandStep, encountered a null xmlImplementation.");
			}

			// Copies the serialized step settings onto this instance's properties; a null
			// navigator is rejected before this.
			GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);

			return;
		}
		#endregion

		#region Properties (IUdaStep: concrete)
		// IUdaStep members for use by object factory and scripting infrastructure.
		public string IgnoreLeaveError
		{
			get { return IgnoreError.ToString(CultureInfo.InvariantCulture); }
			set 
			{
				// bool.Parse accepts only "True" or "False" (any case, surrounding whitespace
				// allowed); anything else throws FormatException and leaves IgnoreError unchanged.
				IgnoreError = bool.Parse(value);
				if (IgnoreError)
				{
					// User chose to ignore errors: explicitly update the cached value (to bypass a constraint in handling ClearErrors and IgnoreError attributes).
					ClearErrors = false;
				}
				return; 
			}
		}
		public string WaitForOperationComplete_RequiresFsl15 
		{
		    get { return DoOpc.ToString(CultureInfo.InvariantCulture); }
			// Same parsing rule as IgnoreLeaveError: only "True"/"False" text is accepted.
			set { DoOpc = bool.Parse(value); return; }
		}
		#endregion

		#region Properties (IUdaCommandStep: concrete)
		// IUdaCommandStep members for use by object factory.
		public string Command
		{
			get { return StepDescriptor; }
			set { StepDescriptor = value; return; }
		}
		public string Instrument
		{
			get { return Device; }
			set { Device = value; return; }
		}
		public string ScpiSetName
		{
			get { return ScpiSet; }
			set { ScpiSet = value; }
		}
		public string TimeoutInMilliseconds
		{
			get { return Timeout.ToString(); }
			// long.Parse throws on empty or non-numeric text and on values outside the Int64
			// range.
			set { Timeout = long.Parse(value); return; }
		}
		#endregion

		#region Methods (IUdaCommandStep: concrete)
		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
		    // Unlike console apps, we need to be able to reopen io to shut off the bus echo mode.
			this.mExecute(null, true);

			return true;
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
	    public virtual void Execute(IFwSiclAdapter siclAdapter)
	    {
		    // Unlike console apps, we need to be able to reopen io to shut off the bus echo mode.
	        this.mExecute(siclAdapter, false);
	    }

	    private void mExecute(IFwSiclAdapter siclAdapter, bool doSpecialPresetHandling)
	    {
	        Sicl io;

	        //------------------------------
	        // Check parameters
	        //------------------------------
	        if (siclAdapter == null)
	        {
	            // Determine which instrument is to perform this transaction.
	            if (string.IsNullOrEmpty(this.Instrument))
	            {
	                // An empty instrument name falls back to the product platform, and the
	                // property keeps that value for later runs.
	                this.Instrument = GeneratedAppCore.Utils.ProductPlatform.ToString();
	            }
	            var connection = Api.Singletons.IoManager.GetConnection(this.Instrument);
	            io = connection.RealSicl.ToFwType();
	        }
	        else
	        {
	            io = siclAdapter.ToFwType();
	        }

		    // The timeout is saved because the command or error-queue calls may change it; the
		    // finally block restores it even when sending throws.
		    Int64 cachedTimeout = io.Timeout;
		    try
		    {
				string tmpDescriptor = this.StepDescriptor;
				// Only the Dsa90000 platform gets signal-name substitution, and the same
				// substituted descriptor is used for sending and for the diff handling after it.
				if (this.Instrument == GeneratedProductPlatform.Dsa90000.ToString())
				{
					// This substitutes strings like ?Par1(Par2)?Par3 to names like Par1ofPar3
					var signalNameSubstituter = new FlexDcaSignalNameSubstituter();
					tmpDescriptor = signalNameSubstituter.Execute(tmpDescriptor, Eval);
				}

				new SendCommander().Execute(this, io, tmpDescriptor, doSpecialPresetHandling);

				// Error messages are read only when errors are ignored; otherwise they stay queued
				// on the instrument.
				if (this.IgnoreError)
				{
					// Read out all error messages and cache them so they don't cause program flow anomalies.
					new ErrorQueueCacher().Execute(io);
				}

				if (this.Instrument == GeneratedProductPlatform.Dsa90000.ToString())
				{
					new FlexDcaDiffHandler().Execute(tmpDescriptor, Eval);
				}
			}
			finally
			{
				io.Timeout = cachedTimeout;
			}

			return;
		}

		// Remaining methods are ultimately accessible via ImplementPerformStep(), above.
		#endregion

		#region Class ErrorQueueCacher: dedicated method class
		/// <summary>
		/// A dedicated handler class for cacheing the error queue
		/// </summary>
		private class ErrorQueueCacher
		{
		    internal void Execute(Sicl io)
		    {
                io.ReadErrorQueueIntoCache();
		    }
		}
		#endregion

        #region Class SendCommander : Dedicated Execution class
        /// <summary>
        /// A dedicated class for sending a command to the instrument
        /// </summary>
        private class SendCommander
		{
		    internal void Execute(UdaCommandStep step, Sicl io, string stepDescriptor, bool doSpecialPresetHandling)
		    {
				step.SendCommand(io, stepDescriptor, doSpecialPresetHandling);
		    }
		}
	    #endregion
	}
}
