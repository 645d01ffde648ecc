/*
 * Base class for the commands of a low-level API, plus one concrete command. The constructor
 * parses the line with ArslParser into a command word and a parameter list; a parse exception is
 * stored as InvalidReason instead of being thrown, and Valid and Validate report it. Subclasses
 * add their own checks to InvalidReason, answer and rewrite references to variables, configs and
 * connections, and implement Do. DoCommand refuses debug runs for commands built with canDebug
 * false and otherwise returns Do's result. ExecuteArslCommand takes exactly one parameter and
 * passes it to Automation.ExecuteArsl.
 */
using System;
using System.Collections.Generic;
using Keysight.DigitalTestApps.Framework.AppUtils;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3.LowLevelApi
{
    public abstract class LowLevelApiCommand
    {
        private readonly bool mCanDebug;
        private readonly string mCommandLine;
        private readonly string mCommand;
        /// <summary>
        /// Starts as an empty list, so after a parse failure NumParameters is 0 and GetParameter
        /// returns an empty string.
        /// </summary>
        private readonly List<string> mParameters = new List<string>();

        protected LowLevelApiCommand(string commandLine, bool canDebug)
        {
            mCommandLine = commandLine;

            mCanDebug = canDebug;

            try
            {
                ArslParser parser = new ArslParser();
                parser.Parse(commandLine);

                mCommand = parser.Command;
                mParameters = parser.Parameters;
            }
            catch (Exception e)
            {
                InvalidReason = e.Message;
            }
        }


        internal bool Valid
        {
            // A command is valid when no reason is recorded, whether InvalidReason is null or
            // empty.
            get { return string.IsNullOrEmpty(InvalidReason); }
        }

        internal abstract bool ReferencesInternalVariable(string variableName);

        internal abstract bool ReferencesConfig(string variableName);

        internal abstract bool ReferencesConnection(string connectionName);

        internal abstract void ChangeInternalVariableReference(string currentName,
            string newName);

        internal abstract void ChangeConfigReference(string currentName,
            string newName);

        internal abstract void ChangeConnectionReference(string currentName,
            string newName);

        protected string InvalidReason
        {
            get;
            set;
        }


        internal string CommandLine
        {
            get { return mCommandLine; }
        }

        public virtual bool IsConnectionChangeCommand
        {
            get { return false; }
        }

        internal string Command
        {
            get { return mCommand; }
        }


        protected int NumParameters
        {
            get { return mParameters.Count; }
        }


        internal string Validate()
        {
            return InvalidReason;
        }


        internal string DoCommand(bool debugRun)
        {
            Validate();

            // In a debug run a command built with canDebug false returns this message instead of
            // running Do.
            if (debugRun && !mCanDebug)
            {
                return "Valid command, but can only be executed inside a live application.";
            }

            return Do();
        }

        protected abstract string Do();


        /// <summary>
        /// Numbering starts at 1. With parameters a and b, GetParameter(2) gives b and
        /// GetParameter(3) gives an empty string.
        /// </summary>
        internal string GetParameter(int oneBasedParameterNum)
        {
            if (mParameters.Count < oneBasedParameterNum)
            {
                return String.Empty;
            }

            return mParameters[oneBasedParameterNum - 1];
        }


        protected void ChangeParameter(int oneBasedParameterNum, string newValue)
        {
            if (mParameters.Count < oneBasedParameterNum)
            {
                throw new ArgumentException("Can't change parameter " + oneBasedParameterNum
                                        + "; LowLevelApi command " + Command + " only has "
                                        + mParameters.Count + " parameters.");
            }

            // Stores the value trimmed, so a null newValue throws.
            mParameters[oneBasedParameterNum - 1] = newValue.Trim();
        }
    }



    public class ExecuteArslCommand : LowLevelApiCommand
    {
        internal ExecuteArslCommand(string commandLine)
            : base(commandLine, false)
        {
            // Returns early so that a parse error message is not overwritten by the count check.
            if (!string.IsNullOrEmpty(InvalidReason))
            {
                return;
            }

            // Exactly one parameter is required. An ARSL command containing spaces has to be
            // quoted so it parses as a single parameter.
            if (NumParameters != 1)
            {
                InvalidReason =
                    "Arsl requires one argument: arsl command.\n\nExample: ExecuteArsl \"SelectedTests 1\"\n\nNote: Argument quotes are required if the command contains spaces.";
            }

        }

        internal static bool Is(string commandLine)
        {
            // Matches the bare word, or the word followed by a space, case-sensitively, so
            // ExecuteArslX does not match.
            return commandLine.Equals("ExecuteArsl") ||
                           commandLine.StartsWith("ExecuteArsl ");
        }

        protected override string Do()
        {

            Automation.ExecuteArsl(GetParameter(1));
            // The result is always an empty string: nothing from ExecuteArsl is passed back.
            return String.Empty;
        }

        /// <summary>
        /// The only parameter is raw ARSL text that is not searched here, so every reference query
        /// returns false and every rename does nothing.
        /// </summary>
        internal override bool ReferencesConnection(string connectionName)
        {
            return false;
        }

        internal override void ChangeInternalVariableReference(string currentName, string newName)
        {
        }

        internal override void ChangeConnectionReference(string currentName, string newName)
        {
        }

        internal override bool ReferencesInternalVariable(string variableName)
        {
            return false;
        }

        internal override bool ReferencesConfig(string variableName)
        {
            return false;
        }

        internal override void ChangeConfigReference(string currentName, string newName)
        {
        }
    }
}
