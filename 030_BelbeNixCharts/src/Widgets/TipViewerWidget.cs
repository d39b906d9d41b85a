/*
 * Shows another widget's tooltip as a boxed label: each read of LabelText asks the parent for its
 * tooltip at the label's own anchor position. The parent is notified through HasAttached when it
 * is set and again once deserialization finishes.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets
{
    [Serializable]
    public class TipViewerWidget : PriceTimeLabelWidget, IDeserializationCallback
    {
        Widget _parent;

        public TipViewerWidget(Widget parent)
            : base()
        {
            // Going through the property rejects a null parent with ArgumentNullException before
            // the direct HasAttached call below runs.
            ParentWidget = parent;
            parent.HasAttached();

            ShowBackground = ShowBorder = true;
            Color = Color.FromKnownColor(KnownColor.InfoText);
            BorderColor = Color.Black;
            BackgroundColor = Color.FromKnownColor(KnownColor.Info);
        }

        #region Serialization

        protected TipViewerWidget(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof(TipViewerWidget));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(TipViewerWidget));
        }

        public virtual void OnDeserialization(object sender)
        {
            // This runs once the whole object graph has been restored, so _parent is complete
            // before HasAttached is called on it; a missing parent is skipped.
            if (_parent != null)
                _parent.HasAttached();
        }

        #endregion

        #region public properties

        public override string Name
        {
            get
            {
                return "Tip Viewer Label";
            }
        }

        public override string LabelText
        {
            get
            {
                // Because the label's own position is passed to the parent's ToolTip, moving the
                // label changes which part of the parent is described.
                Point pt = GetPosition(_anchor);
                return _parent.ToolTip(pt);
            }
        }

        public Widget ParentWidget
        {
            get { return _parent; }
            set
            {
                if (value == null) throw new ArgumentNullException("ParentWidget");

                _parent = value;
                _parent.HasAttached();
            }
        }

        #endregion

        public override object GetFactoryDefaultSetting(Setting setting)
        {
            // Only the font default differs from the base label: Tahoma at 8 points.
            if (setting == Setting.Font)
                return new FontInfo("Tahoma", 8.0f);
            else
                return base.GetFactoryDefaultSetting(setting);
        }
    }
}
