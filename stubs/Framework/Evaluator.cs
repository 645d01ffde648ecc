// Part of the stand-in for the test-app framework host: the expression evaluator and its variables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Keysight.DigitalTestApps.Framework.MathExpr;

namespace Keysight.DigitalTestApps.Framework.TestSteps
{
    /// <summary>Numeric and text variables; expressions of numbers, variables, unary minus, + - * / and parentheses.</summary>
    public class Evaluator
    {
        public static Parser mParser = new Parser();
        static readonly Regex sClause = new Regex("%(CFG|STG|EV):([^%]*)%");
        readonly Dictionary<string, double> mNumbers = new Dictionary<string, double>();
        readonly Dictionary<string, string> mTexts = new Dictionary<string, string>();

        public static Evaluator Instance { get; } = new Evaluator();

        public void SetVar(string var, double val)
        {
            lock (mTexts) { mTexts.Remove(var); mNumbers[var] = val; }
        }

        public void SetVar(string var, string val)
        {
            lock (mTexts) { mNumbers.Remove(var); mTexts[var] = val; }
        }

        public bool IsVarDefined(string var)
        {
            lock (mTexts) return mNumbers.ContainsKey(var) || mTexts.ContainsKey(var);
        }

        public void RemoveVar(string var)
        {
            lock (mTexts) { mNumbers.Remove(var); mTexts.Remove(var); }
        }

        /// <summary>A text variable must hold a number; an unknown or non-numeric variable throws ArgumentException.</summary>
        public double GetVar(string var)
        {
            double value;
            var text = VarText(var);
            if (text == null) throw new ArgumentException("Unknown variable: " + var);
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
            throw new ArgumentException("Variable " + var + " is not numeric: " + text);
        }

        string VarText(string var)
        {
            double number;
            string text;
            lock (mTexts)
            {
                if (mNumbers.TryGetValue(var, out number)) return number.ToString("R", CultureInfo.InvariantCulture);
                return mTexts.TryGetValue(var, out text) ? text : null;
            }
        }

        /// <summary>Replaces %CFG:name%, %STG:name% and %EV:name%; unknown names keep their clause.</summary>
        public string SubstituteVars(string input)
        {
            if (string.IsNullOrEmpty(input)) return input;
            return sClause.Replace(input, m =>
            {
                string kind = m.Groups[1].Value, name = m.Groups[2].Value;
                var value = kind == "CFG" ? Config.GetInstance().GetVariable(name) : kind == "STG" ? Settings.GetInstance().GetSetting(name) : VarText(name);
                return value ?? m.Value;
            });
        }

        /// <summary>Substitutes, parses with mParser and computes; a syntax error throws FormatException.</summary>
        public double Evaluate(string str)
        {
            return Compute(mParser.Parse(SubstituteVars(str), true));
        }

        double Compute(Node node)
        {
            switch (node)
            {
                case LiteralNode literal: return literal.Value;
                case SymbolNode symbol: return GetVar(symbol.Symbol);
                case NegateNode _: return -Compute(node[0]);
                case AddSubNode add: return add.Op == '+' ? Compute(node[0]) + Compute(node[1]) : Compute(node[0]) - Compute(node[1]);
                case MulDivNode mul: return mul.Op == '*' ? Compute(node[0]) * Compute(node[1]) : Compute(node[0]) / Compute(node[1]);
                default: throw new NotSupportedException("The evaluator has no functions or arrays: " + node);
            }
        }
    }
}
