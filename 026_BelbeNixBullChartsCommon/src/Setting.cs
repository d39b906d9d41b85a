using System.Collections.Generic;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// List of known setting types
    /// </summary>
    public enum Setting
    {
        /// <summary>
        /// Each DefaultString is the key under which the setting is written and read back, so
        /// renaming one orphans values already saved.
        /// </summary>
        [DefaultString("Custom")]
        Custom,

        // Used in chart indicators
        [DefaultString("Colour")]
        Colour,

        [DefaultString("LineStyle")]
        LineStyle,

        [DefaultString("Thickness")]
        Thickness,

        [DefaultString("Font")]
        Font,

        [DefaultString("IconSize")]
        IconSize,

        [DefaultString("Interact")]
        Interact,

        [DefaultString("ShowSpine")]
        ShowSpine,

        [DefaultString("TironeMode")]
        TironeMode,

        [DefaultString("LinRegFactor")]
        LinRegFactor,

        [DefaultString("SpiralRatio")]
        SpiralRatio,

        [DefaultString("SpiralDirection")]
        SpiralDirection,

        [DefaultString("AxisRatio")]
        AxisRatio,

        [DefaultString("OrbPercent")]
        OrbPercent,

        [DefaultString("MidCycle")]
        MidCycle,

        [DefaultString("CountBack")]
        CountBack,

        /// <summary>
        /// The stored key differs from the member name; keep "MyMultiPane" so that saved chart
        /// settings still load.
        /// </summary>
        [DefaultString("MyMultiPane")]
        MultiPane,

        [DefaultString("Opacity")]
        Opacity,

        [DefaultString("ShowTextBorder")]
        ShowTextBorder,

        [DefaultString("TextBorderColor")]
        TextBorderColor,

        [DefaultString("ShowTextBackground")]
        ShowTextBackground,

        /// <summary>
        /// The key uses "Colour" while the member uses "Color"; change neither side alone or saved
        /// values stop matching.
        /// </summary>
        [DefaultString("TextBackgroundColour")]
        TextBackgroundColor,

        [DefaultString("ExtendForward")]
        ExtendForward,

        [DefaultString("ExtendBackward")]
        ExtendBackward,

        [DefaultString("BeginArrow")]
        BeginArrow,

        [DefaultString("EndArrow")]
        EndArrow,

        [DefaultString("TickType")]
        TickType,

        [DefaultString("ShowLabels")]
        ShowLabels,

        [DefaultString("AlwaysSnap")]
        AlwaysSnap,

        [DefaultString("BandSize")]
        BandSize,

        [DefaultString("CountBackMethod")]
        CountBackMethod,

        [DefaultString("Visible")]
        Visible,

        [DefaultString("Template")]
        Template,

        [DefaultString("LevelCollection")]
        LevelCollection,

        [DefaultString("ConvertPeriod")]
        ConvertPeriod,

        [DefaultString("SecuritySpecific")]
        SecuritySpecific,

        [DefaultString("SortOrder")]
        SortOrder,

        [DefaultString("DataSource")]
        DataSource,

        [DefaultString("AlertSetting")]
        AlertSetting,

        [DefaultString("AlertMethod")]
        AlertMethod,

        [DefaultString("PriceField")]
        PriceField,

        [DefaultString("Condition")]
        Condition,

        /// <summary>
        /// The Triggered and Disabled groups repeat the colour, thickness and line style settings
        /// for those alert states; keep each group's three keys together.
        /// </summary>
        [DefaultString("TriggeredColour")]
        TriggeredColor,

        [DefaultString("TriggeredThickness")]
        TriggeredThickness,

        [DefaultString("TriggeredLineStyle")]
        TriggeredLineStyle,

        [DefaultString("DisabledColour")]
        DisabledColor,

        [DefaultString("DisabledThickness")]
        DisabledThickness,

        [DefaultString("DisabledLineStyle")]
        DisabledLineStyle,

        [DefaultString("SoundName")]
        SoundName,

        /// <summary>
        /// Key spelled "TextColour"; the spelling must stay as written for the values already saved
        /// to be found.
        /// </summary>
        [DefaultString("TextColour")]
        TextColor,

        [DefaultString("Label")]
        Label,

        [DefaultString("RibbonModeStyle")]
        RibbonModeStyle,

        [DefaultString("Tooltip")]
        Tooltip,

        [DefaultString("ShowDividers")]
        ShowDividers,

        [DefaultString("DividerThickness")]
        DividerThickness,

        [DefaultString("Rise")]
        Rise,

        [DefaultString("Run")]
        Run,

        [DefaultString("SwingTrendLabelType")]
        SwingTrendLabelType,

        [DefaultString("MarkerChar")]
        MarkerChar,

        [DefaultString("MarkerAboveOrBelow")]
        MarkerAboveOrBelow,

        [DefaultString("Abbreviate")]
        Abbreviate,

        /// <summary>
        /// One of the few keys with spaces; any parser splitting keys on whitespace would break it.
        /// </summary>
        [DefaultString("Include Start Bar")]
        IncludeStartBar,

        [DefaultString("AnchorToDate")]
        AnchorToDate,

        /// <summary>
        /// Holds an XML string as its value, so it must be escaped when written inside XML
        /// settings.
        /// </summary>
        [DefaultString("PenInfoArrayXmlStr")]
        PenInfoArrayXmlStr,

        /// <summary>
        /// The trailing comma lets new settings be added after it; add them here at the end so
        /// existing numeric values stay the same.
        /// </summary>
        [DefaultString("RetracementLabelAlignment")]
        RetracementLabelAlignment,
    }
}
