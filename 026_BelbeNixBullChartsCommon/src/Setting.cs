/*
 * Names the kinds of setting that chart objects, alerts and windows carry, pairing each member
 * with a DefaultString attribute that holds its text. No member sets a number, so values run from
 * 0 in declaration order: Custom is 0, Colour 1, LineStyle 2, and so on. Adding a member anywhere
 * but the end shifts the number of every member after it. The attribute text, not the member name,
 * is the text form. In several members the two differ, so renaming a member leaves its text
 * unchanged, and editing the text changes it while the number stays.
 */
using System.Collections.Generic;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// List of known setting types
    /// </summary>
    public enum Setting
    {
        /// <summary>
        /// Custom is declared first, so it is the enum's default value 0, the value an unset
        /// Setting field holds.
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
        /// The text here is "MyMultiPane", not the member name, so any code that maps text back to
        /// a member must look for that exact string.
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
        /// The member name ends in Color but its text is spelled TextBackgroundColour.
        /// TriggeredColor, DisabledColor and TextColor below do the same, so the name cannot be
        /// used to predict the text.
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

        /// <summary>
        /// This member shares its name with the PriceField enum. Inside this namespace a bare
        /// PriceField means the type, so the member must be written Setting.PriceField.
        /// </summary>
        [DefaultString("PriceField")]
        PriceField,

        [DefaultString("Condition")]
        Condition,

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
        /// The text has spaces ("Include Start Bar"), unlike IncludeStartBar_TimeRuler further
        /// down, whose text matches its name.
        /// </summary>
        [DefaultString("Include Start Bar")]
        IncludeStartBar,

        [DefaultString("AnchorToDate")]
        AnchorToDate,

        [DefaultString("PenInfoArrayXmlStr")]
        PenInfoArrayXmlStr,

        [DefaultString("RetracementLabelAlignment")]
        RetracementLabelAlignment,

        // Settings the charts, alerts and main window name; each keeps its own value so its
        // name stays the key it is saved under.
        [DefaultString("AlertDataSource")]
        AlertDataSource,

        /// <summary>
        /// BackgroundColour and BorderColour use the Colour spelling while Color and color below
        /// use Color. Each is its own member with its own number and text.
        /// </summary>
        [DefaultString("BackgroundColour")]
        BackgroundColour,

        [DefaultString("BandSizeInfo")]
        BandSizeInfo,

        [DefaultString("BandTrendSize")]
        BandTrendSize,

        /// <summary>
        /// The _HorzLineWidget suffix is part of both the name and the text, so these three are
        /// separate from BorderColour and the plain style and thickness members.
        /// </summary>
        [DefaultString("BorderColor_HorzLineWidget")]
        BorderColor_HorzLineWidget,

        [DefaultString("BorderColour")]
        BorderColour,

        [DefaultString("BorderStyle_HorzLineWidget")]
        BorderStyle_HorzLineWidget,

        [DefaultString("BorderThickness_HorzLineWidget")]
        BorderThickness_HorzLineWidget,

        [DefaultString("BulletText")]
        BulletText,

        /// <summary>
        /// The charts-prefixed members start with a lower-case letter in both name and text.
        /// </summary>
        [DefaultString("chartsBackColor")]
        chartsBackColor,

        [DefaultString("chartsPaneColor")]
        chartsPaneColor,

        [DefaultString("chartsRibbonsPeriod")]
        chartsRibbonsPeriod,

        [DefaultString("chartsRibbonsShareBg")]
        chartsRibbonsShareBg,

        [DefaultString("chartsRibbonsShareDivs")]
        chartsRibbonsShareDivs,

        [DefaultString("chartsRibbonsShareDivWidth")]
        chartsRibbonsShareDivWidth,

        [DefaultString("Color")]
        Color,

        /// <summary>
        /// Color and color are two members whose texts differ only in letter case, so a
        /// case-insensitive match on the text would not tell them apart. The same pairing recurs
        /// for DividerWidth and dividerwidth, HatchStyle and hatchstyle, Period and period, and
        /// Width and width. It also appears in lower-case twins of LineStyle, ShowDividers,
        /// ShowLabels, Tooltip and Visible that were declared earlier.
        /// </summary>
        [DefaultString("color")]
        color,

        [DefaultString("ConditionField")]
        ConditionField,

        [DefaultString("CountOrHighsLows")]
        CountOrHighsLows,

        [DefaultString("Dashes")]
        Dashes,

        [DefaultString("DashStyle")]
        DashStyle,

        [DefaultString("Data")]
        Data,

        [DefaultString("DefaultLevels")]
        DefaultLevels,

        [DefaultString("DefaultPeriod")]
        DefaultPeriod,

        [DefaultString("Dir")]
        Dir,

        [DefaultString("DisabledStyle")]
        DisabledStyle,

        [DefaultString("DividerWidth")]
        DividerWidth,

        [DefaultString("dividerwidth")]
        dividerwidth,

        [DefaultString("DrawAbove")]
        DrawAbove,

        /// <summary>
        /// EXTEND_BACKWARD and EXTEND_FORWARD are distinct from ExtendBackward and ExtendForward
        /// above, with different numbers and different texts.
        /// </summary>
        [DefaultString("EXTEND_BACKWARD")]
        EXTEND_BACKWARD,

        [DefaultString("EXTEND_FORWARD")]
        EXTEND_FORWARD,

        [DefaultString("ExtendEnd_InfiniteLine")]
        ExtendEnd_InfiniteLine,

        [DefaultString("ExtendEndLV_InfiniteLine")]
        ExtendEndLV_InfiniteLine,

        [DefaultString("ExtendLineRayBackward")]
        ExtendLineRayBackward,

        [DefaultString("ExtendLineRayForward")]
        ExtendLineRayForward,

        [DefaultString("Factor")]
        Factor,

        [DefaultString("gann_line_rise")]
        gann_line_rise,

        [DefaultString("gann_line_run")]
        gann_line_run,

        [DefaultString("HatchStyle")]
        HatchStyle,

        [DefaultString("hatchstyle")]
        hatchstyle,

        [DefaultString("Hidden")]
        Hidden,

        [DefaultString("Icon")]
        Icon,

        [DefaultString("IconType")]
        IconType,

        [DefaultString("IncludeStartBar_TimeRuler")]
        IncludeStartBar_TimeRuler,

        [DefaultString("InitFramePositionSetting")]
        InitFramePositionSetting,

        [DefaultString("IsEditable")]
        IsEditable,

        [DefaultString("IWormTriDraw")]
        IWormTriDraw,

        /// <summary>
        /// IwormTriPen is capitalised differently from IWormTriDraw and IWormTriShowSpine in both
        /// name and text, so lookups keyed on the exact text must keep this spelling.
        /// </summary>
        [DefaultString("IwormTriPen")]
        IwormTriPen,

        [DefaultString("IWormTriShowSpine")]
        IWormTriShowSpine,

        [DefaultString("Labels")]
        Labels,

        [DefaultString("labelstyle")]
        labelstyle,

        [DefaultString("LabelType")]
        LabelType,

        [DefaultString("LevelArray")]
        LevelArray,

        [DefaultString("LevelTemplateName")]
        LevelTemplateName,

        [DefaultString("LinearRegressionBandFactor")]
        LinearRegressionBandFactor,

        [DefaultString("LineExtendToNewest")]
        LineExtendToNewest,

        [DefaultString("LineExtendToOldest")]
        LineExtendToOldest,

        [DefaultString("LineHandlesShape")]
        LineHandlesShape,

        [DefaultString("LineShowBeginArrow")]
        LineShowBeginArrow,

        [DefaultString("LineShowEndArrow")]
        LineShowEndArrow,

        [DefaultString("LineSmoothAmount")]
        LineSmoothAmount,

        [DefaultString("linestyle")]
        linestyle,

        [DefaultString("LineWidth")]
        LineWidth,

        [DefaultString("LockPosition")]
        LockPosition,

        [DefaultString("markeralign")]
        markeralign,

        [DefaultString("markersize")]
        markersize,

        /// <summary>
        /// None sits deep in the list, so its value is not 0; a Setting left at its default is
        /// Custom, not None.
        /// </summary>
        [DefaultString("None")]
        None,

        [DefaultString("Orb")]
        Orb,

        [DefaultString("PanelName")]
        PanelName,

        [DefaultString("PenInfo")]
        PenInfo,

        [DefaultString("Period")]
        Period,

        [DefaultString("period")]
        period,

        [DefaultString("PlotStyle")]
        PlotStyle,

        [DefaultString("Ratio")]
        Ratio,

        [DefaultString("RibbonStateName")]
        RibbonStateName,

        [DefaultString("SaveInTemplate")]
        SaveInTemplate,

        [DefaultString("ScriptPeriod")]
        ScriptPeriod,

        [DefaultString("Selectable")]
        Selectable,

        [DefaultString("ShowData")]
        ShowData,

        [DefaultString("showdividers")]
        showdividers,

        [DefaultString("ShowInDataWindow")]
        ShowInDataWindow,

        [DefaultString("showlabels")]
        showlabels,

        [DefaultString("ShowLabels_TimeRuler")]
        ShowLabels_TimeRuler,

        [DefaultString("ShowVolume")]
        ShowVolume,

        [DefaultString("Size_IconWidget")]
        Size_IconWidget,

        [DefaultString("SnapToAlertSignalGrid")]
        SnapToAlertSignalGrid,

        [DefaultString("StandardColor")]
        StandardColor,

        [DefaultString("StandardStyle")]
        StandardStyle,

        [DefaultString("StandardThickness")]
        StandardThickness,

        [DefaultString("Static")]
        Static,

        [DefaultString("Style")]
        Style,

        [DefaultString("SwingTrendLabelSetType")]
        SwingTrendLabelSetType,

        [DefaultString("TextBoxBackground")]
        TextBoxBackground,

        [DefaultString("TextBoxBackgroundColor")]
        TextBoxBackgroundColor,

        [DefaultString("TextBoxBorder")]
        TextBoxBorder,

        [DefaultString("TextBoxBorderColor")]
        TextBoxBorderColor,

        [DefaultString("TextBoxShowBackground")]
        TextBoxShowBackground,

        [DefaultString("TextBoxShowBorder")]
        TextBoxShowBorder,

        /// <summary>
        /// The text of textcolor is "textcolor", while TextColor's text is "TextColour", so these
        /// two differ by more than letter case.
        /// </summary>
        [DefaultString("textcolor")]
        textcolor,

        [DefaultString("Title")]
        Title,

        [DefaultString("tooltip")]
        tooltip,

        [DefaultString("Transparency")]
        Transparency,

        [DefaultString("TriggeredStyle")]
        TriggeredStyle,

        [DefaultString("UseHandleSnapToData")]
        UseHandleSnapToData,

        [DefaultString("uselabelabbreviations")]
        uselabelabbreviations,

        [DefaultString("visible")]
        visible,

        [DefaultString("WatchListSortRule")]
        WatchListSortRule,

        [DefaultString("Width")]
        Width,

        [DefaultString("width")]
        width,

        [DefaultString("WormaldInteract")]
        WormaldInteract,

        [DefaultString("WormaldShowSpine")]
        WormaldShowSpine,

        // Settings of the Gann fan and fan widgets.
        [DefaultString("gann_fan_extend")]
        gann_fan_extend,

        [DefaultString("gann_fan_levels")]
        gann_fan_levels,

        [DefaultString("gann_fan_show_labels")]
        gann_fan_show_labels,

        /// <summary>
        /// LevelItems is the last member and holds the highest number. New members placed after it
        /// leave every existing number unchanged; the trailing comma is allowed by C# and adds no
        /// member.
        /// </summary>
        [DefaultString("LevelItems")]
        LevelItems,
    }
}
