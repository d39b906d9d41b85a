using System;

namespace BelbeNix.Collections.Commands
{
	/// <summary>
	/// Base for commands whose Apply exchanges a stored value with the live one. Undo just calls
	/// Apply again, so every Apply must reverse the previous one.
	/// </summary>
	public abstract class SwapperCommand : ICommand
	{
		public virtual bool CanUndo
		{
			get	{return true;}
		}

		public virtual bool CanRedo
		{
			get	{return true;}
		}

		#region Implementation of ICommand
		public void Undo()
		{
			Apply();
		}

		public abstract void Apply();

		public abstract string Name
		{
			get;
		}
		#endregion

		#region Swap Helpers
		/// <summary>
		/// Swaps value stored in a local variable with one
		/// that is stored in some object's property
		/// </summary>
		/// <param name="local"></param>
		/// <param name="prop"></param>
		/// <returns></returns>
		protected int Swap(ref int local, int prop)
		{
			// Returns the old local so the caller can write it to the property. For example, local
			// 5 and prop 3 leaves local at 3 and returns 5.
			int tempVal = local;
			local = prop;
			return tempVal;
		}

		protected double Swap(ref double local, double prop)
		{
			double tempVal = local;
			local = prop;
			return tempVal;
		}

		protected bool Swap(ref bool local, bool prop)
		{
			bool tempVal = local;
			local = prop;
			return tempVal;
		}

		protected DateTime Swap(ref DateTime local, DateTime prop)
		{
			DateTime tempVal = local;
			local = prop;
			return tempVal;
		}
		#endregion
	}
}
