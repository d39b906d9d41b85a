namespace BelbeNix.BullCharts.Common;
/// <summary>
/// The numbers are set explicitly, so stored or serialized values stay valid as long as existing
/// members keep their numbers.
/// </summary>
public enum ConditionType
{
    CrossesAbove = 0,
    CrossesBelow = 1,
    Crosses = 2,
    GreaterThan = 3,
    GreaterEqual = 4,
    LessThan = 5,
    LessEqual = 6,
    Equal = 7,
    NotEqual = 8,
    Increasing = 9,
    Decreasing = 10,
    Highest = 11,
    Lowest = 12,
    DifferentAtLeast = 13,
    DifferentAtMost = 14,
    Between = 15,
    NotBetween = 16,
    True = 17,
    False = 18,
    ShowColumn = 19,
    IsDefined = 20,
    TurnedUp = 21,
    TurnedDown = 22,
    // The names the scan criteria and alerts use for the same conditions.
    CrossAbove = CrossesAbove,
    CrossBelow = CrossesBelow,
    Greater = GreaterThan,
    IsAbove = GreaterThan,
    GreaterEq = GreaterEqual,
    Less = LessThan,
    LessEq = LessEqual,
    Eq = Equal,
    NotEq = NotEqual,
    Increased = Increasing,
    Decreased = Decreasing,
    Different = DifferentAtLeast,
    Within = DifferentAtMost,
    IsTrue = True,
    NotTrue = False,
    Defined = IsDefined,
    TurnsUp = TurnedUp,
    TurnsDown = TurnedDown
}
public enum AlertScanType
{
    EODScan = 0,
    SnapshotScan = 1,
    LiveScan = 2,
    ScanAll = 3,
    // The names the alert list, scan runner and main window use: Historical scans the end-of-day
    // alerts, Live (RealTimeNoFund) the real-time ones, and All/Both/Manual every alert.
    EOD = EODScan,
    Historical = EODScan,
    SnapShot = SnapshotScan,
    Live = LiveScan,
    RealTimeNoFund = LiveScan,
    All = ScanAll,
    ALL = ScanAll,
    Both = ScanAll,
    MANUAL = ScanAll,
    RealTimeFund = 4,
    Watchlist = 5,
    LOCAL = 6,
}
public enum AlertDataSource
{
    EOD = 0,
    Snapshot = 1,
    Live = 2,
    // The names the alerts use: the delayed end-of-day feed and the real-time feed.
    Delayed = EOD,
    Cmesignal = EOD,
    Realtime = Live,
    RealtimeFund = 3
}
public enum AlertType
{
    PriceAlert = 0,
    VolumnAlert = 1,
    IndicatorAlert = 2,
    Price = PriceAlert,
    AlertPrice = PriceAlert,
    AlertVolume = VolumnAlert,
    MACD = IndicatorAlert
}
[System.Flags]
public enum AlertMethod
{
    None = 0,
    /// <summary>
    /// Flags values: there is no bit for 1, and None (0) means no delivery method. Methods combine
    /// with bitwise OR, for example Popup | Sound = 10.
    /// </summary>
    Popup = 2,
    Email = 4,
    Sound = 8,
    Toolbar = 16,
    PopCharts = Popup,
}
/// <summary>
/// AlertOnce is 0, so it is the value of a default-initialized field.
/// </summary>
public enum AlertSetting { AlertOnce = 0, AlertEverytime = 1, Single = AlertOnce, Each = AlertEverytime }
public interface IAlertObject
{
    /// <summary>
    /// Gets the Base Line Object. It may be Window, Line or Box object.
    /// </summary>
    object BaselineObject { get; }
    /// <summary>
    /// Gets or sets the symbol for which the alert is set for.
    /// </summary>
    string AlertSymbol { get; set; }
    /// <summary>
    /// Gets or sets the value for which the alert datetime is set for.
    /// </summary>
    double AlertTargetValue { get; set; }
    /// <summary>
    /// Gets the difference between Target value and Current Value in percentage.
    /// </summary>
    double DiffToTarget_Percent { get; }
    /// <summary>
    /// Gets the difference between Target value and Current Value.
    /// </summary>
    double DiffToTraget { get; }
    /// <summary>
    /// Gets the value for which the alert is set for.
    /// </summary>
    double TriggeredValue { get; }
    /// <summary>
    /// Gets the value for which the alert is set for.
    /// </summary>
    System.DateTime TriggeredDataTime { get; }
    PriceField ConditionField { get; set; }
    ConditionType Condition { get; }
    AlertSetting CurrentAlertSetting { get; }
    AlertDataSource CurrentAlertDataSource { get; }
    AlertMethod CurrentAlertMethod { get; }
    string Description { get; }
    bool Enabled { get; }
    BelbeNix.Utils.PenInfo AlertPenInfo { get; }
    System.Windows.Forms.Form PropertiesForm { get; }
    object Clone();
    /// <summary>
    /// Generates a tooltip for the object with the dateformat specified.
    /// </summary>
    string GetTooltip(string dateFormat);
    event System.EventHandler AlertStatusChanged;
    int AlertLineType { get; set; }
    double Slope { get; set; }
    System.DateTime StartDate { get; set; }
    System.DateTime EndDate { get; set; }
    double StartValue { get; set; }
    double EndValue { get; set; }
    int Period { get; set; }
}
