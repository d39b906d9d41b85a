/*
 * Turns the indicator values referenced by scan criteria into indicators and ribbons on a given
 * chart. Each value is reduced to an indicator name and arguments, keyed by a signature, and
 * looked up as a formula in the parser. Values with the same signature share one plot or ribbon,
 * so criteria that read different results of one indicator show those results on a single plot.
 * Everything built is attached to the chart only after all criteria have been read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using BelbeNix.BullScan;
using BelbeNix.BullScript;
using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;

namespace BelbeNix.ChartsFramework
{
	public sealed class ScanChartLinker
	{
		/// <summary>
		/// The private constructor leaves only the static method in use.
		/// </summary>
		private ScanChartLinker()
		{
		}

		public static void AddIndicatorsFromCriteria(Parser parser, CriteriaCollection criteria, Chart chart)
		{
			Hashtable plots = new System.Collections.Hashtable();
			Hashtable ribbons = new System.Collections.Hashtable();

			foreach(ICriteria criterion in criteria) 
			{
				foreach(IValue entry in criterion.Values) 
				{
					IValue value = entry;
					
					if (value is PriceValue)
						value = ((PriceValue)value).MakeEquivalentIndicator();
				
					if (value is BelbeNix.BullScan.IndicatorValue) 
					{
						IndicatorValue indValue = (IndicatorValue)value;

						string indicator = indValue.IndicatorName;
						object[] argsOrig = indValue.Arguments;
						int resultIndex = indValue.ResultIndex;
						// The arguments are copied so the edits below never change the array held
						// by the criterion's value.
						object[] args = null;

						if (argsOrig != null) 
						{
							args = new object[argsOrig.Length];
							argsOrig.CopyTo(args, 0);
						}

						// special handling for the moving average - volume
						if (indicator == "Moving Average" 
							&& resultIndex == 0 
							&& args != null
							&& args.Length > 0 
							&& args[0] is BelbeNix.BullScript.ExpressionArgument
							&& ((BelbeNix.BullScript.ExpressionArgument)args[0]).Formula == "Volume") 
						{
							// For example, arguments (Volume, 20) become (20) under the
							// volume-specific formula name.
							indicator = "Moving Average - Volume";
							
							object[] newArgs = new object[args.Length - 1];
							System.Array.Copy(args, 1, newArgs, 0, args.Length - 1);
							args = newArgs;
						}

						// The signature is taken from the raw arguments, before the conversion
						// below, so plots are matched on the original values.
						string signature = FormulaKey.MakeSignature(indicator, args);

						if (args != null) 
						{
							for(int x = 0; x < args.Length; x++) 
							{
								object arg = args[x];

								// convert the arguments into expression arguments
								if (arg is string) 
								{
									arg = '"' + (string)arg + '"';
								}

								// For example, 14.0 becomes "14" and 2.5 becomes "2.5", whatever
								// the current culture.
								if (arg is double) 
									arg = ((double)arg).ToString("0.##################", System.Globalization.CultureInfo.InvariantCulture);

								if (arg is DateTime) 
									arg = string.Format("date({0:yyyy,M,d,H,m,s})", (DateTime)arg);

								if (!(arg is ExpressionArgument)) 
									args[x] = new ExpressionArgument(arg.ToString());
							}
						}

						Formula formula = parser[indicator];
						if (formula != null) 
						{
							if (formula.Target == "ribbon") 
							{
								if (!ribbons.ContainsKey(signature)) 
								{
									RibbonPane ribbon = IndicatorBuilder.BuildRibbonPane(formula, args, parser, chart, null); 
									ribbons.Add(signature, ribbon);
								}
							}
							else
							{
								IndicatorPlot plot = null;
								if (plots.ContainsKey(signature)) 
								{
									plot = (IndicatorPlot)plots[signature];

								} 
								else 
								{
									// If a build fails, the error is swallowed and plot stays
									// null; the signature is not stored, so later values with it
									// try the build again.
									try 
									{
										plot = IndicatorBuilder.BuildIndicator(formula, args, parser, chart, null, Color.Blue);

										// With this attribute every output starts hidden, and only
										// the result that a criterion refers to is shown below.
										if (formula.AttributeEquals("linkedchart", "selectiononly")) 
										{
											foreach(Plot p in plot.Plots) 
											{
												((Widget)p).Visible = false;
											}
										}

										plots.Add(signature, plot);
									} 
									catch 
									{
									}
								}

								if (plot != null && resultIndex < plot.Plots.Count) 
								{
									((Widget)plot.Plots[resultIndex]).Visible = true;
								}
							}

							try
							{
								// This applies to ribbon and plot formulas alike, so a later
								// formula's style replaces an earlier one; any parse or cast
								// failure is ignored.
								if (formula.Attributes.ContainsKey("chartstyle"))
								{
									((StyledPlot)chart.PrimaryPricePlot).PlotStyle = PlotStyleInfo.Parse(formula.Attributes["chartstyle"]);
								}
							}
							catch {}
						}
					}
				}
			}

			foreach(IndicatorPlot plot in plots.Values) 
			{
				if (plot != null)
					chart.AddIndicator(plot);
			}

			foreach(RibbonPane ribbon in ribbons.Values) 
			{
				chart.AddRibbon(ribbon);
			}
		}
	}
}
