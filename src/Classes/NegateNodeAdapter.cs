/*
 * Wraps a framework NegateNode as a NodeAdapter. ToString returns the wrapped node's own text
 * rendering.
 */
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.MathExpr;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class NegateNodeAdapter : NodeAdapter
    {

        private readonly NegateNode mFwObject;
        public NegateNodeAdapter(NegateNode fwObject)
            : base(fwObject)
        {

            this.mFwObject = fwObject;

        }

        public override string ToString()
        {
            return this.mFwObject.ToString();
        }
    }
}
