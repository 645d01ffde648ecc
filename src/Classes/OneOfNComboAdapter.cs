/*
 * Adapts a framework OneOfNCombo to IFwOneOfNComboAdapter. LabelString passes straight through,
 * CanEdit is converted between the enum types by EnumConverters, and FwObject returns the wrapped
 * object itself. Choices converts in both directions: the getter wraps the framework choices in
 * ChoiceAdapter objects, and the setter builds new framework Choice objects from the adapters it
 * is given.
 */
using System.Linq;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using EnumConverters = Keysight.N5467X.FwAdapter3.EnumConverters;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class OneOfNComboAdapter : IFwOneOfNComboAdapter
    {

        private readonly OneOfNCombo mFwObject;


        public OneOfNComboAdapter(OneOfNCombo fwObject)
        {

            mFwObject = fwObject;

        }

        public object FwObject
        {
            get
            {
                return this.mFwObject;
            }
        }

        public string LabelString
        {
            get
            {
                return this.mFwObject.LabelString;
            }
            set
            {
                this.mFwObject.LabelString = value;
            }
        }

        public IFwChoiceAdapter[] Choices
        {
            get
            {

                // Each adapter wraps the framework Choice c itself. The initializer writes c's own
                // Name and Value back through the adapter's setters, so the choice ends unchanged.
                var returnValue = this.mFwObject.Choices.Select(c => new ChoiceAdapter(c)
                                                           {
                                                               Name = c.Name, 
                                                               Value = c.Value
                                                           });
                return returnValue.ToArray();

            }
            set
            {

                // The combo receives new Choice objects copied from each adapter's Name and Value,
                // never the caller's objects. A null array makes Select throw
                // ArgumentNullException.
                var choices = value.Select(c => new
                                                  Choice
                                                  {
                                                      Name = c.Name, 
                                                      Value = c.Value
                                                  });
                this.mFwObject.Choices = choices.ToArray();

            }
        }

        public Keysight.N5467X.FrameworkApi.Framework.EditType CanEdit
        {
            get
            {
                return EnumConverters.ToUdaType(this.mFwObject.CanEdit);
            }
            set
            {
                this.mFwObject.CanEdit = EnumConverters.ToFwType(value);
            }
        }
    }
}
