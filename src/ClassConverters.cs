/*
 * Converts between framework argument and device types and their adapter counterparts. Most
 * ToUdaType methods wrap a framework object in an adapter and copy its fields onto it. Most
 * ToFwType methods build a new framework object from an adapter's values, and the Sicl and
 * Evaluator ones instead unwrap the object the adapter holds. Values that have no plain property,
 * such as IDs and browse settings, are set through property manager helpers. Enum-valued members
 * are converted with their own ToUdaType or ToFwType extensions.
 */
using System.Linq;
using System;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.Remote;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FwAdapter3.Classes;
using Keysight.N5467X.FwAdapter3.Singletons;

namespace Keysight.N5467X.FwAdapter3
{
    public static class ClassConverters
    {
        public static TellArgsAdapter ToUdaType(TellArgs args)
        {
            // Wraps args and also copies its fields onto the adapter; MessageType is translated to
            // the adapter's enum.
            var result = new TellArgsAdapter(args)
                {
                    Caption = args.Caption,
                    Message = args.Message,
                    Wrap = args.Wrap,
                    ID = args.ID,
                    MessageType = args.MessageType.ToUdaType()
                };
            return result;
        }

        public static PostArgs ToFwType(this IFwPostArgsAdapter argsAdapter)
        {
            // A new PostArgs is built from the adapter's values; PostType is mapped to the
            // framework enum.
            var result = new PostArgs
                {
                    Summary = argsAdapter.Summary, 
                    Message = argsAdapter.Message, 
                    Type = argsAdapter.PostType.ToFwType()
                };
            return result;
        }

        public static TellArgs ToFwType(this IFwTellArgsAdapter argsAdapter)
        {
            var result = new TellArgs
                {
                    Caption = argsAdapter.Caption,
                    Message = argsAdapter.Message,
                    Wrap = argsAdapter.Wrap,
                    ID = argsAdapter.ID,
                    MessageType = argsAdapter.MessageType.ToFwType()
                };
            // After the initializer has set the ID, the ID is passed to TellArgsPropertyManager as
            // well.
            new TellArgsPropertyManager(result).SetId(argsAdapter.ID);
            return result;
        }

        public static MessageEventArgsAdapter ToUdaType(MessageEventArgs args)
        {
            var result = new MessageEventArgsAdapter(args)
                {   Buttons = args.Buttons, 
                    Caption = args.Caption,
                    DefaultButton = args.DefaultButton,
                    Icon = args.Icon,
                    Message = args.Message,
                    SuppressionResponse = args.SuppressionResponse, 
                    Wrap = args.Wrap
                };
            return result;
        }

        public static MessageEventArgs ToFwType(this IFwMessageEventArgsAdapter argsAdapter)
        {
            var result = new MessageEventArgs
                {   Buttons = argsAdapter.Buttons, 
                    Caption = argsAdapter.Caption,
                    DefaultButton = argsAdapter.DefaultButton,
                    Icon = argsAdapter.Icon,
                    Message = argsAdapter.Message,
                    SuppressionResponse = argsAdapter.SuppressionResponse, 
                    Wrap = argsAdapter.Wrap
                };
            // MessageEventArgs gets no ID in the initializer; the ID is set only through the
            // property manager.
            new MessageEventArgsPropertyManager(result).SetId(argsAdapter.ID);
            return result;
        } 

        public static AskForDataArgsAdapter ToUdaType(AskForDataArgs args)
        {
            // Wrap is not copied in this direction, though ToFwType below copies it.
            var result = new AskForDataArgsAdapter(args)
                {
                    Caption = args.Caption, 
                    InitialData = args.InitialData, 
                    Message = args.Message,
                };
            return result;
        }

        public static AskForDataArgs ToFwType(this IFwAskForDataArgsAdapter argsAdapter)
        {
            var result = new AskForDataArgs
                {  
                    Caption = argsAdapter.Caption, 
                    InitialData = argsAdapter.InitialData, 
                    Message = argsAdapter.Message,
                    Wrap = argsAdapter.Wrap,
                };
            // The ID, browse flag and browse file type are set through the property manager after
            // construction.
            var helper = new AskForDataArgsPropertyManager(result);
            helper.SetId(argsAdapter.ID);
            helper.SetBrowseEnabled(argsAdapter.BrowseEnabled); 
            helper.SetBrowseFileType(argsAdapter.BrowseFileType);
            return result;
        }

        public static SiclAdapter ToUdaType(Sicl io)
        {
            // Wraps the connection without copying any fields.
            return new SiclAdapter(io);
        }

        public static Sicl ToFwType(this IFwSiclAdapter io)
        {
            // An adapter whose FwObject is null or not a Sicl is rejected with ArgumentException.
            var result = io.FwObject as Sicl;
            if(result == null) throw new ArgumentException("Unable to retrieve io from connection");
            return result;
        }

        /// <summary>
        /// Maps the two directions one to one; any other value throws.
        /// </summary>
        public static Sicl.FileTransferDirection ToFwType(FrameworkApi.Framework.FileTransferDirection direction)
        {
            switch (direction)
            {
                case FrameworkApi.Framework.FileTransferDirection.ToExternal:
                    return Sicl.FileTransferDirection.ToExternal;
                case FrameworkApi.Framework.FileTransferDirection.ToFlash:
                    return Sicl.FileTransferDirection.ToFlash;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }

        /// <summary>
        /// Not an extension method. It accepts only the concrete EvaluatorAdapter, and any other
        /// IFwEvaluator implementation is rejected.
        /// </summary>
        public static Evaluator ToFwType(IFwEvaluator fwEvaluator)
        {
            var evaluatorAdapter = fwEvaluator as EvaluatorAdapter;
            if(evaluatorAdapter == null) throw new ArgumentException("Failed to access EvaluatorAdapter");

            var result = evaluatorAdapter.FwObject as Evaluator;
            if (result == null) throw new ArgumentException("Failed to access Evaluator");
            
            return result;
        }

        public static SiclDevice ToFwType(IFwSiclDeviceAdapter fwSiclDeviceAdapter)
        {
            // Copies every device field into a new SiclDevice, translating ConnectionMethod to the
            // framework enum.
            var result = new SiclDevice
                {
                    Address = fwSiclDeviceAdapter.Address,
                    DeviceName = fwSiclDeviceAdapter.DeviceName,
                    FormattedAddress = fwSiclDeviceAdapter.FormattedAddress,
                    FullErrorQuery = fwSiclDeviceAdapter.FullErrorQuery,
                    DetermineErrorNumerically =  fwSiclDeviceAdapter.DetermineErrorNumerically,
                    NoErrString = fwSiclDeviceAdapter.NoErrString,
                    ConnectionMethod = fwSiclDeviceAdapter.ConnectionMethod.ToFwType()
                };
            return result;
        }

        public static Choice ToFwType(IFwChoiceAdapter fwChoiceAdapter)
        {
            var result = new Choice
                {
                    Name = fwChoiceAdapter.Name,
                    Value = fwChoiceAdapter.Value
                };
            return result;
        }

        public static OneOfNCombo ToFwType(IFwOneOfNComboAdapter fwOneOfNComboAdapter)
        {
            // A null adapter maps to null.
            if (fwOneOfNComboAdapter == null) return null;
            // Each choice is copied into a new Choice; Select is deferred and runs when ToArray is
            // called below.
            var choices = fwOneOfNComboAdapter.Choices.Select(c => new Choice {Name = c.Name, Value = c.Value});
            var result = new OneOfNCombo
                {
                    LabelString = fwOneOfNComboAdapter.LabelString,
                    Choices = choices.ToArray(),
                    CanEdit = fwOneOfNComboAdapter.CanEdit.ToFwType()
                };
            return result;
        }
    }
}
