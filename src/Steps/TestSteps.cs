/*
 * Defines two test steps that plug into the framework's step machinery. UdaAbortStep stops
 * execution by always throwing, either to end the whole run or to end the current test.
 * UdaCommandFileStep finds a command file beside the executing assembly. It either hands that file
 * to the base CmdFileStep or, on the multiport platform, parses it into UdaCommandStep objects and
 * performs them in file order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.MathExpr;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FwAdapter3.Classes;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.GeneratedAppCore;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Keysight.DigitalTestApps.Framework.TestSteps.Test;

namespace Keysight.N5467X.FwAdapter3.Steps
    {
    [Obfuscation(Exclude = true)]
    public class UdaAbortStep : TestStep, IUdaAbortStep
        {
        #region Constructors
        public UdaAbortStep() { }

        /// <summary>
        /// Restores the step's properties from its stored XML form through
        /// Utils.SetPropertiesFromXmlImplementation.
        /// </summary>
        public UdaAbortStep(IXPathNavigable xmlImplementation)
            {
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
            }
        #endregion

        #region Implementation - IUdaAbortStep
        public bool AbortRun
            {
            get; set;
            }

        /// <summary>
        /// The getter runs SubstituteVars on the stored text at every read, so variables are
        /// resolved when the step throws, not when the message was set. The setter keeps the raw
        /// text.
        /// </summary>
        public string Message
            {
            get
              {
              return Api.Singletons.Evaluator.SubstituteVars(mMessage);
              }
            set { mMessage = value; }
            }
        #endregion

        #region Methods - Overridden
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
            {
            if (AbortRun)
                {
                throw new AbortRunException(Message, null);
                }

            throw new AbortTestException(Message);
            }
        #endregion

        #region Variables - Private
        private string mMessage;
        #endregion
        }

    /// <summary>
    /// This class just renames the CmdFileStep with additional IUda properties.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class UdaCommandFileStep : CmdFileStep, IUdaCommandFileStep
        {
        #region Constructors
        public UdaCommandFileStep() { }

        public UdaCommandFileStep(IXPathNavigable xmlImplementation)
            {
            if (xmlImplementation == null)
                {
                throw new ArgumentException("While restoring a UdaCommandFileStep, encountered a null xmlImplementation.");
                }
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
            }
        #endregion

        #region Interface - IUdaCommandFileStep
        /// <summary>
        /// A name relative to the command folder next to the executing assembly, not a full path.
        /// </summary>
        public string FileName { get; set; }

        public string ScpiSetName
            {
            get { return ScpiSet; }
            set { ScpiSet = value; }
            }

        public string Instrument 
            {
            get { return Device; }
            set { Device = value; }
            }

        /// <summary>
        /// Exposes the base long Timeout as text. The setter uses long.Parse, so null, non-numeric
        /// or out-of-range text throws and leaves Timeout unchanged.
        /// </summary>
        public string TimeoutInMilliseconds 
            {
            get { return Timeout.ToString(); }
            set { Timeout = long.Parse(value); }
            }
        #endregion

        #region Methods - Overridden
        public override bool ImplementPerformStep()
            {
            // Expand to full path
            var fullPath = Assembly.GetExecutingAssembly().Location;
            var dirName = Path.GetDirectoryName(fullPath);
            // For example, with the assembly in C:\App and FileName init.txt, the path becomes
            // C:\App\command\init.txt.
            var path = Path.Combine(dirName, "command\\" + FileName);

            if (Utils.ProductPlatform == GeneratedProductPlatform.MP) //Multiport runs use commands in step list instead of a file
                {
                // Commands run in file order and their return values are ignored. An exception
                // from any step ends the loop and propagates, so later commands do not run.
                var stepList = CommandScriptToStepList(path, this);
                foreach (var item in stepList)
                    {
                    item.ImplementPerformStep(); //for MP runs, step execution is called from Multiport's code
                    }
                return true;
                }

            else
                {
                // Outside multiport, the resolved path is stored in StepDescriptor before the base
                // CmdFileStep runs.
                StepDescriptor = path;
                return base.ImplementPerformStep();
                }
            }

        /// <summary>
        /// Turns each non-blank, non-comment line, trimmed, into one UdaCommandStep. Each step
        /// takes its Instrument and timeout text from commandFileStep, not from this.
        /// </summary>
        public List<UdaCommandStep> CommandScriptToStepList(string fullPath, UdaCommandFileStep commandFileStep)
            {
            var stepList = new List<UdaCommandStep>();

            Regex rx = new Regex(@"^\s*[#\/]", RegexOptions.Compiled); //Lines beginning with # are comments. As are // (from ScpiSet tool). Ignore them.
            StreamReader reader = null;

            try
                {
                reader = new StreamReader(fullPath);
                while (!reader.EndOfStream)
                    {
                    string line = reader.ReadLine();
                    if (string.IsNullOrWhiteSpace(line))
                        continue;

                    line = line.Trim();

                    // The pattern also matches a line that starts with a single slash, so such a
                    // line is skipped too.
                    if (!rx.IsMatch(line))
                        {
                        // A *OPC? line in any letter case creates no step. It only sets the wait
                        // flag on the previous step, and it is dropped if it is the first command
                        // in the file. For example, the lines :INIT and *opc? yield one step with
                        // that flag set to "true".
                        if(string.Equals(line, "*OPC?", StringComparison.InvariantCultureIgnoreCase))
                            {
                            if (stepList.Count > 0)
                                {
                                stepList[stepList.Count-1].WaitForOperationComplete_RequiresFsl15 = "true";
                                }
                            continue;
                            }
                        var commandStep = new UdaCommandStep
                        {
                        Command = line,
                        Instrument = commandFileStep.Instrument,
                        TimeoutInMilliseconds = commandFileStep.TimeoutInMilliseconds
                        };
                        stepList.Add(commandStep);
                        }
                    }
                }
            finally
                {
                // If the file is missing, the StreamReader constructor throws and reader stays
                // null; otherwise the reader is closed whether reading finishes or throws.
                if (reader != null)
                    {
                    reader.Close();
                    }
                }

            return stepList;
            }
        #endregion
        }
    }
