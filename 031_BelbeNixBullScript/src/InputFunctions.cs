/*
 * Builds the script functions that prompt the user for a value: a number, a text string, a
 * moving-average or rate-of-change choice, or a date. Each instance takes a unique id from the
 * shared counter InputFunction.IDNumber when it is constructed. GetUserArguments describes the
 * prompt under that id, and at run time Execute looks the id up in the context's UserArguments
 * table. StaticallyValidateArgument checks at parse time that the arguments are constants of the
 * right type. When nothing is stored under the id, the number and text inputs fall back to their
 * default argument, the date input falls back to DateTime.Now, and the two enum inputs throw a
 * RuntimeException.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {
    /// <summary>
    /// Numeric input whose arguments are, by position, a description, a default, a minimum and a
    /// maximum, all of them constants. ParamFunction and ExpressionFunction derive from it and
    /// change ArgType.
    /// </summary>
    internal class InputFunction : IFunction
    {
        /// <summary>
        /// Key for this instance's value in Context.UserArguments. It is protected so that a
        /// derived GetUserArguments can record the same id.
        /// </summary>
        protected int _id = 0;
        /// <summary>
        /// These three fields are filled in by StaticallyValidateArgument as each numeric argument
        /// is checked. double.MinValue marks a value that has not been given, so a range check runs
        /// only once both of its sides are known.
        /// </summary>
        private double _min = double.MinValue;
        private double _max = double.MinValue;
        private double _def = double.MinValue;
        /// <summary>
        /// One counter is shared by every input class in this namespace, so ids stay unique across
        /// the different input types. Each constructed instance takes the next value, and the
        /// counter only grows.
        /// </summary>
        public static int IDNumber = 0;
        
        public InputFunction()
        {
            _id = IDNumber++;
        }

        /// <summary>
        /// Prompt text used when the script passes no description argument. Each subclass overrides
        /// it.
        /// </summary>
        protected virtual string GetDefaultDescription()
        {
            return "Input";
        }
                
        /// <summary>
        /// Describes one prompt and fills in whatever the script leaves out: the description comes
        /// from GetDefaultDescription, the default is 0.0, the minimum is double.MinValue and the
        /// maximum is double.MaxValue. For example, input("Period", 14) gives a default of 14 with
        /// an open range.
        /// </summary>
        public virtual UserArgument[] GetUserArguments(Expression[] arguments)
        {
            UserArgument[] ret = new UserArgument[1];
            ret[0].ID = _id;
            if (arguments.Length >= 1)
                ret[0].Description = (string)arguments[0].StaticEvaluate(); 
            else
                ret[0].Description = GetDefaultDescription();

            if (arguments.Length >= 2)
                ret[0].DefaultValue = arguments[1].StaticEvaluateDouble(); 
            else
                ret[0].DefaultValue = 0.0;
            
            if (arguments.Length >= 3)
                ret[0].MinValue = arguments[2].StaticEvaluateDouble(); 
            else
                ret[0].MinValue = double.MinValue;
            
            if (arguments.Length >= 4)
                ret[0].MaxValue = arguments[3].StaticEvaluateDouble(); 
            else
                ret[0].MaxValue = double.MaxValue;

            ret[0].Type = ArgType;

            return ret;
        }

        /// <summary>
        /// Stored as UserArgument.Type. Execute also reads it to decide what a missing value means:
        /// evaluating Close when the type is Expression, or using the default argument otherwise.
        /// </summary>
        protected virtual ArgumentType ArgType
        {
            get
            {
                return ArgumentType.StaticArg;
            }
        }

        public virtual int MinArguments
        {
            get
            {
                return 0;
            }
        }

        public virtual int MaxArguments
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Every argument position must be a constant.
        /// </summary>
        public virtual ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.StaticArg;
        }

        /// <summary>
        /// Argument 0 must evaluate to a string. A non-string value throws
        /// NonStaticExpressionException locally, so it reaches the same catch as a non-constant
        /// expression and becomes one ParseException.
        /// </summary>
        public virtual void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            if (argNumber == 0)
            {
                try
                {
                    object s = argument.StaticEvaluate();
                    if (!(s is string))
                    {
                        throw new NonStaticExpressionException();
                    }
                }
                catch (NonStaticExpressionException)
                {
                    throw new ParseException(ParseException.ErrorType.NonStaticArgument, "first argument to input function must be a static string");
                }
            }
            else
            {
                try
                {
                    object s = argument.StaticEvaluate();
                    // Integer constants are accepted and widened to double before the range
                    // checks.
                    if (!(s is int) && !(s is double))
                    {
                        throw new NonStaticExpressionException();
                    }
                    double d;
                    if (s is int)
                        d = (int)s;
                    else
                        d = (double)s;

                    // Records the value under its position so that later checks can compare the
                    // default against the minimum and the maximum.
                    switch (argNumber)
                    {
                        case 1: _def = d; break;
                        case 2: _min = d; break;
                        case 3: _max = d; break;
                    }
                    // These checks run after every argument. For input("x", 5, 10), the check on
                    // argument index 2 fails because _def 5 is below _min 10.
                    if (_def != double.MinValue && _min != double.MinValue && _def < _min)
                    {
                        throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "parameter 3 to input function must not be greater than parameter 2");
                    }
                    if (_def != double.MinValue && _max != double.MinValue && _def > _max)
                    {
                        throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "parameter 2 to input function must not be greater than parameter 4");
                    }
                }
                catch (NonStaticExpressionException)
                {
                    throw new ParseException(ParseException.ErrorType.NonStaticArgument, "argument " + (argNumber + 1) + " to input function must be a static number");
                }
            }
        }

        /// <summary>
        /// Input values need no extra bars of data, so the requirements object is empty.
        /// </summary>
        public virtual DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
            return new DataRequirements();
        }

        /// <summary>
        /// Resolves the value in this order: no user table means the script's default; a stored
        /// Expression is evaluated at this bar; any other stored value is returned; a missing entry
        /// falls back according to ArgType.
        /// </summary>
        public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
        {
            Hashtable userArgs = context.UserArguments;
            // With no user table, or an empty one, the default argument is used, or 0.0 when the
            // script gave none.
            if (userArgs == null || userArgs.Count == 0)
            {
                if (arguments.Length >= 2)
                    return arguments[1].StaticEvaluate();
                else
                    return 0.0;
            }

            // A Hashtable returns null for a missing key, so an absent id and a stored null both
            // take the branch below.
            object o = userArgs[_id];
            if (o == null)
            {
                // For ExpressionFunction, whose ArgType is Expression, a missing value means the
                // Close series evaluated at this bar.
                if (ArgType == ArgumentType.Expression)
                    return new CloseExpression().Evaluate(context, index, null);
                else
                {
                    // try without user args
                    Context shallowCopy = context.ShallowCopy();
                    // UserArguments is cleared on the copy rather than on context, and that sends
                    // the recursive call straight into the default branch above, so the recursion
                    // goes only one level deep.
                    shallowCopy.UserArguments = null;
                    return Execute(shallowCopy, arguments, index, previous);
                }
            }
            else if (o is Expression)
            {
                // A stored Expression is evaluated at the current bar with no previous values
                // passed in.
                return ((Expression)o).Evaluate(context, index, null);
            }
            else
                return o;
        }

        /// <summary>
        /// Returns the expression stored for this id, or a new CloseExpression when none is stored.
        /// If the stored value is not an Expression, the cast throws and the method returns null.
        /// </summary>
        protected Expression GetExpression(Hashtable userArguments)
        {
            try
            {
                Expression expr = null;
                if (userArguments != null)
                {
                    expr = (Expression)userArguments[_id];
                }
                
                if (expr == null)
                {
                    expr = new CloseExpression();
                }
                return expr;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Constant-folding path. It yields the default argument, or 0.0 when that argument is
        /// absent or StaticEvaluate throws ConstCastException.
        /// </summary>
        public virtual object ExecuteStatic(Expression[] arguments)
        {
            if (arguments.Length > 1)
            {
                try
                {
                    return arguments[1].StaticEvaluate();
                }
                catch (ConstCastException)
                {
                    return 0.0;
                }
            }
            else
                return 0.0;
        }	
    }

    /// <summary>
    /// Text input whose arguments are a description and a default string. Its ids come from
    /// InputFunction's shared counter.
    /// </summary>
    internal class InputTextFunction : IFunction
    {
        protected int _id = 0;
                
        public InputTextFunction()
        {
            _id = InputFunction.IDNumber++;
        }

        protected virtual string GetDefaultDescription()
        {
            return "InputText";
        }

        /// <summary>
        /// Both arguments are cast to string, which depends on StaticallyValidateArgument having
        /// already rejected non-string constants. The default is "" when no second argument is
        /// given.
        /// </summary>
        public virtual UserArgument[] GetUserArguments(Expression[] arguments)
        {
            UserArgument[] ret = new UserArgument[1];
            ret[0].ID = _id;
            if (arguments.Length >= 1)
                ret[0].Description = (string)arguments[0].StaticEvaluate(); 
            else
                ret[0].Description = GetDefaultDescription();

            if (arguments.Length >= 2)
                ret[0].DefaultValue = (string)(arguments[1].StaticEvaluate()); 
            else
                ret[0].DefaultValue = "";
            
            ret[0].Type = ArgType;

            return ret;
        }

        protected virtual ArgumentType ArgType
        {
            get
            {
                return ArgumentType.String;
            }
        }

        public virtual int MinArguments
        {
            get
            {
                return 0;
            }
        }

        public virtual int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        public virtual ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.StaticArg;
        }

        /// <summary>
        /// The same check applies to every argument, not just the first, so the description and the
        /// default must both be constant strings.
        /// </summary>
        public virtual void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            try
            {
                object s = argument.StaticEvaluate();
                if (!(s is string))
                {
                    throw new NonStaticExpressionException();
                }
            }
            catch (NonStaticExpressionException)
            {
                throw new ParseException(ParseException.ErrorType.NonStaticArgument, "first argument to input function must be a static string");
            }
        }

        public virtual DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
            return new DataRequirements();
        }

        /// <summary>
        /// The id is checked with Contains, so a table that lacks this id is handled like no table
        /// at all: the result is the default argument, or "" when there is none.
        /// </summary>
        public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
        {
            Hashtable userArgs = context.UserArguments;
            object o = null;
            
            if ( userArgs != null && userArgs.Contains(_id) )
                o = userArgs[_id];
            
            if (o == null)
            {
                if (arguments.Length >= 2)
                    return arguments[1].StaticEvaluate();
                else
                    return "";
            }
            else if (o is Expression)
            {
                // A stored Expression is evaluated at this bar; any other stored object is
                // returned unchanged.
                return ((Expression)o).Evaluate(context, index, null);
            }
            else
                return o;
        }

        protected Expression GetExpression(Hashtable userArguments)
        {
            try
            {
                Expression expr = null;
                if (userArguments != null)
                {
                    expr = (Expression)userArguments[_id];
                }
                
                if (expr == null)
                {
                    expr = new CloseExpression();
                }
                return expr;
            }
            catch (Exception)
            {
                return null;
            }
        }	
	
        /// <summary>
        /// Folds to the default string, or to "" when it is absent or cannot be cast.
        /// </summary>
        public virtual object ExecuteStatic(Expression[] arguments)
        {
            if (arguments.Length > 1)
            {
                try
                {
                    return arguments[1].StaticEvaluate();
                }
                catch (ConstCastException)
                {
                    return "";
                }
            }
            else
                return "";
        }	
    }

    /// <summary>
    /// Chooser for a moving-average type. Its value is a MovingAveEnumExpression.Type, and its
    /// option list comes from MovingAveEnumExpression.Names.
    /// </summary>
    internal class InputMAEnumFunction : IFunction
    {
        private int _id;

        public InputMAEnumFunction()
        {
            _id = InputFunction.IDNumber++;
        }
                
        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            UserArgument[] ret = new UserArgument[1];
            ret[0].ID = _id;

            // Simple is set first, so a prompt with no second argument still has a default.
            ret[0].DefaultValue = MovingAveEnumExpression.Type.Simple;

            if (arguments.Length >= 1)
            {
                // ToString is used instead of a cast, so any constant is accepted as the
                // description.
                ret[0].Description = arguments[0].StaticEvaluate().ToString(); 
            }
            else
            {
                ret[0].Description = "Moving Average Type";
            }

            if (arguments.Length >= 2)
            {
                object m = arguments[1].StaticEvaluate();
                ret[0].DefaultValue = m;
            }

            ret[0].Type = BelbeNix.BullScript.ArgumentType.MovingAverageEnum;
            ret[0].Options = MovingAveEnumExpression.Names;

            return ret;
        }

        public int MinArguments
        {
            get
            {
                return 0;
            }
        }

        public int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        public ArgumentType GetArgumentType(int index)
        {
            return BelbeNix.BullScript.ArgumentType.StaticArg;
        }

        /// <summary>
        /// Only argument 1 is type-checked; argument 0 only has to evaluate statically. A
        /// ParseException from the type check is rethrown, and any other exception, such as one
        /// from a non-constant argument, becomes the "must be constant" error.
        /// </summary>
        public virtual void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            try
            {
                object m = argument.StaticEvaluate();

                if (argNumber == 1 && !(m is MovingAveEnumExpression.Type))
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Parameter 2 to inputma must be a moving average method");
            }
            catch(ParseException ex)
            {
                throw ex;
            }
            catch (Exception)
            {
                throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Parameter " + (argNumber + 1) + " to inputma must be constant");
            }
        }

        public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
            return new DataRequirements();
        }

        /// <summary>
        /// A stored value is required: a missing table or a missing id throws instead of falling
        /// back to the default. A stored Expression is evaluated with previous passed through, a
        /// stored enum value is returned, and anything else throws.
        /// </summary>
        public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
        {
            if (context.UserArguments == null)
                throw new RuntimeException("User arguments required in inputma function");
            object m = context.UserArguments[_id];
            if (m == null)
                throw new RuntimeException("User arguments required in inputma function");
            if (m is Expression)
                return ((Expression)m).Evaluate(context, index, previous);
            else if (m is MovingAveEnumExpression.Type)
                return m;
            else
                throw new RuntimeException("Incorrect type for moving average argument");
        }

        /// <summary>
        /// Constant folding always gives Simple and ignores the default argument.
        /// </summary>
        public virtual object ExecuteStatic(Expression[] arguments)
        {
            return MovingAveEnumExpression.Type.Simple;
        }
    }


    /// <summary>
    /// Works like InputMAEnumFunction, but for ROCEnumExpression.Type, with Percent as the preset
    /// default and ROCEnumExpression.Names as the options.
    /// </summary>
    internal class InputROCEnumFunction : IFunction
    {
        private int _id;

        public InputROCEnumFunction()
        {
            _id = InputFunction.IDNumber++;
        }
                
        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            UserArgument[] ret = new UserArgument[1];
            ret[0].ID = _id;

            // Percent is set first, so a prompt with no second argument still has a default.
            ret[0].DefaultValue = ROCEnumExpression.Type.Percent;

            if (arguments.Length >= 1)
            {
                ret[0].Description = arguments[0].StaticEvaluate().ToString(); 
            }
            else
            {
                ret[0].Description = "Rate of Change Type";
            }

            if (arguments.Length >= 2)
            {
                object m = arguments[1].StaticEvaluate();
                ret[0].DefaultValue = m;
            }

            ret[0].Type = BelbeNix.BullScript.ArgumentType.ROCEnum;
            ret[0].Options = ROCEnumExpression.Names;

            return ret;
        }

        public int MinArguments
        {
            get
            {
                return 0;
            }
        }

        public int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        public ArgumentType GetArgumentType(int index)
        {
            return BelbeNix.BullScript.ArgumentType.StaticArg;
        }

        public virtual void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            try
            {
                object m = argument.StaticEvaluate();

                if (argNumber == 1 && !(m is ROCEnumExpression.Type))
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Parameter 2 to inputroc must be a rate of change method");
            }
            catch(ParseException ex)
            {
                throw ex;
            }
            catch (Exception)
            {
                throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Parameter " + (argNumber + 1) + " to inputroc must be constant");
            }
        }

        public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
            return new DataRequirements();
        }

        /// <summary>
        /// Requires a stored value, exactly as the moving-average input does. Any stored type other
        /// than an Expression or a ROCEnumExpression.Type throws.
        /// </summary>
        public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
        {
            if (context.UserArguments == null)
                throw new RuntimeException("User arguments required in inputroc function");
            object m = context.UserArguments[_id];
            if (m == null)
                throw new RuntimeException("User arguments required in inputroc function");
            if (m is Expression)
                return ((Expression)m).Evaluate(context, index, previous);
            else if (m is ROCEnumExpression.Type)
                return m;
            else
                throw new RuntimeException("Incorrect type for rate of change argument");
        }

        /// <summary>
        /// Constant folding always gives Percent, whatever the arguments are.
        /// </summary>
        public virtual object ExecuteStatic(Expression[] arguments)
        {
            return ROCEnumExpression.Type.Percent;
        }
    }

    /// <summary>
    /// Date input whose arguments are a description and optional default, minimum and maximum
    /// dates.
    /// </summary>
    internal class InputDateFunction : IFunction
    {
        private int _id;

        public InputDateFunction()
        {
            _id = InputFunction.IDNumber++;
        }
                
        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            UserArgument[] ret = new UserArgument[1];
            ret[0].ID = _id;

            // The presets are today as the default and the full DateTime span as the range. Any
            // arguments that are present override them.
            ret[0].DefaultValue = DateTime.Today;
            ret[0].MinValue = DateTime.MinValue;
            ret[0].MaxValue = DateTime.MaxValue;

            if (arguments.Length >= 1)
            {
                ret[0].Description = arguments[0].StaticEvaluate().ToString(); 
            }
            else
            {
                ret[0].Description = "Date";
            }

            // A failed DateTime cast of argument 1, 2 or 3 is reported as a RuntimeException that
            // carries the original message.
            try
            {
                if( arguments.Length>=2 )
                    ret[0].DefaultValue = (DateTime)arguments[1].StaticEvaluate();
                if( arguments.Length>=3 )
                    ret[0].MinValue = (DateTime)arguments[2].StaticEvaluate();
                if( arguments.Length>=4 )
                    ret[0].MaxValue = (DateTime)arguments[3].StaticEvaluate();
            }
            catch(Exception e)
            {
                throw new RuntimeException("Date type expected for default/min/max argument of dateinput: "+e.Message);
            }

            ret[0].Type = BelbeNix.BullScript.ArgumentType.Date;
			
            return ret;
        }

        public int MinArguments
        {
            get
            {
                return 0;
            }
        }

        public int MaxArguments
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Index 0 is the description; every later index is typed Date.
        /// </summary>
        public ArgumentType GetArgumentType(int index)
        {
            if( index==0 )
                return BelbeNix.BullScript.ArgumentType.StaticArg;	// description string
            else
                return BelbeNix.BullScript.ArgumentType.Date;
        }

        /// <summary>
        /// Only NonStaticExpressionException is translated here. The ParseExceptions thrown for
        /// wrong types propagate unchanged.
        /// </summary>
        public virtual void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            try
            {
                object m = argument.StaticEvaluate();

                if( argNumber==0 && !(m is string) )
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Parameter " + (argNumber + 1) + " to inputdate must be a constant string");
                if( argNumber>0 && !(m is DateTime) )
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Parameter " + (argNumber + 1) + " to inputdate must be a constant date");
            }
            catch (NonStaticExpressionException)
            {
                throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Parameter " + (argNumber + 1) + " to inputdate must be constant");
            }
        }

        public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
            return new DataRequirements();
        }

        /// <summary>
        /// When the table or the id is missing, the result is the current time, not the default
        /// argument. A stored value is returned without being evaluated.
        /// </summary>
        public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
        {
            if( context.UserArguments==null )
                return DateTime.Now;
            object m = context.UserArguments[_id];
            if( m == null )
                return DateTime.Now;
            return m;
        }

        /// <summary>
        /// Folds to the default argument, or to DateTime.Now when that argument is absent or cannot
        /// be cast.
        /// </summary>
        public virtual object ExecuteStatic(Expression[] arguments)
        {
            if (arguments.Length > 1)
            {
                try
                {
                    return arguments[1].StaticEvaluate();
                }
                catch (ConstCastException)
                {
                    return DateTime.Now;
                }
            }
            else
                return DateTime.Now;
        }
    }
}
