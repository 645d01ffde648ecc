/*
 * Tests the API's static helpers: text trimming, number formatting, limit summaries, message type
 * mapping, logging, tell, post and ask, numeric prompts, expression parsing and CSV formatting.
 * Results are checked either by the return value or by searching the host log for the expected
 * line. Answer answers modal dialogs with a Windows Forms timer that fires every 100 ms while the
 * blocking call runs. Each tick closes a visible form that has no result yet, and data-input
 * dialogs get the next queued string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Classes;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class StaticMethodTests : HostTest
    {
        static IFwStaticMethods Fw { get { return Api.StaticMethods; } }

        /// <summary>Unsuppressed: answers each dialog that opens while run runs; DataInputDlg gets the next datum (none left: Cancel).</summary>
        static void Answer(Action run, DialogResult result, params string[] data)
        {
            // Data is used in order, one item per data-input dialog, so a re-ask after bad input
            // takes the next item.
            var queue = new Queue<string>(data);
            UserMsg.RemoteSuppressAllMessages = false;
            // A Forms timer ticks on the UI message loop, which a modal dialog keeps pumping, so
            // the handler can reach the dialog while run is blocked.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // A result of None marks a form not yet answered. Setting a result closes a
                    // modal form, so each dialog is answered once.
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.DialogResult == DialogResult.None);
                    if (form == null) return;
                    var dlg = form as DataInputDlg;
                    // Dialogs that are not input dialogs, such as error notices, get the given
                    // result.
                    if (dlg == null) form.DialogResult = result;
                    else if (queue.Count == 0) form.DialogResult = DialogResult.Cancel;
                    else
                    {
                        dlg.Data = queue.Dequeue();
                        form.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                // Suppression is switched back on even if run throws.
                try { run(); }
                finally { UserMsg.RemoteSuppressAllMessages = true; }
            }
        }

        [Fact]
        public void TextAndNumberHelpersReachFramework()
        {
            Assert.Equal("def", Fw.TrimStart("abcdef", "abc"));
            Assert.Equal("abc", Fw.TrimEnd("abcdef", "def"));
            Assert.Equal(new[] { "Yes", "No" }, Fw.ParseMessageBoxButtonNames("YesNo"));
            // Three significant digits: 12345 becomes 1.23E+4.
            Assert.Equal("1.23E+4", Fw.FormatSci(12345, 3));
            Assert.Equal(1.24, Fw.RoundToDouble(1.235, 2));
            // The trailing newline adds no empty entry.
            Assert.Equal(new[] { "a", "b" }, Fw.ReadFileIntoList(PathOf("list.txt", "a\nb\n")));
            var expected = new Dictionary<LimitsType, string>
            {
                { LimitsType.HighLimit, "Value <= 2" }, { LimitsType.NeitherLimit, "No limits" }, { LimitsType.LowLimit, "Value >= 1" },
                { LimitsType.EqualLimit, "Value = 1" }, { LimitsType.EitherLimit, "Value = 1 or Value = 2" },
                { LimitsType.Inband, "1 <= Value <= 2" }, { LimitsType.Outband, "Value < 1 or Value > 2" },
            };
            // Looping over every enum value makes the test fail on any limit type without an
            // expected summary, because the dictionary lookup throws. With low 1 and high 2,
            // Inband gives 1 <= Value <= 2.
            foreach (LimitsType t in Enum.GetValues(typeof(LimitsType)))
                Assert.Equal(expected[t], Fw.MakeLimitSummary(t, "1", "2"));
        }

        [Fact]
        public void MessageTypesMapToTextAndIcon()
        {
            var icons = new Dictionary<EMsgType, MessageBoxIcon>
            {
                { EMsgType.Debug, MessageBoxIcon.None }, { EMsgType.Error, MessageBoxIcon.Error }, { EMsgType.Information, MessageBoxIcon.Information },
                { EMsgType.Log, MessageBoxIcon.None }, { EMsgType.Warning, MessageBoxIcon.Warning }, { EMsgType.Event, MessageBoxIcon.None },
            };
            // The string is the enum name. Only Error, Information and Warning map to an icon; the
            // other types get None.
            foreach (EMsgType t in Enum.GetValues(typeof(EMsgType)))
            {
                Assert.Equal(t.ToString(), Fw.MessageTypeToString(t));
                Assert.Equal(icons[t], Fw.MessageTypeToIcon(t));
            }
        }

        [Fact]
        public void MessagesAndAsksReachHost()
        {
            // The log gets each message with a bracketed type prefix, and a caption goes before
            // its message. WriteToLog writes its text with no prefix.
            Fw.LogEvent("t2 launched");
            Fw.Tell(null, "t2 plain", EMsgType.Warning);
            Fw.Tell(null, new TellArgsWrapper { Caption = "Cap", Message = "t2 told", MessageType = EMsgType.Error });
            Fw.Post(new PostArgsWrapper { Summary = "Sum", Message = "t2 posted", PostType = PostType.Connect });
            Fw.WriteToLog("t2 raw line");
            // Ask returns the given suppression response, Retry.
            Assert.Equal(DialogResult.Retry, Fw.Ask(null, new MessageEventArgsWrapper
                { Message = "t2 q", Buttons = MessageBoxButtons.RetryCancel, SuppressionResponse = DialogResult.Retry }));
            var log = Log;
            foreach (var line in new[] { "[Event] t2 launched", "[Warning] t2 plain", "[Error] Cap: t2 told", "[Post Connect] Sum: t2 posted", "t2 raw line" })
                Assert.Contains(line, log);
        }

        [Fact]
        public void AskForNumbersReasksAfterBadInput()
        {
            var args = new AskForDataArgsWrapper { Caption = "Num", Message = "t2 number", InitialData = "1" };
            double d = 0;
            long l = 0;
            // Each prompt gets a bad entry first: x1 is not numeric and 2.5 is not an integer. So
            // each asks twice, and the log holds both answers and the format error.
            Answer(() => d = Fw.AskForDouble(null, args), DialogResult.OK, "x1", "2.5");
            Answer(() => l = Fw.AskForLong(null, args), DialogResult.OK, "2.5", "42");
            Assert.Equal(2.5, d);
            Assert.Equal(42, l);
            var log = Log;
            foreach (var line in new[] { "t2 number -> x1", "Incorrect data format: Please enter a numeric value.", "t2 number -> 2.5",
                "Incorrect data format: Please enter an integer.", "t2 number -> 42" })
                Assert.Contains(line, log);
        }

        [Fact]
        public void ParseWrapsEachNodeKind()
        {
            // The tree splits at the lowest-precedence operator. The root adds -a to a division,
            // whose left child is the multiplication f(...) * c and whose right child is the
            // literal 4.
            var root = Fw.Parse("-a + f(2, [b, 3]) * c / 4", true);
            Assert.IsType<AddSubNodeAdapter>(root);
            Assert.Equal("-a + f(2, [b, 3]) * c / 4", root.ToString());
            Assert.IsType<NegateNodeAdapter>(root[0]);
            Assert.Equal("a", ((IFwSymbolNode)root[0][0]).Symbol);
            Assert.IsType<MulDivNodeAdapter>(root[1]);
            Assert.IsType<LiteralNodeAdapter>(root[1][1]);
            Assert.Equal("f(2, [b, 3]) * c", root[1][0].ToString());
            var fx = Assert.IsAssignableFrom<IFwFxNode>(root[1][0][0]);
            Assert.Equal("f", fx.Name);
            // An unknown function name parses with FxType.Unknown instead of failing.
            Assert.Equal(GeneratedAppCore.FxType.Unknown, fx.Fx);
            Assert.Equal(2, fx.ChildCount);
            Assert.Equal("2", fx[0].ToString());
            var array = Assert.IsType<ArrayNodeAdapter>(fx[1]);
            Assert.Equal(2, array.ChildCount);
            Assert.IsType<SymbolNodeAdapter>(array[0]);
            // An incomplete expression throws FormatException.
            Assert.Throws<FormatException>(() => Fw.Parse("1 +", true));
        }

        [Fact]
        public void FormatCsvJoinsOtherShapesAndEncodes()
        {
            // A 48-byte array. Swapping it for the 47-byte array below gives plain joined output.
            var key = Enumerable.Range(0, 48).Select(i => (byte)(i * 37 + 11)).ToArray();
            // The trailing null is dropped, and a byte array is written as its type name.
            Assert.Equal("a,1", Fw.FormatCsv(new object[] { "a", 1, null }));
            // Plain joining is used whenever the six values differ from the encoding shape: here
            // only five values are given, and the following lines use a non-empty second value, a
            // shorter array, a non-empty fourth value or an empty fifth value.
            Assert.Equal("True,,System.Byte[],,s", Fw.FormatCsv(new object[] { true, "", key, "", "s" }));
            Assert.Equal("True,x,System.Byte[],,s,1", Fw.FormatCsv(new object[] { true, "x", key, "", "s", "1" }));
            Assert.Equal("True,,System.Byte[],,s,1", Fw.FormatCsv(new object[] { true, "", new byte[47], "", "s", "1" }));
            Assert.Equal("True,,System.Byte[],y,s,1", Fw.FormatCsv(new object[] { true, "", key, "y", "s", "1" }));
            Assert.Equal("True,,System.Byte[],,,1", Fw.FormatCsv(new object[] { true, "", key, "", "", "1" }));
            // With that exact shape the output is all digits instead of joined text.
            var coded = Fw.FormatCsv(new object[] { true, "", key, "", "t2 text", "1234567" });
            Assert.Equal(78 + 4 * 16 + 78, coded.Length);
            Assert.True(coded.All(char.IsDigit));
            // An eight-digit last value throws ArgumentException, while seven digits are accepted.
            Assert.Throws<ArgumentException>(() => Fw.FormatCsv(new object[] { true, "", key, "", "t2", "12345678" }));
        }
    }
}
