/*
 * Computes a reported measurement from either a text expression or a math expression, then defers
 * to the report-measurement base step. An empty ReportValue selects the text path: variable
 * clauses are quoted, variables substituted, the string library run and operators removed, with
 * optional parsing of one field. Otherwise the math library evaluates ReportValue. Whether
 * Precision is empty decides if the result goes to ActualText or ActualValue. An optional image
 * path is attached after that.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.AppUtils;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.DigitalTestApps.Framework.TestSteps.Utilities;
using Keysight.DigitalTestApps.Framework.Utility;
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    using static Keysight.N5467X.FrameworkApi.Framework.Api;
    [Obfuscation(Exclude = true)]
    public class UdaReportStep : ReportMeasStep, IUdaReportStep
    {
        /// <summary>
        /// Taken from MainModel at the start of each performed step and used only within it.
        /// </summary>
        private IMathModel mMathModel;
        private IStringModel mStringModel;

        public UdaReportStep()
        {
        }

        public UdaReportStep(IXPathNavigable xmlImplementation)
        {
            if( xmlImplementation == null)
            {
                throw new ArgumentException( "While restoring a UdaReportStep, encountered a null xmlImplementation.");
            }
            N5467X.GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation( this, xmlImplementation);
        }

        public string Label
        {
            get
            {
                return this.ActualDescriptor;
            }
            set
            {
                this.ActualDescriptor = value;
            }
        }

        public string ReportText
        {
            get; set;
        }

        public string ParseCharacters
        {
            get; set;
        }

        public string IndexToUseOneBased
        {
            get; set;
        }

        public string ReportValue
        {
            get; set;
        }

        public string FormatNumericResult
        {
            get
            {
                return this.FormatNumericUsingSciNotation.ToString();
            }
            set
            {
                this.FormatNumericUsingSciNotation = bool.Parse( value);
            }
        }

        public string Precision
        {
            get
            {
                return this.PrecisionLevel;
            }
            set
            {
                this.PrecisionLevel = value;
            }
        }

        public string IncludeImage
        {
            get
            {
                return this.NeedImage.ToString();
            }
            set
            {
                this.NeedImage = bool.Parse( value);
            }
        }

        public string ImageFullPath
        {
            get;set;
        }

        public string ImageSizeParm
        {
            get
            {
                return this.ImageSizeParameter;
            }
            set
            {
                this.ImageSizeParameter = value;
            }
        }

        public string UnitsText
        {
            get
            {
                return this.Units;
            }
            set
            {
                this.Units = value;
            }
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            this.mMathModel = MainModel.MathLibraryExecutor;
            this.mStringModel = MainModel.StringLibraryExecutor;

            string reportedValue;
            if( string.IsNullOrEmpty( this.ReportValue))
            {
                // The text path runs in a fixed order: quote variable clauses, substitute
                // variables, execute the string library, remove operators. Because substitution
                // comes after quoting, it acts on the quoted text.
                reportedValue = this.mStringModel.SurroundVariableClausesInDoubleQuotes( this.ReportText);
                reportedValue = Singletons.Evaluator.SubstituteVars( reportedValue);
                reportedValue = this.mStringModel.Execute( reportedValue, Singletons.Evaluator);
                reportedValue = this.mStringModel.RemoveOperators( reportedValue);

                if( this.mParseValues())
                {
                    // IndexToUseOneBased is one-based text, so "2" selects index 1; null or
                    // non-numeric text makes int.Parse throw. It is read only when ParseCharacters
                    // is non-empty.
                    int index = int.Parse( this.IndexToUseOneBased) - 1;
                    reportedValue = GeneratedAppCore.Utils.GetParsedValue( reportedValue, this.ParseCharacters, index, "Text");
                }
            }
            else
            {
                reportedValue = this.mMathModel.Execute( this.ReportValue, Singletons.Evaluator);
            }

            // An empty Precision reports the result as text; any other Precision stores it as
            // ActualValue instead.
            if( string.IsNullOrEmpty( this.Precision))
            {
                base.ActualText = reportedValue;
            }
            else
            {
                this.ActualValue = reportedValue;
            }

            if( !string.IsNullOrEmpty( this.ImageFullPath))
            {
                string fullPath = Singletons.Evaluator.SubstituteVars( this.ImageFullPath);
                // GetField finds only a public field named ExistingFullPath on ReportMeasStep.
                // Without one, the image is reported directly and NeedImage is cleared; with one,
                // the path is assigned through the nested setter.
                FieldInfo fieldInfo = typeof(ReportMeasStep).GetField( "ExistingFullPath");
                if( fieldInfo == null)
                {
                    this.NeedImage = false;
                    base.ReportImageFile( fullPath, this.ActualDescriptor);
                }
                else
                {
                    new ExistingFullPathPropertySetter().Execute( this, fullPath);
                }
            }
            // Runs after the text or value and the image are set, so the base step sees them.
            return base.ImplementPerformStep();
        }

        /// <summary>
        /// Parsing is on whenever ParseCharacters is non-empty; null or "" turns it off.
        /// </summary>
        private bool mParseValues()
        {
            return !string.IsNullOrEmpty( this.ParseCharacters);
        }

        /// <summary>
        /// Keeps the direct ExistingFullPath reference in its own class, which is created only
        /// after the reflection lookup succeeds.
        /// </summary>
        private class ExistingFullPathPropertySetter
        {
            internal void Execute( ReportMeasStep step, string fullPath)
            {
                step.ExistingFullPath = fullPath;
            }
        }
    }
}
