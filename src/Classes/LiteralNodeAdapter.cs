/*
 * Wraps a framework LiteralNode as a NodeAdapter. ToString returns the wrapped node's own text, so
 * the rendering comes from the framework.
 */
using Keysight.DigitalTestApps.Framework.MathExpr;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class LiteralNodeAdapter : NodeAdapter
    {

        private readonly LiteralNode mFwObject;
        public LiteralNodeAdapter(LiteralNode fwObject)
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
