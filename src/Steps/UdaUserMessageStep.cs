/*
 * Shows one of four kinds of user message from a test step and can store the user's answer in a
 * named variable or setting. Text properties set by reflection are parsed into bool and enum
 * fields, and the message is variable-substituted at run time. ImplementPerformStep and Execute
 * both go through mExecute, which runs the work on the debug dialog's UI thread when one is given.
 * mInUiExecute then picks the Tell, Post, Ask or AskForData handler. Remote suppression flags and
 * stored suppression values let the ask handlers use a preset answer instead of prompting.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.AppUtils.Utilities;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.DigitalTestApps.Framework.TestSteps.Test;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Forms;
using Keysight.N5467X.GeneratedAppCore;
using UserMsg = Keysight.DigitalTestApps.Framework.AppUtils.UserMsg;

using System.Collections.Generic;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    [Obfuscation(Exclude = true)]
    public class UdaUserMessageStep : TestStep, IUdaUserMessageStep
    {
        /// <summary>
        /// Parsed from the Post, Ask and AskForData text properties; together they pick which kind
        /// of message runs.
        /// </summary>
        private bool mPost;
        private bool mAsk;
        private bool mAskForData;
        private VariableType mAskForDataVariableType;
        private MessageBoxButtons mButtons;
        private AskForDataValidation mDataValidation;
        private MessageBoxDefaultButton mDefaultButton;
        private PostType mPostType;
        private EMsgType mMessageType;
        /// <summary>
        /// Used as the Ask answer only when AskSuppressionResponseEnabled is true.
        /// </summary>
        private DialogResult mAskSuppressionResponse;
        /// <summary>
        /// When a remote suppression flag is on, true makes AskForData use
        /// AskForDataSuppressionValue as its result; false leaves the result empty and skips
        /// writing the output variable.
        /// </summary>
        private bool mAskForDataSuppressionValueEnabled;

        public UdaUserMessageStep()
        {
        }

        public UdaUserMessageStep(IXPathNavigable xmlImplementation)
        {
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        #region StepProperties (used via reflection)

        public string Post
        {
            get { return mPost.ToString(); }
            // bool.Parse ignores case and surrounding whitespace but throws on anything other than
            // true or false, such as "1".
            set { mPost = bool.Parse(value); }
        }

        public string Ask
        {
            get { return mAsk.ToString(); }
            set { mAsk = bool.Parse(value); }
        }

        public string AskForData
        {
            get { return mAskForData.ToString(); }
            set { mAskForData = bool.Parse(value); }
        }

        // Used when hiding the data prompt

        public string AskForDataSuppressionValue { get; set; }

        public string AskForDataSuppressionValueEnabled
        {
            get { return mAskForDataSuppressionValueEnabled.ToString(); }
            set { mAskForDataSuppressionValueEnabled = bool.Parse(value); }
        }

        // Used for the Ask: ... now assigns the name of the result into this variable if no supression is defined

        public string AskVariableName { get; set; }

        public string AskForDataVariableName { get; set; }

        public string AskForDataVariableType
        {
            get { return mAskForDataVariableType.ToString(); }
            set { mAskForDataVariableType = (VariableType) Enum.Parse(typeof (VariableType), value); }
        }

        // New to provide a default response when user cannot or is not allowed to respond

        public bool AskSuppressionResponseEnabled { get; set; }

        public string AskSuppressionResponse
        {
            get { return mAskSuppressionResponse.ToString(); }
            // Parsed ignoring case, so "yes" maps to DialogResult.Yes; an unknown name throws
            // ArgumentException.
            set { mAskSuppressionResponse = (DialogResult) Enum.Parse(typeof (DialogResult), value, true); }
        }

        public string Buttons
        {
            get { return mButtons.ToString(); }
            set { mButtons = (MessageBoxButtons) Enum.Parse(typeof (MessageBoxButtons), value, true); }
        }

        public string DataValidation
        {
            get { return mDataValidation.ToString(); }
            set { mDataValidation = (AskForDataValidation) Enum.Parse(typeof (AskForDataValidation), value); }
        }

        public string DefaultButtonName
        {
            get { return mDefaultButton.ToString(); }
            // Needs Buttons to be set first, because the name is looked up in the button names
            // parsed from the current Buttons value. The one-based position is turned into a
            // default button, so a name found second in the list gives Button2. A name that is not
            // found leaves the earlier default unchanged. If a name appears twice, the later
            // position wins.
            set
            {
                int buttonIndex = 1;
                foreach (string buttonName in Api.StaticMethods.ParseMessageBoxButtonNames(Buttons))
                {
                    if (buttonName == value)
                    {
                        mDefaultButton = GetDefaultButton(buttonIndex);
                    }
                    buttonIndex++;
                }
            }
        }

        public string PostType
        {
            get { return mPostType.ToString(); }
            set { mPostType = (PostType) Enum.Parse(typeof (PostType), value, true); }
        }

        public string MessageType
        {
            get { return mMessageType.ToString(); }
            set { mMessageType = (EMsgType) Enum.Parse(typeof (EMsgType), value, true); }
        }


        /// <summary>
        /// Starts as an empty string rather than null, so Post passes an empty summary when no
        /// caption was restored.
        /// </summary>
        private string mCaption = string.Empty;

        public string Caption
        {
            get { return mCaption; }
            set { mCaption = value; }
        }

        public string Message { get; set; }

        public bool AskForDataBrowseEnabled { get; set; }

        public string AskForDataBrowseFileType { get; set; }

        public string MessageIdGuid { get; set; } // get/guarantee a guid for every user message d/t convoluted remote-UI handling routine

        #endregion


        /// <summary>
        /// Always returns true; failures and cancels surface as exceptions thrown from the
        /// handlers. For a Config-type AskForData, the named config is fetched first so its choices
        /// can be shown. Other types pass null, which only the Config case reads.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            OneOfNCombo config = null;
            if (mAskForDataVariableType == VariableType.Config)
            {
                config = UserConfigs.GetInstance().GetConfig(AskForDataVariableName);
            }
            mExecute(null, config);
            return true;
        }

        #region Fw Adapter Step Functions

        public string Execute(Form debugRunDialog, IFwOneOfNComboAdapter config)
        {
            return mExecute(debugRunDialog, ClassConverters.ToFwType(config));
        }

        private string mExecute(Form debugRunDialog, OneOfNCombo askForDataConfig)
        {
            // With a debug dialog, Invoke runs mInUiExecute on that form's UI thread and blocks
            // until it finishes, returning its string via ToString; the lambda ignores the parent
            // argument. Without a dialog, the call runs on the current thread.
            return debugRunDialog != null ? debugRunDialog.Invoke((Func<Form, OneOfNCombo, string>)((parent, config) => mInUiExecute(config)), debugRunDialog, askForDataConfig).ToString() : mInUiExecute(askForDataConfig);
        }

        /// <summary>
        /// Returns what the chosen handler returns: "OK" for Tell, the caption-and-message text for
        /// Post, the DialogResult name for Ask, or the entered value for AskForData.
        /// </summary>
        private string mInUiExecute(OneOfNCombo askForDataConfig)
        {
            string returnValue = string.Empty;
            string substitutedMessage = Api.Singletons.Evaluator.SubstituteVars(Message);
            // An empty or null substituted message becomes a single space before any handler sees
            // it.
            if (string.IsNullOrEmpty(substitutedMessage))
            {
                substitutedMessage = " ";
            }
            // Post wins over Ask, which wins over AskForData; with none of these set, the step
            // only tells.
            if (mPost)
            {
                // Post : Caption -> Summary, Message -> Message
                returnValue = mHandlePost(substitutedMessage);
            }
            else if (mAsk)
            {
                // Ask : Message -> Message
                returnValue = mHandleAsk(substitutedMessage);
            }
            else if (mAskForData)
            {
                // AskForValue : Message -> Message
                returnValue = mHandleAskForData(substitutedMessage, string.Empty, askForDataConfig, true);
            }
            else
            {
                // Tell : Message -> Message
                returnValue = mHandleTell(substitutedMessage);
            }
            return returnValue;
        }

        /// <summary>
        /// Passes null as the parent window and reports "OK" whatever happens, since Tell has no
        /// answer to return.
        /// </summary>
        private string mHandleTell(string substitutedMessage)
        {
            var tellArgsWrapper = new TellArgsWrapper
            {
                Message = substitutedMessage,
                ID = MessageIdGuid,
                MessageType = mMessageType
            };
            Api.StaticMethods.Tell(null, tellArgsWrapper);

            // "done" for all done-s
            return DialogResult.OK.ToString();
        }

        private string mHandlePost(string substitutedMessage)
        {
            var postArgsWrapper = new PostArgsWrapper
            {
                Summary = Caption,
                Message = substitutedMessage,
                PostType = mPostType
            };
            Api.StaticMethods.Post(postArgsWrapper);

            // Builds the return from Caption and the Message property as stored, not from the
            // substituted text passed in; for example, Caption "Info" and Message "Done" give
            // "Info: Done".
            return Caption + ": " + Message;
        }

        /// <summary>
        /// The caption is fixed; only the buttons, default button, message and ID come from the
        /// step.
        /// </summary>
        private string mHandleAsk(string substitutedMessage)
        {
            var messageEventArgsWrapper = new MessageEventArgsWrapper
            {
                Buttons = mButtons,
                Caption = "Decision Required",
                DefaultButton = mDefaultButton,
                Message = substitutedMessage, 
                ID = MessageIdGuid
            };
            // A suppression response is attached only when enabled; otherwise SuppressionResponse
            // is left unset on the wrapper.
            if (AskSuppressionResponseEnabled)
            {
                messageEventArgsWrapper.SuppressionResponse = mAskSuppressionResponse;
            }
            DialogResult answer = Api.StaticMethods.Ask(null, messageEventArgsWrapper);

            // "done" for all done-s
            string result = answer.ToString();
            // Stores the answer name, e.g. "Yes", in the setting named by AskVariableName on every
            // Ask, then returns the same text.
            Api.Singletons.Settings.SetSetting(AskVariableName, result);

            return result;
        }

        /// <summary>
        /// Public entry that prompts for data with an initial value but never writes the output
        /// variable, since it passes setOutputVar false. A cancel in the Config dialog is caught
        /// and turns into an empty-string return.
        /// </summary>
        public string HandleAskForData(Form debugRunDialog, string substitutedMessage, string data, IFwOneOfNComboAdapter askForDataConfig)
        {
            string returnValue = string.Empty;
            try
            {
                returnValue = mHandleAskForData(substitutedMessage, data, ClassConverters.ToFwType(askForDataConfig), false);
            }
            catch (UserCancelledTestException) // if the prompt was opened from a : after returning to a Post-Run
            {
                return returnValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the value entered, the suppression value, or an empty string. setOutputVar
        /// decides whether that value is written to the variable named by AskForDataVariableName.
        /// Each variable type writes to a different store: Config to the config set, Integer to the
        /// evaluator, and String and FilePath to settings.
        /// </summary>
        private string mHandleAskForData(string substitutedMessage, string data, OneOfNCombo askForDataConfig, bool setOutputVar)
        {
            string result = string.Empty;
            var argsWrapper = new AskForDataArgsWrapper
            {
                BrowseEnabled = AskForDataBrowseEnabled,
                BrowseFileType = AskForDataBrowseFileType,
                Caption = "Value Required",
                Message = substitutedMessage,
                InitialData = data, 
                ID = MessageIdGuid
            };

            // If this prompt is being inspected for supression, maybe use the suppression
            bool suppressMessage = UserMsg.RemoteSuppressAllMessages || UserMsg.RemoteSuppressSimpleMessages;
            // With remote suppression on, no prompt is shown in any branch below. The suppression
            // value is used if enabled; otherwise the result stays empty and no variable is
            // written.
            if (suppressMessage)
            {
                if (mAskForDataSuppressionValueEnabled)
                {
                    result = AskForDataSuppressionValue;
                }
                else
                {
                    setOutputVar = false;
                }
            }

            // Note that actual values in UA XML files are guaranteed to be numeric (specified in UoLs) but could be
            // non-numeric mid-macro substitution (i.e. must evaluate at run-time)
            switch (mAskForDataVariableType)
            {
                // The dialog lists the restored config's choices with data preselected. Cancel
                // throws UserCancelledTestException before any variable is set.
                case VariableType.Config:
                    // Show config-choice dialog (or just use known value if suppression is active)
                    if (!suppressMessage)
                    {
                        // prompt for config selection
                        var configComboDialog = new UserConfigComboDialog
                        {
                            Caption = "Select Config Choice",
                            Instructions = substitutedMessage,
                            Choices = new List<Choice>(askForDataConfig.Choices),
                            CanEdit = askForDataConfig.CanEdit,
                            StartPosition = FormStartPosition.CenterParent,
                            SelectedChoiceValue = data
                        };
                        DialogResult configSelectionResult = configComboDialog.ShowDialog();
                        configComboDialog.Dispose();
                        if (configSelectionResult == DialogResult.Cancel)
                        {
                            throw new UserCancelledTestException();
                        }

                        result = configComboDialog.SelectedChoiceValue;
                    }
                    // Set output var if explicitly or via suppression
                    if (setOutputVar)
                    {
                        Api.Singletons.Config.SetVariable(AskForDataVariableName, result);
                    }
                    break;

                case VariableType.Integer:
                    // Show data prompt (or just use known value if suppression is active)
                    if (!suppressMessage)
                    {
                        // DataValidation chooses the prompt. Double returns text such as "2.5" and
                        // Integer returns text such as "42", both formatted with the invariant
                        // culture, so a dot is used whatever the UI culture. Any other validation
                        // value throws.
                        switch (mDataValidation)
                        {
                            case AskForDataValidation.Double:
                                result = Api.StaticMethods.AskForDouble(null, argsWrapper).ToString(CultureInfo.InvariantCulture);
                                break;
                            case AskForDataValidation.Integer:
                                result = Api.StaticMethods.AskForLong(null, argsWrapper).ToString(CultureInfo.InvariantCulture);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    // Set output var if explicitly or via suppression
                    if (setOutputVar)
                    {
                        Api.Singletons.Evaluator.SetVar(AskForDataVariableName, result);
                    }
                    break;

                // FilePath shares the String path and stores the entered text as a setting.
                case VariableType.FilePath: // (fall into string)
                case VariableType.String:
                    // Show data prompt (or just use known value if suppression is active)
                    if (!suppressMessage)
                    {
                        result = Api.StaticMethods.AskForData(null, argsWrapper);
                    }
                    // Set output var if explicitly or via suppression
                    if (setOutputVar)
                    {
                        Api.Singletons.Settings.SetSetting(AskForDataVariableName, result);
                    }
                    break;

                default:
                    // Any other variable type throws, even when suppression is active, because
                    // this switch runs either way.
                    throw new ArgumentOutOfRangeException();
            }
            return result;
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Testing conf files upgraded from LSM handle this Enum differently by an unknown authoring tool mechanism
        ///   button1, button2, or button3
        /// Here is a routine to handle all cases
        /// </summary>
        /// <param name="buttonIndex"></param>
        /// <returns></returns>
        public static MessageBoxDefaultButton GetDefaultButton(int buttonIndex)
        {
            // Matches by the enum member's name ending in the index digits, e.g. index 2 matches
            // Button2. Index 0, a negative index or one with no matching member falls back to
            // Button1.
            foreach (MessageBoxDefaultButton button in Enum.GetValues(typeof (MessageBoxDefaultButton)))
            {
                if (button.ToString().EndsWith(buttonIndex.ToString()))
                {
                    return button;
                }
            }
            return MessageBoxDefaultButton.Button1;
        }

        #endregion
    }
}
