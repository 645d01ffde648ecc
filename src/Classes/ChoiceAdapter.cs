/*
 * Wraps a framework Choice behind IFwChoiceAdapter. Name and Value read and write straight through
 * to the wrapped object with no copy, so a change made here shows on the framework Choice at once.
 */
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class ChoiceAdapter : IFwChoiceAdapter
    {

        private readonly Choice mFwObject;

        public ChoiceAdapter(Choice fwObject)
        {

            mFwObject = fwObject;

        }


        public string Name
        {
            get
            {
                return this.mFwObject.Name;
            }
            set
            {
                this.mFwObject.Name = value;
            }
        }

        public string Value
        {
            get
            {
                return this.mFwObject.Value;
            }
            set
            {
                this.mFwObject.Value = value;
            }
        }
    }
}
