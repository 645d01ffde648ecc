/*
 * xUnit tests for the adapter's value steps (set variable, write file, final result, report). Each
 * test primes simulated instruments with Output, builds a step from XML through the base class,
 * runs it, then checks the shared stores (Config variables, Settings, Evaluator variables), the
 * files written or FW.Run.Results. The base constructor gives every test a fresh folder and an
 * empty result list, but the three variable stores are singletons that are not reset between
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class ValueStepTests : HostTest
    {
        /// <summary>
        /// Concatenates the elements in a fixed order and inserts the text unescaped, so the text
        /// must already be valid XML content. It returns the performed step so callers can read
        /// Interaction after variables have been substituted.
        /// </summary>
        static UdaSetVariableStep Set(string type, string interaction, string variableType, string name, string extra = "")
        {
            var step = Step<UdaSetVariableStep>("<InteractionType>" + type + "</InteractionType><Interaction>" + interaction + "</Interaction><VariableType>" +
                variableType + "</VariableType><VariableName>" + name + "</VariableName>" + extra);
            step.PerformStep();
            return step;
        }

        /// <summary>
        /// Runs against the RealSicl of the T5Data connection whatever the interaction type, with a
        /// 2000 ms timeout, and returns the step's summary text.
        /// </summary>
        static string Write(string type, string interaction, string mode, string path, string extra = "")
        {
            return Step<UdaWriteFileStep>("<InteractionType>" + type + "</InteractionType><Interaction>" + interaction + "</Interaction><WriteMode>" +
                mode + "</WriteMode><OutputFullPath>" + path + "</OutputFullPath><TimeoutInMilliseconds>2000</TimeoutInMilliseconds>" + extra)
                .Execute(Api.Singletons.IoManager.GetConnection("T5Data").RealSicl);
        }

        [Fact]
        public void SetVariableStoresParsedInstrumentAnswer()
        {
            var io = FW.IO.GetConnection("T5Value");
            io.Output(":TIMebase:SCALe 1, +2.5E-3 ,3");
            // Splitting on commas and taking the second field gives " +2.5E-3 ". Under de-DE the
            // comma is the decimal separator, so this value only comes out as 0.0025 if parsing
            // ignores the thread culture. The variable type is String, yet the value lands in the
            // Evaluator as a number.
            InCulture("de-DE", () => Set("ScopeResource", ":TIMebase:SCALe?", "String", "t5scale", "<Target>T5Value</Target><ParseCharacters>,</ParseCharacters>" +
                "<IndexToUseOneBased>2</IndexToUseOneBased><TimeoutInMilliseconds>2500</TimeoutInMilliseconds>"));
            Assert.Equal(2.5E-3, Evaluator.Instance.GetVar("t5scale"));
            Assert.Equal(10000, io.Timeout);
        }

        [Fact]
        public void SetVariableTakesEachSourceIntoItsStore()
        {
            Config.GetInstance().SetVariable("t5c", "X");
            Settings.GetInstance().SetSetting("t5s", "12");
            Evaluator.Instance.SetVar("t5x", 4);
            // "a; b ;c" split on ';' at index 2 gives " b ", which is stored trimmed as "b".
            Set("FileResource", PathOf("v.txt", "a; b ;c"), "Text", "t5file", "<ParseCharacters>;</ParseCharacters><IndexToUseOneBased>2</IndexToUseOneBased>");
            // t5x is 4, so the expression evaluates to 8. The Setting type ends up in the
            // Evaluator, not in Settings.
            Set("MathExpression", "%EV:t5x% * 2", "Setting", "t5math");
            Set("Literal", " True ", "Boolean", "t5bool");
            Set("ReadVariable", "%STG:t5s%", "Integer", "t5int");
            // %CFG:t5c% is replaced with X before evaluation, so Interaction reads "ab" + X and
            // the stored result is abX.
            Assert.Equal("\"ab\" + X", Set("TextExpression", "\"ab\" + %CFG:t5c%", "Text", "t5text").Interaction);
            // An empty literal is stored as the text "(no value)".
            Set("Literal", "", "Text", "t5empty");
            Assert.Equal("b", Config.GetInstance().GetVariable("t5file"));
            Assert.Equal(8, Evaluator.Instance.GetVar("t5math"));
            Assert.Equal("True", Settings.GetInstance().GetSetting("t5bool"));
            Assert.Equal("12", Settings.GetInstance().GetSetting("t5int"));
            Assert.Equal("abX", Config.GetInstance().GetVariable("t5text"));
            Assert.Equal("(no value)", Config.GetInstance().GetVariable("t5empty"));
        }

        [Fact]
        public void SetVariableRejectsNonNumericValue()
        {
            // The message names the variable without its RESERVED_UDA_NUM_ prefix. NaN is refused
            // even for a String variable, and neither failed set leaves a variable behind.
            var x = Assert.Throws<FormatException>(() => Set("Literal", "abc", "PersistentSetting", "RESERVED_UDA_NUM_t5n"));
            Assert.Equal("Cannot set internal variable 't5n' to non-numeric value 'abc'", x.Message);
            Assert.Throws<FormatException>(() => Set("Literal", "NaN", "String", "t5n"));
            Assert.False(Evaluator.Instance.IsVarDefined("RESERVED_UDA_NUM_t5n") || Evaluator.Instance.IsVarDefined("t5n"));
        }

        [Fact]
        public void WriteFileWritesMeasurementDataAndParsedFields()
        {
            var io = FW.IO.GetConnection("T5Data");
            io.Output(":MEASure:VAVerage:DATA 1.5,2,3");
            io.Output(":SYSTem:LIST a,b,c");
            // The new directory is not created by the test, so the step must create it itself.
            string data = Path.Combine(Folder, "new/data.txt"), list = PathOf("list.txt");
            // The summary shows the first value, an ellipsis, the last value and the count; the
            // file gets one value per line.
            Assert.Equal("wrote 1.5,...,3 (3 values)", Write("AppResource", ":MEASure:VAVerage:DATA?", "Write", data));
            Assert.Equal(new[] { "1.5", "2", "3" }, File.ReadAllLines(data));
            // With UseAllParsedValues the summary joins the parsed fields with " | ".
            Assert.Equal("wrote a | ... | c (3 values)", Write("ScopeResource", ":SYSTem:LIST?", "Write", list,
                "<ParseCharacters>,</ParseCharacters><UseAllParsedValues>True</UseAllParsedValues>"));
            Assert.Equal(new[] { "a", "b", "c" }, File.ReadAllLines(list));
        }

        [Fact]
        public void WriteFileModesAndPathRule()
        {
            string path = PathOf("out.txt", "old");
            // Write replaces the old content outright, with no line break.
            Write("Literal", "7", "Write", path);
            Assert.Equal("7", File.ReadAllText(path));
            Write("Literal", "8", "WriteWithLineDelimiter", path);
            Write("Literal", "9", "WriteWithLineDelimiter", path);
            Write("Literal", "0", "Append", path);
            // The lines come out as 7, 8, 90. Line-delimited mode adds a break before its value,
            // while Append adds the value directly, so 0 joins the 9.
            Assert.Equal(new[] { "7", "8", "90" }, File.ReadAllLines(path));
            var x = Assert.Throws<ArgumentException>(() => Write("Literal", "1", "Write", "bare.txt"));
            Assert.Contains("at least one directory", x.Message);
        }

        [Fact]
        public void FinalResultChecksLimitsAndReportsImage()
        {
            Evaluator.Instance.SetVar("t5f", 7);
            string image = PathOf("shot.png", "png");
            Settings.GetInstance().SetSetting("t5img", image);
            const string limits = "<Limits><Type>Inband</Type><Min>1</Min><Max>3</Max></Limits><Label>Vpp</Label>";
            // 7 / 3 rounds to 2.33 at precision 2, which is inside the band 1 to 3, so this result
            // passes. The image path comes from the setting.
            Step<UdaFinalResultStep>(limits + "<ReportValue>%EV:t5f% / 3</ReportValue><Precision>2</Precision><ImageFullPath>%STG:t5img%</ImageFullPath>").PerformStep();
            // ReportText takes precedence over ReportValue, so the value is 5, which is outside
            // the band and fails.
            Step<UdaFinalResultStep>(limits + "<ReportText>5</ReportText><ReportValue>2</ReportValue>").PerformStep();
            Assert.Equal(new bool?[] { true, false }, FW.Run.Results.Select(r => r.Passed));
            Assert.Equal(new[] { "2.33", "5" }, FW.Run.Results.Select(r => r.Value));
            Assert.Equal("1 <= Value <= 3", FW.Run.Results[0].Limits);
            Assert.Equal(image, FW.Run.Results[0].ImagePath);
        }

        [Fact]
        public void FinalResultNonNumericGivesHint()
        {
            // Throws<Exception> matches only the exact base type. The step wraps the parse failure
            // as the inner exception and records no result.
            var x = Assert.Throws<Exception>(() => Step<UdaFinalResultStep>("<Label>L</Label><ReportText>abc</ReportText>").PerformStep());
            Assert.StartsWith("Error processing final result vaue: abc", x.Message);
            Assert.NotNull(x.InnerException);
            Assert.Empty(FW.Run.Results);
        }

        [Fact]
        public void ReportTextParsesVariablesAndValueUsesPrecision()
        {
            Config.GetInstance().SetVariable("t5r", "x,y");
            Settings.GetInstance().SetSetting("t5rs", "z");
            Evaluator.Instance.SetVar("t5rv", 2);
            Step<UdaReportStep>("<Label>T</Label><ReportText>%CFG:t5r% + \"-\" + %STG:t5rs%</ReportText><ParseCharacters>,</ParseCharacters><IndexToUseOneBased>2</IndexToUseOneBased>").PerformStep();
            Step<UdaReportStep>("<Label>V</Label><ReportValue>%EV:t5rv% / 3</ReportValue><Precision>2</Precision>").PerformStep();
            Step<UdaReportStep>("<Label>S</Label><ReportValue>12345</ReportValue><FormatNumericResult>True</FormatNumericResult><Precision>3</Precision>").PerformStep();
            // The comma parse takes y from "x,y", giving "y-z". 2 / 3 at precision 2 is 0.67. With
            // FormatNumericResult, 12345 at precision 3 becomes 1.23E+4.
            Assert.Equal(new[] { "y-z", "0.67", "1.23E+4" }, FW.Run.Results.Select(r => r.Value));
        }
    }
}
