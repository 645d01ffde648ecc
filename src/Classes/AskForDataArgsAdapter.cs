/*
 * Presents an AskForDataArgs through IFwAskForDataArgsAdapter. Wrap, message, caption and initial
 * data read and write the wrapped object directly. ID and browse settings go through one
 * AskForDataArgsPropertyManager built over the same object.
 */
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class AskForDataArgsAdapter : IFwAskForDataArgsAdapter
    {
        private readonly AskForDataArgs mFwObject;
        private readonly AskForDataArgsPropertyManager mPropertyManager;

        public AskForDataArgsAdapter(AskForDataArgs fwObject)
        {
            mFwObject = fwObject;
            // Built once per adapter over the same wrapped args that the direct properties use.
            mPropertyManager = new AskForDataArgsPropertyManager(mFwObject);
        }

        public bool Wrap { get { return mFwObject.Wrap; } set { mFwObject.Wrap = value; } }

        public string Message { get { return mFwObject.Message; } set { mFwObject.Message = value; } }
        public string Caption { get { return mFwObject.Caption; } set { mFwObject.Caption = value; } }

        public string InitialData { get { return mFwObject.InitialData; } set { mFwObject.InitialData = value; } }

        /// <summary>
        /// ID, BrowseEnabled and BrowseFileType pass both get and set to the property manager.
        /// </summary>
        public string ID { get { return mPropertyManager.GetId(); } set { mPropertyManager.SetId(value); } }

        public bool BrowseEnabled { get { return mPropertyManager.GetBrowseEnabled(); } set { mPropertyManager.SetBrowseEnabled(value); } }

        public string BrowseFileType { get { return mPropertyManager.GetBrowseFileType(); } set { mPropertyManager.SetBrowseFileType(value); } }
    }
}
