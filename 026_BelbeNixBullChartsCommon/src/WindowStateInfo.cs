/*
 * Records a window's position, state and size as an immutable value. Empty is the zero position
 * and zero size in Normal state.
 */
namespace BelbeNix.BullCharts.Common {
    using System.Drawing;
    using System.Windows.Forms;

    public struct WindowStateInfo {
        public static WindowStateInfo Empty = new WindowStateInfo(Point.Empty, FormWindowState.Normal, Size.Empty);

        private Point _position;
        private FormWindowState _windowState;
        private Size _windowSize;

        public Point Position {
            get { return _position; }
        }

        public FormWindowState WindowState {
            get { return _windowState; }
        }

        public Size WindowSize {
            get { return _windowSize; }
        }

        public WindowStateInfo(Point point, FormWindowState windowState, Size size) {
            _position = point;
            _windowState = windowState;
            _windowSize = size;
        }

        /// <summary>
        /// Compares all three fields by value. It is a separate method and does not override Equals
        /// or the == operator.
        /// </summary>
        public bool Equal(WindowStateInfo info) {
            return _position == info.Position && _windowState == info.WindowState &&
                _windowSize == info.WindowSize;
        }
    }
}
