/*
 * Produces a step's final compliance result. It takes the report text, or the report value when
 * the text is empty, and runs it through the math library. It optionally attaches an image, then
 * checks that the result evaluates before handing off to the compliance step's own processing.
 * Most properties are string views over base-class members, which the XML constructor fills
 * through SetPropertiesFromXmlImplementation. The boolean ones go through bool.Parse, so they
 * accept true or false text in any letter case and throw on any other text.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.DigitalTestApps.Framework.TestSteps.Utilities;
using Keysight.DigitalTestApps.Framework.Utility;
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.N5467X.GeneratedAppCore;
using System.Xml.XPath;
using System.Windows.Forms;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    using static Keysight.N5467X.FrameworkApi.Framework.Api;
    [Obfuscation(Exclude = true)]
    public class UdaFinalResultStep : ComplianceStep, IUdaFinalResultStep
    {
        public UdaFinalResultStep()
        {
        }

        /// <summary>
        /// Rebuilds a step from XML; a null argument raises ArgumentException before any property
        /// is set.
        /// </summary>
        public UdaFinalResultStep(IXPathNavigable xmlImplementation)
        {
            if( xmlImplementation == null)
            {
                throw new ArgumentException( "While restoring a UdaFinalResultStep, encountered a null xmlImplementation.");
            }
            N5467X.GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation( this, xmlImplementation);
        }

        /// <summary>
        /// Reads and writes the inherited PassLimits directly, so there is no separate copy of the
        /// limits in this class.
        /// </summary>
        public ComplianceLimits Limits
        {
            get
            {
                return this.PassLimits;
            }
            set
            {
                this.PassLimits = value;
            }
        }

        public string Label
        {
            get
            {
                return base.ActualDescriptor;
            }
            set
            {
                base.ActualDescriptor = value;
            }
        }

        public string ReportText
        {
            get; set;
        }

        public string ReportValue
        {
            get; set;
        }

        /// <summary>
        /// Exposes FormatNumericUsingSciNotation as text: the getter returns "True" or "False", and
        /// the setter throws on null or on text bool.Parse rejects.
        /// </summary>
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
            get; set;
        }

        public string ImageSizeParm
        {
            get
            {
                return base.ImageSizeParameter;
            }
            set
            {
                base.ImageSizeParameter = value;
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
            // The report text wins whenever it is non-empty; for example ReportText "" and
            // ReportValue "x*2" gives ActualValue "x*2" before the math library runs.
            this.ActualValue = (string.IsNullOrEmpty( this.ReportText)) ? this.ReportValue : this.ReportText;

            // The math library rewrites ActualValue using the evaluator's variables; both the
            // evaluation check below and the base step see this rewritten text.
            this.ActualValue = MainModel.MathLibraryExecutor.Execute( this.ActualValue, Singletons.Evaluator);
            if( !string.IsNullOrEmpty( this.ImageFullPath))
            {
                string fullPath = Singletons.Evaluator.SubstituteVars( this.ImageFullPath);
                const string PropertyToUse = "ExistingFullPath";
                // With default binding, GetField looks only for a public field named
                // ExistingFullPath on ComplianceStep. When none is found, the image is reported
                // directly and NeedImage is cleared; otherwise the path is assigned to that
                // member.
                FieldInfo fieldInfo = typeof(ComplianceStep).GetField( PropertyToUse);
                if( fieldInfo == null)
                {
                    this.NeedImage = false;
                    base.ReportImageFile( fullPath, base.ActualDescriptor);
                }
                else
                {
                    new ExistingFullPathPropertySetter().Execute( this, fullPath);
                }
            }
            // Evaluate is called only as a check and its result is discarded. Any failure is
            // rethrown as a plain Exception whose message lists likely causes and whose inner
            // exception is the original.
            try
            {
                Singletons.Evaluator.Evaluate( this.ActualValue);
            }
            catch( Exception ex)
            {
                string reportedError = "Error processing final result vaue: " + this.ActualValue +
                    "\n\nPossible causes:\n" +
                    "- The expression contains non-existent or uninitialized variables\n" +
                    "- The expression evaluates to a non-numeric value\n";
                throw new Exception( reportedError, ex);
            }
            // Reached only when the evaluation check succeeded, so the base step processes a value
            // the evaluator accepts.
            return base.ImplementPerformStep();
        }

        /// <summary>
        /// Holds the only direct reference to ExistingFullPath in this class and is created only on
        /// the branch where the reflection lookup found it.
        /// </summary>
        private class ExistingFullPathPropertySetter
        {
            internal void Execute( ComplianceStep step, string fullPath)
            {
                step.ExistingFullPath = fullPath;
            }
        }
    }
}
