/*
 * Stores the value produced by the use-value base step into a named variable, with VariableType
 * choosing the store. Text goes to the configuration variables, and Boolean and Integer go to the
 * settings. Every other type must parse as a number and goes to the evaluator. Only the textValue
 * argument is read, and the return value is an empty string.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.AppUtils;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.GeneratedAppCore;
using System.Windows.Forms;
using System.Xml.XPath;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    using static Keysight.N5467X.FrameworkApi.Framework.Api;
    [Obfuscation(Exclude = true)]
    public class UdaSetVariableStep : UdaUseValueStep, IUdaSetVariableStep
    {
        public const string PropertyViolationAction = "ViolationAction";

        private GeneratedAppCore.VariableType mVariableType;

        public UdaSetVariableStep()
        {
        }

        public UdaSetVariableStep(IXPathNavigable xmlImplementation)
        {
            if( xmlImplementation == null)
            {
                throw new ArgumentException( "While restoring a UdaSetVariableStep, encountered a null xmlImplementation.");
            }
            N5467X.GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation( this, xmlImplementation);
        }

        public string VariableName
        {
            get; set;
        }

        public bool ValueIsNumeric
        {
            get; set;
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and throws on a name that is not a VariableType
        /// member; the getter returns the member name.
        /// </summary>
        public string VariableType
        {
            get
            {
                return this.mVariableType.ToString();
            }
            set
            {
                this.mVariableType = (GeneratedAppCore.VariableType)Enum.Parse( typeof(GeneratedAppCore.VariableType), value);
            }
        }

        public override string DoExecute(string unused, string textValue, double[] unused2,
            string[] unused3)
        {
            if( this.mVariableType == GeneratedAppCore.VariableType.Text)
            {
                // Empty or null text is stored as the literal "(no value)" rather than left empty.
                if( string.IsNullOrEmpty( textValue))
                {
                    textValue = @"(no value)";
                }
                Singletons.Config.SetVariable( this.VariableName, textValue);
            }
            else if (mVariableType == GeneratedAppCore.VariableType.Boolean || mVariableType == GeneratedAppCore.VariableType.Integer)
            {
                // Boolean and integer values are stored as the text received, with no parsing or
                // check here.
                Singletons.Settings.SetSetting(VariableName, textValue);
            }
            else
            {
                try
                {
                    // After a successful parse only NaN is rejected; text such as "Infinity"
                    // parses and is stored.
                    double doubleValue = double.Parse( textValue, CultureInfo.InvariantCulture);
                    if( double.IsNaN( doubleValue))
                    {
                        throw new FormatException();
                    }
                }
                catch( FormatException ex)
                {
                    // The message shows the variable name after TrimStart with the reserved
                    // prefix, and the original FormatException is kept as the inner exception.
                    var trimmed = StaticMethods.TrimStart(this.VariableName, "RESERVED_UDA_NUM_");
                    var msg = "Cannot set internal variable '" + trimmed + "' to non-numeric value '" +
                        textValue + "'";
                    throw new FormatException( msg, ex);
                }
                // This parses again with the invariant culture, the same as the check above, so the
                // two agree; instrument replies and math results use a dot.
                Singletons.Evaluator.SetVar( this.VariableName, Convert.ToDouble( textValue, CultureInfo.InvariantCulture));
            }

            // The effect of this step is the stored variable; callers always get an empty string.
            return string.Empty;
        }
    }
}
