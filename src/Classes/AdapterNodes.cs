/*
 * Wraps nodes of a parsed math expression in adapters that implement IFwNode. The base adapter
 * reports the child count, and on each index access it builds an adapter for that child. MakeNode
 * picks the adapter type from the child's runtime type.
 */
using System.Linq.Expressions;
using Keysight.DigitalTestApps.Framework.MathExpr;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public abstract class NodeAdapter : IFwNode
    {
        private readonly Node mFwObject;

        protected NodeAdapter(Node fwObject)
        {
            mFwObject = fwObject;
        }

        public int ChildCount { get { return mFwObject.ChildCount; }}

        public virtual IFwNode this[int i]
        {
            get
            {
                var realNode = mFwObject[i];
                // A new adapter is made on every access, so two reads of the same index return
                // different objects.
                return MakeNode(realNode);
            }
        }

        public static IFwNode MakeNode(Node realNode)
        {
            // Checks run in order and the first match wins; a node of any other type gives null.
            if(realNode is FxNode)
                return new FxNodeAdapter(realNode as FxNode);

            if (realNode is SymbolNode)
                return new SymbolNodeAdapter(realNode as SymbolNode);

            if (realNode is LiteralNode)
                return new LiteralNodeAdapter(realNode as LiteralNode);

            if (realNode is NegateNode)
                return new NegateNodeAdapter(realNode as NegateNode);

            if (realNode is ArrayNode)
                return new ArrayNodeAdapter(realNode as ArrayNode);

            if (realNode is AddSubNode)
                return new AddSubNodeAdapter(realNode as AddSubNode);

            if (realNode is MulDivNode)
                return new MulDivNodeAdapter(realNode as MulDivNode);

            return null;
        }
    }

    public class AddSubNodeAdapter : NodeAdapter
    {
        private readonly AddSubNode mFwObject;

        public AddSubNodeAdapter(AddSubNode fwObject) : base(fwObject)
        {
            mFwObject = fwObject;
        }

        public override string ToString()
        {
            // The text comes from the wrapped node.
            return mFwObject.ToString();
        }
    }

    public class ArrayNodeAdapter : NodeAdapter
    {
        private readonly ArrayNode mFwObject;

        public ArrayNodeAdapter(ArrayNode fwObject) : base(fwObject)
        {
            mFwObject = fwObject;
        }

        public override string ToString()
        {
            return mFwObject.ToString();
        }
    }
}
