/*
 * Converts enum values one-to-one between the framework libraries' enums and the same-named
 * FrameworkApi enums, for post, message, edit, connection, function-node and limits types. Each
 * pair has a ToUdaType that takes the framework value and a ToFwType that goes back. Both are
 * plain switches that map each member to the member of the same name and throw
 * ArgumentOutOfRangeException on anything else. So for every listed member, a round trip returns
 * the starting value. Adapters such as TellArgsAdapter call these in property getters and setters,
 * so an unmapped value shows up there as an exception.
 */
using System;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.DigitalTestApps.Framework.MathExpr;
using Keysight.DigitalTestApps.Framework.Remote;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.GeneratedAppCore;
using Keysight.DigitalTestApps.Framework.AppUtils;
using AppUtils = Keysight.DigitalTestApps.Framework.AppUtils;

namespace Keysight.N5467X.FwAdapter3
    {
    /// <summary>
    /// Holds no state. Methods declared with this can also be called as extension methods; the
    /// others are called only in the form EnumConverters.ToUdaType(value).
    /// </summary>
    public static class EnumConverters
        {
        /// <summary>
        /// Maps the framework PostType to the FrameworkApi PostType by member name, for example
        /// Connect to Connect. Any other value, such as an integer cast to the enum, reaches the
        /// default branch.
        /// </summary>
        public static PostType ToUdaType(Keysight.DigitalTestApps.Framework.Basics.PostType PostType)
            {
            switch (PostType)
                {
                case Keysight.DigitalTestApps.Framework.Basics.PostType.Both:
                    return Keysight.N5467X.FrameworkApi.Framework.PostType.Both;
                case Keysight.DigitalTestApps.Framework.Basics.PostType.Connect:
                    return Keysight.N5467X.FrameworkApi.Framework.PostType.Connect;
                case Keysight.DigitalTestApps.Framework.Basics.PostType.Disconnect:
                    return Keysight.N5467X.FrameworkApi.Framework.PostType.Disconnect;
                // The exception carries only the parameter name, not the value, so the caller
                // learns which converter failed but not which number it got.
                default:
                    throw new ArgumentOutOfRangeException("PostType");
                }
            }

        /// <summary>
        /// Inverse of the method above. It is declared as an extension, so a FrameworkApi PostType
        /// value can call postType.ToFwType() directly.
        /// </summary>
        public static Keysight.DigitalTestApps.Framework.Basics.PostType ToFwType(this PostType postType)
            {
            switch (postType)
                {
                case PostType.Both:
                    return Keysight.DigitalTestApps.Framework.Basics.PostType.Both;
                case PostType.Connect:
                    return Keysight.DigitalTestApps.Framework.Basics.PostType.Connect;
                case PostType.Disconnect:
                    return Keysight.DigitalTestApps.Framework.Basics.PostType.Disconnect;
                default:
                    throw new ArgumentOutOfRangeException("postType");
                }
            }

        /// <summary>
        /// Covers six message kinds: Debug, Error, Information, Log, Warning and Event. The
        /// TellArgsAdapter.MessageType getter goes through this method, so a TellArgs holding any
        /// other value makes that getter throw.
        /// </summary>
        public static EMsgType ToUdaType(this Keysight.DigitalTestApps.Framework.Basics.EMsgType eMsgType)
            {
            switch (eMsgType)
                {
                case Keysight.DigitalTestApps.Framework.Basics.EMsgType.Debug:
                    return EMsgType.Debug;
                case Keysight.DigitalTestApps.Framework.Basics.EMsgType.Error:
                    return EMsgType.Error;
                case Keysight.DigitalTestApps.Framework.Basics.EMsgType.Information:
                    return EMsgType.Information;
                case Keysight.DigitalTestApps.Framework.Basics.EMsgType.Log:
                    return EMsgType.Log;
                case Keysight.DigitalTestApps.Framework.Basics.EMsgType.Warning:
                    return EMsgType.Warning;
                case Keysight.DigitalTestApps.Framework.Basics.EMsgType.Event:
                    return EMsgType.Event;
                default:
                    throw new ArgumentOutOfRangeException("eMsgType");
                }
            }

        /// <summary>
        /// Used by the TellArgsAdapter.MessageType setter. A value outside the six cases throws
        /// before the assignment runs, so the wrapped TellArgs keeps its old MessageType.
        /// </summary>
        public static Keysight.DigitalTestApps.Framework.Basics.EMsgType ToFwType(this EMsgType eMsgType)
            {
            switch (eMsgType)
                {
                case EMsgType.Debug:
                    return Keysight.DigitalTestApps.Framework.Basics.EMsgType.Debug;
                case EMsgType.Error:
                    return Keysight.DigitalTestApps.Framework.Basics.EMsgType.Error;
                case EMsgType.Information:
                    return Keysight.DigitalTestApps.Framework.Basics.EMsgType.Information;
                case EMsgType.Log:
                    return Keysight.DigitalTestApps.Framework.Basics.EMsgType.Log;
                case EMsgType.Warning:
                    return Keysight.DigitalTestApps.Framework.Basics.EMsgType.Warning;
                case EMsgType.Event:
                    return Keysight.DigitalTestApps.Framework.Basics.EMsgType.Event;
                default:
                    throw new ArgumentOutOfRangeException("eMsgType");
                }
            }

        /// <summary>
        /// Three edit kinds map across: Constant, Bracket and Browse. The framework enum here comes
        /// from the TestSteps namespace.
        /// </summary>
        public static EditType ToUdaType(Keysight.DigitalTestApps.Framework.TestSteps.EditType editType)
            {
            switch (editType)
                {
                case Keysight.DigitalTestApps.Framework.TestSteps.EditType.Constant:
                    return EditType.Constant;
                case Keysight.DigitalTestApps.Framework.TestSteps.EditType.Bracket:
                    return EditType.Bracket;
                case Keysight.DigitalTestApps.Framework.TestSteps.EditType.Browse:
                    return EditType.Browse;
                default:
                    throw new ArgumentOutOfRangeException("editType");
                }
            }

        /// <summary>
        /// Reverse of the EditType mapping, so ToFwType(ToUdaType(x)) returns x for each of the
        /// three members.
        /// </summary>
        public static Keysight.DigitalTestApps.Framework.TestSteps.EditType ToFwType(this EditType editType)
            {
            switch (editType)
                {
                case EditType.Constant:
                    return Keysight.DigitalTestApps.Framework.TestSteps.EditType.Constant;
                case EditType.Bracket:
                    return Keysight.DigitalTestApps.Framework.TestSteps.EditType.Bracket;
                case EditType.Browse:
                    return Keysight.DigitalTestApps.Framework.TestSteps.EditType.Browse;
                default:
                    throw new ArgumentOutOfRangeException("editType");
                }
            }

        /// <summary>
        /// SiclDevice.ConnectionType is a nested enum. Only Lan and Usb are mapped; every other
        /// value throws.
        /// </summary>
        public static ConnectionType ToUdaType(
            AppUtils.SiclDevice.ConnectionType connectionType)
            {
            switch (connectionType)
                {
                case AppUtils.SiclDevice.ConnectionType.Lan:
                    return ConnectionType.Lan;
                case AppUtils.SiclDevice.ConnectionType.Usb:
                    return ConnectionType.Usb;
                default:
                    throw new ArgumentOutOfRangeException("connectionType");
                }
            }

        /// <summary>
        /// Reverse of the connection mapping, so a round trip returns Lan or Usb unchanged.
        /// </summary>
        public static AppUtils.SiclDevice.ConnectionType ToFwType(this ConnectionType connectionType)
            {
            switch (connectionType)
                {
                case ConnectionType.Lan:
                    return AppUtils.SiclDevice.ConnectionType.Lan;
                case ConnectionType.Usb:
                    return AppUtils.SiclDevice.ConnectionType.Usb;
                default:
                    throw new ArgumentOutOfRangeException("connectionType");
                }
            }

        /// <summary>
        /// FxNode.FxType is nested in the expression library's FxNode. All five members map across,
        /// including Unknown, which is returned as a normal value rather than treated as an error.
        /// </summary>
        public static FxType ToUdaType(FxNode.FxType fx)
            {
            switch (fx)
                {
                case FxNode.FxType.All:
                    return FxType.All;
                case FxNode.FxType.Constant:
                    return FxType.Constant;
                case FxNode.FxType.Dependent:
                    return FxType.Dependent;
                case FxNode.FxType.Independent:
                    return FxType.Independent;
                case FxNode.FxType.Unknown:
                    return FxType.Unknown;
                default:
                    throw new ArgumentOutOfRangeException("fx");
                }
            }

        /// <summary>
        /// Declared without this, so it is called as EnumConverters.ToFwType(fx); the FxType
        /// argument type selects this overload among the ToFwType methods.
        /// </summary>
        public static FxNode.FxType ToFwType(FxType fx)
            {
            switch (fx)
                {
                case FxType.All:
                    return FxNode.FxType.All;
                case FxType.Constant:
                    return FxNode.FxType.Constant;
                case FxType.Dependent:
                    return FxNode.FxType.Dependent;
                case FxType.Independent:
                    return FxNode.FxType.Independent;
                case FxType.Unknown:
                    return FxNode.FxType.Unknown;
                default:
                    throw new ArgumentOutOfRangeException("fx");
                }
            }

        /// <summary>
        /// Seven limit kinds map by name, from the single-sided HighLimit and LowLimit to Inband
        /// and Outband. The order of the cases carries no meaning because each member has its own
        /// branch.
        /// </summary>
        public static LimitsType ToUdaType(ComplianceLimits.LimitsType type)
            {
            switch (type)
                {
                case ComplianceLimits.LimitsType.HighLimit:
                    return LimitsType.HighLimit;
                case ComplianceLimits.LimitsType.NeitherLimit:
                    return LimitsType.NeitherLimit;
                case ComplianceLimits.LimitsType.LowLimit:
                    return LimitsType.LowLimit;
                case ComplianceLimits.LimitsType.EqualLimit:
                    return LimitsType.EqualLimit;
                case ComplianceLimits.LimitsType.EitherLimit:
                    return LimitsType.EitherLimit;
                case ComplianceLimits.LimitsType.Inband:
                    return LimitsType.Inband;
                case ComplianceLimits.LimitsType.Outband:
                    return LimitsType.Outband;
                default:
                    throw new ArgumentOutOfRangeException("type");
                }
            }

        /// <summary>
        /// Reverse of the limits mapping. ComplianceLimits.LimitsType is a nested enum, and a round
        /// trip returns the starting value for all seven members.
        /// </summary>
        public static ComplianceLimits.LimitsType ToFwType(this LimitsType type)
            {
            switch (type)
                {
                case LimitsType.HighLimit:
                    return ComplianceLimits.LimitsType.HighLimit;
                case LimitsType.NeitherLimit:
                    return ComplianceLimits.LimitsType.NeitherLimit;
                case LimitsType.LowLimit:
                    return ComplianceLimits.LimitsType.LowLimit;
                case LimitsType.EqualLimit:
                    return ComplianceLimits.LimitsType.EqualLimit;
                case LimitsType.EitherLimit:
                    return ComplianceLimits.LimitsType.EitherLimit;
                case LimitsType.Inband:
                    return ComplianceLimits.LimitsType.Inband;
                case LimitsType.Outband:
                    return ComplianceLimits.LimitsType.Outband;
                default:
                    throw new ArgumentOutOfRangeException("type");
                }
            }
        }
    }
