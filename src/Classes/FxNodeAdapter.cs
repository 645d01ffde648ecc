/*
 * Wraps a framework FxNode in the NodeAdapter hierarchy and exposes its Fx (converted with
 * EnumConverters) and its Name. The indexer passes each child node to NodeAdapter.MakeNode, so
 * callers walk the tree only through adapters.
 */
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.GeneratedAppCore;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.DigitalTestApps.Framework.MathExpr;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class FxNodeAdapter : NodeAdapter, IFwFxNode
    {

        /// <summary>
        /// A typed copy of the reference kept alongside the base one, so FxNode members can be
        /// reached without a cast.
        /// </summary>
        private readonly FxNode mFwObject;
        public FxNodeAdapter(FxNode fwObject)
            : base(fwObject)
        {

            this.mFwObject = fwObject;

        }

        public FxType Fx
        {
            get
            {
                return EnumConverters.ToUdaType(this.mFwObject.Fx);
            }
        }

        public string Name
        {
            get
            {
                return this.mFwObject.Name;
            }
        }

        public override string ToString()
        {
            return this.mFwObject.ToString();
        }

        public override IFwNode this[int idx]
        {
            get
            {

                Node itemValue = this.mFwObject[idx];
                return NodeAdapter.MakeNode(itemValue);

            }
        }
    }
}
