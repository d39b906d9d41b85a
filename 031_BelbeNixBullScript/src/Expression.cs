using System;
using System.Collections;
using System.Collections.Generic;

namespace BelbeNix.BullScript
{
    /// <summary>
    /// Provide information as to the amount of data actually required
    /// in order to either successfully compile a script ("start") or
    /// provide the best results over the widest range of data
    /// ("recommended")
    /// </summary>
    /// <remarks>
    /// <para>
    /// The key parameters are start and end. Before these can be used 
    /// meaningfully, by convention they are calculated relative to
    /// what's called the prime index.
    /// </para>
    /// <para>
    /// The prime index is the index of the final item (Left Time or
    /// endpoint) requested by the user.
    /// </para>
    /// <para>
    /// The start value is the negative of the index expressed as an
    /// offset from the prime index that must be provided in order for 
    /// the script to work correctly. A value of 0 indicates that no 
    /// historical data is required. A value of less than 0 indicates
    /// items prior to the requested end item that are needed.
    /// </para>
    /// <para>
    /// The end value is the index of the futurest item needed by
    /// expressed as an offset from the prime index. A value of 0 
    /// indicates that only up to the prime index value is required.
    /// </para>
    /// <para>
    /// A value of int.MaxValue indicates that an infinite amount of 
    /// data in that direction is required. This will only usually be
    /// returned in the "start" direction for functions such as cumsum()
    /// which require as much data as possible to produce coherent and
    /// meaningful results.
    /// </para>
    /// </remarks>
    public class DataRequirements
    {
        /// <summary>
        /// The index of the first item required to calculate at or after
        /// prime index
        /// </summary>
        public int start;
        /// <summary>
        /// The index of the last item required
        /// </summary>
        public int end;
        /// <summary>
        /// For all values greater than or equal to end and less than or
        /// equal to start, the script will produce meaningful (as if
        /// infinite data were available) and accurate values. For values
        /// outside this range inaccurate or rubbish values may be
        /// returned.
        /// (<i>&gt;= start, &lt;= end</i>)
        /// </summary>
        public int recommended;

        /// <summary>
        /// If true, any new/live intervals added to data may change the historical data
        /// </summary>
        /// <remarks>
        /// We can cache a series of historical data, and then perform some (possibly 
        /// costly) calculation/s on that data e.g. moving averages, indicators, etc.
        /// Sometimes new historical data may be delivered (e.g. splits or dividends). 
        /// In this case, the cached data must be invalidated, since it is no longer
        /// accurate. This flag lets the engine know whether it needs to do that.
        /// </remarks>
        public bool newHistoricalDataCanChange = false;

        /// <summary>
        /// If true, any new/live intervals added to data may change forecasted data
        /// </summary>
        /// <remarks>
        /// The forecast area is likely totally inaccurate, we need to discard any
        /// data there, and recalculate it from the new live interval
        /// </remarks>
        public bool newFutureDataCanChange = false;

        /// <summary>
        /// Initializes data set to require no data
        /// </summary>
        public DataRequirements()
        {
            // int.MaxValue in start is the sentinel tested by needNoData. The end and recommended
            // values are set to match so that Max and Add copy a consistent set.
            start = int.MaxValue;
            end = int.MaxValue;
            recommended = start;
        }

        /// <summary>
        /// Initializes a data set with the values provided
        /// </summary>
        /// <param name="start">Index of first item</param>
        /// <param name="end">Index of last item</param>
        /// <param name="recommended">Recommended index</param>
        /// <param name="histNotDeterministic">New historical intervals may change values</param>
        /// <param name="futNotDeterministic">New live intervals may change historical values</param>
        public DataRequirements(int start, int end, int recommended, bool histNotDeterministic, bool futNotDeterministic)
        {
            this.start = start;
            this.end = end;
            this.recommended = recommended;
            this.newHistoricalDataCanChange = histNotDeterministic;
            this.newFutureDataCanChange = futNotDeterministic;
        }

        /// <summary>
        /// Recommended defaults to start, so the recommended history equals the minimum history.
        /// </summary>
        public DataRequirements(int start, int end, bool histNotDeterministic, bool futNotDeterministic) :
            this(start, end, start, histNotDeterministic, futNotDeterministic)
        {

        }

        public DataRequirements(int start, int end, bool histNotDeterministic) : this(start, end, histNotDeterministic, false)
        {

        }

        /// <summary>
        /// Initializes a data set with the values provided
        /// </summary>
        /// <param name="start">Index of first item</param>
        /// <param name="end">Index of last item</param>
        public DataRequirements(int start, int end) : this(start, end, false, false)
        {

        }

        /// <summary>
        /// Initializes data set to require hist sample bars back in time and
        /// no forward time
        /// </summary>
        /// <param name="hist">The number of samples itens back in time</param>
        /// <remarks>
        /// The &quot;strat&quot; and &quot;recommended&quot; will be set to 
        /// hist, and &quot;end&quot; will be set to 0.
        /// </remarks>
        public DataRequirements(int hist) : this(hist, 0, false, false)
        {
        }
        
        /// <summary>
        /// Adds the data requirements of a second data requirement object
        /// (both start and end). Sets recommended to be the same as start
        /// afterwards
        /// </summary>
        /// <param name="o">Object to add to existing data set</param>
        /// <returns>The current object</returns>
        public DataRequirements Add(DataRequirements o)
        {
            // "Needs no data" absorbs everything in Add. If either side is int.MaxValue, the sum
            // is forced back to int.MaxValue, so the offsets never overflow. Otherwise the offsets
            // add up. Example: start -10 plus start -5 gives -15.
            if(needNoData || o.needNoData)
            {
                start = int.MaxValue;
                end = int.MaxValue;
                recommended = start;
            }
            else
            {
                start += o.start;
                end += o.end;
                recommended += o.recommended;
            }

            // The change flags are OR-ed in both Add and Max. Once any part of a tree can be
            // changed by new data, the whole tree is marked that way.
            this.newHistoricalDataCanChange = this.newHistoricalDataCanChange || o.newHistoricalDataCanChange;
            this.newFutureDataCanChange = this.newFutureDataCanChange || o.newFutureDataCanChange;

            return this;
        }
        
        /// <summary>
        /// Takes the max of the start and end of the data requirements
        /// object (as well as recommended)
        /// </summary>
        /// <param name="o">Object to determine maxima against</param>
        /// <returns>The current object</returns>
        public DataRequirements Max(DataRequirements o)
        {
            // A side that needs no data takes the other side's values whole. If both need no data,
            // the result stays int.MaxValue.
            if (needNoData)
            {
                start = o.start;
                end = o.end;
                recommended = o.recommended;
            }
            else if(!o.needNoData)
            {
                // Starts are negative offsets back from the prime index, so Math.Min picks the
                // deeper history. Example: Min(-20, -5) = -20. The end is a forward offset, so
                // Math.Max picks the further future bar.
                start = Math.Min(start, o.start);
                recommended = Math.Min(recommended, o.recommended);
                end = Math.Max(end, o.end);
            }

            this.newHistoricalDataCanChange = this.newHistoricalDataCanChange || o.newHistoricalDataCanChange;
            this.newFutureDataCanChange = this.newFutureDataCanChange || o.newFutureDataCanChange;

            return this;
        }

        /// <summary>
        /// Returns true if start is set to int.MaxValue
        /// </summary>
        /// <remarks>
        /// This basically means that the constant expression it is applied 
        /// to needs no data (usually a variable)
        /// </remarks>
        public bool needNoData
        {
            get
            {
                return start == int.MaxValue;
            }
        }

        /// <summary>
        /// The amount of historical data required
        /// </summary>
        public int historical
        {
            get
            {
                // A positive start is clamped to zero history. The sentinel is tested first so
                // that negating int.MaxValue never leaks into the result.
                return needNoData ? 0 : Math.Max(-start, 0);
            }
        }

        /// <summary>
        /// The amount of preferred/recommended historical data required.
        /// </summary>
        /// <remarks>
        /// This value is only relevant for non-deterministic states
        /// </remarks>
        public int historicalRecommended
        {
            get
            {
                return needNoData ? 0 : Math.Max(-recommended, 0);
            }
        }

        /// <summary>
        /// The amount of future data the generator is giving
        /// </summary>
        public int future
        {
            get
            {
                // A negative end is clamped to 0 forward bars.
                return needNoData ? 0 : Math.Max(end, 0);
            }
        }
    }

    internal class ROCEnumExpression : Expression
    {
        public enum Type
        {
            Percent,
            Points,
            Invalid
        }

        public Type Value;
        private string _token;

        public ROCEnumExpression(string token)
        {
            Value = GetType(token);
            _token = token;
        }

        public override object Evaluate(Context context, int index, ArrayList previous)
        {
            return Value;
        }

        public override object StaticEvaluate()
        {
            return Value;
        }

        public bool IsValid
        {
            get
            {
                return Value != Type.Invalid;
            }
        }

        public static bool Member(string candidate)
        {
            return GetType(candidate) != Type.Invalid;
        }

        private static Type GetType(string token)
        {
            // Matching is case-insensitive. Any unmatched token maps to Invalid rather than
            // throwing, so Member can be used to test tokens.
            switch (token.ToLower())
            {
                case "%":
                case "percent":
                    return Type.Percent;
                case "$":
                case "points":
                    return Type.Points;
                default:
                    return Type.Invalid;
            }
        }

        /// <summary>
        /// Names lists the valid members in enum order and leaves out Invalid.
        /// </summary>
        public static string[] Names = new string[] {
			"Percent",
			"Points"
			};
    }

    internal class MovingAveEnumExpression : Expression
    {
        public enum Type
        {
            Simple,
            Exponential,
            ElasticVolumeWeighted,
            EndPoint,
            TimeSeries,
            Triangular,
            Weighted,
            Wilders,
            Variable,
            VolumeAdjusted,
            Invalid
        }

        public Type Value;
        private string _token;

        public MovingAveEnumExpression(string token)
        {
            Value = GetType(token);
            _token = token;
        }

        public MovingAveEnumExpression(Type value)
        {
            Value = value;
        }

        public override object Evaluate(Context context, int index, ArrayList previous)
        {
            return Value;
        }

        public override object StaticEvaluate()
        {
            return Value;
        }

        public bool IsValid
        {
            get
            {
                return Value != Type.Invalid;
            }
        }

        public static bool Member(string candidate)
        {
            return GetType(candidate) != Type.Invalid;
        }

        public static Type GetType(string token)
        {
            switch (token.ToLower())
            {
                case "elastic":
                case "elasticvolumeweighted":
                    return Type.ElasticVolumeWeighted;
                case "ep":
                case "endpoint":
                    return Type.EndPoint;
                case "e":
                case "exponential":
                    return Type.Exponential;
                case "simple":
                case "s":
                    return Type.Simple;
                case "timeseries":
                case "t":
                    return Type.TimeSeries;
                case "triangular":
                case "tri":
                    return Type.Triangular;
                case "weighted":
                case "w":
                    return Type.Weighted;
                case "wilders":
                case "wi":
                    return Type.Wilders;
                case "variable":
                case "v":
                    return Type.Variable;
                case "volumeadjusted":
                case "vol":
                    return Type.VolumeAdjusted;
                default:
                    return Type.Invalid;
            }
        }
        public static string[] Names = new string[] {
			"Simple",
			"Exponential",
			"Elastic Volume Weighted",
			"End Point",
			"Time Series",
			"Triangular",
			"Weighted",
			"Wilder's",
			"Variable",
			"Volume Adjusted"
			};
    }

    /// <summary>
    /// Describes an expression that will be evaluatable by BullScript
    /// </summary>
    public abstract class Expression
    {
        /// <summary>
        /// Evaluates itself within context of symbol &amp; datatype etc.
        /// </summary>
        /// <param name="context">Contextual information about the operation to be performed</param>
        /// <param name="index">Index of the item to calculated within context</param>
        /// <param name="previous">List of previous items</param>
        /// <returns>The resulting object from evaluation</returns>
        public abstract object Evaluate(Context context, int index, ArrayList previous);

        /// <summary>
        /// Perform a static evaluation. This can only be done on constant parameters - i.e. there is
        /// no user resolvable symbol for this object (symbols are resolved at compile time). Therefore
        /// static evaluation is only called by compilation debugger and constant folding algorithms.
        /// </summary>
        public abstract object StaticEvaluate();

        /// <summary>
        /// Return an array of UserArgument objects that relate to this expression
        /// </summary>
        /// <returns>An array of user argument objects, null or an array of zero length
        /// if none.</returns>
        /// <remarks>
        /// Constant expressions will return null. Function expressions that depend on
        /// userargs will return the user args.
        /// </remarks>
        public virtual UserArgument[] GetUserArguments()
        {
            return null;
        }

        /// <summary>
        /// Evaluates the data requirements in terms of start, end and recommended indices 
        /// relative to the prime index (see DataRequirements class)
        /// </summary>
        /// <param name="userArgs">A map of userarguments --> object values</param>
        /// <returns>Data required (specified as a DataRequirements object)</returns>
        /// <remarks>
        /// The default implementation returns a DataRequirements object set to "needs no data".
        /// Expressions requiring data will override this method.
        /// </remarks>
        public virtual DataRequirements DataRequired(Hashtable userArgs)
        {
            return new DataRequirements();
        }


        /// <summary>
        /// Return the value of an expression tree as a static constant,
        /// as a double float.
        /// 
        /// Used when inserting a new Interval.
        /// </summary>
        /// <returns>Static object value</returns>
        public double StaticEvaluateDouble()
        {
            try
            {
                object o = this.StaticEvaluate();
                // Only Double and Int32 results convert. Any other result, or an exception during
                // static evaluation, gives NaN.
                if (o is Double)
                    return (Double)o;
                else if (o is Int32)
                    return (Int32)o;
                return Double.NaN;

            }
            catch
            {
                return Double.NaN;
            }
        }


        /// <summary>
        /// Combine 2 user argument arrays. Take care of the cases when either are null etc.
        /// </summary>
        /// <param name="a">First array</param>
        /// <param name="b">Second array</param>
        /// <returns>Combined array</returns>
        /// <remarks>Never creates a redundant empty array (i.e. if the sum of the lengths of
        /// both arrays is zero returns null. Returned array may contain duplicates.</remarks>
        public static UserArgument[] CombineUserArguments(UserArgument[] a, UserArgument[] b)
        {
            // An empty array is treated like null, so no redundant empty array is created.
            // Duplicates are not removed.
            if (a == null || a.Length == 0)
                return b;
            else if (b == null || b.Length == 0)
                return a;
            UserArgument[] ua = new UserArgument[a.Length + b.Length];
            for (int i = 0; i != a.Length; i++)
                ua[i] = a[i];
            for (int i = 0; i != b.Length; i++)
                ua[a.Length + i] = b[i];
            return ua;
        }

        /// <summary>
        /// Returns true if the specified object is a number contained by this expression
        /// </summary>
        /// <param name="o">The object to check</param>
        /// <returns>True if number (double or int)</returns>
        public static bool IsNumber(Object o)
        {
            return (o != null) && ((o is Int32) || (o is Double));
        }

        /// <summary>
        /// Returns true if the specified object is non null and non-zero
        /// </summary>
        /// <param name="o">The object to check</param>
        /// <returns>True if not null and not zero (and of integer or double type)</returns>
        public static bool ObjectTrue(Object o)
        {
            if (o == null)
            {
                // Strings are always true, even empty ones. Any type not listed here, including
                // DateTime, is false.
                return false;
            }
            else if (o is Int32)
            {
                return (Int32)o != 0;
            }
            else if (o is String)
            {
                return true;
            }
            else if (o is Double)
            {
                return (Double)o != 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Convert a double, int or null Object to a double
        /// </summary>
        /// <param name="o">Object to convert (boolean allowed too)</param>
        /// <returns>Equivalent numeric value</returns>
        public static double ObjectToDouble(Object o)
        {
            if (o == null)
                return 0;
            else if (o is Double)
                return (Double)o;
            else if (o is Int32)
                return (Int32)o;
            else if (o is String)
                return 1;
            else if (o is DateTime)
                return 1;
            else //invalid
                return 0;
        }

        public static int ObjectToInt(Object o)
        {
            if (o == null)
                return 0;
            else if (o is Double)
                return (int)((Double)o);
            else if (o is Int32)
                return (Int32)o;
            else if (o is String)
                return 1;
            else if (o is DateTime)
                return 1;
            else //invalid
                return 0;
        }



        /// <summary>
        /// Return the value of the variable
        /// </summary>
        public String Variable = "";

        /// <summary>
        /// Constructor
        /// </summary>
        protected Expression() { }

        /// <summary>
        /// Converts an object (numeric) to an expression. One of IntExpression, DoubleExpression
        /// won't be created.
        /// </summary>
        /// <param name="o">Double or integer object</param>
        /// <returns>An expression subject of IntExpression, DoubleExpression or NullExpression</returns>
        public static Expression MakeConstantExpression(Object o)
        {
            if (o == null)
            {
                return new NullExpression();
            }
            else if (o is Int32)
            {
                return new IntExpression((Int32)o);
            }
            else if (o is String)
            {
                return new StringExpression((String)o);
            }
            else if (o is Double)
            {
                return new DoubleExpression((Double)o);
            }
            else //invalid
            {
                // Types other than null, int, string and double give no expression at all, and the
                // caller gets null.
                return null;
            }
        }
    }

    /// <summary>
    /// An integer expression object
    /// </summary>
    internal class IntExpression : Expression
    {
        private Int32 _val;

        public IntExpression(Int32 val) { _val = val; }

        public override Object Evaluate(Context context, int index, ArrayList previous)
        {
            return _val;
        }
        
        public override Object StaticEvaluate()
        {
            return _val;
        }
    }

    /// <summary>
    /// A string expression object
    /// </summary>
    internal class StringExpression : Expression
    {
        private String _val;

        public StringExpression(String val) { _val = val; }

        public override Object Evaluate(Context context, int index, ArrayList previous)
        {
            return _val;
        }

        public override object StaticEvaluate()
        {
            return _val;
        }
    }


    /// <summary>
    /// A double expression object
    /// </summary>
    internal class DoubleExpression : Expression
    {
        private Double _val;

        public DoubleExpression(Double val) { _val = val; }

        public override Object Evaluate(Context context, int index, ArrayList previous)
        {
            return _val;
        }
        public override Object StaticEvaluate()
        {
            return _val;
        }
    }

    /// <summary>
    /// A trade sim symbol expression object
    /// </summary>
    internal class TradeSimExpression : Expression
    {
        private String _val;

        public TradeSimExpression(String val) { _val = val; }

        public override Object Evaluate(Context context, int index, ArrayList previous)
        {
            return _val;
        }
        public override Object StaticEvaluate()
        {
            return _val;
        }
    }

    /// <summary>
    /// Unary expression
    /// </summary>
    internal abstract class UnaryExpression : Expression
    {
        public Expression Operand;

        protected abstract Object Apply(Object res);

        public UnaryExpression(Expression a) { Operand = a; }

        public override UserArgument[] GetUserArguments()
        {
            return Operand.GetUserArguments();
        }
        public override DataRequirements DataRequired(System.Collections.Hashtable userArgs)
        {
            return Operand.DataRequired(userArgs);
        }


        public override Object Evaluate(Context context, int index, ArrayList previous)
        {
            //Never cache unary expressions, very easy to evaluate
            object res = this.Operand.Evaluate(context, index, previous);

            return this.Apply(res);
        }

        public override Object StaticEvaluate()
        {
            return Apply(Operand.StaticEvaluate());
        }
    }


    /// <summary>
    /// Binary expression
    /// </summary>
    internal abstract class BinaryExpression : Expression
    {
        public Expression Left;
        public Expression Right;

        protected abstract Object Apply(Object a, Object b);

        public BinaryExpression(Expression left, Expression right)
        {
            Left = left;
            Right = right;
        }

        public override UserArgument[] GetUserArguments()
        {
            return CombineUserArguments(Left.GetUserArguments(), Right.GetUserArguments());
        }

        public override DataRequirements DataRequired(System.Collections.Hashtable userArgs)
        {
            return Left.DataRequired(userArgs).Max(Right.DataRequired(userArgs));
        }

        public override Object Evaluate(Context context, int index, ArrayList previous)
        {
            return this.Apply(this.Left.Evaluate(context, index, previous), this.Right.Evaluate(context, index, previous));
        }

        protected object getVariableValue(Context context, Expression ex, int index, ArrayList previous)
        {
            // Check cache
            if (ex.Variable.Length > 0)
            {
                if (context.VariableValueCache != null)
                {
                    if (context.VariableValueCache.Contains(ex.Variable))
                    {
                        return context.VariableValueCache[ex.Variable];
                    }
                }
            }

            //It wasnt in the cache...
            object o = ex.Evaluate(context, index, previous);

            //Add to cache if enables and variable
            if (ex.Variable.Length > 0)
                if (context.VariableValueCache != null)
                    context.VariableValueCache.Add(ex.Variable, o);

            return o;
        }

        public override Object StaticEvaluate()
        {
            return this.Apply(this.Left.StaticEvaluate(), this.Right.StaticEvaluate());
        }
    }

    /// <summary>
    /// Identity expression, use as a placeholder
    /// </summary>
    internal class IdentityExpression : UnaryExpression
    {
        public IdentityExpression(Expression a) : base(a)
        {
        }
        protected override Object Apply(Object res)
        {
            return res;
        }
    }

    /// <summary>
    /// Negation expression, has one operand
    /// </summary>
    internal class NegateExpression : UnaryExpression
    {
        public NegateExpression(Expression a) : base(a)
        {
        }
        protected override Object Apply(Object res)
        {
            if (res == null)
                return null;
            else if (res is int)
            {
                return -(int)res;
            }
            else if (res is double)
            {
                return -(double)res;
            }
            else
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Logical NOT expression
    /// </summary>
    internal class NotExpression : UnaryExpression
    {
        public NotExpression(Expression a)
            : base(a)
        {
        }
        protected override Object Apply(Object res)
        {
            // Null counts as false, so NOT null is 1. Strings and other types give 0.
            if (res == null)
            {
                return 1;
            }
            else if (res is int)
            {
                if ((int)res == 0)
                    return 1;
                else
                    return 0;
            }
            else if (res is double)
            {
                if ((double)res == 0)
                    return 1;
                else
                    return 0;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Logical AND expression
    /// </summary>
    internal class AndExpression : BinaryExpression
    {
        public AndExpression(Expression a, Expression b) : base(a, b)
        {
        }
        
        protected override Object Apply(Object a, Object b)
        {
            if (ObjectTrue(a) && ObjectTrue(b))
                return 1;
            else
                return 0;
        }
    }



    /// <summary>
    /// Logical OR expression
    /// </summary>
    internal class OrExpression : BinaryExpression
    {
        public OrExpression(Expression a, Expression b)
            : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (ObjectTrue(a) || ObjectTrue(b))
                return 1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Provide a small error to allow for minor differences in the value of "equal" expressions
    /// </summary>
    class Epsilon
    {
        /// <summary>
        /// The tolerance is relative to the smaller magnitude, about 1e-12 of it. Example:
        /// comparing 5 and 100 gives 5e-12. When the smaller value is 0, a fixed absolute 1e-13 is
        /// used instead.
        /// </summary>
        public static double Calc(double a, double b)
        {
            double absA = Math.Abs(a);
            double absB = Math.Abs(b);
            if (absA < absB)
            {
                if (absA == 0)
                    return 1e-13;	// just use absolute difference if (almost) 0
                else
                    return absA / 1e12;
            }
            else
            {
                if (absB == 0)
                    return 1e-13;	// just use absolute difference if (almost) 0
                else
                    return absB / 1e12;
            }
        }
    }

    /// <summary>
    /// Greater than operator
    /// </summary>
    internal class GreaterThanExpression : BinaryExpression
    {
        public GreaterThanExpression(Expression a, Expression b) : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a) > ((DateTime)b) ? 1 : 0;
            }
            else if (a is int && b is int)
            {
                return (int)a > (int)b ? 1 : 0;
            }
            else if (a is int && b is double)
            {
                return Compare((int)a, (double)b);
            }
            else if (a is double && b is int)
            {
                return Compare((double)a, (int)b);
            }
            else if (a is double && b is double)
            {
                return Compare((double)a, (double)b);
            }
            else
            {
                return null;
            }
        }

        internal static Object Compare(double a, double b)
        {
            // a counts as greater only if it beats b by more than the tolerance, so values within
            // epsilon compare as not greater.
            return  a > (b + Epsilon.Calc(a, b)) ? 1 : 0;
        }
    }
    internal class LessThanExpression : BinaryExpression
    {
        public LessThanExpression(Expression a, Expression b) : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a) < ((DateTime)b) ? 1 : 0;
            }
            else if (a is int && b is int)
            {
                return (int)a < (int)b ? 1 : 0;
            }
            else if (a is int && b is double)
            {
                return Compare((int)a, (double)b);
            }
            else if (a is double && b is int)
            {
                return Compare((double)a, (int)b);
            }
            else if (a is double && b is double)
            {
                return Compare((double)a, (double)b);
            }
            else
            {
                return null;
            }
        }
        internal static Object Compare(double a, double b)
        {
            return  a + Epsilon.Calc(a,b) < b ? 1 : 0;
        }
    }



    /// <summary>
    /// Greater than or equal to operator
    /// </summary>
    internal class GreaterThanOrEqualToExpression : BinaryExpression
    {
        public GreaterThanOrEqualToExpression(Expression a, Expression b) : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a) >= ((DateTime)b) ? 1 : 0;
            }
            else if (a is int && b is int)
            {
                if ((int)a < (int)b)
                    return 0;
                else
                    return 1;
            }
            else if (a is int && b is double)
            {
                return Compare((int)a, (double)b);
            }
            else if (a is double && b is int)
            {
                return Compare((double)a, (int)b);
            }
            else if (a is double && b is double)
            {
                return Compare((double)a, (double)b);
            }
            else
            {
                return null;
            }
        }
        internal static Object Compare(double a, double b)
        {
            // a counts as at least b unless it falls below b by more than the tolerance, so
            // near-equal values count as equal.
            return a + Epsilon.Calc(a, b) < b ? 0 : 1;
        }
    }


    /// <summary>
    /// Less than or equal to operator
    /// </summary>
    internal class LessThanOrEqualToExpression : BinaryExpression
    {
        public LessThanOrEqualToExpression(Expression a, Expression b)
            : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a) <= ((DateTime)b) ? 1 : 0;
            }
            else if (a is int && b is int)
            {
                if ((int)a > (int)b)
                    return 0;
                else
                    return 1;
            }
            else if (a is int && b is double)
            {
                return Compare((int)a, (double)b);
            }
            else if (a is double && b is int)
            {
                return Compare((double)a, (int)b);
            }
            else if (a is double && b is double)
            {
                return Compare((double)a, (double)b);
            }
            else
            {
                return null;
            }
        }
        internal static Object Compare(double a, double b)
        {
            return a > (b + Epsilon.Calc(a,b)) ? 0 : 1;
        }
    }
    /// <summary>
    /// Equal to operator
    /// </summary>
    internal class EqualToExpression : BinaryExpression
    {
        public EqualToExpression(Expression a, Expression b)
            : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a) == ((DateTime)b) ? 1 : 0;
            }
            else if (a is int && b is int)
            {
                return (int)a == (int)b ? 1 : 0;
            }
            else if (a is int && b is double)
            {
                return Compare((int)a, (double)b);
            }
            else if (a is double && b is int)
            {
                return Compare((double)a, (int)b);
            }
            else if (a is double && b is double)
            {
                return Compare((double)a, (double)b);
            }
            else if (a is string || b is string)
            {
                string sa = a.ToString();
                string sb = b.ToString();
                
                return sa == sb ? 1 : 0;
            }
            else if (a is MovingAveEnumExpression.Type && b is MovingAveEnumExpression.Type)
            {
                return (((MovingAveEnumExpression.Type)a) == ((MovingAveEnumExpression.Type)b)) ? 1 : 0;
            }
            else if (a is ROCEnumExpression.Type && b is ROCEnumExpression.Type)
            {
                return (((ROCEnumExpression.Type)a) == ((ROCEnumExpression.Type)b)) ? 1 : 0;
            }
            else
            {
                return null;
            }
        }

        internal static Object Compare(double a, double b)
        {
            // An exact match returns early, which also covers equal infinities, where the epsilon
            // arithmetic would not work.
            if (a == b)
				return 1;
			else
			{
				double calce = Epsilon.Calc(a,b);
				// we want to know if |a-b|>epsilon then they are not equal
				if (a < b - calce || a > b + calce)
					return  0;
				else
					return 1;
			}
        }
    }


    /// <summary>
    /// Not Equal to operator
    /// </summary>
    internal class NotEqualToExpression : BinaryExpression
    {
        public NotEqualToExpression(Expression a, Expression b)
            : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a) != ((DateTime)b) ? 1 : 0;
            }
            else if (a is int && b is int)
            {
                if ((int)a == (int)b)
                    return 0;
                else
                    return 1;
            }
            else if (a is int && b is double)
            {
                return Compare((int)a, (double)b);
            }
            else if (a is double && b is int)
            {
                return Compare((double)a, (int)b);
            }
            else if (a is double && b is double)
            {
                return Compare((double)a, (double)b);
            }
            else if (a is string || b is string)
            {
                string sa = a.ToString();
                string sb = b.ToString();

                return sa != sb ? 1 : 0;
            }
            else if (a is MovingAveEnumExpression.Type && b is MovingAveEnumExpression.Type)
            {
                if (((MovingAveEnumExpression.Type)a) == ((MovingAveEnumExpression.Type)b))
                    return 0;
                else
                    return 1;
            }
            else if (a is ROCEnumExpression.Type && b is ROCEnumExpression.Type)
            {
                if (((ROCEnumExpression.Type)a) == ((ROCEnumExpression.Type)b))
                    return 0;
                else
                    return 1;
            }
            else
            {
                return null;
            }
        }
        internal static Object Compare(double a, double b)
        {
            if (a == b)
                return 0;

            double calce = Epsilon.Calc(a,b);
            // we want to know if |a-b|>epsilon then they are not equal
            if (a < b - calce || a > b + calce)
                return  1;
            else
                return 0; // within epsilon of each other, so treated as equal
        }
    }

    /// <summary>
    /// Addition operator
    /// </summary>
    internal class AddExpression : BinaryExpression
    {
        public AddExpression(Expression a, Expression b) : base(a, b)
        {
        }

        private String FormatObject(Object value)
        {
            if (value is DateTime)
            {
                DateTime d = (DateTime)value;
                TimeSpan ts = d.TimeOfDay;
                // Midnight times print as a date only. Whole-minute times print as date plus short
                // time. Anything with seconds falls back to the default ToString.
                if(ts.TotalSeconds == 0)
                    return d.ToString("d");
                if (ts.Seconds == 0)
                    return String.Format("{0:d} {0:t}", d);
            }

            return value.ToString();
        }

        protected override Object Apply(Object a, Object b)
        {
            // A null operand gives null, even when the other operand is a string.
            if (a == null || b == null)
                return null;
            else if (a is Double && b is Double)
            {
                return (Double)a + (Double)b;
            }
            else if (a is String || b is String)
            {
                return FormatObject(a) + FormatObject(b);
            }
            else if (a is Int32 && b is Int32)
            {
                return (Int32)a + (Int32)b;
            }
            else if (a is Int32 && b is Double)
            {
                return (Int32)a + (Double)b;
            }
            else if (a is Double && b is Int32)
            {
                return (Double)a + (Int32)b;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Subtraction operator
    /// </summary>
    internal class SubtractExpression : BinaryExpression
    {
        public SubtractExpression(Expression a, Expression b) : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is Double && b is Double)
            {
                return (Double)a - (Double)b;
            }
            else if (a is Int32 && b is Int32)
            {
                return (Int32)a - (Int32)b;
            }
            else if (a is Int32 && b is Double)
            {
                return (Int32)a - (Double)b;
            }
            else if (a is Double && b is Int32)
            {
                return (Double)a - (Int32)b;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Multiplication operator
    /// </summary>
    internal class MultiplyExpression : BinaryExpression
    {
        public MultiplyExpression(Expression a, Expression b) : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else if (a is Double && b is Double)
            {
                return (Double)a * (Double)b;
            }
            else if (a is Int32 && b is Int32)
            {
                // Int times int stays int and can overflow silently, since the code is unchecked
                // by default.
                return (Int32)a * (Int32)b;
            }
            else if (a is Int32 && b is Double)
            {
                return (Int32)a * (Double)b;
            }
            else if (a is Double && b is Int32)
            {
                return (Double)a * (Int32)b;
            }
            else
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Division operator
    /// </summary>
    internal class DivideExpression : BinaryExpression
    {
        public DivideExpression(Expression a, Expression b) : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            double da = 0, db = 0;
            if (a == null || b == null)
            {
                return null;
            }
            else
            {
                if (a is Int32)
                    da = (Int32)a;
                else if (a is Double)
                    da = (Double)a;
                else
                    return null;
                if (b is Int32)
                    db = (Int32)b;
                else if (b is Double)
                    db = (Double)b;
                else
                    return null;

                double result = da / db;
                // A zero divisor or an undefined result gives null rather than NaN or infinity.
                // Example: 1/0 gives null.
                if (double.IsNaN(result) || double.IsInfinity(result))
                    return null;
                else
                    return result;
            }
        }
    }

    /// <summary>
    /// Power operator
    /// </summary>
    internal class PowExpression : BinaryExpression
    {
        public PowExpression(Expression a, Expression b) : base(a, b)
        {
        }
        protected override Object Apply(Object a, Object b)
        {
            if (a == null || b == null)
                return null;
            else
            {
                double da = 0, db = 0;
                if (a is Int32)
                    da = (int)a;
                else if (a is Double)
                    da = (Double)a;
                else
                    return null;
                if (b is Int32)
                    db = (int)b;
                else if (b is Double)
                    db = (Double)b;
                else
                    return null;

                double result = Math.Pow(da, db);
                // Undefined or overflowing powers give null. Example: (-8)^0.5 is NaN, so the
                // result is null.
                if (double.IsNaN(result) || double.IsInfinity(result))
                    return null;
                else
                    return result;
            }
        }
    }

    /// <summary>
    /// Security field retrieval and manipulation expression
    /// </summary>
    /// <remarks>
    /// Note that fields which require the security's name/symbol as well 
    /// as the interval being evaluated (for example to retrieve an index
    /// relating to a stock) <see cref="StockIndexExpression"/>
    /// </remarks>
    internal class SecurityExpression : Expression
    {
        private string[] sectorCodes = { "10", "15", "20", "25", "30", "35", "40", "45", "50", "55", "60" };
        private string[] indexCodes = { "XEJ", "XMJ", "XNJ", "XDJ", "XSJ", "XHJ", "XFJ", "XIJ", "XTJ", "XUJ", "XRE" };

        public enum FundField
        {
            TotalIssue,
            AssetBacking,
            EarningsPerShare,
            DividendPerShare,
            CurrentDividendAmount,
            FrankedPercent,
            GrossDividendAmount,
            AnnualDividendPerShare,
            MarketCap,
            EarningsYield,
            PERatio,
            DividendYield,
            DividendCover,
            ExDate,
            DividendPayableDate,
            IndustryCode,
            Sector,
            IndustryGroup,
            Industry,
            SubIndustry,
            SectorIndex,
            Symbol
        }
        private FundField _field;

        public SecurityExpression(string field)
        {
            _field = ParseField(field);
        }

        public static FundField ParseField(string field)
        {
            switch (field.ToLower())
            {
                case "franked": return FundField.FrankedPercent;
                case "pe": return FundField.PERatio;
                case "eps": return FundField.EarningsPerShare;
                case "dps": return FundField.DividendPerShare;
                case "nettangibleassets": return FundField.AssetBacking;
                case "nta": return FundField.AssetBacking;
                case "gics": return FundField.IndustryCode;

                // Any other name is parsed case-insensitively against FundField. An unknown name
                // throws from Enum.Parse here, at construction.
                default: return (FundField)Enum.Parse(typeof(FundField), field, true);
            }
        }

        public static IList Keywords
        {
            get
            {
                ArrayList keywords = new ArrayList();
                keywords.AddRange(Enum.GetNames(typeof(FundField)));
                // These are the short aliases handled by ParseField, listed so that they are
                // accepted as keywords alongside the enum names.
                keywords.AddRange(new string[] { "franked", "pe", "eps", "dps", "nta", "nettangibleassets", "gics" });
                return keywords;
            }
        }

        public override DataRequirements DataRequired(Hashtable userArgs)
        {
            switch(_field)
            {
                case FundField.MarketCap:
                case FundField.EarningsYield:
                case FundField.PERatio:
                case FundField.DividendYield:
                case FundField.DividendCover:
                    // Fields derived from the closing price need the bar at the prime index, hence
                    // a start of 0. Every other field falls back to "needs no data".
                    return new DataRequirements(0); // forward data ok, backward always ok

                default:
                    return base.DataRequired(userArgs);
            }
        }

        public override object StaticEvaluate()
        {
            switch (_field)
            {
                case FundField.IndustryCode:
                case FundField.Sector:
                case FundField.IndustryGroup:
                case FundField.Industry:
                case FundField.SubIndustry:
                case FundField.SectorIndex:
                    // Classification fields throw ConstCastException, while every other field
                    // throws NonStaticExpressionException, so callers can tell the two cases
                    // apart.
                    throw new ConstCastException();

                default:
                    throw new NonStaticExpressionException();
            }
        }

        public override object Evaluate(Context context, int index, ArrayList previous)
        {
            if (context.SecurityData == null)
                return null;
            try
            {
                IDictionary fundData = context.SecurityData;
                double eps;
                double dps;
                double price;
                string sector;
                 switch (_field)
                {
                    case FundField.TotalIssue:
                        // Numeric fields are unboxed as decimal before being converted. A missing
                        // key or a value of another type throws, and the catch below turns that
                        // into null.
                        return (double)(decimal)fundData["Total_Class_Issue"];

                    case FundField.AssetBacking:
                        return (double)(decimal)fundData["Asset_Backing"];

                    case FundField.EarningsPerShare:
                        return (double)(decimal)fundData["Earnings_Rate_Per_Share"];

                    case FundField.DividendPerShare:
                        return (double)(decimal)fundData["Dividend_Rate_Per_Share"];

                    case FundField.CurrentDividendAmount:
                        return (double)(decimal)fundData["Current_Dividend_Amount"];

                    case FundField.FrankedPercent:
                        return (double)(decimal)fundData["Franked_Percent"];

                    case FundField.GrossDividendAmount:
                        return (double)(decimal)fundData["Gross_Dividend_Amount"];

                    case FundField.AnnualDividendPerShare:
                        return (double)(decimal)fundData["Total_Annual_Dividend_Rate_Per_Share"];

                    case FundField.ExDate:
                        return (DateTime)fundData["Ex_Date"];

                    case FundField.DividendPayableDate:
                        return (DateTime)fundData["Dividend_Payable_Date"];

                    case FundField.IndustryCode:
                        return int.Parse((string)fundData["IndustryID"]);

                    case FundField.Sector:
                        return (string)fundData["Sector"];

                    case FundField.IndustryGroup:
                        return (string)fundData["Industry_Group"];

                    case FundField.Industry:
                        return (string)fundData["Industry"];

                    case FundField.SubIndustry:
                        return (string)fundData["Sub_Industry"];

                    case FundField.Symbol:
                        string symbol = (string)fundData["Symbol"];
                        // When the fundamentals carry no symbol, the symbol of the primary range
                        // is used, provided that range has intervals.
                        if (symbol == null || symbol.Length == 0)
                        {
                            if (context.PrimaryRange.Intervals.Count > 0)
                            {
                                symbol = context.PrimaryRange.Intervals.Symbol;
                            }
                        }
                        return symbol;

                    default:
                        // Only the price-based fields and SectorIndex reach this branch, and each
                        // of them reads the close of the bar being evaluated.
                        price = (double)context.Range[index].Close;
                        switch (_field)
                        {
                            case FundField.SectorIndex:
                                // The first two characters of IndustryID are mapped position by
                                // position from sectorCodes to indexCodes, so the two arrays must
                                // stay the same length and in the same order. No match returns
                                // null.
                                sector = ((string)fundData["IndustryID"]).Substring(0, 2);
                                for (int i=0;i<sectorCodes.Length;i++)
                                    if (sector == sectorCodes[i]) return indexCodes[i];
                                return null;

                            case FundField.MarketCap:
                                // A zero price gives null rather than a zero or an infinite ratio.
                                if (price == 0)
                                    return null;
                                return price * (double)(decimal)fundData["Total_Class_Issue"];

                            case FundField.EarningsYield:
                                if (price == 0)
                                    return null;
                                eps = (double)(decimal)fundData["Earnings_Rate_Per_Share"];
                                return 100 * eps / price;

                            case FundField.PERatio:
                                eps = (double)(decimal)fundData["Earnings_Rate_Per_Share"];
                                if (price == 0 || eps == 0)
                                    return null;
                                return price / eps;

                            case FundField.DividendYield:
                                if (price == 0)
                                    return null;
                                dps = (double)(decimal)fundData["Dividend_Rate_Per_Share"];
                                return 100 * dps / price;

                            case FundField.DividendCover:
                                dps = (double)(decimal)fundData["Dividend_Rate_Per_Share"];
                                eps = (double)(decimal)fundData["Earnings_Rate_Per_Share"];
                                // A zero dividend yields null, avoiding a division by zero. A zero
                                // eps with a nonzero dividend still returns 0.
                                if (dps == 0)
                                    return null;
                                return eps / dps;

                            default: break;
                        }
                        break;
                }
            }
            catch { }
            //unknown field
            return null;
        }
    }

    /// <summary>
    /// Top level expression, caches the results of its child expression
    /// </summary>
    internal class TopLevelExpression : Expression
    {
        private Expression _child;

        public UserArgument[] AdditionalArguments = null; // only used during creation by the parser

        public TopLevelExpression(Expression child)
        {
            _child = child;
        }

        public override UserArgument[] GetUserArguments()
        {
            UserArgument[] args = _child.GetUserArguments();
            if (AdditionalArguments != null)
                return Expression.CombineUserArguments(AdditionalArguments, args);
            else
                return args;
        }

        public override DataRequirements DataRequired(Hashtable userArgs)
        {
            return _child.DataRequired(userArgs);
        }

        public override object Evaluate(Context context, int index, ArrayList previous)
        {
            IBullScriptCache cache = context.Cache;

            try
            {
                // The cache is looked up only when the caller passed no list, so a list supplied
                // by an outer backfill loop takes precedence over the stored one.
                if (previous == null && cache != null)
                    previous = cache[this];
                // A cached list short-circuits evaluation: any index already inside it returns the
                // stored value without touching the child. An index past its end falls through to
                // a fresh evaluation of that single index.
                if (previous != null && index >= 0 && index < previous.Count)
                    return previous[index];

                object result = _child.Evaluate(context, index, previous);
                if (result is String)
                {
                    string s = result.ToString();
                    // The child can return a text value containing the marker "populatePrevious"
                    // to ask for the same backfill that NeedPreviousException triggers. Any script
                    // string result that happens to contain that text is replaced by the
                    // backfilled value.
                    if (s.IndexOf("populatePrevious") > -1)
                    {
                        result = populatePrevious(cache, context, index, previous);
                    }
                }

                return result;
            }
            catch (NeedPreviousException)
            {
                //populate the cache by running the script in non-engine mode (ie calculate previous items for us)
                if (cache != null)
                {
                    // The cached list is re-read here because the list passed in may be stale or
                    // null once the child has thrown.
                    previous = cache[this];
                }
                if (previous == null)
                {
                    previous = new ArrayList();
                }

                // The loop resumes from the first index not yet cached and runs up to and
                // including the requested index. It feeds the growing list back in as "previous",
                // so each step can read the values before it. Example: with 3 cached items and
                // index 5, indices 3, 4 and 5 are evaluated in order.
                for (int i = previous.Count; i <= index; i++)
                {
                    object o = _child.Evaluate(context, i, previous);
                    // The value is appended only if the child did not already add an entry for
                    // this index itself. This keeps list position i equal to index i, so the list
                    // never gets a duplicate or a shifted entry.
                    if(previous.Count == i)
                        previous.Add(o);
                }
                // The list is stored back under this expression so later calls can answer earlier
                // indices straight from the cache.
                if (context.Cache != null)
                    context.Cache[this] = previous;
                // The return value is the last list entry, not previous[index]. The two match only
                // when the list already reached exactly index + 1 items. If the cache held more
                // items than that, the last entry belongs to a later index.
                return previous[previous.Count - 1];
            }
        }
        /// <summary>
        /// This repeats the NeedPreviousException backfill step for step. A change to either copy
        /// must be made in both so the two paths fill the cache the same way.
        /// </summary>
        private object populatePrevious(IBullScriptCache cache, Context context, int index, ArrayList previous)
        {
            if (cache != null)
            {
                previous = cache[this];
            }
            if (previous == null)
            {
                previous = new ArrayList();
            }

            for (int i = previous.Count; i <= index; i++)
            {
                object o = _child.Evaluate(context, i, previous);
                if(previous.Count == i)
                    previous.Add(o);
            }
            if (context.Cache != null)
                context.Cache[this] = previous;
            return previous[previous.Count - 1];
        }
        
        public override object StaticEvaluate()
        {
            return _child.StaticEvaluate();
        }

        public Expression Child
        {
            get { return _child; }
        }
    }
}
