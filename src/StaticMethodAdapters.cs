/*
 * Gives API callers instance methods that map API enums and argument wrappers to framework types
 * and then call the framework's string, message, file, parsing and console-app helpers. Most
 * methods are one-line forwards. The two numeric prompts loop until the reply parses. FormatCsv
 * either joins its arguments with commas or, when they match a fixed shape, encrypts or decrypts
 * text with two buffers drawn from a 48-byte array. The class has no fields, so calls share no
 * state.
 */
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.MathExpr;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Classes;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EMsgType = Keysight.N5467X.FrameworkApi.Framework.EMsgType;

namespace Keysight.N5467X.FwAdapter3
{
    /// <summary>
    /// StaticMethodAdapters provides a few methods that samples and external
    /// programs can use to access framework methods.
    /// </summary>
    [Serializable]
    public class StaticMethodAdapters : IFwStaticMethods
    {
        public string TrimStart(string text, string prefix)
        {
            return DigitalTestApps.Framework.Remote.StringUtils.TrimStart(text, prefix);
        }

        public string TrimEnd(string text, string suffix)
        {
            return DigitalTestApps.Framework.Remote.StringUtils.TrimEnd(text, suffix);
        }

        /// <summary>
        /// The API enum is first mapped to the framework's EMsgType, because UserMsg is called with
        /// the framework enum.
        /// </summary>
        public string MessageTypeToString(EMsgType e)
        {
            var actual = EnumConverters.ToFwType(e);
            return Keysight.DigitalTestApps.Framework.AppUtils.UserMsg.ToString(actual);
        }

        public MessageBoxIcon MessageTypeToIcon(EMsgType e)
        {
            var actual = EnumConverters.ToFwType(e);
            return DigitalTestApps.Framework.AppUtils.UserMsg.ToIcon(actual);
        }

        public List<string> ReadFileIntoList(string s)
        {
            return DigitalTestApps.Framework.AppUtils.Utilities.FileUtils.ReadFileIntoList(s);
        }

        public void LogEvent(string s)
        {
            // Logging goes through the Tell path using the Event message type.
            var eventType = EMsgType.Event.ToFwType();
            DigitalTestApps.Framework.AppUtils.UserMsg.Tell(s, eventType);
        }

        public void Post(PostArgsWrapper argsWrapper)
        {
            PostArgs args = argsWrapper.ToFwType();
            DigitalTestApps.Framework.AppUtils.UserMsg.Post(args);
        }

        public void Tell(Form parent, String s, EMsgType msgType)
        {
            var fwMsgType = msgType.ToFwType();
            // This overload passes an empty string as the caption.
            DigitalTestApps.Framework.AppUtils.UserMsg.Tell(parent, s, string.Empty, fwMsgType);
        }

        public void Tell(Form parent, TellArgsWrapper argsWrapper)
        {
            var ta = argsWrapper.ToFwType();
            DigitalTestApps.Framework.AppUtils.UserMsg.Tell(parent, ta);
        }

        public DialogResult Ask(Form parent, string message, string caption, MessageBoxButtons mbb, MessageBoxDefaultButton mbdb)
        {
            return DigitalTestApps.Framework.AppUtils.UserMsg.Ask(parent, message, caption, mbb, mbdb);
        }

        public DialogResult Ask(Form parent, MessageEventArgsWrapper argsWrapper)
        {
            var args = argsWrapper.ToFwType();
            return DigitalTestApps.Framework.AppUtils.UserMsg.Ask(parent, args);
        }

        public string AskForData(Form parent, AskForDataArgsWrapper argsWrapper)
        {
            var args = argsWrapper.ToFwType();
            return DigitalTestApps.Framework.AppUtils.UserMsg.AskForData(parent, args);
        }

        /// <summary>
        /// Repeats the prompt until the reply parses as a double, and the wrapper is converted
        /// again on each pass. Example: the reply 'abc' shows the caution message and asks again,
        /// while '2.5' returns 2.5. Only FormatException is caught, so a null reply leaves with an
        /// ArgumentNullException. Parsing uses the current culture.
        /// </summary>
        public double AskForDouble(Form parent, AskForDataArgsWrapper argsWrapper)
        {
            var doubleParsed = false;
            double value = 0;

            while (!doubleParsed)
            {
                try
                {
                    var args = argsWrapper.ToFwType();
                    value = double.Parse(DigitalTestApps.Framework.AppUtils.UserMsg.AskForData(parent, args));
                    doubleParsed = true;
                }
                catch (System.FormatException)
                {
                    DigitalTestApps.Framework.AppUtils.UserMsg.Tell(parent, "Please enter a numeric value.", "Incorrect data format", DigitalTestApps.Framework.Basics.EMsgType.Caution);
                }
            }

            return value;
        }

        /// <summary>
        /// Uses the same loop as AskForDouble, but for whole numbers: '42' returns 42, while '4.2'
        /// fails and asks again. A reply outside the long range raises OverflowException, which is
        /// not caught here.
        /// </summary>
        public long AskForLong(Form parent, AskForDataArgsWrapper argsWrapper)
        {
            var longParsed = false;
            long value = 0;

            while (!longParsed)
            {
                try
                {
                    var args = argsWrapper.ToFwType();
                    value = long.Parse(DigitalTestApps.Framework.AppUtils.UserMsg.AskForData(parent, args));
                    longParsed = true;
                }
                catch (System.FormatException)
                {
                    DigitalTestApps.Framework.AppUtils.UserMsg.Tell(parent, "Please enter an integer.", "Incorrect data format", DigitalTestApps.Framework.Basics.EMsgType.Caution);
                }
            }

            return value;
        }

        public List<string> ParseMessageBoxButtonNames(string messageBoxButtons)
        {
            return DigitalTestApps.Framework.Remote.StringUtils.ParseMessageBoxButtonNames(messageBoxButtons);
        }

        public String FormatSci(double num, int NumSigFigs)
        {
            return DigitalTestApps.Framework.AppUtils.Utils.FormatSci(num, NumSigFigs);
        }

        /// <summary>
        /// Parses with the framework evaluator's shared parser, then converts the resulting tree
        /// into API nodes through NodeAdapter.
        /// </summary>
        public IFwNode Parse(String expression, bool forUda)
        {
            Node rootNode = Keysight.DigitalTestApps.Framework.TestSteps.Evaluator.mParser.Parse(expression, forUda);
            return NodeAdapter.MakeNode(rootNode);
        }

        public void SetUserMsgUdaFlag()
        {
            DigitalTestApps.Framework.AppUtils.UserMsg.SetUdaFlag();
        }

        public void CheckHandleOrphanedConsoleApps(Form parent, string logFilePath)
        {
            Steps.UdaConsoleApplicationStep.CheckHandleOrphanedConsoleApps(parent, logFilePath);
        }

        public void UdaConsoleAppStepOnAppStartup(Form parent)
        {
            Steps.UdaConsoleApplicationStep.OnAppStartup(parent);
        }

        public void UdaConsoleAppStepOnAppExit(Form parent)
        {
            Steps.UdaConsoleApplicationStep.OnAppExit(parent);
        }

        /// <summary>
        /// Create a limit string for the limit table.
        /// </summary>
        /// <param name="min">low limit</param>
        /// <param name="max">high limit</param>
        public string MakeLimitSummary(LimitsType type, string min, string max)
        {
            return DigitalTestApps.Framework.TestSteps.Steps.ComplianceLimits.MakeLimitSummary(type.ToFwType(), min, max);
        }

        /// <summary>
        /// Takes the cipher path only when every condition holds. The first item must parse as a
        /// bool (true means encrypt, false means decrypt). There must be exactly 6 items to encrypt
        /// or 5 to decrypt. Items 1 and 3 must render empty, item 2 must be a byte[] of length 48,
        /// and item 4 must be non-empty text. Any other shape falls back to mFormat. Example: {"x",
        /// 1, 2} fails the bool parse and returns "x,1,2".
        /// </summary>
        public string FormatCsv(object[] parms)
        {
            bool retainFormat = false;
            bool parsed = bool.TryParse(parms[0].ToString(), out retainFormat);

            if (!parsed)
            {
                return mFormat(parms);
            }

            // Encrypting needs a sixth item holding the digits to embed; decrypting does not.
            var lenReq = retainFormat ? 6 : 5;

            if (parms.Length != lenReq)
            {
                return mFormat(parms);
            }

            if (!string.IsNullOrEmpty(parms[1].ToString()))
            {
                return mFormat(parms);
            }

            var arr = parms[2] as byte[];

            if (arr == null)
            {
                return mFormat(parms);
            }

            if (arr.Length != 48)
            {
                return mFormat(parms);
            }

            if (!string.IsNullOrEmpty(parms[3].ToString()))
            {
                return mFormat(parms);
            }

            var s = parms[4].ToString();

            if (string.IsNullOrEmpty(s))
            {
                return mFormat(parms);
            }

            // Used only when encrypting: these digits are written into the leading padding.
            var luckyDigits = string.Empty;

            if (retainFormat)
            {
                luckyDigits = parms[5].ToString();
            }

            // separate the two buffers
            var bufA = new byte[32];
            // Bytes are gathered from scattered positions of the 48-byte input into a 32-byte
            // buffer here and a 16-byte buffer below. The two buffers are the arguments to
            // AesWrapper.
            bufA[0] = arr[5];
            bufA[1] = arr[34];
            bufA[2] = arr[47];
            bufA[3] = arr[28];
            bufA[4] = arr[15];
            bufA[5] = arr[0];
            bufA[6] = arr[36];
            bufA[7] = arr[21];
            bufA[8] = arr[8];
            bufA[9] = arr[19];
            bufA[10] = arr[41];
            bufA[11] = arr[29];
            bufA[12] = arr[7];
            bufA[13] = arr[24];
            bufA[14] = arr[32];
            bufA[15] = arr[43];
            bufA[16] = arr[10];
            bufA[17] = arr[3];
            bufA[18] = arr[25];
            bufA[18] = arr[45];
            bufA[20] = arr[27];
            bufA[21] = arr[35];
            bufA[22] = arr[42];
            bufA[23] = arr[4];
            bufA[24] = arr[37];
            bufA[25] = arr[16];
            bufA[26] = arr[23];
            bufA[27] = arr[13];
            bufA[28] = arr[40];
            bufA[29] = arr[38];
            bufA[30] = arr[12];
            bufA[31] = arr[6];

            var bufB = new byte[16];
            bufB[0] = arr[9];
            bufB[1] = arr[44];
            bufB[2] = arr[20];
            bufB[3] = arr[14];
            bufB[4] = arr[1];
            bufB[5] = arr[39];
            bufB[6] = arr[46];
            bufB[7] = arr[30];
            bufB[8] = arr[17];
            bufB[9] = arr[26];
            bufB[10] = arr[11];
            bufB[11] = arr[18];
            bufB[12] = arr[33];
            bufB[13] = arr[22];
            bufB[14] = arr[2];
            bufB[15] = arr[31];

            // Both directions build the buffers the same way, so decrypting needs the same 48-byte
            // array that was used to encrypt.
            var aes = new DigitalTestApps.Framework.AppUtils.Utilities.AesWrapper(bufA, bufB);
            string retVal = string.Empty;
            var sb = new System.Text.StringBuilder();

            if (retainFormat)
            {
                // At most seven digits fit, because the padding loop has only the slots k = 10,
                // 20, ..., 70.
                if (luckyDigits.Length > 7)
                {
                    throw new System.ArgumentException("Encoding error.");
                }

                var encBytes = aes.Encrypt(s);

                // Seeded from the clock, so the padding digits, and therefore the output text,
                // vary from call to call for the same input.
                Random rnd = new Random((int)DateTime.Now.Ticks);

                // Each cipher byte becomes exactly four digits. The first three are its decimal
                // value, right-padded with random digits. The fourth is a marker equal to encode +
                // 3 × (digit count − 1). Example: byte 200 with encode 1 gives '2007', and byte 45
                // with encode 0 gives '45' + one random digit + '3'.
                foreach (byte b in encBytes)
                {
                    var temp = b.ToString();
                    var origLen = temp.Length;

                    while (temp.Length < 3)
                    {
                        var iPart = (int)Math.Round(rnd.NextDouble() * 9);
                        temp += iPart;
                    }

                    var encode = (int)Math.Round(rnd.NextDouble() * 2); // 0, 1 or 2
                    var lastDigit = encode + (origLen - 1) * 3;
                    temp += lastDigit;
                    sb.Append(temp);
                }

                encBytes.Initialize();

                var lideFront = string.Empty;
                var lideBack = string.Empty;

                // Builds 78 random digits on each side of the payload. In the front block,
                // positions 10, 20, ..., 70 take the supplied digits in order; if there are fewer
                // than seven digits, the remaining slots stay random.
                for (int k = 0; k < 78; k++)
                {
                    var idx = k / 10;

                    if (k > 0 && k % 10 == 0 && luckyDigits.Length >= idx)
                    {
                        lideFront += luckyDigits[idx - 1];
                    }
                    else
                    {
                        lideFront += (int)Math.Round(rnd.NextDouble() * 9);
                    }

                    lideBack += (int)Math.Round(rnd.NextDouble() * 9);
                }

                retVal = lideFront + sb + lideBack;
            }
            else
            {
                // Relies on the encrypt layout, so the input must be at least 156 characters for
                // this cut to succeed.
                s = s.Substring(78, s.Length - 156); // remove lideFront and lideBack
                var buffers = new List<string>();

                // Integer division drops any trailing characters that do not form a full group of
                // four.
                for (int m = 0; m < s.Length / 4; m++)
                {
                    buffers.Add(s.Substring(m * 4, 4));
                }

                var decBytes = new List<byte>();

                foreach (var x in buffers)
                {
                    // The marker digit gives back the byte's digit count: 0–2 means one digit, 3–5
                    // means two, and 6 or more means three. Example: in '2007' the marker 7
                    // selects '200'; in '4593' the marker 3 selects '45', and the '9' is padding.
                    var la = int.Parse(x[3].ToString());
                    int lb;

                    if (la < 3)
                    {
                        lb = 1;
                    }
                    else if (la < 6)
                    {
                        lb = 2;
                    }
                    else
                    {
                        lb = 3;
                    }

                    var byteStr = x.Substring(0, lb);
                    decBytes.Add(byte.Parse(byteStr));
                }

                retVal = aes.Decrypt(decBytes.ToArray());
            }

            bufA.Initialize();
            bufB.Initialize();
            return retVal;
        }

        public void WriteToLog(string message)
        {
            Keysight.DigitalTestApps.Framework.AppUtils.UserMsg.WriteToLog(message);
        }

        public double RoundToDouble(double value, int roundToPlace)
        {
            return Keysight.DigitalTestApps.Framework.AppUtils.Utils.RoundToDouble(value, roundToPlace);
        }

        /// <summary>
        /// Fallback for FormatCsv. Each item's string form is followed by a comma, and null items
        /// render as empty. TrimEnd removes every trailing comma, so {"a", null, 3} gives "a,,3",
        /// but {"a", "", ""} gives just "a".
        /// </summary>
        private string mFormat(object[] parms)
        {
            var retVal = string.Empty;

            foreach (var o in parms)
            {
                retVal += o + ",";
            }

            return retVal.TrimEnd(',');
        }
    }
}
