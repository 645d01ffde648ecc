// Part of the stand-in for the application core (Keysight.N5467X.*): the Basics helpers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Keysight.N5467X.FrameworkApi.Framework;

namespace Keysight.N5467X.Basics
{
    public static class BasicFileUtils
    {
        /// <summary>The file's lines, empty ones left out.</summary>
        public static List<string> ReadFileIntoList(string fullPath)
        {
            return File.ReadAllLines(fullPath).Where(l => l.Length > 0).ToList();
        }

        /// <summary>Writes one item a line, replacing the file.</summary>
        public static void WriteListToFile(IEnumerable<string> items, string fullPath)
        {
            File.WriteAllLines(fullPath, items);
        }
    }

    public static class BasicStringUtils
    {
        /// <summary>Trailing terminators removed, then exactly one appended.</summary>
        public static string TerminateStringWithOneInstanceOf(string text, char terminator)
        {
            return (text ?? "").TrimEnd(terminator) + terminator;
        }

        /// <summary>
        /// Each clause "&lt;delimiter&gt;PREFIXrest&lt;delimiter&gt;" whose prefix is listed (given with or without
        /// the leading delimiter) becomes replacement + rest, e.g. "%CFG:Datasets/%" → replacement + "Datasets/".
        /// </summary>
        public static string ReplaceDelimitedSubstring(char delimiter, List<string> prefixes, string text, string replacement)
        {
            if (text == null || prefixes == null) return text;
            var heads = prefixes.Where(p => !string.IsNullOrEmpty(p)).Select(p => delimiter + p.TrimStart(delimiter)).ToList();
            int from = 0;
            while (true)
            {
                int start = -1;
                string head = null;
                foreach (var h in heads)
                {
                    int k = text.IndexOf(h, from, StringComparison.Ordinal);
                    if (k >= 0 && (start < 0 || k < start)) { start = k; head = h; }
                }
                if (start < 0) return text;
                int end = text.IndexOf(delimiter, start + head.Length);
                if (end < 0) return text;
                string rest = text.Substring(start + head.Length, end - start - head.Length);
                text = text.Substring(0, start) + replacement + rest + text.Substring(end + 1);
                from = start + (replacement ?? "").Length + rest.Length;
            }
        }
    }

    public static class BasicUtils
    {
        // Process names of a real-time scope application on the local machine.
        static readonly string[] sScopeProcessNames = { "Infiniium" };

        /// <summary>True only when a real-time scope application is running on this machine.</summary>
        public static bool IsLocalHostAnInfiniiumRealTimeScope
        {
            get { return sScopeProcessNames.Any(n => Process.GetProcessesByName(n).Length > 0); }
        }

        /// <summary>Kills every process of that name except this one.</summary>
        public static void KillProcessesWithSameName(string processName)
        {
            int self = Process.GetCurrentProcess().Id;
            foreach (var p in Process.GetProcessesByName(processName))
                using (p)
                    if (p.Id != self) { p.Kill(); p.WaitForExit(5000); }
        }
    }

    public static class MessageManager
    {
        public static void Tell(string message, EMsgType msgType)
        {
            Api.StaticMethods.Tell(null, message, msgType);
        }
    }
}
