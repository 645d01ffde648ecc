/*
 * Exposes a framework ComplianceLimits object through IFwComplianceLimits. Max, Min and
 * PrecisionLevel pass straight through. Type is converted between the two enum types by
 * EnumConverters on every get and set, so nothing is cached here.
 */
using System;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class ComplianceLimitsAdapter : IFwComplianceLimits
    {

        private readonly ComplianceLimits mFwObject;


        public ComplianceLimitsAdapter(ComplianceLimits fwObject)
        {

            this.mFwObject = fwObject;

        }

        public LimitsType Type
        {
            get
            {
                return EnumConverters.ToUdaType(mFwObject.Type);
            }
            set
            {
                mFwObject.Type = EnumConverters.ToFwType(value);
            }
        }

        public string Max
        {
            get
            {
                return this.mFwObject.Max;
            }
            set
            {
                this.mFwObject.Max = value;
            }
        }

        public string Min
        {
            get
            {
                return this.mFwObject.Min;
            }
            set
            {
                this.mFwObject.Min = value;
            }
        }

        public int PrecisionLevel
        {
            get
            {
                return this.mFwObject.PrecisionLevel;
            }
            set
            {
                this.mFwObject.PrecisionLevel = value;
            }
        }

        /// <summary>
        /// Converts the evaluator with ClassConverters.ToFwType and hands the call to the
        /// framework. Because margin is passed by ref, whatever the framework writes into it
        /// reaches the caller.
        /// </summary>
        public bool Evaluate(IFwEvaluator eval, double value, ref double margin)
        {

            return this.mFwObject.Evaluate(Keysight.N5467X.FwAdapter3.ClassConverters.ToFwType(eval), value, ref margin);

        }
    }
}
