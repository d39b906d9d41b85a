/*
 * Holds the bar-colouring settings: up, down, inside and outside colours, the colouring method,
 * and an optional custom BarColoring. Clone copies the colours and method field by field and
 * clones the custom colouring, so the copy does not share it.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class IntervalColorInfo : ISerializable, ICloneable
    {
        private Color _up;
        private Color _down;
        private Color _inside;
        private Color _outside;
        private IntervalColorMethod _method;
        private BarColoring _customColoring;

        public IntervalColorInfo() {}

        protected IntervalColorInfo(SerializationInfo info, StreamingContext context)
        {
            Utils.Serialization.DeSerialize(this, info, context, typeof(IntervalColorInfo));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Utils.Serialization.Serialize(this, info, context, typeof(IntervalColorInfo));
        }

        public IntervalColorInfo Clone()
        {
            // MemberwiseClone copies the colour and method fields. Only _customColoring needs its
            // own Clone.
            var c = (IntervalColorInfo)MemberwiseClone();
            if (_customColoring != null)
                c._customColoring = _customColoring.Clone();
            return c;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Simple and Up share _up, so setting either one changes both.
        /// </summary>
        public Color Simple
        {
            get { return _up; }
            set { _up = value; }
        }

        public Color Up
        {
            get { return _up; }
            set { _up = value; }
        }

        public Color Down
        {
            get { return _down; }
            set { _down = value; }
        }

        public Color Inside
        {
            get { return _inside; }
            set { _inside = value; }
        }

        public Color Outside
        {
            get { return _outside; }
            set { _outside = value; }
        }

        public IntervalColorMethod Method
        {
            get { return _method; }
            set { _method = value; }
        }

        public BarColoring CustomColoring
        {
            get { return _customColoring; }
            // A non-null value switches Method to CustomColoring. Setting null leaves Method as it
            // was.
            set
            {
                _customColoring = value;
                if (value != null)
                    Method = IntervalColorMethod.CustomColoring;
            }
        }
    }
}
