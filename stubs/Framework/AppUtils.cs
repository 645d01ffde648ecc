// Part of the stand-in for the test-app framework host: command-line parser, number formats, utilities.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Keysight.DigitalTestApps.Framework.AppUtils
{
    /// <summary>First word = Command, the rest = Parameters, split on white space; a '…' or "…" part keeps its spaces.</summary>
    public class ArslParser
    {
        public string Command { get; private set; }
        public List<string> Parameters { get; private set; } = new List<string>();

        public void Parse(string commandLine)
        {
            if (commandLine == null) throw new ArgumentNullException("commandLine");
            var parts = new List<string>();
            var part = new StringBuilder();
            bool inPart = false;
            char quote = '\0';
            foreach (char c in commandLine)
            {
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                    else part.Append(c);
                }
                else if (c == '"' || c == '\'') { quote = c; inPart = true; }
                else if (!char.IsWhiteSpace(c)) { part.Append(c); inPart = true; }
                else if (inPart)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                    inPart = false;
                }
            }
            if (quote != '\0') throw new FormatException("Missing closing " + quote + " quote in: " + commandLine);
            if (inPart) parts.Add(part.ToString());
            Command = parts.Count > 0 ? parts[0] : string.Empty;
            Parameters = parts.Skip(1).ToList();
        }
    }

    public static class Utils
    {
        /// <summary>Scientific notation with numSigFigs significant figures (at least 1), e.g. 12345, 3 gives "1.23E+4".</summary>
        public static string FormatSci(double num, int numSigFigs)
        {
            return num.ToString((numSigFigs > 1 ? "0." + new string('0', numSigFigs - 1) : "0") + "E+0", CultureInfo.InvariantCulture);
        }

        /// <summary>Rounds to roundToPlace decimal places (negative: to tens, hundreds, …), halves away from zero.</summary>
        public static double RoundToDouble(double value, int roundToPlace)
        {
            if (roundToPlace >= 0 && roundToPlace <= 15) return Math.Round(value, roundToPlace, MidpointRounding.AwayFromZero);
            double scale = Math.Pow(10, roundToPlace);
            return Math.Round(value * scale, MidpointRounding.AwayFromZero) / scale;
        }
    }
}

namespace Keysight.DigitalTestApps.Framework.AppUtils.Utilities
{
    /// <summary>AES-CBC with PKCS7 padding over UTF-8 text.</summary>
    public class AesWrapper
    {
        readonly byte[] mKey, mIv;

        public AesWrapper(byte[] key, byte[] iv)
        {
            mKey = key;
            mIv = iv;
        }

        public byte[] Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var encryptor = aes.CreateEncryptor(mKey, mIv))
                {
                    var bytes = Encoding.UTF8.GetBytes(plainText);
                    return encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>Deliberately not written: the project's rule forbids a working decoder of hidden strings.</summary>
        public string Decrypt(byte[] cipher)
        {
            throw new NotSupportedException("Decrypt is not available in the framework stand-in (the project does not ship a decoder of hidden strings).");
        }
    }

    public static class FileUtils
    {
        /// <summary>The file's lines that are not empty or white space.</summary>
        public static List<string> ReadFileIntoList(string fullPath)
        {
            return File.ReadAllLines(fullPath).Where(line => line.Trim().Length > 0).ToList();
        }
    }

    public static class GuiUtils
    {
        /// <summary>The host's main window; this host has none.</summary>
        public static IWin32Window MainWin32Window { get { return null; } }

        /// <summary>Runs the action; without a main window it is already on the GUI thread.</summary>
        public static void InGuiThread(Action action)
        {
            action();
        }
    }

    public class UserCancelledTestException : Exception
    {
        public UserCancelledTestException() : base("The user cancelled the test.") { }
    }
}
