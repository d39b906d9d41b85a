using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.Controls;
using BelbeNix.Utils;
using Path = System.IO.Path;

namespace BelbeNix.BullAlert
{
	/// <summary>
	/// Data for alerting and helping to determining whether alert conditions are met.
	/// </summary>
	public class Alert : IAlertObject, IDefaultSettings
    {
        // Properties:
		private int _id;
		/// <summary>
		/// -1 marks "no period". ViewSymbol and GetTooltip treat any other value as a trend line.
		/// </summary>
		private int _period = -1;
        private int _alertLineType;
        private double _slope;
        private DateTime _startDate;
        private DateTime _endDate;
        private double _startValue;
        private double _endValue;
        private string _name = "";
		private string _description = "";
		private string _notes = "";
		private string _fileName = "";
		private string _formatString = "#,##0.###";
        private bool _active = true;
        private bool _enabled = true;
        private DateTime _setupDate = DateTime.Today;
        private CriteriaCollection _criteria;
        private AlertSetting _currentAlertSetting = AlertSetting.Single;
        private AlertDataSource _currentAlertDataSource = AlertDataSource.Delayed;
        private AlertMethod _currentAlertMethod = AlertMethod.Sound;
        private string _soundName = "";
        private SecurityGroupCollection _symbolGroups = new SecurityGroupCollection();
        private DateTime _lastScannedDataTime = DateTime.MinValue;
        private DateTime _lastScanTime = DateTime.MinValue;
        private DateTime _timeWhenRunTriggeredScan = DateTime.MinValue;
        private DateTime _triggeredDataTime = DateTime.MinValue;
        private double _lastScanValue;
        private double _previous_lastScanValue;
        private double _triggeredValue;
        private PenInfo _standardPen;
        private PenInfo _triggeredPen;
        private PenInfo _disabledPen;
        private double _lastValue;

		public static string AlertRegKey
		{
			get { return "Alert"; }
		}

		/// <summary>
		/// A schema version number for the file.
		/// </summary>
		private static readonly decimal SchemaVersion = 1.0M;
	    private bool _suppressPropChangedEvent;

	    public static Color StandardColor = Color.Blue;
	    public static Color TriggeredColor = Color.Red;
	    public static Color DisabledColor = Color.Gray;

		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id">An identifier for this alert that is unique for the program instance.</param>
		public Alert( int id )
		{
			_id = id;
			_criteria = new CriteriaCollection();
			LoadDefaults();
		}

       
		#endregion

		/// <summary>
		/// Path to the Alert defaults settings in the registry.
		/// </summary>
		public static string RegistryPath
		{
			get
			{
				return Preferences.RegistryPath + @"\Defaults\" + AlertRegKey;
			}
		}

		/// <summary>
		/// Provides alert factory default settings for all possible settings, so that
		/// Alert settings can implement IDefaultSettings.
		/// </summary>
		/// <param name="setting">The desired setting.</param>
		/// <returns>The factory default value for the specified setting.</returns>
		public static object GetFactoryDefaultSetting( Setting setting )
		{
			switch ( setting )
			{
				case Setting.AlertMethod: return AlertMethod.Sound;
				case Setting.AlertSetting: return AlertSetting.Single;
				case Setting.AlertDataSource: return AlertDataSource.Delayed;
				case Setting.ConditionField: return PriceField.Close;
				case Setting.Condition: return ConditionType.IsAbove;
				case Setting.StandardColor: return StandardColor;
				case Setting.TriggeredColor: return TriggeredColor;
                case Setting.DisabledColor: return DisabledColor;
				// A thickness of 0 is the factory default for all three pens.
				case Setting.StandardThickness: return 0f;
				case Setting.TriggeredThickness: return 0f;
                case Setting.DisabledThickness: return 0f;
				case Setting.StandardStyle: return new Dash( DashStyle.Solid );
				case Setting.TriggeredStyle: return new Dash( DashStyle.Solid );
                case Setting.DisabledStyle: return new Dash(DashStyle.Solid);
				case Setting.SoundName: return "";
				// Every Setting used by LoadDefaults must have a case here, or constructing an
				// Alert throws.
				default: throw new ApplicationException( "Setting \"" + setting + "\" unsupported for Alert object." );
			}
		}

		/// <summary>
		/// Read user Alert defaults from the registry and supply default values if no defaults
		/// have been established.
		/// </summary>
		private void LoadDefaults()
		{
			// Pens are built from the registry defaults under RegistryPath, keyed by
			// DefaultsRegKey; each setting falls back to GetFactoryDefaultSetting when no user
			// default is stored.
			_standardPen = new PenInfo( (Color)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.StandardColor, typeof( Color ), GetFactoryDefaultSetting( Setting.StandardColor ) ), ( (float)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.StandardThickness, typeof( float ), GetFactoryDefaultSetting( Setting.StandardThickness ) ) ) );
			Dash dash = (Dash)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.StandardStyle, typeof( Dash ), GetFactoryDefaultSetting( Setting.StandardStyle ) );
			// Only the dash pattern and style are copied from the stored Dash; the pen's colour
			// and width come from the constructor arguments.
			_standardPen.DashPattern = dash.DashPattern;
			_standardPen.DashStyle = dash.DashStyle;

			_triggeredPen = new PenInfo( (Color)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.TriggeredColor, typeof( Color ), GetFactoryDefaultSetting( Setting.TriggeredColor ) ), (float)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.TriggeredThickness, typeof( float ), GetFactoryDefaultSetting( Setting.TriggeredThickness ) ) );
			Dash triggeredDash = (Dash)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.TriggeredStyle, typeof( Dash ), GetFactoryDefaultSetting( Setting.TriggeredStyle ) );
			_triggeredPen.DashPattern = triggeredDash.DashPattern;
			_triggeredPen.DashStyle = triggeredDash.DashStyle;

            _disabledPen = new PenInfo((Color)Defaults.GetDefault(RegistryPath, DefaultsRegKey, Setting.DisabledColor, typeof(Color), GetFactoryDefaultSetting(Setting.DisabledColor)), (float)Defaults.GetDefault(RegistryPath, DefaultsRegKey, Setting.DisabledThickness, typeof(float), GetFactoryDefaultSetting(Setting.DisabledThickness)));
            Dash disabledDash = (Dash)Defaults.GetDefault(RegistryPath, DefaultsRegKey, Setting.DisabledStyle, typeof(Dash), GetFactoryDefaultSetting(Setting.DisabledStyle));
            _disabledPen.DashPattern = disabledDash.DashPattern;
            _disabledPen.DashStyle = disabledDash.DashStyle;

            _currentAlertSetting = (AlertSetting)Defaults.GetDefault(RegistryPath, DefaultsRegKey, Setting.AlertSetting, typeof(AlertSetting), GetFactoryDefaultSetting(Setting.AlertSetting));
			_currentAlertDataSource = (AlertDataSource)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.AlertDataSource, typeof( AlertDataSource ), GetFactoryDefaultSetting( Setting.AlertDataSource ) );

			_currentAlertMethod = (AlertMethod) Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.AlertMethod, typeof( AlertMethod ), GetFactoryDefaultSetting( Setting.AlertMethod ) );
			_soundName = (string) Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.SoundName, typeof( string ), GetFactoryDefaultSetting( Setting.SoundName ) );

			// Set parameters for new default basic criteria.
			BasicCriteria criteria = new BasicCriteria();
			PriceField defaultPrice = (PriceField)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.ConditionField, typeof( PriceField ), GetFactoryDefaultSetting( Setting.ConditionField ) );
			ConditionType defaultCond = (ConditionType)Defaults.GetDefault( RegistryPath, DefaultsRegKey, Setting.Condition, typeof( ConditionType ), GetFactoryDefaultSetting( Setting.Condition ) );
			// The target starts at 0. This goes through CurrentAlertBasicCriteria, so a new alert
			// starts with triggered info cleared and with Active and Enabled both true.
			AttachBasicCriteria( defaultPrice, defaultCond, 0 );
		}


		#region Database Fields

        public int Id => _id;

        public string Name => _name;

        /// <summary>
		/// Periods for graph (eod, weekly, monthly, minutes).
		/// </summary>
		public int Period { get { return _period; } set { _period = value; } }

        public double EndValue { get { return _endValue; } set { _endValue = value; } }

        public double StartValue { get { return _startValue; } set { _startValue = value; } }

        public DateTime EndDate { get { return _endDate; } set { _endDate = value; } }

        public DateTime StartDate { get { return _startDate; } set { _startDate = value; } }

        public int AlertLineType { get { return _alertLineType; } set { _alertLineType = value; } }

		/// <summary>
		/// Description about this alert.
		/// </summary>
        public string Description { get { return _description; } set { _description = value; } }

		/// <summary>
		/// User notes about this alert.
		/// </summary>
        public string Notes { get { return _notes; } set { _notes = value; } }

		/// <summary>
		/// File name for alert file.
		/// </summary>
        public string FileName { get { return _fileName; } set { _fileName = value; } }

        /// <summary>
        /// Every frequency setting currently gives the same result, which is the enabled flag.
        /// </summary>
        public bool AvailableForScan
        {
            get
            {
                switch (_currentAlertSetting)
                {
                    case AlertSetting.Single: return _enabled;
                }
                return _enabled;
            }
        }

        public bool Active { get { return _active; } set { if (_active != value) { _active = value; FirePropChangedEvent(); } } }

        /// <summary>
        /// Re-enabling also makes the alert active again. Disabling leaves Active as it was.
        /// </summary>
        public bool Enabled { get { return _enabled; } set { if (_enabled != value) { if (value) _active = true; _enabled = value; FirePropChangedEvent(); } } }

        public DateTime SetupDate { get { return _setupDate; } private set { _setupDate = value; } }

        public DateTime LastScanTime { get { return _lastScanTime; } set { _lastScanTime = value; } }

        public DateTime LastScannedDataTime { get { return _lastScannedDataTime; } set { _lastScannedDataTime = value; } }

        /// <summary>
        /// The alert type comes only from the price field of the first criterion.
        /// </summary>
        public AlertType CurrentAlertType => (ConditionField == PriceField.MACD ? AlertType.MACD : AlertType.Price);

		/// <summary>
		/// Criteria upon which this alert will determine future fire status.
		/// </summary>
		public CriteriaCollection Criteria => _criteria;

	    /// <summary>
		/// Main alert condition.
		/// </summary>
		public BasicCriteria CurrentAlertBasicCriteria
		{
			get
			{
				if ( _criteria.Count > 0 )
					return _criteria[0] as BasicCriteria;
				return null;
			}
			set
			{
				bool changed = true;
				// A change counts only when the collection holds exactly one BasicCriteria that
				// SameCriteria judges equal to the new value. Any other shape is replaced and
				// resets the triggered state.
				if ( _criteria.Count == 1 )
					if ( _criteria[0] is BasicCriteria )
						if ( ((BasicCriteria)_criteria[0]).SameCriteria( value ) )
							changed = false;

				if ( changed )
				{
					// Replacing the criteria drops every extra criterion, not just the first.
					_criteria.Clear();
					_criteria.Add( value );
					RemoveTriggeredInfo();
					FirePropChangedEvent();
				}
			}
		}

		/// <summary>
		/// Alert Frequency setting.
		/// </summary>
		public AlertSetting CurrentAlertSetting
		{
			get { return _currentAlertSetting; }
			// Changing the frequency re-arms the alert even if it had triggered. The change raises
			// no property-changed event.
			set { if ( _currentAlertSetting != value ) { _active = true; _enabled = true; _currentAlertSetting = value; } }
		}

		/// <summary>
		/// Sets which type of alert notification to use.
		/// </summary>
		public AlertMethod CurrentAlertMethod
		{
			get { return _currentAlertMethod; }
            set { _currentAlertMethod = value; }
		}

		/// <summary>
		/// Data Source to use for alerting.
		/// </summary>
		public AlertDataSource CurrentAlertDataSource
		{
			get { return _currentAlertDataSource; }
            set { _currentAlertDataSource = value; }
		}

		/// <summary>
		/// Represents the sound notification to use from the Sounds folder.
		/// Filename and path without extension.
		/// </summary>
		public string SoundName { get { return _soundName; } set { _soundName = value; } }

		/// <summary>
		/// Collection of symbol groups upon which to evaluate alert conditions.
		/// </summary>
		public SecurityGroupCollection SymbolGroups { get { return _symbolGroups; } set { _symbolGroups = value; } }

		/// <summary>
		/// Result of the most recent alert scan.
		/// </summary>
		public double LastScanValue { get { return _lastScanValue; } set { _lastScanValue = value; } }

		/// <summary>
		/// Result of the scan before the most recent alert scan.
		/// </summary>
		public double Previous_LastScanValue { get { return _previous_lastScanValue; } set { _previous_lastScanValue = value; } }

		/// <summary>
		/// Time when the alert was last triggered.
		/// </summary>
		public DateTime TimeWhenRunTriggeredScan { get { return _timeWhenRunTriggeredScan; } set { _timeWhenRunTriggeredScan = value; } }

		/// <summary>
		/// Data time at which the data used to as evaluate triggered alert conditions was
		/// set.  This will be unaffected by resetting the alert.
		/// </summary>
		public DateTime TriggeredDataTime { get { return _triggeredDataTime; } set { _triggeredDataTime = value; } }

		/// <summary>
		/// Price that caused the alert to be triggered.
		/// </summary>
		public double TriggeredValue { get { return _triggeredValue; } set { _triggeredValue = value; } }

		/// <summary>
		/// Convenience method for determining whether the alert has triggered.
		/// </summary>
		public bool Triggered => (_timeWhenRunTriggeredScan != DateTime.MinValue);

	    /// <summary>
		/// String to use as indication of how the alert triggered.
		/// </summary>
		public string Hit => ( (Triggered) ? "*" : "" );

	    /// <summary>
		/// String to use as indication of whether this alert is still live.
		/// </summary>
		public string ActiveString => ( (AvailableForScan) ? "Yes" : "No" );
	    #endregion


		#region Non-Database Properties

        /// <summary>
		/// Security used for alert comparison.
		/// </summary>
		public Security AlertSecurity
		{
			get
			{
				// Only the first security of the first group is used. With no groups or an empty
				// first group the result is null.
				if ( _symbolGroups.Count > 0 )
				{
					SecurityList securities = _symbolGroups[ 0 ].GetSecurities();
					if ( securities.Count > 0 )
					{
						return securities[ 0 ];
					}
				}
				return null;
			}
		}

		public string ViewSymbol
		{
			get
			{
				Security security = AlertSecurity;
				if (security != null)
				{
					if (Period != -1)
						return security.Symbol + " (/)";
					return security.Symbol;
				}
				return "";
			}
		}

		/// <summary>
		/// Symbol of the security used for alert comparison.
		/// </summary>
		public string Symbol
		{
			get
			{
				Security security = AlertSecurity;
				if ( security != null )
				{
					return security.Symbol;
				}
				return "";
			}
			set
			{
				// Symbols are upper-cased and trimmed before lookup. The existing groups are
				// replaced by a single unnamed group, even when the lookup result is null.
				Security security = Preferences.Instance.DataSource.GetSecurity( value.ToUpper().Trim() );
				var securities = new System.Collections.Generic.List<Security>();
				securities.Add( security );
				var symbolGroups = new SecurityGroupCollection();
				symbolGroups.Add( new AlertSecurityGroup( "", securities ) );
				_symbolGroups = symbolGroups;
			}
		}

		public string AlertSymbol
		{
			get { return Symbol; }
			set { Symbol = value; }
		}

		/// <summary>
		/// Target value of the main alert condition.
		/// </summary>
		public double AlertTargetValue
		{
			get
			{
				// The target is read only when the first criterion is a BasicCriteria with exactly
				// two values, the second being a NumberValue. Any other shape reads as 0 and
				// ignores writes.
				if ( _criteria != null && _criteria.Count > 0 && _criteria[ 0 ] is BasicCriteria )
				{
					BasicCriteria basicCriteria = (BasicCriteria)_criteria[ 0 ];
					if ( basicCriteria.Values.Length == 2 && basicCriteria.Values[ 1 ] is NumberValue )
					{
						return ( (NumberValue)basicCriteria.Values[ 1 ] ).Number;
					}
				}
				return 0;
			}
			set
			{
				if ( _criteria != null && _criteria.Count > 0 && _criteria[ 0 ] is BasicCriteria )
				{
					BasicCriteria basicCriteria = (BasicCriteria)_criteria[ 0 ];
					// Writing the same number does nothing. A real change clears the triggered
					// state and re-arms the alert.
					if ( basicCriteria.Values.Length == 2 && basicCriteria.Values[ 1 ] is NumberValue && ( (NumberValue)basicCriteria.Values[ 1 ] ).Number != value )
					{
						( (NumberValue)basicCriteria.Values[ 1 ] ).Number = value;
						RemoveTriggeredInfo();
						FirePropChangedEvent();
					}
				}
			}
		}

		/// <summary>
		/// Pen to draw the alert with, according to its current state.
		/// </summary>
		public PenInfo AlertPenInfo
		{
			get
			{
				PenInfo pen = Triggered ? _triggeredPen : _standardPen;
				// For any setting other than Each, an enabled alert draws with the standard pen
				// even when triggered. The disabled pen is never chosen here.
				if ( _currentAlertSetting != AlertSetting.Each && _enabled )
				{
					pen = _standardPen;
				}
				// A null pen is replaced with a default PenInfo, so callers always get an object.
				if ( pen == null )
				{
					pen = new PenInfo();
				}
				return pen;
			}
		}

		public Form PropertiesForm
		{
			get
			{
				return new FormAlertProps( Preferences.Instance.DataSource, Preferences.Instance.PriceInfoProvider, Preferences.Instance.IdProvider )
				{
					CurrentAlert = this,
					TriggeredHistory = Preferences.Instance.TriggeredHistory.GetAlertHistory( this )
				};
			}
		}

		/// <summary>
		/// A string representation of the condition under which this Alert would trigger.
		/// </summary>
		public string ConditionString
		{
			get
			{
				if ( _criteria != null && _criteria.Count > 0 )
				{
					if ( _criteria[ 0 ] is BasicCriteria )
					{
						BasicCriteria basicCriteria = (BasicCriteria)_criteria[ 0 ];
						return EnumUtils.GetConditionSymbol( basicCriteria.Condition );
					}
				}
				return "";
			}
		}
		/// <summary>
		/// Convenience property for returning the condition to be tested.
		/// </summary>
		public ConditionType Condition
		{
			get
			{
				if ( _criteria != null && _criteria.Count > 0 )
				{
					if ( _criteria[ 0 ] is BasicCriteria )
					{
						BasicCriteria basicCriteria = (BasicCriteria)_criteria[ 0 ];
						return basicCriteria.Condition;
					}
				}
				// Defaults to IsAbove when there is no usable first criterion, which matches the
				// factory default condition.
				return ConditionType.IsAbove;
			}
		}

		/// <summary>
		/// Convenience method for reading or changing the price field.
		/// </summary>
		public PriceField ConditionField
		{
			get
			{
				if ( _criteria != null && _criteria.Count > 0 )
				{
					if ( _criteria[ 0 ] is BasicCriteria )
					{
						BasicCriteria basicCriteria = (BasicCriteria)_criteria[ 0 ];

						// Values[0] is indexed without a length check, so the criterion must hold
						// at least one value.
						if ( basicCriteria.Values[ 0 ] is PriceValue )
						{
							return ( (PriceValue)basicCriteria.Values[ 0 ] ).Field;
						}
					}
				}
				return PriceField.Close;
			}
			set
			{
				if ( _criteria != null && _criteria.Count > 0 )
				{
					if ( _criteria[ 0 ] is BasicCriteria )
					{
						BasicCriteria basicCriteria = (BasicCriteria)_criteria[ 0 ];

						// Changing the field does not clear triggered info or raise the changed
						// event.
						if ( basicCriteria.Values[ 0 ] is PriceValue )
						{
							( (PriceValue)basicCriteria.Values[ 0 ] ).Field = value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the current enum setting for frequency as a string.
		/// </summary>
        public string Frequency => EnumUtils.GetAlertSettingString(_currentAlertSetting);

		/// <summary>
		/// Returns the current enum setting for notify method as a string.
		/// </summary>
        public string NotifyMethod => _currentAlertMethod.ToString();

		/// <summary>
		/// Returns the set date as a readable string.
		/// </summary>
        public string SetDate => _setupDate.ToShortDateString();

		/// <summary>
		/// What percentage away from the target price is the current data.
		/// </summary>
		public Double DiffToTarget_Percent
		{
			get
			{
				// A target of 0 reports 100 rather than dividing by zero.
				if ( AlertTargetValue == 0 )
				{
					return 100;
				}
				else
				{
					// For example, with a target of 50, an IsAbove condition and a last value of
					// 45, the gap is (-1)*(45-50)=5, giving 10%.
					return ( DiffToTraget / AlertTargetValue ) * 100;
				}
			}
		}

		public Double DiffToTraget
		{
			get
			{
				bool plus = true;
				if ( _criteria != null && _criteria.Count > 0 )
				{
					if ( _criteria[ 0 ] is BasicCriteria )
					{
						BasicCriteria basicCriteria = (BasicCriteria)_criteria[ 0 ];
						plus = ( basicCriteria.Condition == ConditionType.IsAbove || basicCriteria.Condition == ConditionType.CrossesAbove );
					}
				}
				// For above-type conditions the sign is flipped, so a positive gap means the price
				// has not yet reached the target. Below-type conditions keep the raw difference.
				int multi = plus ? -1 : 1;
				// A last value of 0 counts as "not set", so the last scan value is used instead.
				// If both are 0 the gap is 0.
				if ( _lastValue == 0 )
				{
					if ( _lastScanValue == 0 )
					{
						return 0;
					}
					else
					{
						return multi * ( _lastScanValue - AlertTargetValue );
					}
				}
				else
				{
					return multi * ( _lastValue - AlertTargetValue );
				}
			}
		}

		/// <summary>
		/// What percentage change does the close of yesterday's data to today's data
		/// </summary>
		public string ChangeToPreviousClose_Percent
		{
			get
			{
				// A zero previous value gives "100%". Any other value gives an unformatted
				// fraction such as "0.05" for a 5% rise, with no percent sign.
				if ( _previous_lastScanValue == 0 )
				{
					return "100%";
				}
				else
				{
					return ( ( ( _lastScanValue - _previous_lastScanValue ) / _previous_lastScanValue ).ToString() );
				}
			}
		}

		/// <summary>
		/// Returns the triggered price as a string for listview.
		/// </summary>
		public string TriggeredValueString => ( ( _triggeredValue == 0 ) ? "" : _triggeredValue.ToString() );

        /// <summary>
		/// Returns the triggered time as a string for listview.
		/// </summary>
		public string TriggeredTimeString2 => ( ( _timeWhenRunTriggeredScan == DateTime.MinValue ) ? "" : _timeWhenRunTriggeredScan.ToShortDateString() );

        /// <summary>
		/// Gets the string representation of the data source
		/// </summary>
        public string DataSourceString => _currentAlertDataSource.ToString();

		public PenInfo StandardPen
		{
			get { return _standardPen; }
			set
            {
                // An equal pen is ignored. A null current pen always accepts the new value and
                // raises the event.
                if (_standardPen != null)
                    if (_standardPen.Equals(value))
                        return;

                _standardPen = value;
                FirePropChangedEvent();
            }
		}
		public PenInfo TriggeredPen
		{
			get { return _triggeredPen; }
			set
			{
                if (_triggeredPen != null)
                    if (_triggeredPen.Equals(value))
                        return;

                _triggeredPen = value;
                FirePropChangedEvent();
			}
		}
        public PenInfo DisabledPen
        {
            get { return _disabledPen; }
            set
            {
                if (_disabledPen != null)
                    if (_disabledPen.Equals(value))
                        return;

                _disabledPen = value;
                FirePropChangedEvent();
            }
        }

        public double LastValue { get { return _lastValue; } set { _lastValue = value; } }
        public bool SuppressPropChangedEvent { get { return _suppressPropChangedEvent; } set { _suppressPropChangedEvent = value; } }
        public double Slope { get { return _slope; } set { _slope = value; } }

        #endregion

        #region Behavior

        /// <summary>
        /// Describes scenario where this scan has been triggered to alert.
        /// </summary>
        /// <param name="timeWhenRunScan">Time at which the alert was triggered.</param>
        /// <param name="value">Value at which the alert was triggered.</param>
        public void Trigger(DateTime timeWhenRunScan, double value)
		{
			// Modify state.
			_previous_lastScanValue = _lastScanValue;
			_lastScanValue = value;
			_lastValue = value;
			_triggeredValue = value;
			_timeWhenRunTriggeredScan = timeWhenRunScan;
			// The trigger records the data time of the last scan, so LastScannedDataTime must be
			// set before Trigger is called.
			_triggeredDataTime = _lastScannedDataTime;

			// Notify by sound and then by the specified method.
			if ( ( CurrentAlertMethod & AlertMethod.Sound ) == AlertMethod.Sound )
			{
				// An empty sound name plays the default beep. A missing or unplayable .wav file
				// also falls back to the beep.
				if ( _soundName == "" )
				{
					// Play default system sound.
					Beeper.Beep();
				}
				else
				{
					// Play custom sound.
					String soundFilePath = Path.Combine( Path.Combine( Preferences.BullAlertPath, "Sounds" ), _soundName + ".wav" );
					if ( File.Exists( soundFilePath ) )
					{
						try
						{
							Beeper.PlaySound( soundFilePath );
						}
						catch
						{
							Beeper.Beep();
						}
					}
					else
					{
						// Custom sounds not found.  Play default.
						Beeper.Beep();
					}
				}
			}

			// Disable the alert if it is in Single setting so that it won't trigger again.
			if ( _currentAlertSetting != AlertSetting.Each )
			{
				_enabled = false;
			}

			// Notify parent that the alert has triggered.
			FirePropChangedEvent();
		}

		/// <summary>
		/// Describes scenario where the alert has has been tested but DID NOT trigger.
		/// </summary>
		/// <param name="value">Value for Scan Value.</param>
		public void NotTrigger( double value )
		{
			// Modify state.
			_previous_lastScanValue = _lastScanValue;
			_lastScanValue = value;
			_lastValue = value;
			// Only Each alerts drop their triggered state on a miss. Other alerts keep their last
			// trigger until it is cleared explicitly.
			if ( _currentAlertSetting == AlertSetting.Each )
			{
				_timeWhenRunTriggeredScan = DateTime.MinValue;
				_triggeredDataTime = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Read an Alert from a file.
		/// </summary>
		/// <param name="path"></param>
		public static Alert Deserialize( string path )
		{
			using ( Stream s = new FileStream( path, FileMode.Open, FileAccess.Read ) )
			{
				XmlTextReader reader = new XmlTextReader( s );
				// DTD processing is prohibited, so alert files containing a DTD fail to load.
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.MoveToContent();
				Alert alert = Deserialize( reader );
				// The file path becomes the alert's FileName, so a later Serialize writes back to
				// the same file.
				if ( alert != null )
					alert._fileName = path;
				return alert;
			}
		}

		/// <summary>
		/// Read an Alert from a reader.
		/// </summary>
		public static Alert Deserialize( XmlReader reader )
		{
			// The reader must be positioned on the Alert element. A self-closing element throws.
			if ( reader.IsEmptyElement )
				throw new ApplicationException( "Alert file was empty." );

			int id = 0;

			while ( reader.MoveToNextAttribute() )
			{
				if ( reader.Name == "schemaVersion" )
				{
					// The schema version is parsed, so a malformed value throws, but the value is
					// not otherwise used.
					decimal schemaVersion = XmlConvert.ToDecimal( reader.Value );
				}
				if ( reader.Name == "Id" )
				{
					id = XmlConvert.ToInt32( reader.Value );
				}
			}

			// Building the alert runs LoadDefaults. Any element missing from the file keeps the
			// registry or factory default.
			Alert alert = new Alert( id );
			string temp = "";

			while ( reader.Read() )
			{
				if ( reader.NodeType == XmlNodeType.Element )
				{
					switch ( reader.Name )
					{
						case "Securities":
							var symbols = AlertUtils.DeSeriazeSecurities( reader );
							// Each Securities element adds a group alongside any already present.
							alert._symbolGroups.Add( new AlertSecurityGroup( "", symbols ) );
							break;
						case "Enabled":
							// Only "Y" means true. Any other text, including lowercase "y", reads
							// as false.
							alert._enabled = ( reader.ReadElementString() == "Y" ) ? true : false;
							break;
						case "Active":
							alert._active = ( reader.ReadElementString() == "Y" ) ? true : false;
							break;
						case "Notes":
							alert._notes = reader.ReadElementString();
							break;
						case "Description":
							alert._description = reader.ReadElementString();
							break;
						case "Criteria":
							// A Criteria element replaces the default criterion created by the
							// constructor.
							alert._criteria = CriteriaCollection.Deserialize( reader );
							break;
						case "Settings":
							alert._currentAlertSetting = EnumUtils.ParseAlertSetting( reader.ReadElementString() );
							break;
						case "DataSource":
							alert._currentAlertDataSource = EnumUtils.ParseAlertDataSource( reader.ReadElementString() );
							break;
						case "AlertMethod":
							alert._currentAlertMethod = EnumUtils.ParseAlertMethod( reader.ReadElementString() );
							break;
						case "SoundName":
							alert._soundName = reader.ReadElementString();
							break;
						case "LastScannedDataTime":
							// Unparsable dates and numbers are skipped and keep their defaults.
							// StartDate, EndDate, AlertLineType and Period have no try, so bad
							// values in them throw.
							try { alert._lastScannedDataTime = DateTime.Parse( reader.ReadElementString() ); }
							catch {}
							break;
						case "LastScanTime":	// needed for compatability
							try { alert._lastScanTime = DateTime.Parse( reader.ReadElementString() ); }
							catch {}
							break;
						case "SetupTime":
							try { alert.SetupDate = DateTime.Parse( reader.ReadElementString() ); }
							catch {}
							break;
						case "LastScanValue":
							// Commas are turned into dots before parsing, and Double.Parse uses
							// the invariant culture.
							try { alert._lastScanValue = Double.Parse( reader.ReadElementString().Replace( ",", "." ), CultureInfo.InvariantCulture ); }
							catch {}
							break;
						case "TimeWhenRunTriggeredScan":
							try { alert.TimeWhenRunTriggeredScan = DateTime.Parse( reader.ReadElementString() ); }
							catch {}
							break;
						case "TriggeredDataTime":
							try { alert.TriggeredDataTime = DateTime.Parse( reader.ReadElementString() ); }
							catch {}
							break;
						case "TriggeredValue":
							try
							{
								temp = reader.ReadElementString();
								temp = temp.Replace( ",", "." );
								alert._triggeredValue = Double.Parse( temp, CultureInfo.InvariantCulture );
							}
							catch {}
							break;
						case "Standard":
							alert._standardPen = DeSerializePen( reader );
							break;
						case "Triggered":
							alert._triggeredPen = DeSerializePen( reader );
							break;
                        case "Disabled":
                            alert._disabledPen = DeSerializePen(reader);
                            break;
                        case "AlertLineType":
                        // "AlertType" is read into the same field as "AlertLineType".
                        case "AlertType":
							alert._alertLineType = int.Parse( reader.ReadElementString() );
							break;
                        case "StartDate":
							alert._startDate = DateTime.Parse( reader.ReadElementString() );
							break;
                        case "StartValue":
							try
							{
								temp = reader.ReadElementString();
								alert._startValue = Double.Parse( temp );
							}
							catch ( Exception ) {}
							break;
                        case "EndDate":
							alert._endDate = DateTime.Parse( reader.ReadElementString() );
							break;
                        case "EndValue":
							try
							{
								temp = reader.ReadElementString();
								alert._endValue = Double.Parse( temp );
							}
							catch {}
							break;
                        case "Period":
							alert._period = int.Parse( reader.ReadElementString() );
							break;
                        case "Slope":
							try
							{
								temp = reader.ReadElementString();
								alert._slope = Double.Parse( temp );
							}
							catch {}
							break;
					}
				}
			}
			return alert;
		}

		/// <summary>
		/// Writes an Alert to disk.
		/// </summary>
		public void Serialize()
		{
		    try
		    {
                // A bare file name gives an empty directory and is written to the current folder.
                // A failed save (an empty name or a failed write) is shown to the user.
                string dir = Path.GetDirectoryName(_fileName);
                if (dir.Length > 0 && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                using (StreamWriter s = new StreamWriter(_fileName, false))
                {
                    XmlTextWriter writer = new XmlTextWriter(s);
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 1;
                    writer.IndentChar = '\t';
                    writer.WriteStartDocument();
                    Serialize(writer);
                    writer.WriteEndDocument();
                }
		    }
		    catch (Exception ex)
		    {
		        MessageHelper.ShowWarningMessage("Could not save alert " + _fileName + ":\r\n" + ex.Message, "BullAlert");
		    }
		}

        private void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement( "Alert" );

			writer.WriteAttributeString( "schemaVersion", XmlConvert.ToString( SchemaVersion ) );
			writer.WriteAttributeString( "Id", XmlConvert.ToString( _id ) );

            writer.WriteElementString("AlertLineType", _alertLineType.ToString());

            // Trend-line geometry is written only for line type 1. For other types those fields
            // are left out and keep their defaults when loaded.
            if (_alertLineType == 1)
            {
                // Dates and numbers here use current-culture ToString, so a file written under one
                // culture may fail to parse or be skipped under another.
                writer.WriteElementString("StartDate", _startDate.ToString());
                writer.WriteElementString("StartValue", _startValue.ToString());
                writer.WriteElementString("EndDate", _endDate.ToString());
                writer.WriteElementString("EndValue", _endValue.ToString());
                writer.WriteElementString("Period", _period.ToString());
                writer.WriteElementString("Slope", _slope.ToString());
            }
            writer.WriteStartElement("Notes");
			// Notes and description are written as CDATA, so their text is not escaped.
			writer.WriteCData( _notes );
			writer.WriteEndElement();

            writer.WriteStartElement("Description");
			writer.WriteCData( _description );
			writer.WriteEndElement();

			AlertUtils.SeriazeSecurities( writer, _symbolGroups );

			writer.WriteElementString( "Enabled", ( _enabled ) ? "Y" : "N" );
			writer.WriteElementString( "Active", ( _active ) ? "Y" : "N" );

			_criteria.Serialize( writer );

			writer.WriteElementString( "Settings", _currentAlertSetting.ToString() );
			writer.WriteElementString( "DataSource", _currentAlertDataSource.ToString() );
            writer.WriteElementString("AlertMethod", _currentAlertMethod.ToString());

			if ( _currentAlertMethod  == AlertMethod.Sound )
			{
				if ( _soundName != "" )
				{
					writer.WriteElementString( "SoundName", _soundName );
				}
			}

			writer.WriteElementString( "SetupTime", _setupDate.ToString( "G" ) );
			writer.WriteElementString( "LastScannedDataTime", _lastScannedDataTime.ToString( "G" ) );
			writer.WriteElementString( "LastScanTime", _lastScanTime.ToString( "G" ) ); // needed for compatability
			writer.WriteElementString( "LastScanValue", _lastScanValue.ToString() );
			// Previous_LastScanValue is written, but Deserialize does not read it back.
			writer.WriteElementString( "Previous_LastScanValue", _previous_lastScanValue.ToString() );
			writer.WriteElementString( "TimeWhenRunTriggeredScan", _timeWhenRunTriggeredScan.ToString( "G" ) );
			writer.WriteElementString( "TriggeredDataTime", _triggeredDataTime.ToString( "G" ) );
			writer.WriteElementString( "TriggeredValue", _triggeredValue.ToString() );

			SerializeStyle( writer );

			writer.WriteEndElement();
		}

		private static PenInfo DeSerializePen( XmlReader reader )
		{
			PenInfo pen = new PenInfo();
			XmlHelper helper = new XmlHelper( reader );
			// Only a nested Pen element is used. A missing or unreadable pen leaves a default
			// PenInfo.
			while ( helper.ReadThisLevel( true ) )
			{
				try
				{
					if ( reader.Name == "Pen" )
					{
						pen = PenInfo.Deserialize( reader );
					}
				}
				catch {}
			}
			return pen;
		}

		private void SerializeStyle( XmlWriter writer )
		{
			writer.WriteStartElement( "Style" );
			{
				writer.WriteStartElement( "Standard" );
				if ( _standardPen != null )
				{
					_standardPen.Serialize( writer );
				}
				writer.WriteEndElement();

				writer.WriteStartElement( "Triggered" );
				if ( _triggeredPen != null )
				{
					_triggeredPen.Serialize( writer );
				}
				writer.WriteEndElement();

                writer.WriteStartElement("Disabled");
                if (_disabledPen != null)
                {
                    _disabledPen.Serialize(writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
		}

		/// <summary>
		/// Produces an equivalent BasicScan object.
		/// </summary>
		public BasicScan TransferToScan()
		{
			BasicScan scan = new BasicScan();

			scan.Name = _name;
			scan.Notes = _notes;
			scan.Description = _description;
			scan.Criteria.AddRange( _criteria );
			// The scan gets the same group collection instance, not a copy.
			scan.SymbolGroups = _symbolGroups;
			// Any data source other than Delayed makes the scan live.
			scan.LiveScan = ( _currentAlertDataSource == AlertDataSource.Delayed ) ? false : true;

			return scan;
		}
		#endregion


		#region Static File Methods

		/// <summary>
		/// Produces a file name for an Alert that is unique for the alert directory.  The name will
		/// include the unique symbol name.
		/// </summary>
		/// <param name="symbol"></param>
		/// <returns></returns>
		public static string NewAlertFileName( string symbol )
		{
			// Get a list of all of the existing alert file names.
			string[] filenames = Directory.GetFiles( Preferences.BullAlertPath, "*.al" );

			// Create a string collection to make code compare faster.
			StringCollection existingFileNames = new StringCollection();
			// Names are lower-cased for case-insensitive comparison. For example, "BHP0.al" and
			// "bhp0.al" count as the same name.
			for ( int i = 0; i < filenames.Length; ++i )
			{
				existingFileNames.Add( Path.GetFileName( filenames[ i ].ToLower() ) );
			}

			// Loop through hundreds of file name possibilities to find a unique alert file name.
			for ( int index = 0; index < Preferences.MaxAlertNumber; ++index )
			{
				// Candidates are symbol+index+".al" starting at 0, such as "BHP0.al", then
				// "BHP1.al". An empty string is returned when all MaxAlertNumber names are taken.
				string noPathName = symbol + index + ".al";
				if ( !existingFileNames.Contains( noPathName.ToLower() ) ) // make sure no duplicates, case insensative
					return Path.Combine( Preferences.BullAlertPath, noPathName ); // name found, no dups
			}

			// name was not found
			return "";
		}

		/// <summary>
		/// Create a new alert with default parameters.
		/// </summary>
		/// <param name="symbol">Security to which the alert will be attached.</param>
		/// <param name="targetValue">Target price point or MACD histogram value for the alert.</param>
		public static Alert BuildDefaultAlert( string symbol, double targetValue )
		{
			// The scan times start at the newest data date in the database. The targetValue
			// argument is not applied.
			var alert = new Alert( Preferences.Instance.IdProvider.GetNextId() ) { Symbol = symbol, LastScannedDataTime = Preferences.Instance.PriceInfoProvider.LatestDateInDB };
			alert.LastScanTime = alert.LastScannedDataTime;
			alert.FileName = NewAlertFileName(symbol);

			return alert;
		}

		/// <summary>
		/// Create (or modify) a new BasicCriteria object and attach it to the alert.  This
		/// will modify an existing criteria and ignore the existing one if one already
		/// exists.
		/// </summary>
		/// <param name="field"></param>
		/// <param name="condition"></param>
		/// <param name="targetValue"></param>
		public void AttachBasicCriteria( PriceField field, ConditionType condition, double targetValue )
		{
			BasicCriteria criteria = new BasicCriteria();
			PriceValue fieldValue = new PriceValue();
			fieldValue.Field = field;
			criteria.FirstValue = fieldValue;
			NumberValue targetNumberValue = new NumberValue();
			targetNumberValue.Number = targetValue;
			criteria.SecondValue = targetNumberValue;
			criteria.Condition = condition;
			// This goes through the property setter, so attaching a different criterion clears the
			// triggered state and raises the changed event.
			CurrentAlertBasicCriteria = criteria;
        }
        #endregion


        #region Cloning

        /// <summary>
        /// Shallow cloning, excepting the securities, which are deep-cloned.
        /// </summary>
        public object Clone()
		{
			int newId = Preferences.Instance.IdProvider.GetNextId();
			// MemberwiseClone also copies event subscribers, so handlers on the original also
			// receive events from the copy.
			var copy = (Alert)this.MemberwiseClone();
			copy._id = newId;

			var myCopiedCriteria = new CriteriaCollection();
			foreach ( ICriteria criteria in _criteria )
			{
				myCopiedCriteria.Add( criteria.Clone() );
			}
			copy._criteria = myCopiedCriteria;

			// Setting Symbol builds a fresh group collection for the copy. Only the first security
			// is kept, and it is looked up again.
			copy.Symbol = Symbol; // Cloned due to reference semantics.
			// The pens must not be null here, or cloning throws.
			copy._standardPen = this.StandardPen.Clone();
			copy._triggeredPen = this.TriggeredPen.Clone();
            copy._disabledPen = this.DisabledPen.Clone();
            return copy;
		}
		#endregion

		public void FirePropChangedEvent()
		{
			// While suppression is on, changes raise no event, and no event is raised when
			// suppression is turned off again.
			if (!_suppressPropChangedEvent)
				AlertStatusChanged?.Invoke( this, EventArgs.Empty );
		}
		public event EventHandler AlertStatusChanged;

		#region IDefaultSettings Members

		string IDefaultSettings.Name
		{
			get { return AlertRegKey; }
		}

		public string DefaultsRegKey
		{
			get { return AlertRegKey; }
		}

		#endregion

		#region Utility Methods

		/// <summary>
		/// Clears the triggered state collected information that used to make the potentially
		/// triggered conclusion.
		/// </summary>
		private void RemoveTriggeredInfo()
		{
			// Clearing the trigger also re-arms the alert: it becomes active and enabled.
			_timeWhenRunTriggeredScan = DateTime.MinValue;
			_triggeredDataTime = DateTime.MinValue;
			_triggeredValue = 0;
			_active = true;
			_enabled = true;
		}

        /// <summary>
        /// Get the tooltip for this alert
        /// </summary>
        /// <returns></returns>
        public string GetTooltip( string dateFormat )
        {
            // Any period of 0 or more is labelled as a trend line.
            string tooltip = ( Period > -1 ? "Alert Trend line\r\n" : "Alert line\r\n" );
            tooltip += string.Format( "Symbol: {0}\r\n", AlertSymbol );
            tooltip += string.Format( "Target: {0} \r\n", AlertTargetValue.ToString( _formatString ) );
            tooltip += string.Format( "Gap%: {0} \r\n", DiffToTarget_Percent.ToString( "F2" ) + "%" );
            tooltip += string.Format( "Gap +/-: {0} \r\n", DiffToTraget.ToString( _formatString ) );
            tooltip += string.Format( "Triggered Value: {0} \r\n", ( TriggeredValue == 0 ? "" : TriggeredValue.ToString( _formatString ) ) );
            try
            {
                // A date format that the formatter rejects leaves the Triggered Date line out
                // instead of failing the whole tooltip.
                tooltip += string.Format("Triggered Date: {0} \r\n", (TriggeredDataTime == DateTime.MinValue ? "" : TriggeredDataTime.ToString( dateFormat ) ) );
            }
            catch { }
            tooltip += string.Format( "Type: {0} \r\n", ConditionField );
            tooltip += string.Format( "Comparison: {0} \r\n", EnumUtils.GetConditionSymbol( Condition ) );
            tooltip += string.Format( "Alert Setting: {0} \r\n", EnumUtils.GetAlertSettingString( CurrentAlertSetting ) );
            tooltip += string.Format( "Data Source: {0} \r\n", CurrentAlertDataSource );
            tooltip += string.Format( "Description: {0} \r\n", Description );
            tooltip += string.Format( "Enabled: {0} \r\n", ( Enabled ? "Yes" : "No" ) );
            tooltip += string.Format( "Alert Method: {0} \r\n", CurrentAlertMethod );
            return tooltip;
        }
        #endregion


        #region IAlertObject Members

        public object BaselineObject => this;
        #endregion
    }
}
