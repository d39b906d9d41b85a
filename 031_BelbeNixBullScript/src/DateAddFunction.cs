//
//	DateAdd(d, n, date)
//	Adds n units (given by the first argument) to the date.
//	d can be one of:
//	'd' 	Days
//	'w'	Weeks
//	'm'	Months
//	'y'	Years
//	'h'	Hours
//	'n'	Minutes
//	's'	Seconds
//
//	If only two arguments are given, then 'd' is used as default.
//
using System;
using System.Collections;
	
namespace BelbeNix.BullScript
	{
	
	/// <summary>
	/// Script function returning the date shifted by a whole number of units; unlike DateDiff it
	/// also accepts months and years.
	/// </summary>
	internal class DateAddFunction: IFunction
	{

		public UserArgument[] GetUserArguments(Expression[] arguments)
		{
			return null;
		}
		
		public int MinArguments
		{
			get { return 2; }
		}
		
		public int MaxArguments
		{
			get { return 3; }
		}
		
		public ArgumentType GetArgumentType(int index)
		{
			return ArgumentType.Normal;
		}
		
		public void StaticallyValidateArgument(int argNumber, Expression argument)
		{
		}
		
		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			object t0, n;
			object dt = null;
      
			if (arguments.Length == 2)
				{
				t0 = "d";
				n = arguments[0].Evaluate(context, index, previous);
				dt = arguments[1].Evaluate(context, index, previous);
				}
			else
				{
				t0 = arguments[0].Evaluate(context, index, previous);
				n = arguments[1].Evaluate(context, index, previous);
				dt = arguments[2].Evaluate(context, index, previous);
				}
			if (!(t0 is string) || !(dt is DateTime))
				return null;
			int count = 0;
			// A double count is truncated toward zero, so 2.9 adds 2 units and -1.5 subtracts 1.
			if (n is int)
				count = (int)n;
			else if (n is double)
				count = (int)((double)n);
			else
				return null;
			string t = (string)t0;
      		DateTime d = (DateTime)dt;
			try
      			{
      			switch (t.ToLower())
      				{
      				case "d":
      					return d.AddDays(count);
      				case "w":
      					// Weeks are added as days, e.g. 3 weeks adds 21 days; count*7 is int
      					// arithmetic.
      					return d.AddDays(count*7);
      				case "m":
      					// AddMonths and AddYears clamp to the month end, e.g. Jan 31 plus one
      					// month gives the last day of February.
      					return d.AddMonths(count);
      				case "y":
      					return d.AddYears(count);
      				case "h":
      					return d.AddHours(count);
      				case "n":
      					return d.AddMinutes(count);
      				case "s":
      					return d.AddSeconds(count);
      				default:
      					return null;
      				}
      			} catch {}
      	return null;
		}
		
		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements(0);
		}
		
		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
		
	}
	
	}
