// Part of the stand-in for the test-app framework host: expression nodes and a recursive-descent parser.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Keysight.DigitalTestApps.Framework.MathExpr
{
    /// <summary>A parsed expression; ToString gives the source text the node was parsed from.</summary>
    public abstract class Node
    {
        readonly Node[] mChildren;
        internal string Text;

        protected Node(params Node[] children) { mChildren = children; }

        public int ChildCount { get { return mChildren.Length; } }

        public Node this[int index] { get { return mChildren[index]; } }

        public override string ToString() { return Text; }
    }

    public class LiteralNode : Node
    {
        internal readonly double Value;
        internal LiteralNode(double value) { Value = value; }
    }

    public class SymbolNode : Node
    {
        internal SymbolNode(string symbol) { Symbol = symbol; }
        public string Symbol { get; }
    }

    public class NegateNode : Node
    {
        internal NegateNode(Node operand) : base(operand) { }
    }

    public class AddSubNode : Node
    {
        internal readonly char Op;
        internal AddSubNode(char op, Node left, Node right) : base(left, right) { Op = op; }
    }

    public class MulDivNode : Node
    {
        internal readonly char Op;
        internal MulDivNode(char op, Node left, Node right) : base(left, right) { Op = op; }
    }

    public class ArrayNode : Node
    {
        internal ArrayNode(List<Node> items) : base(items.ToArray()) { }
    }

    public class FxNode : Node
    {
        public enum FxType { All, Constant, Dependent, Independent, Unknown }

        internal FxNode(string name, List<Node> args) : base(args.ToArray()) { Name = name; }
        public string Name { get; }
        public FxType Fx { get; } = FxType.Unknown;
    }

    /// <summary>sum := product (+|- product)*; product := unary (*|/ unary)*; unary := -unary | +unary | primary;
    /// primary := number | name | name(list) | [list] | (sum). The grammar is the same with or without forUda.</summary>
    public class Parser
    {
        string mText;
        int mPos;

        public Node Parse(string expression, bool forUda)
        {
            if (expression == null) throw new ArgumentNullException("expression");
            var parser = new Parser { mText = expression };
            var node = parser.Sum();
            if (parser.Peek() != '\0') throw parser.Error();
            return node;
        }

        Node Sum()
        {
            int start = Start();
            var node = Product();
            for (char op; (op = Peek()) == '+' || op == '-';)
            {
                mPos++;
                node = Mark(new AddSubNode(op, node, Product()), start);
            }
            return node;
        }

        Node Product()
        {
            int start = Start();
            var node = Unary();
            for (char op; (op = Peek()) == '*' || op == '/';)
            {
                mPos++;
                node = Mark(new MulDivNode(op, node, Unary()), start);
            }
            return node;
        }

        Node Unary()
        {
            int start = Start();
            if (Eat('+')) return Unary();
            return Eat('-') ? Mark(new NegateNode(Unary()), start) : Primary();
        }

        Node Primary()
        {
            int start = Start();
            char c = Peek();
            if (Eat('('))
            {
                var inner = Sum();
                Expect(')');
                return inner;
            }
            if (Eat('[')) return Mark(new ArrayNode(List(']')), start);
            if (char.IsDigit(c) || c == '.')
            {
                while (mPos < mText.Length && (char.IsDigit(mText[mPos]) || mText[mPos] == '.')) mPos++;
                if (mPos < mText.Length && (mText[mPos] == 'e' || mText[mPos] == 'E'))
                {
                    int e = mPos + 1;
                    if (e < mText.Length && (mText[e] == '+' || mText[e] == '-')) e++;
                    if (e < mText.Length && char.IsDigit(mText[e])) for (mPos = e; mPos < mText.Length && char.IsDigit(mText[mPos]);) mPos++;
                }
                double value;
                if (!double.TryParse(mText.Substring(start, mPos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    throw Error(start);
                return Mark(new LiteralNode(value), start);
            }
            if (char.IsLetter(c) || c == '_')
            {
                while (mPos < mText.Length && (char.IsLetterOrDigit(mText[mPos]) || mText[mPos] == '_' || mText[mPos] == '.')) mPos++;
                var name = mText.Substring(start, mPos - start);
                return Mark(Eat('(') ? (Node)new FxNode(name, List(')')) : new SymbolNode(name), start);
            }
            throw Error();
        }

        List<Node> List(char close)
        {
            var items = new List<Node>();
            if (Eat(close)) return items;
            do items.Add(Sum()); while (Eat(','));
            Expect(close);
            return items;
        }

        char Peek()
        {
            while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos])) mPos++;
            return mPos < mText.Length ? mText[mPos] : '\0';
        }

        int Start()
        {
            Peek();
            return mPos;
        }

        bool Eat(char c)
        {
            if (Peek() != c) return false;
            mPos++;
            return true;
        }

        void Expect(char c)
        {
            if (!Eat(c)) throw Error();
        }

        Node Mark(Node node, int start)
        {
            node.Text = mText.Substring(start, mPos - start).Trim();
            return node;
        }

        FormatException Error(int at = -1)
        {
            if (at < 0) at = mPos;
            var what = at < mText.Length ? "'" + mText[at] + "'" : "end of text";
            return new FormatException("Syntax error at " + what + " (position " + at + ") in expression: " + mText);
        }
    }
}
