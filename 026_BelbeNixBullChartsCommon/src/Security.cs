/*
 * Abstract base for a tradable security, identified by Symbol and Name. It holds a display colour,
 * comment and extra data that subclasses may override. It writes itself as a Security XML element,
 * offering subclasses a hook to add location details, and packs itself and its symbol for drag and
 * drop. It can draw a small tag letter in a corner and builds the IntelliCharts file path from its
 * symbol.
 */
namespace BelbeNix.BullCharts.Common;
[System.Serializable]
public abstract class Security : BelbeNix.Data.ISecurity
{
    public const string IntelliChartsFolder = "BullCharts IntelliCharts";
    public const string NotesFolder = "Notes";
    public abstract string Symbol { get; }
    public abstract string Name { get; }
    /// <summary>
    /// Color.Empty means no colour has been assigned, and ResetDisplayColor returns the field to
    /// this value.
    /// </summary>
    protected System.Drawing.Color _displayColor = System.Drawing.Color.Empty;
    protected string _comment = "";
    protected string _additionalData = "";
    public abstract string SerializeAsString();
    public virtual void Serialize(System.Xml.XmlWriter writer)
    {
        writer.WriteStartElement("Security");
        writer.WriteAttributeString("symbol", Symbol);
        // The base hook writes nothing, so the element then holds only the symbol attribute unless
        // a subclass adds content.
        SerializeLocation(writer);
        writer.WriteEndElement();
    }
    public virtual void SerializeLocation(System.Xml.XmlWriter writer)
    {
    }
    public abstract BelbeNix.BullSignal.Interval.IntervalRequest CreateIntervalRequest();
    public abstract BelbeNix.BullSignal.MarketInterval.MarketIntervalRequest CreateMarketIntervalRequest(BelbeNix.BullCharts.Common.SecurityList securities);
    public abstract bool SupportsIntradayIntervals { get; }
    public virtual System.Drawing.Color DisplayColor { get => _displayColor; set => _displayColor = value; }
    public virtual string Comment { get => _comment; set => _comment = value; }
    public virtual string AdditionalData { get => _additionalData; set => _additionalData = value; }
    public System.Windows.Forms.IDataObject GetDropObject()
    {
        var dat = new System.Windows.Forms.DataObject();
        // DataObject.SetData(object) keys each entry by its runtime type, so drop targets can ask
        // for either the Security object or the plain symbol text.
        dat.SetData(this);
        dat.SetData(Symbol);
        return dat;
    }
    public override string ToString()
    {
        return "Security Ref";
    }
    public virtual void DrawTag(System.Drawing.Graphics g, System.Drawing.Rectangle bounds)
    {
        // The base TagLetter returns null, so unless a subclass overrides it nothing is drawn.
        var letter = TagLetter();
        if (letter == null || (letter.Length == 0))
            return;
        // Draw the letter in the top right corner
        using (System.Drawing.Font tagFont = new("Verdana", 6))
        {
            using (System.Drawing.StringFormat sf = new())
            {
                // Far alignment pushes the letter to the right edge of bounds, while the default
                // top alignment keeps it at the top.
                sf.Alignment = System.Drawing.StringAlignment.Far;
                g.DrawString(letter, tagFont, System.Drawing.Brushes.Gray, bounds, sf);
            }
        }
    }
    public virtual string TagLetter() => null;
    public string IntelliChartsPath(bool addTimePeriod, string timePeriod)
    {
        return IntelliChartsPath("bc", addTimePeriod, timePeriod);
    }
    protected virtual string IntelliChartsPath(string extension, bool addTimePeriod, string timePeriod)
    {
        // A symbol "ABC" with timePeriod "Weekly" gives "ABC_Weekly" before
        // MakeValidIntelliChartsFileName adjusts it; without a time period the name is just the
        // symbol.
        var file = BelbeNix.BullCharts.Common.Misc.MakeValidIntelliChartsFileName(Symbol + (addTimePeriod ? "_" + timePeriod : ""));
        try
        {
            return System.IO.Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, "BullCharts IntelliCharts\\" + file + "." + extension);
        }
        catch
        {
            // Any exception while combining the path, such as from invalid characters, yields an
            // empty string instead.
            return "";
        }
    }
    public virtual Security Clone()
    {
        // The base returns null, so SecurityList.CompleteClone gets null entries for any subclass
        // that does not override this method.
        return null;
    }
    public void ResetDisplayColor()
    {
        _displayColor = System.Drawing.Color.Empty;
    }
}
