/*
 * Wraps a framework MulDivNode as a NodeAdapter. ToString returns the wrapped node's own text
 * rendering.
 */
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.MathExpr;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class MulDivNodeAdapter : NodeAdapter
    {

        private readonly MulDivNode mFwObject;
        public MulDivNodeAdapter(MulDivNode fwObject)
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
