/*
 * Wraps a framework TellArgs object behind IFwTellArgsAdapter, so code on the FrameworkApi side
 * can read and write its message fields without using the framework type. Message, Caption and
 * Wrap pass straight through to the wrapped object. MessageType converts between the two EMsgType
 * enums through EnumConverters, and ID goes through a TellArgsPropertyManager built over the same
 * object.
 */
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;
using Keysight.DigitalTestApps.Framework.AppUtils;

namespace Keysight.N5467X.FwAdapter3.Classes
    {
    public class TellArgsAdapter : IFwTellArgsAdapter
        {
        #region Constructors
        /// <summary>
        /// The property manager is built from this same TellArgs instance, so ID edits and direct
        /// property edits land on one object.
        /// </summary>
        public TellArgsAdapter(TellArgs fwObject)
            {
            mFwObject = fwObject;
            mPropertyManager = new TellArgsPropertyManager(mFwObject);
            }
        #endregion

        #region Interface - IFwTellArgsAdapter
        public Keysight.N5467X.FrameworkApi.Framework.EMsgType MessageType
            {
            // Both directions throw ArgumentOutOfRangeException for an EMsgType value outside the
            // six members EnumConverters maps.
            get { return EnumConverters.ToUdaType(mFwObject.MessageType); }
            set { mFwObject.MessageType = EnumConverters.ToFwType(value); }
            }

        public string Message
            {
            get { return mFwObject.Message; }
            set { mFwObject.Message = value; }
            }

        public string Caption
            {
            get { return mFwObject.Caption; }
            set { mFwObject.Caption = value; }
            }

        public bool Wrap
            {
            get { return mFwObject.Wrap; }
            set { mFwObject.Wrap = value; }
            }

        public string ID
            {
            get { return mPropertyManager.GetId(); }
            set { mPropertyManager.SetId(value); }
            }
        #endregion

        #region Variables - Private
        private readonly TellArgs mFwObject;
        private readonly TellArgsPropertyManager mPropertyManager;
        #endregion
        }
    }
