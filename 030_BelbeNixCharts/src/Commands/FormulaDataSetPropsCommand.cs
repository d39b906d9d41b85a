using BelbeNix.Collections.Commands;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts.Commands
{
	/// <summary>
	/// Command to change the properties of a formula data set.
	/// </summary>
	public class FormulaDataSetPropsCommand : SwapperCommand
	{
		/// <summary>
		/// The data set that has it's properties changed.
		/// </summary>
		public FormulaDataSet FormulaDataSet;

		/// <summary>
		/// The formula data set pane this command is operating on.
		/// </summary>
		public Pane Pane;

		/// <summary>
		/// The TA's underlying interval data set.  This can safely be set to null for 
		/// non-MainDataSetInfo Functions.
		/// </summary>
		public IntervalDataSet IntervalDataSet;

		/// <summary>
		/// The Arguments for this formula data set.  This can safely be set to null for 
		/// non-MainDataSetInfo Functions.
		/// </summary>
		public object[] Arguments;

		/// <summary>
		/// The creator for the Custom Indicator.
		/// </summary>
		public ScriptAdjuster ScriptAdjuster;

		/// <summary>
		/// Whether the data set had no script adjuster before the last Apply set one.
		/// </summary>
		private bool scriptAdjusterWasNull;

		/// <inheritdoc/>
		public override void Apply()
		{
			// Each field swaps with the data set's value, so running Apply again undoes it. A null
			// field means "leave unchanged" and stays null.
			FormulaDataSet dataSet = FormulaDataSet;
			// Handle setting the arguments
			if (Arguments != null && dataSet.Arguments != Arguments)
			{
				object[] swap = dataSet.Arguments;
				dataSet.Arguments = Arguments;
				Arguments = swap;
			}

			// Reference comparison; setting the same instance is skipped, so the field keeps its
			// value.
			if (IntervalDataSet != null && dataSet.IntervalDataSet != IntervalDataSet)
			{
				IntervalDataSet swap = dataSet.IntervalDataSet;
				dataSet.IntervalDataSet = IntervalDataSet;
				IntervalDataSet = swap;
			}

			if (ScriptAdjuster != null && dataSet.ScriptAdjuster != ScriptAdjuster)
			{
				ScriptAdjuster swap = dataSet.ScriptAdjuster;
				dataSet.ScriptAdjuster = ScriptAdjuster;
				ScriptAdjuster = swap;
				scriptAdjusterWasNull = swap == null;
			}
			else if (ScriptAdjuster == null && scriptAdjusterWasNull)
			{
				ScriptAdjuster = dataSet.ScriptAdjuster;
				dataSet.ScriptAdjuster = null;
				scriptAdjusterWasNull = false;
			}

			// invalidate the pane...
			if (Pane != null)
				Pane.InvalidateAll();
		}


		/// <summary>
		/// Whether there is anything to do with this command.
		/// </summary>
		public bool AnythingToDo { get { return Arguments != null || IntervalDataSet != null || ScriptAdjuster != null; } }

		/// <inheritdoc/>
		public override string Name
		{
			get { return "Formula Properties"; }
		}
	}
}
