/*
 * Base for steps that obtain a value and hand it to a subclass's DoExecute. The InteractionType
 * text selects the source: an instrument query or measurement-data read, a file, a math
 * expression, a text expression, or the Interaction text itself. ParseCharacters optionally splits
 * the result into fields, picking one by IndexToUseOneBased or keeping all of them.
 * mHandleInteraction fills a scalar, a double array, a string array and a summary message, and
 * mExecute passes all four to DoExecute. ImplementPerformStep and the two-model Execute set the
 * math and string models; the other Execute overloads use whatever was set last.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;
using Keysight.N5467X.Basics;
using Keysight.DigitalTestApps.Framework.AppUtils.Utilities;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    using static Keysight.N5467X.FrameworkApi.Framework.Api;
    [Obfuscation(Exclude = true)]
    public abstract class UdaUseValueStep : Keysight.DigitalTestApps.Framework.TestSteps.Steps.TestStep, IUdaUseValueStep
    {
        /// <summary>
        /// Defaults to "1", so with no setting the first parsed field, index 0, is used.
        /// </summary>
        private string mIndexToUseOneBased = "1";
        private string mInteraction = string.Empty;
        /// <summary>
        /// Kept as text and parsed on each read of TimeoutInMilliseconds; it has no default, so it
        /// must be set before an instrument interaction reads it.
        /// </summary>
        private string mTimeoutInMilliseconds;
        private bool mUseAllParsedValues;

        protected UdaUseValueStep()
        {
        }

        /// <summary>
        /// Receives the message and the result forms; those the chosen interaction did not fill
        /// arrive as empty text or null arrays.
        /// </summary>
        public abstract string DoExecute(string debugRunMessage, string scalarResult,
            double[] doubleArrayResult, string[] stringArrayResult);

        protected IMathModel MathModel { get; set; }

        protected IStringModel StringModel { get; set; }

        public string IndexToUseOneBased
        {
            get
            {
                return this.mIndexToUseOneBased;
            }
            set
            {
                this.mIndexToUseOneBased = value;
            }
        }

        /// <summary>
        /// Substitution runs on every read, so each use of Interaction sees the evaluator's
        /// variables at that moment; the setter stores raw text.
        /// </summary>
        public string Interaction
        {
            get
            {
                return Singletons.Evaluator.SubstituteVars( this.mInteraction);
            }
            set
            {
                this.mInteraction = value;
            }
        }

        public string InteractionType
        {
            get; set;
        }

        public string ParseCharacters
        {
            get; set;
        }

        public string Target
        {
            get; set;
        }

        /// <summary>
        /// Round-trips through the text field; reading it before any value was set makes long.Parse
        /// throw.
        /// </summary>
        public long TimeoutInMilliseconds
        {
            get
            {
                return long.Parse( this.mTimeoutInMilliseconds, CultureInfo.InvariantCulture);
            }
            set
            {
                this.mTimeoutInMilliseconds = value.ToString();
            }
        }

        /// <summary>
        /// Text view of the flag; bool.Parse throws on text other than true or false.
        /// </summary>
        public string UseAllParsedValues
        {
            get
            {
                return this.mUseAllParsedValues.ToString();
            }
            set
            {
                this.mUseAllParsedValues = bool.Parse( value);
            }
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            // A performed step takes its models from MainModel and discards the text DoExecute
            // returns.
            this.MathModel = MainModel.MathLibraryExecutor;
            this.StringModel = MainModel.StringLibraryExecutor;
            this.mExecute( null);
            return true;
        }

        public string Execute()
        {
            return this.mExecute( null);
        }

        /// <summary>
        /// Converts the adapter to the framework Sicl type, so an instrument interaction uses this
        /// connection instead of looking one up by Target.
        /// </summary>
        public string Execute(IFwSiclAdapter io)
        {
            return this.mExecute( ClassConverters.ToFwType( io));
        }

        public string Execute(IMathModel mathModel, IStringModel stringModel)
        {
            this.MathModel = mathModel;
            this.StringModel = stringModel;
            return this.mExecute( null);
        }

        private string mExecute(Keysight.DigitalTestApps.Framework.AppUtils.Sicl io)
        {
            string debugRunMessage;
            string scalarResult;
            double[] doubleArrayResult;
            string[] stringArrayResult;
            mHandleInteraction(io, out debugRunMessage, out scalarResult, out doubleArrayResult, out stringArrayResult);

            return this.DoExecute(debugRunMessage, scalarResult, doubleArrayResult, stringArrayResult);
        }

        private void mHandleInteraction(Keysight.DigitalTestApps.Framework.AppUtils.Sicl io,
            out string debugRunMessage, out string scalarResult, out double[] doubleArrayResult, out string[] stringArrayResult)
        {
            debugRunMessage = string.Empty;
            scalarResult = string.Empty;
            doubleArrayResult = null;
            stringArrayResult = null;
            // Parsed up front even for interactions that never parse, so non-integer text throws
            // before any interaction runs.
            int index = int.Parse( this.IndexToUseOneBased) - 1;
            // Enum.Parse is case-sensitive and throws on a name not in InteractionType; a member
            // without a case below reaches the default and throws ArgumentException.
            InteractionType type = (InteractionType)Enum.Parse( typeof(InteractionType), this.InteractionType);
            // This flag controls the trimming of whitespace and a leading
            // '+' at the end; text-like results switch it off so they are kept exactly as read.
            bool trimResult = true;
            switch( type)
            {
                case Basics.InteractionType.AppResource:
                case Basics.InteractionType.ScopeResource:
                    // Without an adapter the connection is looked up by the Target name; with one,
                    // Target is ignored.
                    if( io == null)
                    {
                        // This is not a StepSequence, take the target value on its own
                        SiclWrapper connection = Singletons.IoManager.GetConnection( Target);

                        // Convert to the ATE flavor of Sicl wrapper for queries etc.
                        io = connection.RealSicl.FwObject as Keysight.DigitalTestApps.Framework.AppUtils.Sicl;
                    }

                    string result = string.Empty;
                    // The original timeout is saved so the finally block restores it even if the
                    // read or query throws; the step's timeout applies only during this
                    // interaction.
                    long timeout = io.Timeout;
                    try
                    {
                        io.Timeout = this.TimeoutInMilliseconds;
                        // A measurement-data command is read through SignalReader into a double
                        // array and result stays empty, so the data leave only through
                        // doubleArrayResult.
                        if( Utils.IsInfiniiumRealtimeMeasureDataCommand( this.Interaction))
                        {
                            double[] data = null;
                            string measurementName = Utils.GetMeasNameFromMeasureDataCommand( this.Interaction);
                            ulong responseLength = 0;

                            var signalReader = SignalReader.NewSignalReader( io, measurementName);
                            signalReader.ReadMeasurement( ref data, ref responseLength, "DATA");

                            debugRunMessage = @"wrote ";
                            // The message lists at most the first and last values; for data 1.5,
                            // 2, 3 with length 3 it reads "wrote 1.5,...,3 (3 values)".
                            switch( responseLength)
                            {
                                case 0:
                                    debugRunMessage += @"no values";
                                    break;
                                case 1:
                                    debugRunMessage += data[0];
                                    break;
                                case 2:
                                    debugRunMessage += data[0] + "," + data[1];
                                    break;
                                default:
                                    debugRunMessage += data[0] + ",...," + data[responseLength - 1] + " (" +
                                                        responseLength + " values)";
                                    break;
                            }
                            
                            doubleArrayResult = data;
                        }
                        else
                        {
                            string command = this.Interaction;

                            // On the platform checked here, signal names in the command are
                            // rewritten using the step's Eval before the query; elsewhere the
                            // command is sent unchanged.
                            if( Utils.ProductPlatform == Basics.GeneratedProductPlatform.FlexDca)
                            {
                                FlexDcaSignalNameSubstituter substituter = new FlexDcaSignalNameSubstituter();
                                command = substituter.Execute( command, this.Eval);
                            }
                            result = io.Query( command);
                        }
                    }
                    finally
                    {
                        io.Timeout = timeout;
                    }

                    // When all parsed values are requested, the split goes to stringArrayResult
                    // and scalarResult stays empty; otherwise one field, chosen by index, becomes
                    // scalarResult.
                    if( this.mParseValues())
                    {
                        if( this.mUseAllParsedValues)
                        {
                            stringArrayResult = Utils.GetAllParsedValues( result, this.ParseCharacters);
                            debugRunMessage = @"wrote ";
                            // For parts "a", "b", "c" the message is "wrote a | ... | c (3
                            // values)"; two parts show as "a | b".
                            switch( stringArrayResult.Length)
                            {
                                case 0:
                                    debugRunMessage += @"no values";
                                    break;
                                case 1:
                                    debugRunMessage += stringArrayResult[0];
                                    break;
                                case 2:
                                    debugRunMessage += stringArrayResult[0] + " | " + stringArrayResult[1];
                                    break;
                                default :
                                    debugRunMessage += stringArrayResult[0] + " | ... | " +
                                        stringArrayResult[stringArrayResult.Length-1] + " (" +
                                        stringArrayResult.Length + " values)";
                                    break;
                            }
                            // Special handling in base method, prevent adapting to Double
                            trimResult = false;
                        }
                        else
                        {
                            scalarResult = Utils.GetParsedValue( result, this.ParseCharacters, index, this.Interaction);
                        }
                    }
                    else
                    {
                        // An unparsed reply is kept whole here and trimmed below, so " +1.2E-3\n"
                        // becomes "1.2E-3".
                        scalarResult = result;
                    }
                    break;

                case Basics.InteractionType.FileResource:
                    // The file named by Interaction, after variable substitution, is read in full
                    // and its text is never trimmed.
                    StreamReader streamReader = new StreamReader( Interaction);
                    string fileContents = streamReader.ReadToEnd();
                    streamReader.Close();

                    if( this.mParseValues())
                    {
                        scalarResult = Utils.GetParsedValue( fileContents, this.ParseCharacters, index, this.Interaction);
                    }
                    else
                    {
                        scalarResult = fileContents;
                    }

                    // Special handling in base method, prevent adapting to Double
                    trimResult = false;
                    break;

                case Basics.InteractionType.MathExpression:
                    string mathResult = this.MathModel.Execute( this.Interaction, Singletons.Evaluator);
                    // The library result must evaluate to a number. It is then written in the
                    // invariant culture, so the decimal separator is a dot, as instruments give it.
                    double num = Singletons.Evaluator.Evaluate( mathResult);

                    // For example, 0.5 becomes "0.5" even where the current culture uses a comma.
                    scalarResult = num.ToString( CultureInfo.InvariantCulture);
                    break;

                case Basics.InteractionType.ReadVariable:
                case Basics.InteractionType.Literal:
                    // Both kinds return the Interaction text after the getter's variable
                    // substitution, and the result is then trimmed below.
                    scalarResult = this.Interaction;
                    break;

                case Basics.InteractionType.TextExpression:
                    // The quoting changes the stored mInteraction, so it is put back after use.
                    string interaction = this.mInteraction;
                    // Quoting acts on the raw stored text before the getter substitutes variables,
                    // and is skipped when StringModel is null.
                    this.mWrapInteractionVariableClausesInDoubleQuotes();
                    scalarResult = this.StringModel.Execute( this.Interaction, Singletons.Evaluator);
                    this.mInteraction = interaction;
                    scalarResult = this.StringModel.RemoveOperators( scalarResult);

                    if( this.mParseValues())
                    {
                        if( this.mUseAllParsedValues)
                        {
                            stringArrayResult = Utils.GetAllParsedValues( scalarResult, this.ParseCharacters);
                            debugRunMessage = @"wrote ";
                            switch( stringArrayResult.Length)
                            {
                                case 0:
                                    debugRunMessage += @"no values";
                                    break;
                                case 1:
                                    debugRunMessage += stringArrayResult[0];
                                    break;
                                case 2:
                                    debugRunMessage += stringArrayResult[0] + " | " + stringArrayResult[1];
                                    break;
                                default :
                                    debugRunMessage += stringArrayResult[0] + " | ... | " + 
                                        stringArrayResult[stringArrayResult.Length-1] + " (" +
                                        stringArrayResult.Length + " values)";
                                    break;
                            }
                        }
                        else
                        {
                            // Splits like an instrument reply, but passes "Text" as the last
                            // argument instead of the command.
                            scalarResult = Utils.GetParsedValue( scalarResult, this.ParseCharacters, index, "Text");
                        }
                    }
                    // Special handling in base method, prevent adapting to Double
                    trimResult = false;
                    break;

                default:
                    throw new ArgumentException( "Unhandled InteractionType: " + type);
            }

            // Strip the leading plus sign, if present, and the white space
            if( trimResult)
            {
                // Trim removes surrounding whitespace first, then TrimStart removes every leading
                // '+', so "  ++5 " becomes "5".
                scalarResult = scalarResult.Trim().TrimStart( '+');
            }

            // A message set by a branch is kept; otherwise it reports the final scalar, for
            // example "wrote 3.0".
            if( string.IsNullOrEmpty( debugRunMessage))
            {
                debugRunMessage = "wrote " + scalarResult;
            }
        }

        private bool mParseValues()
        {
            return !string.IsNullOrEmpty( this.ParseCharacters);
        }

        /// <summary>
        /// Changes mInteraction in place; the TextExpression branch saves and restores that field
        /// around this call.
        /// </summary>
        private void mWrapInteractionVariableClausesInDoubleQuotes()
        {
            if( this.StringModel == null)
            {
                return;
            }
            this.mInteraction = this.StringModel.SurroundVariableClausesInDoubleQuotes( this.mInteraction);
        }
    }
}
