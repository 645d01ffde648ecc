/*
 * Receives application lifecycle events from the test framework and passes most of them to one
 * MainModel shared by all instances. When the app has started, it reads config/run.xml and builds
 * test steps according to the build type: UDA builds get per-group start steps and a "User
 * Defined" group end step, and add-in builds get exit steps. A static run state records whether
 * the "User Defined" group has started. The end steps run only after that start, and
 * GeneratedAppCore.Utils.UserDefinedApp is true while the group runs. Projects are accepted or
 * rejected by comparing their version with the model's minimum compatible add-in version.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Objects;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.Basics;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;
using Keysight.N5467X.GeneratedAppCore;
using System.Xml;
using System.IO;
using ProductType = Keysight.N5467X.Basics.GeneratedProductType;

namespace Keysight.N5467X.FwAdapter3
{
    [ATEApplication]
    public class AppEvents : AppEventSink
    {
        /// <summary>
        /// Maps a test group name to the step from its OnTestGroupStarting element. It is filled
        /// only in UDA builds, a repeated Name keeps the last step read, and a value may be null
        /// when the element has no Step child.
        /// </summary>
        private readonly Dictionary<string, TestStep> mOnStartingTestGroupSteps = new Dictionary<string, TestStep>();
        private static readonly MainModel sModel = new MainModel();
        /// <summary>
        /// Once "User Defined" starts, the state stays Started through later groups until the end
        /// handler sets Ended, so start steps of those later groups also run.
        /// </summary>
        private static UserDefinedGroupRunState sRunState = UserDefinedGroupRunState.None;
        private TestStep mOnUserDefinedTestGroupEndedStep;
        //an exit step or null.
        private TestStep mOnAppExitSteps;

        private enum UserDefinedGroupRunState
        {
            None = 0,

            Started,

            Ended
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnNeedUserDefinedAppInfo()
        {
            sModel.OnNeedUserDefinedAppInfo();
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnAppStartup()
        {
            sModel.OnAppStartup();
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnAppStarted()
        {
            // run.xml is read before the model is told; a malformed file throws here, and the
            // model then never receives OnAppStarted.
            mProcessRunFile(sModel.BuildProductType);
            sModel.OnAppStarted();
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnDeviceAddressChanged(string devicename)
        {
            sModel.OnDeviceAddressChanged(devicename);
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override ProjectAccess OnLoadProject(Version appVersion, bool hasTestResults)
        {
            // UDA builds accept a project of any version.
            if(sModel.BuildProductType == ProductType.Uda)
	            return ProjectAccess.LoadAndAccept;

            var minAddInVersion = sModel.GetMinimumCompatibleAddInVersion();
            // Versions compare component by component: with a minimum of 2.0, a project from 1.5
            // is rejected and one from 2.0 is accepted.
            if (appVersion < minAddInVersion) return ProjectAccess.RejectNoLoad;
            return ProjectAccess.LoadAndAccept;
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override ProjectAccess OnLoadAddInProject(string addInName, Version addInVersion)
        {
            // Add-in builds accept every add-in project; other builds accept only the UDA add-in,
            // with the name compared ignoring case, at or above the minimum version.
            if(sModel.BuildProductType == ProductType.AddIn)
	            return ProjectAccess.LoadAndAccept;
            var isUdaAddIn = string.Equals(addInName, AppInfo.UdaAddInName, StringComparison.OrdinalIgnoreCase);
            if (!isUdaAddIn) return ProjectAccess.RejectNoLoad;

            var minAddInVersion = sModel.GetMinimumCompatibleAddInVersion();
            if (addInVersion < minAddInVersion) return ProjectAccess.RejectNoLoad;
            return ProjectAccess.LoadAndAccept;
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnUserDebugModeChanged(bool isDebugMode)
        {
            sModel.OnUserDebugModeChanged(isDebugMode);
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnControlChanging(OneOfNCombo cbo)
        {
            sModel.OnConfigChanging(cbo.VariableName, cbo.GetComboValue());
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnStartingTrial()
        {
            sModel.OnStartingTrial();
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnStartingTestGroup(string testGroupName, int testID)
        {
            // Group tracking and start steps apply only to UDA builds.
            if (sModel.BuildProductType != ProductType.Uda) return;

            if (string.Equals(testGroupName, "User Defined", StringComparison.OrdinalIgnoreCase))
            {
                sRunState = UserDefinedGroupRunState.Started;
                GeneratedAppCore.Utils.UserDefinedApp = true;
            }

            TestStep groupStep;
            // Steps run only while the state is Started. The "User Defined" group's own start step
            // can run because the state was set just above. A stored step that is not a container,
            // including null, is skipped.
            if (sRunState == UserDefinedGroupRunState.Started
                && mOnStartingTestGroupSteps.TryGetValue(testGroupName, out groupStep)
                && groupStep is TestStepContainer)
                mExecuteStepContainerRecursive(groupStep as TestStepContainer);
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnUserDefinedTestGroupEnded()
        {
            /*Compensate for the observed situation in which an 
            equipment trial group may end without 
            “User Defined” (UserDefinedTestGroupEnded)
            group ever starting. */
            if (sRunState == UserDefinedGroupRunState.Started) mOnUserDefinedTestGroupEnded();
        }

        public override void OnRunEnded()
        {
            /*Compensate for the observed situation in which an 
            equipment trial group may end without “UserDefinedTestGroupEnded”
            group ever starting. */
            if (sRunState == UserDefinedGroupRunState.Started) mOnUserDefinedTestGroupEnded();
        }
        /// <summary>
        /// Called from both OnUserDefinedTestGroupEnded and OnRunEnded. Each caller checks for
        /// Started, and the state becomes Ended before the steps run, so the end steps run at most
        /// once per start.
        /// </summary>
        private void mOnUserDefinedTestGroupEnded()
        {
            if (sModel.BuildProductType != ProductType.Uda) return;
            // Cleared before the end steps run, so they run with UserDefinedApp false.
            GeneratedAppCore.Utils.UserDefinedApp = false;
            sRunState = UserDefinedGroupRunState.Ended;

            if (this.mOnUserDefinedTestGroupEndedStep is TestStepContainer)
                mExecuteStepContainerRecursive(this.mOnUserDefinedTestGroupEndedStep as TestStepContainer);
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override void OnAppExit()
        {
            // Exit steps are only loaded in add-in builds, and one that is not a container is
            // ignored; the model is told of exit after they finish.
            if (mOnAppExitSteps is TestStepContainer) mExecuteStepContainerRecursive(this.mOnAppExitSteps as TestStepContainer);
            sModel.OnAppExit();
        }

        void mProcessRunFile(ProductType buildProductType)
        {
            // UDA builds read from the UDA application-data directory; other builds read from the
            // program-files app directory.
            var ateResourceDir = buildProductType == ProductType.Uda
                ? Settings.GetInstance().ApplicationDataUdaDir
                : Settings.GetInstance().ProgramFilesAppDir; 
            var configDir = Path.Combine(ateResourceDir, "config");
            var file = Path.Combine(configDir, "run.xml");
            // Without run.xml, no steps are loaded and no run event executes any.
            if (!File.Exists(file)) return;

            // Setting XmlResolver to null stops the load from fetching external DTDs or entities;
            // errors from Load occur outside the try below and are not shown through UserMsg.
            var doc = new XmlDocument {PreserveWhitespace = true, XmlResolver = null};
            doc.Load(file);

            XmlElement elementRunEvents;

            try
            {
                // Only the first RunEvents element found anywhere in the document is used.
                elementRunEvents = doc.GetElementsByTagName("RunEvents").Item(0) as XmlElement;
                if (elementRunEvents == null) throw new FormatException("run.xml missing element: RunEvents");

                switch (buildProductType)
                {
                    case ProductType.Uda:
                        // GetElementsByTagName searches all descendants, not only direct children
                        // of RunEvents.
                        var nodes = elementRunEvents.GetElementsByTagName("OnTestGroupStarting");
                        foreach (XmlElement n in nodes)
                        {
                            var step = mGetRunEventStep(n);
                            var name = n.GetAttribute("Name");
                            mOnStartingTestGroupSteps[name] = step;
                        }

                        // Only the first matching element is used.
                        var endedNodes = elementRunEvents.GetElementsByTagName("OnUserDefinedTestGroupEnded");
                        // A missing end element leaves the end step null.
                        this.mOnUserDefinedTestGroupEndedStep = endedNodes.Count == 0 ? null : mGetRunEventStep(endedNodes[0]);
                        break;

                    case ProductType.AddIn:
                        mOnAppExitSteps = mProcessRunEventSteps(elementRunEvents, "OnAppExit");
                        break;

                    default:
                        // Any other build type reaches the catch below and is reported as a
                        // malformed run option.
                        throw new ArgumentOutOfRangeException("buildProductType");
                }
            }
            catch (Exception x)
            {
                // The user sees the message, and the exception still propagates out of
                // OnAppStarted.
                UserMsg.Tell("A run option is malformed. Details:\n" + x.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the step built from the first element with the given name, or null when there is
        /// none.
        /// </summary>
        static TestStep mProcessRunEventSteps(XmlElement elementRunEvents, string runEventElementName)
        {
            var elementRef = elementRunEvents.GetElementsByTagName(runEventElementName).Item(0) as XmlElement;
            if (elementRef != null)
            {
                return mGetRunEventStep(elementRef);
            }
            return null;
        }

        /// <summary>
        /// Builds a step from the first child element named Step, ignoring text, comments and any
        /// later Step children. Its xsi:type attribute selects the step type, which is resolved in
        /// the UDA step namespace; the result is null when there is no Step child.
        /// </summary>
        static TestStep mGetRunEventStep(XmlNode xmlImplementation)
        {
            var xmlInnerRunEvent = xmlImplementation.ChildNodes;
            foreach (var node in xmlInnerRunEvent)
            {
                var childElement = node as XmlElement;
                if ((childElement != null) && (childElement.Name == "Step"))
                {
                    // Looks the attribute up by its qualified name as written, prefix included.
                    string scriptTypeID = childElement.GetAttribute("xsi:type");
                    return TestStep.MakeStepFromXml(scriptTypeID, childElement, FrameworkApi.Framework.Api.UdaStepNamespace);
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a container depth first: nested containers are recursed into, and other substeps
        /// are performed in the order GetNextSubstep returns them.
        /// </summary>
        static void mExecuteStepContainerRecursive(TestStepContainer stepContainer)
        {
            // The same stored container is run each time its event fires, so it is reset and its
            // substeps are recomputed before every run.
            stepContainer.ResetStep();
            stepContainer.ComputeSubsteps();

            // Starts false and is passed by reference, so GetNextSubstep can update it between
            // calls.
            var isFirstSubstep = false;
            var substep = stepContainer.GetNextSubstep(ref isFirstSubstep);
            while (substep != null)
            {
                if (substep is TestStepContainer)
                    mExecuteStepContainerRecursive(substep as TestStepContainer);
                else
                    substep.PerformStep();

                substep = stepContainer.GetNextSubstep(ref isFirstSubstep);
            }
        }

    }
}
