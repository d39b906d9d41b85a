/*
 * Evaluates a parsed script formula over the bars of a source interval data set and exposes the
 * results as time-sorted rows, with each formula output written to columns 1 to Outputs. Events
 * from the source set the state to Dirty. A caller then calls AnyWorkToDo, which moves Dirty to
 * Calculating, and PerformWork, which evaluates into a fresh array held in _results. PrepareData
 * later swaps that array into Data and keeps the old one for reuse. Deserialization restores only
 * the serialized fields, so CompleteDeserialize must run afterwards to reattach the parser,
 * formula and source events. IntervalDataRow and IntervalCol describe a row built from one bar,
 * using fixed column indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.Collections;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Data
{
	[Serializable]
	public class FormulaDataSet : DataSet, ISerializable
	{
		/// <summary>
		/// Dirty means the results must be recomputed, Calculating is claimed by AnyWorkToDo while
		/// a pass runs, and UpToDate follows a finished pass; a change that marks Dirty during a
		/// pass survives it, because only Calculating is promoted at the end.
		/// </summary>
		public enum State { Dirty, Calculating, UpToDate }

		IntervalDataSet	_dataSet;
		string			_formulaName;
		object[]		_args;
		ScriptAdjuster	_scriptAdjuster;
		string			_savedScript;

		/// <summary>
		/// Per-output horizontal shifts collected from "hozshift" plot attributes, each paired with
		/// its output index and handed to the script adjuster.
		/// </summary>
		[NonSerialized]
		List<hozShiftByOutput> hozShifts = new List<hozShiftByOutput>();
		/// <summary>
		/// Per-output "extend_to_right" amounts, handed to the adjuster only after a calculation.
		/// </summary>
		[NonSerialized]
		List<hozShiftByOutput> spaceToRights = new List<hozShiftByOutput>();
		/// <summary>
		/// Which output columns callers need; each calculation takes a copy of it and passes that
		/// copy to Evaluate.
		/// </summary>
		[NonSerialized]
		bool[]			_requiredCols;
		[NonSerialized]
		Formula			_formula;
		[NonSerialized]
		bool			_formulaRequiresFutureData;
		[NonSerialized]
		Parser			_parser;
		[NonSerialized]
		Period			_period;
		/// <summary>
		/// Read and written under lock(this), because the source's event handlers and the
		/// calculation pass both change it.
		/// </summary>
		[NonSerialized]
		State			_state;
		/// <summary>
		/// Stops a runtime error dialog from appearing again; it is cleared whenever arguments, the
		/// adjuster or newly required columns could change the outcome.
		/// </summary>
		[NonSerialized]
		bool			_errorTriggered;
		/// <summary>
		/// _results holds a finished calculation until PrepareData publishes it; _recycle holds the
		/// cleared former Data array so the next calculation can reuse it instead of allocating.
		/// </summary>
		[NonSerialized]
		SortedArray 	_results, _recycle;


		[NonSerialized]
		private TimeSpan _calcSpeed = TimeSpan.MinValue;

		public FormulaDataSet( object formula, Parser parser, object[] arguments )
			: this( null, formula, parser, arguments )
		{
		}

		/// <summary>
		/// formula may be script text, which the parser turns into a Formula, or a Formula object;
		/// attribute values below are either integer literals or names resolved against the raw
		/// arguments, which may still be null at this point.
		/// </summary>
		public FormulaDataSet( IntervalDataSet intervalDataSet, object formula, Parser parser, object[] arguments )
		{
			_scriptAdjuster = new ScriptAdjuster();

			_parser			= parser;
			if( formula is string )
			{
				_formula		= _parser.ParseFormula( (string) formula );
			}
			else
			{
				_formula = (Formula)formula;
			}


			// Outputs go to columns i+1, so the collection is expected to hold one leading column
			// beyond the formula's outputs.
			_columns		= new DataColumnCollection( _formula.Outputs );

			// A literal such as "3" sets the shift directly; otherwise the text is treated as a
			// variable name and its value is parsed; if neither parses, the adjuster's shift is
			// left unchanged.
			if (_formula.Attributes.ContainsKey("globalhozshift"))
			{
				int j = 0;
				if (int.TryParse(_formula.Attributes["globalhozshift"], out j))
				{
					_scriptAdjuster.HorizontalShift = j;
				}
				else
				{
					if (int.TryParse(_formula.getValueByVariableName(_formula.Attributes["globalhozshift"], arguments).ToString(), out j))
					{
						_scriptAdjuster.HorizontalShift = j;
					}
				}
			}

			for (int i=0; i<_formula.Outputs; i++)
			{
				string plotName = _formula.GetPlotAttributes(i)["name"];
				StringDictionary pa = _formula.GetPlotAttributes(i);
				if (pa.ContainsKey("hozshift"))
				{
					int hoz = 0;
					if (int.TryParse(pa["hozshift"], out hoz))
					{
						hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
						hozShifts.Add(hObj);
					}
					else
					{
						if (int.TryParse(_formula.getValueByVariableName(pa["hozshift"], arguments).ToString(), out hoz))
						{
							hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
							hozShifts.Add(hObj);
						}
					}
				}
				// The adjuster's SpaceToRight keeps the largest amount seen: outputs asking for 2
				// and then 5 leave it at 5, unless it already held more; a failed parse leaves hoz
				// at 0.
				if (pa.ContainsKey("extend_to_right"))
				{
					int hoz = 0;
					if (int.TryParse(pa["extend_to_right"], out hoz))
					{
						hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
						spaceToRights.Add(hObj);
					}
					else
					{
						if (int.TryParse(_formula.getValueByVariableName(pa["extend_to_right"], arguments).ToString(), out hoz))
						{
							hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
							spaceToRights.Add(hObj);
						}
					}
					if (hoz > _scriptAdjuster.SpaceToRight)
					{
						_scriptAdjuster.SpaceToRight = hoz;
					}
				}

				// Outputs without a "name" plot attribute take the formula's name, so several
				// columns can share one name.
				if (plotName == null) 
				{
					plotName = _formula.Name;
				}

				_columns[i+1].Name	= plotName;
				_columns[i+1].FormattedName	= plotName;
			}

			// Only the horizontal shifts go to the adjuster here; spaceToRights is handed over
			// after the first calculation.
			_scriptAdjuster.HorizontalShifts = hozShifts;

			// The setter marks Dirty and subscribes to the source's events; Data is still unset
			// here, which is harmless because the setter touches Data only when a previous source
			// exists.
			IntervalDataSet	= intervalDataSet;
			// A null argument list becomes an empty array, so later Length checks and copies never
			// meet null.
			_args			= arguments == null ? new object[0] : arguments;
			Data			= new SortedArray();

			_formulaName	= _formula.Name;

			// Must follow the _args assignment, because it reads Arguments.
			UpdateFormulaDataRequirements();
		}

		/// <summary>
		/// Detaches from the source so it stops calling back into a disposed set.
		/// </summary>
		public override void Dispose()
		{
			if( _dataSet != null )
			{
				_dataSet.NewData			-= new NewDataEventHandler( DataSet_NewData );
				_dataSet.RemovedData		-= new RemovedDataEventHandler( DataSet_RemovedData );
				_dataSet.InvalidateData		-= new EventHandler( DataSet_InvalidateData );
				_dataSet.TimeRangeChanged	-= new TimeRangeChangedEventHandler( DataSet_TimeRangeChanged );
			}

			base.Dispose();
		}

		#region Serialization

		/// <summary>
		/// Non-serialized fields keep their defaults here; CompleteDeserialize fills in the parser,
		/// the formula and the event hookups.
		/// </summary>
		protected FormulaDataSet( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			Data = new SortedArray();
			BelbeNix.Utils.Serialization.DeSerialize( this, info, context, typeof(FormulaDataSet) );
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			base.GetObjectData( info, context );
			BelbeNix.Utils.Serialization.Serialize( this, info, context, typeof(FormulaDataSet) );
		}

		/// <summary>
		/// Order matters: the parser must be set before the legacy conversion and formula lookup;
		/// legacy conversion may rewrite the name and arguments before they are used; the formula
		/// must resolve before outputs and arguments are checked. Throws BadFormulaException when
		/// the script fails to parse, the formula cannot be found, or it now has fewer outputs than
		/// the saved columns. The restored _dataSet must be non-null, since its events are
		/// subscribed unconditionally.
		/// </summary>
		public override void CompleteDeserialize( DeserializeInfo dsi )
		{
			InvokeFrom	= dsi.InvokeFrom;
			_parser		= dsi.Parser;

			if (_scriptAdjuster == null)
			{
				_scriptAdjuster = new	ScriptAdjuster();
			}
			if (_scriptAdjuster.Parent == null)
			{
				_scriptAdjuster.Parent		= this;
			}

			// Convert legacy script into new supported format
			int	hozShift;
			decimal	vertShift;
			// Shifts come back as zero when nothing needs converting, and zero values leave the
			// adjuster untouched.
			LegacyScript.ConvertLegacyScript( _parser, ref _formulaName, ref _args, out hozShift, out vertShift );
			if( hozShift != 0 )
			{
				_scriptAdjuster.HorizontalShift = hozShift;
			}

			if( vertShift != 0 )
			{
				_scriptAdjuster.VerticalShift		= vertShift;
				_scriptAdjuster.VerticalShiftPercent	= true;
			}

			// A saved script takes precedence over looking up the formula by name in the parser.
			if( _formula == null )
			{
				if( SavedScript != null )
				{
					try
					{
						_formula = _parser.ParseFormula( SavedScript );
					}
					catch( Exception ex )
					{
						throw new BadFormulaException( _formulaName, "The script for this indicator contained problems:\r\n" + ex.Message );
					}
				}
				else
				{
					_formula = _parser[_formulaName];
				}
			}
			_state			= State.Dirty;

			if( _formula == null )
			{
				throw new BadFormulaException( _formulaName, "The formula \"" + _formulaName + "\" no longer exists." );
			}
			// Example: 3 saved outputs give 4 columns; a formula that now has 2 outputs gives 3 <
			// 4 and throws, while a formula with more outputs is accepted.
			if( _formula.Outputs+1 < Columns.Count )
			{
				throw new BadFormulaException( _formulaName, "The formula \"" + _formulaName + "\" has changed and now has less outputs." );
			}

			_dataSet.NewData			+= new NewDataEventHandler( DataSet_NewData );
			_dataSet.RemovedData		+= new RemovedDataEventHandler( DataSet_RemovedData );
			_dataSet.InvalidateData		+= new EventHandler( DataSet_InvalidateData );
			UserArgument[] uaargs = _formula.GetArguments();
			if( uaargs == null )
			{
				uaargs = new UserArgument[0];
			}
			// Arguments are matched by position: with 2 saved and 3 now expected, the first 2 are
			// kept and the third takes its default; extra saved arguments are dropped. The warning
			// dialog blocks the calling thread until it is dismissed.
			if( _args.Length != uaargs.Length )
			{
				object[] oldargs	= _args;

				MessageBox.Show( "Warning: Arguments needed for \"" + _formula.Name + "\" formula has changed."+
					"\r\nSome arguments may be set to defaults.\r\n\r\nIf this problem persists, please try removing and" +
					"\r\nre-adding this indicator to your chart or scan.",
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning );

				_args = new object[uaargs.Length];
				for( int i=0; i<uaargs.Length; i++ )
				{
					if( i < oldargs.Length )
					{
						_args[i] = oldargs[i];
					}
					else
					{
						_args[i] = uaargs[i].DefaultValue;
					}
				}
			}
		}


		#endregion


		public override Security	Security
		{
			// Reading gives null without a source, but writing requires one.
			get	{ return null == _dataSet	? null	: _dataSet.Security; }
			set { _dataSet.Security = value; }
		}


		public override string		Name
		{
			get
			{
				// With both parts present this yields "symbol description"; with only the formula,
				// the description; with only the source, its symbol.
				return null == _dataSet || null == _formula
					? (null == _formula ? _dataSet.Symbol : _formula.Description)
					: String.Format( "{0} {1}", _dataSet.Symbol, _formula.Description );
			}
		}

		
		public override DateTime	StartTime
		{
			get	{ return _dataSet.StartTime; }
		}


		public override DateTime	EndTime
		{
			// Falls back to the source's end time until results exist; otherwise uses the time of
			// the last result row.
			get	{ return Data.Count == 0 ? _dataSet.EndTime : ((DataRow)Data[Data.Count-1]).Time; }
		}

		internal TimeSpan CalcSpeed
		{
			get { return _calcSpeed; }
			set { _calcSpeed = value; }
		}


		public override void	Refresh()
		{
			_dataSet.Refresh();
		}


		/// <summary>
		/// Publishes pending results: the current array is cleared and parked in _recycle, then
		/// _results becomes Data; with nothing pending, Data is untouched. The lock keeps this swap
		/// from interleaving with a calculation publishing _results.
		/// </summary>
		public override void	PrepareData()
		{
			lock( this )
			{
				if( _results != null )
				{
					_recycle = Data;
					_recycle.Clear();
					Data = _results;
				}
				_results = null;
			}
		}


		/// <summary>
		/// Lets the source prepare first, then claims the pending work; a second call returns false
		/// until an event or setter marks Dirty again.
		/// </summary>
		public bool	AnyWorkToDo()
		{
			_dataSet.PrepareData();

			lock( this )
			{
				if( _state == State.Dirty )
				{
					_state = State.Calculating;
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Expected to follow an AnyWorkToDo call that returned true, so the state is Calculating.
		/// </summary>
		public void PerformWork()
		{
			CalculateFormulaResults();
		}

		
		void DataSet_TimeRangeChanged(object sender, TimeRangeChangedEventArgs e)
		{
			OnTimeRangeChanged( e );
		}

		void DataSet_NewData( object sender, NewDataEventArgs e )
		{
			lock( this )
			{
				_state = State.Dirty;
			}

			// Forwards only the MoreExpected flag; listeners learn new results are coming, not the
			// source's row range.
			OnNewData( new NewDataEventArgs(e.MoreExpected) );
		}

		void DataSet_RemovedData( object sender, RemovedDataEventArgs e )
		{
			bool		removedDataHandled = false;
			lock( this )
			{
				// Fast path: when the formula never looks ahead and the results are current,
				// removed bars only invalidate rows from the removal's start time onward. Example:
				// rows run to day 10 and bars from day 8 to day 12 are removed, so rows at or
				// after day 8 are dropped and the removal is forwarded.
				if( !_formulaRequiresFutureData && _state == State.UpToDate )
				{
					if( Data.Count == 0 )
					{
						// Nothing is cached, so there is nothing to trim and no event is raised.
						return;
					}

					if( e.EndTime > EndTime )
					{
						int deleteStart = Data.FindTimeNear( e.StartTime, FindMode.AtOrAfter );
						if( Data.Count-deleteStart > 0 )
						{
							Data.RemoveRange( deleteStart, Data.Count-deleteStart );
						}
						removedDataHandled = true;
					}
				}

				// Any other removal forces a full recalculation, which is announced as new data so
				// listeners redraw.
				if( !removedDataHandled )
				{
					_state = State.Dirty;
				}
			}

			if( removedDataHandled )
			{
				OnRemovedData( e );
			}
			else
			{
				OnNewData( new NewDataEventArgs(false) );
			}
		}

		/// <summary>
		/// Drops the cached rows and passes the invalidation on; the state is not changed here.
		/// </summary>
		void DataSet_InvalidateData( object sender, EventArgs e )
		{
			Data.Clear();
			OnInvalidateData( EventArgs.Empty );
		}

		public string FormulaName
		{
			get { return _formulaName; }
		}

		public string SavedScript
		{
			get { return _savedScript; }
			set	{ _savedScript = value; }
		}


		public bool[] RequiredColumns
		{
			get	{ return _requiredCols; }
			// Dropping columns only stores the new array without recalculating, because the
			// existing results already hold them. Going between null and an array, a longer array,
			// or any column that becomes required forces a recalculation. Example: old [T,T,F] to
			// new [T,F,F] just stores; new [T,T,T] forces a recalculation; an identical array
			// returns early.
			set
			{	// Check if we really need to do anything
				bool	forceUpdate = false,
						colListChanged = false;
				if( _requiredCols == null && value != null )
				{
					forceUpdate = true;
				}
				if( _requiredCols != null && value == null )
				{
					forceUpdate = true;
				}
				if( _requiredCols != null && value != null )
				{
					if( value.Length > _requiredCols.Length )
					{
						forceUpdate = true;
					}
					else
					{
						for( int i=0; i<value.Length; i++)
						{
							if( value[i] != _requiredCols[i] )
							{
								colListChanged = true;
								if( value[i] && !_requiredCols[i] )
								{
									forceUpdate = true;
									break;
								}
							}
						}
					}
				}

				if( !(colListChanged || forceUpdate ) )
				{
					return;
				}

				lock( this )
				{
					_requiredCols = value;
					if( forceUpdate )
					{
						_errorTriggered	= false;
						_state			= State.Dirty;
					}
				}
			}
		}


		public IntervalDataSet	IntervalDataSet
		{
			get { return _dataSet; }
			// Always marks Dirty; a previous source is detached and its rows cleared and
			// invalidated before the new source is attached.
			set
			{
				lock( this )
				{
					_state = State.Dirty;

					if( _dataSet != null )
					{
						_dataSet.NewData			-= new NewDataEventHandler( DataSet_NewData );
						_dataSet.RemovedData		-= new RemovedDataEventHandler( DataSet_RemovedData );
						_dataSet.InvalidateData		-= new EventHandler( DataSet_InvalidateData );
						_dataSet.TimeRangeChanged	-= new TimeRangeChangedEventHandler( DataSet_TimeRangeChanged );

						Data.Clear();
						OnInvalidateData( EventArgs.Empty );
					}

					_dataSet = value;

					if( _dataSet != null )
					{
						_dataSet.NewData			+= new NewDataEventHandler( DataSet_NewData );
						_dataSet.RemovedData		+= new RemovedDataEventHandler( DataSet_RemovedData );
						_dataSet.InvalidateData		+= new EventHandler( DataSet_InvalidateData );
						_dataSet.TimeRangeChanged	+= new TimeRangeChangedEventHandler( DataSet_TimeRangeChanged );
					}
				}
			}
		}

		public Formula	Formula
		{
			get { return _formula; }
		}

		public Parser	Parser
		{
			get { return _parser; }
		}

		public object[]	Arguments
		{
			get { return _args; }
			// Recomputes whether future data is needed after leaving the lock, so the removal fast
			// path uses the new arguments.
			set
			{
				lock( this )
				{
					_args			= value;
					_errorTriggered	= false;
					_state			= State.Dirty;
				}

				UpdateFormulaDataRequirements();
			}
		}


		public ScriptAdjuster	ScriptAdjuster
		{
			get { return _scriptAdjuster; }
			// Ownership rule: the old adjuster loses its parent only if the parent is this set,
			// and the new one is always attached to this set.
			set
			{
				lock( this )
				{
					// Remove old script adjust's parent
					if( _scriptAdjuster != null && _scriptAdjuster.Parent == this )
					{
						_scriptAdjuster.Parent = null;
					}

					_scriptAdjuster	= value;

					// Make sure new set up's parent
					if( _scriptAdjuster != null )
					{
						_scriptAdjuster.Parent = this;
					}

					_errorTriggered	= false;
					_state			= State.Dirty;
				}
			}
		}

		/// <summary>
		/// Builds a suffix such as " (14, ?, ...)": null shows as "?", numbers as text, whole-day
		/// dates in short date form and other dates in general form, expressions that evaluate
		/// statically to a number as written, and other text as a quote-free acronym; no arguments
		/// give "".
		/// </summary>
		public string	ArgumentString
		{
			get
			{
				string s = "";
				if( _args != null )
				{
					foreach( object arg in _args )
					{
						if( s.Length > 0 )
						{
							s += ", ";
						}

						if( arg == null )
						{
							s += "?";
						}
						else if( arg is double || arg is int )
						{
							s += arg.ToString();
						}
						else if( arg is DateTime )
						{
							DateTime dt		= (DateTime)arg;
							if( dt == dt.Date )
							{
								s += dt.ToString("d");
							}
							else
							{
								s += dt.ToString("g");
							}
						}
						else
						{
							bool isPlainNumber = false;

							if( arg is ExpressionArgument )
							{
								isPlainNumber = !double.IsNaN(((ExpressionArgument)arg).GetExpression( _parser ).StaticEvaluateDouble());
							}

							if( isPlainNumber )
							{
								s += arg.ToString();
							}
							else if( arg.ToString().Length > 0 )
							{
								s += StringTools.MakeAcronym( arg.ToString().Replace("\"", ""), 6 );
							}
						}
					}
					if( s.Length > 0 )
					{
						s = " (" + s + ")";
					}
				}
				return s;
			}
		}


		/// <summary>
		/// Returns true only when every checked ".exdate" in the script is immediately followed by
		/// "&gt;&gt;", and false when there is none. Spaces are removed and case is ignored first,
		/// so "a.ExDate &gt;&gt; 1" gives true and "a.exdate+1" gives false. Only the first five
		/// occurrences are checked.
		/// </summary>
		private bool useExDateOnlyAsPartOfReport(string script) {
            string exDateText = "exdate";
            exDateText = "." + exDateText;
            bool ret = false;

           //Get rid of whitespace
           script = script.Replace(" ", "");
           script = script.ToLower();

           int index = script.IndexOf(exDateText);
           bool more = index > -1;
           int pos = 0;

           int MaxIndexSearchDepth = 5;
           int count = 0;

           if (!more) {
               return false;
           }

           while (more && pos < MaxIndexSearchDepth) {
               // Cuts the script just past the match, so the ">>" test looks at the text that
               // directly follows this occurrence.
               script = script.Substring(index + exDateText.Length);
               pos++;
               index = script.IndexOf(exDateText);
               more = index > -1;
               if (script.IndexOf(">>") != 0) {
                   count++;
               }
           }
            //wopm >> indicates usage in conditions : Will Only Prints .ExDate when a dividend is present 
           if (count > 0) {
               ret = false;
           } else {
               ret = true;
           }

           return ret;
        }

        /// <summary>
        /// Copies inputs under the lock, evaluates outside it so events and setters are not
        /// blocked, converts the values to rows with vertical shifts, refreshes the shift settings,
        /// lets the adjuster reshape the rows, and then publishes them to _results under the lock.
        /// </summary>
        private void CalculateFormulaResults() {
			IList				args;
			SortedArray			results;
            IntervalCollection	intervals, originalIntervals;
            object[,]			values;
            int					nIntervals, nValues;
            int					i, j;
			bool[]				requiredCols = null;
			
			lock( this )
			{
				intervals			= _dataSet.SafeIntervalCollection;
				// The formula runs on the adjuster's version of the bars, while the raw intervals
				// are kept for AdjustResultsData.
				originalIntervals = _scriptAdjuster.AdjustIntervalData(intervals);

				originalIntervals.Symbol = _dataSet.Symbol;
                // For scripts mentioning ex-dates or dividend payable dates, filler bars copying
                // the last bar's prices are added for each day up to that date, so plots can reach
                // it.
                if (Formula.Script.ToLower().IndexOf("exdate") > -1 || Formula.Script.ToLower().IndexOf("dividendpayabledate") > -1) {

                    if (originalIntervals.Count > 0 && originalIntervals.SecurityData != null) {
                        string exd = "Ex_Date";
                        if (Formula.Script.ToLower().IndexOf("dividendpayabledate") > -1) {
                            exd = "Dividend_Payable_Date";

                        }

                        if (originalIntervals.SecurityData[exd] is DateTime) {
                            int fillerSpaces = 0;

                            DateTime i_end = originalIntervals[originalIntervals.Count - 1].StartTime;
                            DateTime i_exdate_start = originalIntervals[originalIntervals.Count - 1].EndTime;
                            DateTime i_exdate = (DateTime)originalIntervals.SecurityData[exd];
                            // For intraday bars both reference times are cut to midnight, so the
                            // day counts below are whole days.
                            if (i_end.Hour != 0) {
                                i_end = new DateTime(i_end.Year, i_end.Month, i_end.Day, 0, 0, 0);
                                i_exdate_start = new DateTime(i_exdate_start.Year, i_exdate_start.Month, i_exdate_start.Day, 0, 0, 0);
                            }
                            
                            bool UseExDateOnlyAsPartOfReport = useExDateOnlyAsPartOfReport(Formula.Script);
                            // Pads the bars up to an ex-date after the last bar (seen with the symbol IGS)
                            if (i_exdate != DateTime.MinValue && i_exdate != DateTime.MaxValue && i_exdate > i_exdate_start && !UseExDateOnlyAsPartOfReport) {
                                TimeSpan ts = i_exdate.Subtract(i_exdate_start);
                                // Example: the last bar ends on day 10 and the date is day 13, so
                                // ts.Days is 3 and fillerSpaces is 4, and the loop adds 3 bars
                                // ending on days 11, 12 and 13.
                                fillerSpaces = ts.Days + 1;
                            }

                            //Add Dummy Kites
                            if (fillerSpaces > 0) {
                                originalIntervals = new IntervalCollection(originalIntervals);
                            }

                            Interval lastInterval = originalIntervals[originalIntervals.Count - 1];
                            for (int c = 1; c < fillerSpaces; c++) {
                                Interval dummy = new Interval();
                                dummy.StartTime = i_end.AddDays(c);
                                dummy.EndTime = i_exdate_start.AddDays(c);
                                dummy.Open = lastInterval.Open;
                                dummy.High = lastInterval.High;
                                dummy.Low = lastInterval.Low;
                                dummy.Close = lastInterval.Close;
                                originalIntervals.Add(dummy);
                            }
                        }
                    }
                }

				if( _recycle != null )
				{
					results		= _recycle;
					_recycle	= null;
				}
				else
				{
					results		= new SortedArray();
				}
			
				// ArrayList copies the list, so swapping ExpressionArguments for parsed
				// expressions leaves _args unchanged.
				args			= new ArrayList( _args );
				for( i=0; i<args.Count; i++ )
				{
					if( args[i] is ExpressionArgument )
					{
						args[i] = ((ExpressionArgument)args[i]).GetExpression( _parser );
					}
				}

				if( _requiredCols != null )
				{
					// A copy, so a RequiredColumns change during evaluation cannot alter this
					// pass.
					requiredCols = new bool[_requiredCols.Length];
					for( i=0; i<_requiredCols.Length; i++)
					{
						requiredCols[i] = _requiredCols[i];
					}
				}
			}

			values = null;
			try
			{
				values = _formula.Evaluate(args, null, originalIntervals, new SymbolProvider(IntervalDataSet.Period, false), 0, originalIntervals.Count, requiredCols);
			}
			catch( RuntimeException ex )
			{
				// The dialog is shown at most once until _errorTriggered is reset. The cleared
				// results become Data directly, and UpToDate stops the error from repeating on
				// every pass. The dialog is shown after the lock is released so it does not block
				// other threads.
				string message = null;
				lock( this )
				{
					if( !_errorTriggered )
					{
						message = "There was a runtime error with the '" + _formula.Description + "' formula,\r\nwhich is preventing it from being shown.\r\n" + ex.Message;
						if( !ex.CauseKnown )
						{
							message += "\r\n\r\nPossible cause:\r\n* Opening a file save with an older version of BullCharts\r\n* Opening a file that uses a custom indicator that has since been changed or removed";
						}
						_errorTriggered = true;
					}
					Data	= results;
					_state	= State.UpToDate;
				}

				if( message != null )
				{
					MessageBox.Show( message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				return;
			}


			// values is indexed [output, interval], so the second dimension gives the bar count.
			nIntervals	= values.GetLength( 1 );
			if( results.Capacity < nIntervals )
			{
				results.Capacity = nIntervals;
			}
			nValues		= _formula.Outputs;

			for( i=0; i<nIntervals; i++ )
			{
                DateTime dt;
                dt = originalIntervals[i].StartTime;

				// Slot 0 holds no output; outputs fill slots 1 to nValues, and the time goes in
				// dr.Time.
				DataRow dr = new DataRow( nValues+1 );
				dr.Time = dt;

				for( j=0; j<nValues; j++ )
				{
					object obj = values[j,i];
					// Nulls and strings pass through unchanged; int values and all other values,
					// which are treated as double, get the vertical shift.
					if( obj == null || obj is string )
					{
						dr[j+1] = obj;
					}
					else if( obj is int )
					{
						dr[j+1] = _scriptAdjuster.ApplyVertShift( (int)obj );
					}
					else
					{
						dr[j+1] = _scriptAdjuster.ApplyVertShift( (double)obj );
					}
				}
				results.InsertSorted( dr );
			}
			results.SetChopDate(FirstChoppedDate);


			// Read again on every pass using the current _args, so an argument that names the
			// shift takes effect after it changes.
			if (_formula.Attributes.ContainsKey("globalhozshift")) // get global hoz from formula Attributes
			{
				int globalHoz = 0;
				if (int.TryParse(_formula.Attributes["globalhozshift"], out globalHoz))
				{
					_scriptAdjuster.HorizontalShift = globalHoz;
				}
				else
				{
					if (int.TryParse(_formula.getValueByVariableName(_formula.Attributes["globalhozshift"], _args).ToString(), out globalHoz))
					{
						_scriptAdjuster.HorizontalShift = globalHoz;
					}
				}
			}
			// The per-output lists are rebuilt only while no horizontal shift has been collected;
			// spaceToRights is cleared first so repeated passes do not add duplicate entries.
			if (hozShifts.Count == 0)
			{
				spaceToRights.Clear();
				for (i = 0; i < _formula.Outputs; i++)
				{
					string plotName = _formula.GetPlotAttributes(i)["name"];
					StringDictionary pa = _formula.GetPlotAttributes(i);
					if (pa.ContainsKey("hozshift"))
					{
						int hoz = 0;
						if (int.TryParse(pa["hozshift"], out hoz))
						{
							hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
							hozShifts.Add(hObj);
						}
						else
						{
							if (int.TryParse(_formula.getValueByVariableName(pa["hozshift"], _args).ToString(), out hoz))
							{
								hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
								hozShifts.Add(hObj);
							}
						}
					}
					if (pa.ContainsKey("extend_to_right"))
					{
						int hoz = 0;
						if (int.TryParse(pa["extend_to_right"], out hoz))
						{
							hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
							spaceToRights.Add(hObj);
						}
						else
						{
							if (int.TryParse(_formula.getValueByVariableName(pa["extend_to_right"], _args).ToString(), out hoz))
							{
								hozShiftByOutput hObj = new hozShiftByOutput(hoz, i);
								spaceToRights.Add(hObj);
							}
						}
					}

					if (plotName == null)
					{
						plotName = _formula.Name;
					}
					// The formula may have more outputs than there are deserialized columns, and
					// the guard skips outputs without a column.
					if (i + 1 < _columns.Count)
					{
						_columns[i + 1].Name = plotName;
						_columns[i + 1].FormattedName = plotName;
					}
				}
			}
			// Both lists must reach the adjuster before AdjustResultsData uses them.
			_scriptAdjuster.HorizontalShifts = hozShifts;
            _scriptAdjuster.SpaceToRights = spaceToRights;


			results = _scriptAdjuster.AdjustResultsData(results, intervals, originalIntervals);

			lock( this )
			{
				// Only Calculating becomes UpToDate; if an event marked Dirty during this pass,
				// the state stays Dirty and AnyWorkToDo schedules another pass.
				_results = results;
				if( _state == State.Calculating )
				{
					_state = State.UpToDate;
				}
			}
		}

		// Check if this data set depends on the given data set
		public override bool DependsOn( DataSet dataSet )
		{
			// Only the direct source counts; dependencies of that source are not checked here.
			if( _dataSet == dataSet )
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Sets the flag that decides whether DataSet_RemovedData may trim rows instead of
		/// recalculating; any requirement that looks ahead, or whose values can change when new
		/// data arrives, sets it.
		/// </summary>
		private void UpdateFormulaDataRequirements()
		{
			DataRequirements[] reqs;
			try
			{
				reqs = _formula.GetDataRequirements( Arguments );
			}
			catch
			{
				// Something wrong with the arguments, just assume formula needs all data available until we can recalc
				_formulaRequiresFutureData = true;
				return;
			}

			_formulaRequiresFutureData = false;
			foreach( DataRequirements req in reqs )
			{
				if( req.future > 0 || req.newFutureDataCanChange )
				{
					_formulaRequiresFutureData = true;
				}
			}
		}
	}

	// Custom DataRow that gets its data from an associated DataSet
	public class IntervalDataRow : DataRow
	{
		/// <summary>
		/// Fills an 11-slot array addressed by IntervalCol, storing prices, volume, value and
		/// trades as doubles; SymbolNum is always 0, and the symbol is set only for SymbolInterval
		/// bars.
		/// </summary>
		public IntervalDataRow( Interval interval )
		{
			data		= new object[11];
			data[IntervalCol.Time]		= interval.StartTime;
			data[IntervalCol.EndTime]	= interval.EndTime;
			data[IntervalCol.Open]		= (double)interval.Open;
			data[IntervalCol.High]		= (double)interval.High;
			data[IntervalCol.Low]		= (double)interval.Low;
			data[IntervalCol.Close]		= (double)interval.Close;
			data[IntervalCol.Volume]	= (double)interval.Volume;
			data[IntervalCol.Value]		= (double)interval.Value;
			data[IntervalCol.Trades]	= (double)interval.Trades;
			data[IntervalCol.SymbolNum]	= 0;

			if( interval is SymbolInterval )
			{
				data[IntervalCol.Symbol]	= ((SymbolInterval)interval).Symbol;
			}
			else
			{
				data[IntervalCol.Symbol]	= null;
			}

			time						= interval.StartTime;
		}

		public DateTime EndTime
		{
			get { return (DateTime)data[IntervalCol.EndTime]; }
			set { data[IntervalCol.EndTime] = value; }
		}

		public double Open		{ get { return (double)data[IntervalCol.Open];	} }
		public double High		{ get { return (double)data[IntervalCol.High];	} }
		public double Low		{ get { return (double)data[IntervalCol.Low];	} }
		public double Close		{ get { return (double)data[IntervalCol.Close];	} }
		public double Volume	{ get { return (double)data[IntervalCol.Volume];} }
		public string Symbol	{ get { return (string)data[IntervalCol.Symbol];} }


		public override string	ToString()
		{
			// Shows day/month/two-digit year with a 12-hour "hh" hour, followed by the close to
			// three decimals.
			return string.Format( "{0:dd/MM/yy hh:mm}, C={1:N3}", Time, Close );
		}
	}

	/// <summary>
	/// Slot indexes into IntervalDataRow's array; its 11 entries match that array's size, so a new
	/// column needs both a new index and a larger array.
	/// </summary>
	public class IntervalCol
	{
		public static readonly int Time		= 0;
		public static readonly int EndTime	= 1;
		public static readonly int Open		= 2;
		public static readonly int High		= 3;
		public static readonly int Low		= 4;
		public static readonly int Close	= 5;
		public static readonly int Volume	= 6;
		public static readonly int Value	= 7;
		public static readonly int Trades	= 8;
		public static readonly int Symbol	= 9;
		public static readonly int SymbolNum = 10;
	}
}
