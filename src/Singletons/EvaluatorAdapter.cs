/*
 * Forwards expression evaluation and variable get, set, test, substitution and removal to
 * Evaluator.Instance, which is read again on each call. The adapter keeps no state of its own.
 */
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.TestSteps;

namespace Keysight.N5467X.FwAdapter3.Singletons
{
	public class EvaluatorAdapter : IFwEvaluator
	{
		/// <summary>
		/// This exposes the evaluator as a plain object to internal code, and it is fetched again
		/// on each read.
		/// </summary>
		internal object FwObject
		{
			get { return (Evaluator.Instance); }
		}

		public double Evaluate(string str)
		{
			return (Evaluator.Instance.Evaluate(str));
		}

		public double GetVar(string var)
		{
			return (Evaluator.Instance.GetVar(var));
		}

		public bool IsVarDefined(string var)
		{
			return (Evaluator.Instance.IsVarDefined(var));
		}

		public string SubstituteVars(string input)
		{
			return (Evaluator.Instance.SubstituteVars(input));
		}

		/// <summary>
		/// There are two SetVar overloads, one for a text value and one for a numeric value. Each
		/// forwards to the matching Evaluator overload.
		/// </summary>
		public void SetVar(string var, string val)
		{
			Evaluator.Instance.SetVar(var, val);	
		}

		public void SetVar(string var, double val)
		{
			Evaluator.Instance.SetVar(var, val);		
		}

		public void RemoveVar(string var)
		{
			Evaluator.Instance.RemoveVar(var);	
		}
	}
}
