// Part of the stand-in for the test-app framework host: test steps, step containers and compliance limits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps.Objects;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;

namespace Keysight.DigitalTestApps.Framework.TestSteps.Steps
{
    public abstract class TestStep
    {
        /// <summary>The step namespace of the MakeStepFromXml call in progress, for containers that make their substeps.</summary>
        [ThreadStatic] static string sStepNamespace;

        public string StepDescriptor { get; set; }
        public Evaluator Eval { get { return Evaluator.Instance; } }

        public abstract bool ImplementPerformStep();

        public bool PerformStep() { return ImplementPerformStep(); }

        /// <summary>Makes stepNamespace.scriptTypeId from any loaded assembly, else this assembly's step type of that name,
        /// through its (IXPathNavigable) constructor.</summary>
        public static TestStep MakeStepFromXml(string scriptTypeId, IXPathNavigable xmlImplementation, string stepNamespace)
        {
            string fullName = string.IsNullOrEmpty(stepNamespace) ? scriptTypeId : stepNamespace + "." + scriptTypeId;
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                ?? typeof(TestStep).Assembly.GetTypes().FirstOrDefault(t => t.Name == scriptTypeId && typeof(TestStep).IsAssignableFrom(t));
            var constructor = type == null || type.IsAbstract || !typeof(TestStep).IsAssignableFrom(type) ? null : type.GetConstructor(new[] { typeof(IXPathNavigable) });
            if (constructor == null) throw new ArgumentException("Unknown step type: \"" + scriptTypeId + "\"");
            string saved = sStepNamespace;
            sStepNamespace = stepNamespace;
            try
            {
                return (TestStep)constructor.Invoke(new object[] { xmlImplementation });
            }
            catch (TargetInvocationException x)
            {
                ExceptionDispatchInfo.Capture(x.InnerException).Throw();
                throw;
            }
            finally
            {
                sStepNamespace = saved;
            }
        }

        internal static string CurrentStepNamespace { get { return sStepNamespace; } }
    }

    /// <summary>The framework's container for run.xml: each child &lt;Step xsi:type="…"&gt; becomes a substep.</summary>
    public class StepSequence : TestStepContainer
    {
        const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public StepSequence(IXPathNavigable xmlImplementation)
        {
            string stepNamespace = CurrentStepNamespace;
            foreach (XPathNavigator child in xmlImplementation.CreateNavigator().SelectChildren(XPathNodeType.Element))
                if (child.LocalName == "Step") Substeps.Add(MakeStepFromXml(child.GetAttribute("type", Xsi), child.Clone(), stepNamespace));
        }
    }

    public abstract class CommandStep : TestStep
    {
        public bool IgnoreError { get; set; }
        public bool ClearErrors { get; set; }
        public bool DoOpc { get; set; }
        public string Device { get; set; }
        public string ScpiSet { get; set; }
        public long Timeout { get; set; }

        /// <summary>Sends the (variable-substituted) command, or queries and logs the answer; a preset with special handling reconnects.</summary>
        public void SendCommand(Sicl io, string stepDescriptor, bool doSpecialPresetHandling)
        {
            string command = Eval.SubstituteVars(stepDescriptor).Trim();
            if (Timeout > 0) io.Timeout = Timeout;
            if (command.Contains("?"))
                UserMsg.WriteToLog(command + " -> " + io.Query(command));
            else
            {
                if (ClearErrors) io.Output("*CLS");
                if (IgnoreError) io.Output(command);
                else io.CheckOutput(command);
                if (doSpecialPresetHandling && (string.Equals(command, "*RST", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(command.TrimStart(':'), "SYSTem:PRESet", StringComparison.OrdinalIgnoreCase)))
                {
                    io.Disconnect();
                    io.Connect();
                }
            }
            if (DoOpc) io.Query("*OPC?");
        }
    }

    public class SleepStep : TestStep
    {
        public string Duration { get; set; }

        /// <summary>Sleeps for the evaluated StepDescriptor in milliseconds.</summary>
        public override bool ImplementPerformStep()
        {
            FW.Run.Sleep((int)Eval.Evaluate(StepDescriptor));
            return true;
        }
    }

    public class ComplianceLimits
    {
        public enum LimitsType { HighLimit, NeitherLimit, LowLimit, EqualLimit, EitherLimit, Inband, Outband }

        public LimitsType Type { get; set; }
        public string Max { get; set; }
        public string Min { get; set; }
        public int PrecisionLevel { get; set; }

        /// <summary>Min and Max are expressions; margin is the distance to the nearest limit (left alone for NeitherLimit).</summary>
        public bool Evaluate(Evaluator eval, double value, ref double margin)
        {
            if (Type == LimitsType.NeitherLimit) return true;
            double min = Type == LimitsType.HighLimit ? double.NaN : eval.Evaluate(Min);
            double max = Type == LimitsType.LowLimit || Type == LimitsType.EqualLimit ? double.NaN : eval.Evaluate(Max);
            margin = new[] { min, max }.Where(l => !double.IsNaN(l)).Min(l => Math.Abs(value - l));
            switch (Type)
            {
                case LimitsType.HighLimit: return value <= max;
                case LimitsType.LowLimit: return value >= min;
                case LimitsType.Inband: return min <= value && value <= max;
                case LimitsType.Outband: return value < min || value > max;
                case LimitsType.EqualLimit: return value == min;
                default: return value == min || value == max;
            }
        }

        public static string MakeLimitSummary(ComplianceLimits.LimitsType type, string min, string max)
        {
            switch (type)
            {
                case LimitsType.HighLimit: return "Value <= " + max;
                case LimitsType.LowLimit: return "Value >= " + min;
                case LimitsType.Inband: return min + " <= Value <= " + max;
                case LimitsType.Outband: return "Value < " + min + " or Value > " + max;
                case LimitsType.EqualLimit: return "Value = " + min;
                case LimitsType.EitherLimit: return "Value = " + min + " or Value = " + max;
                default: return "No limits";
            }
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.TestSteps.Objects
{
    public abstract class TestStepContainer : TestStep
    {
        protected readonly List<TestStep> Substeps = new List<TestStep>();
        int mNext;

        public void ResetStep() { mNext = 0; }

        public virtual void ComputeSubsteps() { }

        public TestStep GetNextSubstep(ref bool isFirstSubstep)
        {
            isFirstSubstep = mNext == 0;
            return mNext < Substeps.Count ? Substeps[mNext++] : null;
        }

        /// <summary>Performs every substep, depth first.</summary>
        public override bool ImplementPerformStep()
        {
            ResetStep();
            ComputeSubsteps();
            bool first = false;
            for (var step = GetNextSubstep(ref first); step != null; step = GetNextSubstep(ref first)) step.PerformStep();
            return true;
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.TestSteps
{
    public class CmdFileStep : TestStep
    {
        public string Device { get; set; }
        public string ScpiSet { get; set; }
        public long Timeout { get; set; }

        /// <summary>Sends each line of the file at StepDescriptor (blank, "#" and "//" lines skipped) on the connection named Device
        /// (empty: the scope); a query's answer is logged.</summary>
        public override bool ImplementPerformStep()
        {
            var io = string.IsNullOrEmpty(Device) ? FW.IO.Scope : FW.IO.GetConnection(Device);
            long timeout = io.Timeout;
            if (Timeout > 0) io.Timeout = Timeout;
            try
            {
                foreach (string line in File.ReadAllLines(StepDescriptor).Select(l => l.Trim()))
                    if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal) || line.StartsWith("//", StringComparison.Ordinal)) continue;
                    else if (line.Contains("?")) UserMsg.WriteToLog(line + " -> " + io.Query(line));
                    else io.Output(line);
            }
            finally
            {
                io.Timeout = timeout;
            }
            return true;
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.Utility
{
    public class ReportMeasStep : TestStep
    {
        public string ActualDescriptor { get; set; }
        public string ActualValue { get; set; }
        public string ActualText { get; set; }
        public bool FormatNumericUsingSciNotation { get; set; }
        public bool NeedImage { get; set; }
        public string ImageSizeParameter { get; set; }
        public string PrecisionLevel { get; set; }
        public string Units { get; set; }
        public string ExistingFullPath;

        /// <summary>Reports ActualText when set, else the evaluated and formatted ActualValue.</summary>
        public override bool ImplementPerformStep()
        {
            string value = string.IsNullOrEmpty(ActualText) ? Format(Eval, Eval.Evaluate(ActualValue), PrecisionLevel, FormatNumericUsingSciNotation) : ActualText;
            FW.Run.Add(new FW.Run.Result { Descriptor = ActualDescriptor, Value = value, Units = Units, ImagePath = ExistingFullPath });
            return true;
        }

        public void ReportImageFile(string fullPath, string descriptor)
        {
            if (!File.Exists(fullPath)) throw new FileNotFoundException("No image file " + fullPath, fullPath);
            FW.Run.Add(new FW.Run.Result { Descriptor = descriptor, ImagePath = fullPath });
        }

        /// <summary>Scientific notation with precision significant figures (default 3), else rounded to precision decimal places.</summary>
        protected static string Format(TestSteps.Evaluator eval, double value, string precision, bool scientific)
        {
            int places = string.IsNullOrEmpty(precision) ? -1 : (int)eval.Evaluate(precision);
            if (scientific) return Utils.FormatSci(value, places < 0 ? 3 : places);
            return (places < 0 ? value : Utils.RoundToDouble(value, places)).ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.TestSteps.Utilities
{
    public class ComplianceStep : Utility.ReportMeasStep
    {
        public ComplianceLimits PassLimits { get; set; }

        /// <summary>Evaluates ActualValue, checks it against PassLimits (none: it passes) and reports it.</summary>
        public override bool ImplementPerformStep()
        {
            var limits = PassLimits ?? new ComplianceLimits { Type = ComplianceLimits.LimitsType.NeitherLimit };
            double value = Eval.Evaluate(ActualValue), margin = 0;
            string precision = string.IsNullOrEmpty(PrecisionLevel) && limits.PrecisionLevel > 0 ? limits.PrecisionLevel.ToString(CultureInfo.InvariantCulture) : PrecisionLevel;
            bool passed = limits.Evaluate(Eval, value, ref margin);
            FW.Run.Add(new FW.Run.Result
            {
                Descriptor = ActualDescriptor, Value = Format(Eval, value, precision, FormatNumericUsingSciNotation), Units = Units,
                Limits = ComplianceLimits.MakeLimitSummary(limits.Type, limits.Min, limits.Max), Passed = passed, ImagePath = ExistingFullPath
            });
            return true;
        }
    }
}
