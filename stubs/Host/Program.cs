// The start: a small host program standing in for the test-app framework's host part (see README).
// Host.exe <folder> points the framework at the folder, loads the adapter's [ATEApplication] sink,
// calls its events in the framework's order for one run, then prints the results, the log and the I/O.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.TestSteps;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Host.exe <folder>");
            return 2;
        }
        var settings = Settings.GetInstance();
        settings.UseFolder(Path.GetFullPath(args[0]));
        Directory.SetCurrentDirectory(args[0]);
        File.Delete(UserMsg.LogPath);
        // The run is unattended, as a remote-controlled framework runs it: no dialog is shown.
        UserMsg.RemoteSuppressAllMessages = true;

        var sinkType = typeof(Keysight.N5467X.FwAdapter3.Adapter).Assembly.GetTypes()
            .Single(t => t.IsDefined(typeof(ATEApplicationAttribute), false));
        var sink = (AppEventSink)Activator.CreateInstance(sinkType);
        int exitCode = 0;
        sink.OnNeedUserDefinedAppInfo();
        sink.OnAppStartup();
        try
        {
            sink.OnAppStarted();
            sink.OnStartingTrial();
            sink.OnStartingTestGroup("User Defined", 0);
            int id = 1;
            foreach (var group in GroupNames(settings).Where(g => g != "User Defined"))
                sink.OnStartingTestGroup(group, id++);
            sink.OnUserDefinedTestGroupEnded();
            sink.OnRunEnded();
        }
        catch (Exception x)
        {
            Console.WriteLine("Run stopped: " + x.GetType().Name + ": " + x.Message);
            exitCode = 1;
        }
        sink.OnAppExit();

        Console.WriteLine("== Results");
        foreach (var result in FW.Run.Results) Console.WriteLine(result);
        Console.WriteLine("== Host log");
        if (File.Exists(UserMsg.LogPath)) Console.Write(File.ReadAllText(UserMsg.LogPath));
        foreach (var instrument in SimInstrument.All)
        {
            Console.WriteLine("== " + instrument.Name + " received");
            foreach (var line in instrument.Received) Console.WriteLine(line);
        }
        // What the low-level commands changed, which the real host would show on its screen.
        Console.WriteLine("== Host state");
        PrintState("hidden configs", FW.Configs.Hidden);
        PrintState("hidden tabs", FW.View.HiddenTabs);
        PrintState("hidden test groups", FW.Tests.HiddenTestGroups);
        PrintState("hidden tests", FW.Tests.HiddenTests);
        PrintState("selected tests", FW.Automation.SelectedTests);
        return exitCode;
    }

    static void PrintState<T>(string label, IEnumerable<T> items)
    {
        if (items.Any()) Console.WriteLine(label + ": " + string.Join(", ", items));
    }

    // The test groups that run.xml starts steps for, in file order.
    static string[] GroupNames(Settings settings)
    {
        var file = Path.Combine(settings.ApplicationDataUdaDir, "config", "run.xml");
        if (!File.Exists(file)) return new string[0];
        var doc = new XmlDocument { XmlResolver = null };
        doc.Load(file);
        return doc.GetElementsByTagName("OnTestGroupStarting").Cast<XmlElement>().Select(e => e.GetAttribute("Name")).ToArray();
    }
}
