namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Button and item positions in the drawing-tool panels. Each value must match the position of
    /// the item in its panel.
    /// </summary>
    public class WidgetToolBarItems
    {
        // The button index in the button #1 panel bar
        public const int LINES_BUTTON_INDEX = 2;
        /// <summary>
        /// The button indexes start at 2, so positions 0 and 1 in that panel are left to other
        /// items.
        /// </summary>
        public const int SHAPES_BUTTON_INDEX = 3;
        public const int FIBONACCI_BUTTON_INDEX = 4;
        public const int GANN_BUTTON_INDEX = 5;
        public const int DATA_BUTTON_INDEX = 6;
        public const int REGRESSION_BUTTON_INDEX = 7;
        public const int RULER_BUTTON_INDEX = 8;
        public const int PRICETIME_BUTTON_INDEX = 9;
        public const int COUNTBACK_BUTTON_INDEX = 10;
        public const int SR_BUTTON_INDEX = 11;
        public const int PITCHFORK_BUTTON_INDEX = 12;
        public const int ICON_BUTTON_INDEX = 13;
        public const int TEXT_BUTTON_INDEX = 14;

        // The index of items in the Lines panel
        public const int LINE_INTERVAL = 0;
        public const int LINE_RAY = 1;
        public const int INFINITE_LINE = 2;
        public const int VERTICAL_LINE = 3;
        public const int HORIZONTAL_LINE = 4;
        public const int PARALLEL_LINES = 5;
        public const int SEMILOG_LINE = 6;

        // The index of items in the Shape panel
        public const int RECTANGLE_SHAPE = 0;
        public const int ELLIPSE_SHAPE = 1;
        public const int DIAGONAL_ELLIPSE_SHAPE = 2;
        public const int TRIANGLE_SHAPE = 3;
        public const int SINE_WAVE_SHAPE = 4;

        // The index of items in the Fibonacci panel
        public const int FIBONACCI_ARCS = 0;
        public const int FIBONACCI_FAN = 1;
        public const int FIBONACCI_RETRACEMENT = 2;
        public const int FIBONACCI_TIME_ZONES = 3;
        public const int FIBONACCI_CIRCLES = 4;
        public const int FIBONACCI_SPIRAL = 5;

        // The index of items in the Gann panel
        public const int GANN_FAN = 0;
        public const int GANN_LINE = 1;
        public const int GANN_SQUARE = 2;
        public const int GANN_GRID = 3;

        // The index of items in the Data panel
        public const int DATA_RANGEINFO = 0;
        public const int DATA_CANDLE = 1;
        public const int DATA_QUADRANT = 2;
        public const int DATA_TIRONE = 3;

        // The index of items in the Regression panel
        public const int REGRESSION_LINEAR = 0;
        public const int REGRESSION_RAFF = 1;
        public const int REGRESSION_STD = 2;
        public const int REGRESSION_STDERR = 3;

        // The index of items in the Ruler panel
        public const int RULER_TIME = 0;
        public const int RULER_VALUE = 1;
        public const int RULER_PERCENT = 2;

        // The index of items in the Pricetime panel
        public const int TIME_EXTENSION = 0;
        public const int PRICE_EXTENSION = 1;
        public const int PRICE_RETRACEMENT = 2;
        public const int TIME_RETRACEMENT = 3;
        public const int PRICE_TIME_LABEL = 4;

        //The Index for the Pitchfork panel
        public const int CONCENTRIC_CIRCLES = 5;
        public const int CYCLE = 6;
        public const int CYCLE_LINES = 7;
        public const int CYCLE_ANALYSIS = 8;

        public WidgetToolBarItems()
        {
        }
    }
}
