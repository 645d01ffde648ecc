/*
 * Wraps a framework SymbolNode as a NodeAdapter and exposes its Symbol text read-only. ToString
 * returns the wrapped node's own rendering.
 */
using Keysight.DigitalTestApps.Framework.MathExpr;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class SymbolNodeAdapter : NodeAdapter, IFwSymbolNode
    {

        private readonly SymbolNode mFwObject;
        public SymbolNodeAdapter(SymbolNode fwObject)
            : base(fwObject)
        {

            mFwObject = fwObject;

        }


        public string Symbol
        {
            get
            {
                return this.mFwObject.Symbol;
            }
        }

        public override string ToString()
        {
            return this.mFwObject.ToString();
        }
    }
}
