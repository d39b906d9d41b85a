/*
 * Declares two input kinds on InputFunction that reuse its id scheme and its Execute.
 * ParamFunction is a numeric prompt of type Normal that never folds to a constant.
 * ExpressionFunction prompts for a whole expression, defaults to a data field such as Close, and
 * reports the data needs of whichever expression is stored for it.
 */
using System;

namespace BelbeNix.BullScript
{
    class ParamFunction : InputFunction
    {
        #region InputFunction Overrides
        protected override string GetDefaultDescription()
        {
            return "Parameter";
        }
        /// <summary>
        /// Throwing stops uses from being folded to the default, so the value is always read
        /// through Execute.
        /// </summary>
        public override object ExecuteStatic(Expression[] arguments)
        {
            throw new NonStaticExpressionException();
        }
        /// <summary>
        /// Not Expression, so when the id is missing, the base Execute still falls back to the
        /// default argument.
        /// </summary>
        protected override ArgumentType ArgType
        {
            get
            {
                return ArgumentType.Normal;
            }
        }
        #endregion
    }

    class ExpressionFunction : ParamFunction
    {
        #region ParamFunction Overrides
        public override int MinArguments
        {
            get
            {
                return 0;
            }
        }

        public override int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Index 0 is the description; index 1 is the data-field expression.
        /// </summary>
        public override ArgumentType GetArgumentType(int index)
        {
            if (index == 0)
                return ArgumentType.StaticArg;
            else
                return ArgumentType.Expression;
        }

        protected override string GetDefaultDescription()
        {
            return "Expression";
        }

        protected override ArgumentType ArgType
        {
            get
            {
                return ArgumentType.Expression;
            }
        }

        /// <summary>
        /// Delegates to the stored expression, or to CloseExpression when nothing is stored. If
        /// GetExpression returns null because the stored value is not an Expression, the
        /// requirements are empty.
        /// </summary>
        public override DataRequirements DataRequired(System.Collections.Hashtable userArgs, 
            Expression[] arguments)
        {
            Expression expr = GetExpression(userArgs);
            if( expr!=null )
                return expr.DataRequired(userArgs);
            return new DataRequirements();
        }

        /// <summary>
        /// Argument 0 goes through the base string check. Argument 1 must itself be an
        /// IntervalDataExpression node, not merely evaluate to one.
        /// </summary>
        public override void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            if (argNumber == 0)
                base.StaticallyValidateArgument(0, argument);
            if (argNumber == 1)
                if (!(argument is IntervalDataExpression))
                    throw new ParseException(ParseException.ErrorType.NonStaticArgument, "Second argument to 'expression' must be one of the data fields: Open, High, Low, Close, etc..");
        }

        public override UserArgument[] GetUserArguments(Expression[] arguments)
        {
            UserArgument[] ret = new UserArgument[1];
            ret[0].ID = _id;
            if (arguments.Length >= 1)
                ret[0].Description = (string)arguments[0].StaticEvaluate();
            else
                ret[0].Description = GetDefaultDescription();

            // The default is recorded as the field's name, "Close" when there is no second
            // argument. Min and max stay unbounded.
            if (arguments.Length >= 2)
                ret[0].DefaultValue = ((IntervalDataExpression)arguments[1]).FieldName;
            else
                ret[0].DefaultValue = "Close";

            ret[0].MinValue = double.MinValue;
            ret[0].MaxValue = double.MaxValue;

            ret[0].Type = ArgType;

            return ret;
        }
        #endregion
    }
}
