//
//	DateDiff(d, date1, date2)
//	Calculates the difference between two dates in units given by the first argument.
//	d can be one of:
//	'd' 	Days
//	'w'	Weeks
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
	/// Script function returning the signed difference date2 - date1 as a double in the requested
	/// unit; date2 earlier than date1 gives a negative result.
	/// </summary>
	internal class DateDiffFunction : IFunction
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
			object t0, t1;
			object dt = null;
      
			// With two arguments the unit defaults to days and the two dates shift down one slot.
			if (arguments.Length == 2)
				{
				t0 = "d";
				t1 = arguments[0].Evaluate(context, index, previous);
				dt = arguments[1].Evaluate(context, index, previous);
				}
			else
				{
				t0 = arguments[0].Evaluate(context, index, previous);
				t1 = arguments[1].Evaluate(context, index, previous);
				dt = arguments[2].Evaluate(context, index, previous);
				}
			// Any argument of the wrong type yields null rather than an error, so scripts see a
			// missing value.
			if (!(t0 is string && t1 is DateTime) || !(dt is DateTime))
				return null;
			
			try
      			{
      			string t = (string)t0;
      			DateTime d1 = (DateTime)t1;
      			DateTime d2 = (DateTime)dt;
      			TimeSpan dif = d2 - d1;
      			// Unit letters are matched case-insensitively; 'n' is minutes because 'm' is not
      			// accepted here. An unknown letter returns null.
      			switch (t.ToLower())
      				{
      				case "d":
      					return dif.TotalDays;
      				case "w":
      					// Weeks are fractional, e.g. a 10-day span gives 10/7 = 1.43.
      					return dif.TotalDays/7.0;
      				case "h":
      					return dif.TotalHours;
      				case "n":
      					return dif.TotalMinutes;
      				case "s":
      					return dif.TotalSeconds;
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
