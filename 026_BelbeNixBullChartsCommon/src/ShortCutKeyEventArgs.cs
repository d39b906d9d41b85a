/*
 * Carries a shortcut's name and level to event handlers. Both are set once in the constructor and
 * exposed read-only.
 */
namespace BelbeNix.BullCharts.Common {
    using System;
    
    public class ShortCutKeyEventArgs : EventArgs {
        private readonly string _name;
        private readonly string _level;

        public ShortCutKeyEventArgs(string name, string level) {
            _name = name;
            _level = level;
        }

        public string Name {
            get {
                return _name;
            }
        }

        public string Level {
            get {
                return _level;
            }
        }
    }
}
