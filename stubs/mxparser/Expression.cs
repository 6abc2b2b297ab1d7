// Stand-in for the mXparser math library (org.mariuszgromada.math.mxparser): the members the
// effector and event-action settings call. The evaluation is handed to the NCalc package.
using System;
using System.Globalization;

namespace org.mariuszgromada.math.mxparser
{
    /// <summary>
    /// A named variable of expressions; compared by reference.
    /// </summary>
    public class Argument
    {
        public Argument(string argumentName, double argumentValue)
        {
            Name = argumentName;
            Value = argumentValue;
        }

        public string Name { get; }
        public double Value { get; private set; }

        public void setArgumentValue(double argumentValue) => Value = argumentValue;
    }

    /// <summary>
    /// An expression over its arguments. calculate() gives the number, 1 for a true condition and
    /// 0 for a false one, NaN when the expression cannot be evaluated.
    /// </summary>
    public class Expression
    {
        private readonly string expressionString;
        private readonly Argument[] arguments;

        public Expression(string expressionString, params Argument[] arguments)
        {
            this.expressionString = expressionString;
            this.arguments = arguments ?? new Argument[0];
        }

        public double calculate()
        {
            try
            {
                var expression = new NCalc.Expression(expressionString, NCalc.ExpressionOptions.IgnoreCaseAtBuiltInFunctions);
                foreach (var argument in arguments)
                    expression.Parameters[argument.Name] = argument.Value;
                var result = expression.Evaluate();
                return result is bool b ? (b ? 1d : 0d) : Convert.ToDouble(result, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }
}
