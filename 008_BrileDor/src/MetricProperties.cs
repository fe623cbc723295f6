/*
 * Holds the settings of one metric indicator: display type, size, scale, colors, alarm flags,
 * chart layout and the record filters behind the metric. It converts them to and from two stored
 * forms. One is a CRLF-separated block of key=value lines, handled by Read(String) and Write(ref
 * String). The other is an XML element, handled by Read(XmlElement) and Write(XmlElement) through
 * the DashboardProperties element helpers. Both forms swap '=' and CRLF for the private marker
 * strings before storing, and colors are stored as hexadecimal Win32 values but kept in the fields
 * as HTML color strings. A new or reset instance gives every string field that the writers call
 * Replace on a non-null value, so Reset or a constructor must run before either Write.
 */
using System;
using System.Xml;

namespace BrileDor
{
    /// <summary>
    /// Marked serializable so the runtime serializer can store the object; every instance field is
    /// included, among them the private marker strings and the backing field of GroupByBehavior,
    /// while the static TEXTSIZE table is not.
    /// </summary>
    [Serializable]
    public class MetricProperties
    {
        /// <summary>
        /// Stored as raw text in both forms with no escaping. Reset does not set it, so it is null
        /// after construction, and the string concatenation in Write(ref String) then emits
        /// "Version=" with an empty value.
        /// </summary>
        public String Version;
        /// <summary>
        /// Holds an IndicatorType number (the named members run from 1 to 9). Read(String) compares
        /// it with BarChart to decide whether the IndicatorColorBackground line is applied, so the
        /// display type line must come earlier in the text; Write(ref String) writes it near the
        /// top.
        /// </summary>
        public int IndicatorDisplayType;
        public bool IndicatorVisible;
        public bool IndicatorEnableScale;
        public int IndicatorOrder;
        /// <summary>
        /// Free text that may contain '=', CRLF and square brackets; the writers escape these with
        /// the private markers so that they survive the line and '=' splitting of Read(String).
        /// </summary>
        public String IndicatorTitle;
        public int IndicatorWidth;
        public int IndicatorHeight;
        public bool IndicatorShowCurrency;
        /// <summary>
        /// Stored under the key IndicatorNuberOfDecimals in the text form but
        /// IndicatorNumberOfDecimals in XML, so each Read must keep the spelling its matching Write
        /// uses.
        /// </summary>
        public short IndicatorNumberOfDecimals;
        /// <summary>
        /// Read falls back to TEXTSIZE[2], which is 16, when the text value is empty or as the
        /// value passed with the XML key.
        /// </summary>
        public short IndicatorTextSize;
        /// <summary>
        /// Text Read parses this and the other double fields with float.Parse under the current
        /// culture, matching the culture-dependent ToString() calls in both Writes.
        /// </summary>
        public double IndicatorScalingUnit;
        public double IndicatorAlarmValue;
        public bool IndicatorEnable;
        public bool IndicatorNotify;
        public bool IndicatorBeep;
        public bool IndicatorPlayWave;
        public bool CompoundUseImage;
        /// <summary>
        /// Kept and written as plain text in both forms with no escaping, so a value holding '=' or
        /// a line break would not come back through Read(String).
        /// </summary>
        public String CompoundIndicators;
        /// <summary>
        /// The compound bar and control sizes are Int64; text Read parses them with Int64.Parse, so
        /// a non-numeric value throws FormatException out of Read.
        /// </summary>
        public Int64 CompoundIndicatorBarWidth;
        public Int64 CompoundIndicatorBarHeight;
        public Int64 CompoundIndicatorBarSpacer;
        public bool CompoundIndicatorGridOn;
        public bool CompoundIndicatorPieSliceSpacerOn;
        public bool CompoundIndicatorPieShowValueInLegend;
        public Int64 CompoundControlWidth;
        public Int64 CompoundControlHeight;
        public Int64 CompoundControlSpacer;
        public double IndicatorFixTotal;
        /// <summary>
        /// MinValue, MaxValue and TicDelta form the scale. Read(XmlElement) forces MinValue below
        /// MaxValue by widening or swapping, and derives TicDelta from the range when it is zero.
        /// </summary>
        public double IndicatorMinValue;
        public double IndicatorMaxValue;
        public double IndicatorTicDelta;
        /// <summary>
        /// Color fields hold strings that Write passes to ColorTranslator.FromHtml, so each must be
        /// in a form FromHtml accepts before either Write runs; the Reads fill them from the
        /// hexadecimal Win32 values in the stored forms.
        /// </summary>
        public String IndicatorColorBackground;
        public short IndicatorLegendPosition;
        public short IndicatorTitleFontSize;
        public bool IndicatorTitleFontBold;
        public short IndicatorLegendFontSize;
        public short ChartFloatStyle;
        public String IndicatorColorTitle;
        public String IndicatorColorText;
        public String IndicatorColorNeedle;
        public String IndicatorColorBand;
        public String IndicatorBKImageFilename;
        /// <summary>
        /// Its '=' characters are swapped for the "#MXEQ#" token, not for szEqual, in both Writes,
        /// and both Reads turn that token back into '='.
        /// </summary>
        public String ClickThru;
        /// <summary>
        /// Written unescaped and last by Write(ref String); Read(String) recognizes it by its
        /// prefix before splitting, so '=' inside the statement does not break the line.
        /// </summary>
        public String KIND_SQL_STATEMENT;

        /// <summary>
        /// Stored as an XML attribute of the element rather than a child element, but as an
        /// ordinary key line in the text form.
        /// </summary>
        public String MetricID;
        public String MetricDescription;
        public bool IsSearchMetric;
        /// <summary>
        /// Filter fields. Only SavedSearchToUse, User, SubjectActivities, Priority, Location,
        /// Resources and TeamTerritoryLeaderID have their '=' escaped by the writers; the others
        /// are written as is.
        /// </summary>
        public String RecordsToSearch;
        public String SavedSearchToUse;
        public String Function;
        public String PrimaryField;
        public String GroupBy;
        /// <summary>
        /// The only property among the settings; Reset does not set it, so it is null on a new
        /// instance until a Read or the copy constructor assigns it.
        /// </summary>
        public String GroupByBehavior { get; set; }
        public String Activities;
        public String CompletionStatus;
        public String User;
        public String SubjectActivities;
        public String ProductsServices;
        public String Categories;
        public String Priority;
        public String Location;
        public String Resources;
        public String DateRange;
        public String TeamTerritoryLeader;
        /// <summary>
        /// In XML it is written with an extra trailing CRLF that Read(XmlElement) trims off before
        /// decoding the '=' marker.
        /// </summary>
        public String TeamTerritoryLeaderID;
        public String Owner;
        public String ReadAccess;

        /// <summary>
        /// Stands in for '=' so that values containing it still split into exactly two parts in
        /// Read(String).
        /// </summary>
        private String szEqual = "[MXEQ]";
        /// <summary>
        /// Stands in for CRLF so that a multi-line value stays on a single line of the text form.
        /// </summary>
        private String szNewLine = "[MXNL]";
        /// <summary>
        /// The bracket markers are applied only to IndicatorTitle in Write(XmlElement), after '='
        /// and CRLF were already replaced. Because szEqual and szNewLine contain square brackets
        /// themselves, the marker text is also bracket-escaped there. Read(XmlElement) must
        /// therefore restore the brackets first and only then decode szEqual and szNewLine. For
        /// example, "a=b" is written with szEqual's brackets swapped for these markers, and read
        /// back as "a=b" only in that order.
        /// </summary>
        private String squareLeftBracket = "_Max_DB_L_S_B_";
        private String squareRightBracket = "_Max_DB_R_S_B_";

        /// <summary>
        /// Font sizes indexed from largest to smallest; only index 2 (16) is used here, as the
        /// default for IndicatorTextSize.
        /// </summary>
        private static Int16[] TEXTSIZE = { 24, 20, 16, 12, 8 };

        // Metric Indicator Type values
        private enum IndicatorType : int
        {
            /// <summary>
            /// Values run 1 to 9 in declaration order, so BarChart is 7. Read(String) applies the
            /// background color only for display types of 7 or more.
            /// </summary>
            AngularGauge = 1, LinearGauge, NumericLED, NumericGauge, Thermometer, ColorBar,
            BarChart, PieChart, ListControl
        };

        /// <summary>
        /// Reset sets the text fields to empty strings so that both Writes can call Replace on
        /// them. Numeric and bool fields keep their zero defaults, and the string fields Reset
        /// skips stay null.
        /// </summary>
        public MetricProperties()
        {
            Reset();
        }

        // Copy Constructor
        public MetricProperties(MetricProperties mp)
        {
            // Reset runs first, then every field is overwritten from mp. All fields are strings or
            // value types, so the copy shares no mutable state with mp. A null mp throws
            // NullReferenceException at the first access.
            Reset();
            this.Version = mp.Version;
            this.IndicatorDisplayType = mp.IndicatorDisplayType;
            this.IndicatorVisible = mp.IndicatorVisible;
            this.IndicatorEnableScale = mp.IndicatorEnableScale;
            this.IndicatorOrder = mp.IndicatorOrder;
            this.IndicatorTitle = mp.IndicatorTitle;
            this.IndicatorWidth = mp.IndicatorWidth;
            this.IndicatorHeight = mp.IndicatorHeight;
            this.IndicatorShowCurrency = mp.IndicatorShowCurrency;
            this.IndicatorNumberOfDecimals = mp.IndicatorNumberOfDecimals;
            this.IndicatorTextSize = mp.IndicatorTextSize;
            this.IndicatorScalingUnit = mp.IndicatorScalingUnit;
            this.IndicatorAlarmValue = mp.IndicatorAlarmValue;
            this.IndicatorEnable = mp.IndicatorEnable;
            this.IndicatorNotify = mp.IndicatorNotify;
            this.IndicatorBeep = mp.IndicatorBeep;
            this.IndicatorPlayWave = mp.IndicatorPlayWave;
            this.CompoundUseImage = mp.CompoundUseImage;
            this.CompoundIndicators = mp.CompoundIndicators;
            this.CompoundIndicatorBarWidth = mp.CompoundIndicatorBarWidth;
            this.CompoundIndicatorBarHeight = mp.CompoundIndicatorBarHeight;
            this.CompoundIndicatorBarSpacer = mp.CompoundIndicatorBarSpacer;
            this.CompoundIndicatorGridOn = mp.CompoundIndicatorGridOn;
            this.CompoundIndicatorPieSliceSpacerOn = mp.CompoundIndicatorPieSliceSpacerOn;
            this.CompoundIndicatorPieShowValueInLegend = mp.CompoundIndicatorPieShowValueInLegend;
            this.CompoundControlWidth = mp.CompoundControlWidth;
            this.CompoundControlHeight = mp.CompoundControlHeight;
            this.CompoundControlSpacer = mp.CompoundControlSpacer;
            this.IndicatorFixTotal = mp.IndicatorFixTotal;
            this.IndicatorMinValue = mp.IndicatorMinValue;
            this.IndicatorMaxValue = mp.IndicatorMaxValue;
            this.IndicatorTicDelta = mp.IndicatorTicDelta;
            this.IndicatorColorBackground = mp.IndicatorColorBackground;
            this.IndicatorLegendPosition = mp.IndicatorLegendPosition;
            this.IndicatorTitleFontSize = mp.IndicatorTitleFontSize;
            this.IndicatorTitleFontBold = mp.IndicatorTitleFontBold;
            this.IndicatorLegendFontSize = mp.IndicatorLegendFontSize;
            this.ChartFloatStyle = mp.ChartFloatStyle;
            this.IndicatorColorTitle = mp.IndicatorColorTitle;
            this.IndicatorColorText = mp.IndicatorColorText;
            this.IndicatorColorNeedle = mp.IndicatorColorNeedle;
            this.IndicatorColorBand = mp.IndicatorColorBand;
            this.IndicatorBKImageFilename = mp.IndicatorBKImageFilename;
            this.ClickThru = mp.ClickThru;
            this.KIND_SQL_STATEMENT = mp.KIND_SQL_STATEMENT;
            this.MetricID = mp.MetricID;
            this.MetricDescription = mp.MetricDescription;
            this.IsSearchMetric = mp.IsSearchMetric;
            this.RecordsToSearch = mp.RecordsToSearch;
            this.SavedSearchToUse = mp.SavedSearchToUse;
            this.Function = mp.Function;
            this.PrimaryField = mp.PrimaryField;
            this.GroupBy = mp.GroupBy;
            this.GroupByBehavior = mp.GroupByBehavior;
            this.Activities = mp.Activities;
            this.CompletionStatus = mp.CompletionStatus;
            this.User = mp.User;
            this.SubjectActivities = mp.SubjectActivities;
            this.ProductsServices = mp.ProductsServices;
            this.Categories = mp.Categories;
            this.Priority = mp.Priority;
            this.Location = mp.Location;
            this.Resources = mp.Resources;
            this.DateRange = mp.DateRange;
            this.TeamTerritoryLeader = mp.TeamTerritoryLeader;
            this.TeamTerritoryLeaderID = mp.TeamTerritoryLeaderID;
            this.Owner = mp.Owner;
            this.ReadAccess = mp.ReadAccess;
        }

        /// <summary>
        /// Clears only the title, the ClickThru link, the metric identity and the filter strings,
        /// and sets IsSearchMetric to false. Display numbers, flags, colors, Version,
        /// CompoundIndicators, IndicatorBKImageFilename, GroupByBehavior and KIND_SQL_STATEMENT
        /// keep their current values. Read(String) changes only the keys it finds, so call Reset
        /// first if no earlier filters should carry over.
        /// </summary>
        public void Reset()
        {
            this.IndicatorTitle = "";
            this.ClickThru = "";
            this.MetricID = "";
            this.MetricDescription = "";
            this.IsSearchMetric = false;
            this.RecordsToSearch = "";
            this.SavedSearchToUse = "";
            this.Function = "";
            this.PrimaryField = "";
            this.GroupBy = "";
            this.Activities = "";
            this.CompletionStatus = "";
            this.User = "";
            this.SubjectActivities = "";
            this.ProductsServices = "";
            this.Categories = "";
            this.Priority = "";
            this.Location = "";
            this.Resources = "";
            this.DateRange = "";
            this.TeamTerritoryLeader = "";
            this.TeamTerritoryLeaderID = "";
            this.Owner = "";
            this.ReadAccess = "";
        }

        /// <summary>
        /// Parses a text block line by line and assigns only the fields whose keys appear with a
        /// non-empty value; missing or empty keys leave fields as they were. Some cases depend on
        /// fields read from earlier lines, so the key order produced by Write(ref String) matters.
        /// A parse failure throws out of the method and leaves the fields read so far already
        /// assigned.
        /// </summary>
        public void Read(String section)
        {
            // '\r' and '\n' are split separately, so "A=1\r\nB=2" gives "A=1", "" and "B=2"; the
            // empty entries are skipped by the length test below.
            char[] tokenLine = { '\r', '\n' };
            String[] lines = section.Split(tokenLine);

            // This method is important as it provides backward compatibility.
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    // Matched before the '=' split, so the whole rest of the line becomes the
                    // value; the "#MXEQ#" tokens that Write produced are then turned back into
                    // '='.
                    if (lines[i].IndexOf("ClickThru=") == 0)
                    {
                        ClickThru = lines[i].Replace("ClickThru=", "").Replace("#MXEQ#", "=");
                        continue;
                    }
                    // Write does not escape the SQL statement, so its '=' characters would make
                    // the split below yield more than two parts. Taking the prefix here keeps the
                    // whole statement, for example "KIND_SQL_STATEMENT=a=b" gives "a=b".
                    if (lines[i].IndexOf("KIND_SQL_STATEMENT") == 0)
                    {
                        KIND_SQL_STATEMENT = lines[i].Replace("KIND_SQL_STATEMENT=", "").Replace("#MXEQ#", "=");
                        continue;
                    }
                    String field = "";
                    String value = "";
                    // A line must split into exactly a key and a value. "User=a=b" yields three
                    // parts and is dropped, which is why the writers swap '=' for szEqual. A line
                    // with no '=' is dropped as well.
                    var parsedParam = lines[i].Split('=');
                    if (parsedParam.Length != 2)
                    { continue; }
                    field = parsedParam[0];
                    value = parsedParam[1];
                    // Split never returns null entries, so this drops keys written with an empty
                    // value, such as "Version=", and the field keeps its current value.
                    if (value == null || value.Length <= 0)
                    { continue; }
                    // Keys that match no case are ignored, so unknown or newer keys in the text do
                    // not stop the read.
                    switch (field)
                    {
                        case "Version":
                            Version = value;
                            break;
                        case "IndicatorDisplayType":
                            if (value.Length <= 0)
                            { value = "1"; }
                            // Parsed as Int16 before widening to int, so a value outside -32768 to
                            // 32767 throws OverflowException and non-numeric text throws
                            // FormatException.
                            IndicatorDisplayType = Int16.Parse(value);
                            break;
                        case "IndicatorVisible":
                            if (value.Length <= 0)
                            { value = "0"; }
                            // Only the exact text "1" gives true; "0", "true" or any other text
                            // gives false. The other flag cases use the same rule.
                            IndicatorVisible = (value == "1") ? true : false;
                            break;
                        case "IndicatorEnableScale":
                            if (value.Length <= 0)
                            { value = "1"; }
                            IndicatorEnableScale = (value == "1") ? true : false;
                            break;
                        case "IndicatorOrder":
                            if (value.Length <= 0)
                            { value = "0"; }
                            IndicatorOrder = Int32.Parse(value);
                            break;
                        case "IndicatorTitle":
                            if (value.Length <= 0)
                            { break; }
                            // Decodes '=' first, then CRLF, then the bracket markers. Write(ref
                            // String) does not bracket-escape, but the markers are still turned
                            // back into brackets here.
                            IndicatorTitle = value.Replace(szEqual, "=").Replace(szNewLine, "\r\n").Replace(squareLeftBracket, "[").Replace(squareRightBracket, "]");
                            break;
                        case "IndicatorWidth":
                            if (value.Length <= 0)
                            { value = "150"; }
                            IndicatorWidth = Int32.Parse(value);
                            break;
                        case "IndicatorHeight":
                            if (value.Length <= 0)
                            { value = "100"; }
                            IndicatorHeight = Int32.Parse(value);
                            break;
                        case "IndicatorShowCurrency":
                            if (value.Length <= 0)
                            { value = "0"; }
                            IndicatorShowCurrency = (value == "1") ? true : false;
                            break;

                        case "IndicatorNuberOfDecimals":         // Intentional - this spelling of the key is kept as is
                            if (value.Length <= 0)
                            { value = "2"; }
                            IndicatorNumberOfDecimals = Int16.Parse(value);
                            break;
                        case "IndicatorTextSize":
                            // An empty value gives TEXTSIZE[2], that is 16; otherwise the text
                            // must parse as an Int16.
                            IndicatorTextSize = (value.Length <= 0) ? TEXTSIZE[2] : Int16.Parse(value);
                            break;
                        case "IndicatorScalingUnit":
                            if (value.Length <= 0) { value = "1"; }
                            // The text is parsed as a float under the current culture and widened
                            // to double, for example "1.5" reads as 1.5 where '.' is the decimal
                            // separator.
                            IndicatorScalingUnit = float.Parse(value);
                            break;
                        case "IndicatorAlarmValue":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorAlarmValue = float.Parse(value);
                            break;
                        case "IndicatorEnable":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorEnable = (value == "1") ? true : false;
                            break;
                        case "IndicatorNotify":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorNotify = (value == "1") ? true : false;
                            break;
                        case "IndicatorBeep":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorBeep = (value == "1") ? true : false;
                            break;
                        case "IndicatorPlayWave":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorPlayWave = (value == "1") ? true : false;
                            break;
                        case "CompoundUseImage":
                            if (value.Length <= 0) { value = "0"; }
                            CompoundUseImage = value == "1" ? true : false;
                            break;
                        case "CompoundIndicators":
                            CompoundIndicators = value;
                            break;
                        case "CompoundIndicatorBarWidth":
                            if (value.Length <= 0) { value = "40"; }
                            CompoundIndicatorBarWidth = Int64.Parse(value);
                            break;
                        case "CompoundIndicatorBarHeight":
                            if (value.Length <= 0) { value = "200"; }
                            CompoundIndicatorBarHeight = Int64.Parse(value);
                            break;
                        case "CompoundIndicatorBarSpacer":
                            if (value.Length <= 0) { value = "0"; }
                            CompoundIndicatorBarSpacer = Int64.Parse(value);
                            break;
                        case "CompoundIndicatorGridOn":
                            if (value.Length <= 0) { value = "1"; }
                            CompoundIndicatorGridOn = (value == "1") ? true : false;
                            break;
                        case "CompoundIndicatorPieSliceSpacerOn":
                            if (value.Length <= 0) { value = "0"; }
                            CompoundIndicatorPieSliceSpacerOn = (value == "1") ? true : false;
                            break;
                        case "CompoundIndicatorPieShowValueInLegend":
                            if (value.Length <= 0) { value = "1"; }
                            CompoundIndicatorPieShowValueInLegend = (value == "1") ? true : false;
                            break;
                        case "CompoundControlWidth":
                            if (value.Length <= 0) { value = "300"; }
                            CompoundControlWidth = Int64.Parse(value);
                            break;
                        case "CompoundControlHeight":
                            if (value.Length <= 0) { value = "10"; }
                            CompoundControlHeight = Int64.Parse(value);
                            break;
                        case "CompoundControlSpacer":
                            if (value.Length <= 0) { value = "0"; }
                            CompoundControlSpacer = Int64.Parse(value);
                            break;
                        case "IndicatorFixTotal":
                            if (value.Length <= 0) { value = "0"; }
                            // The range checks here use whatever IndicatorMinValue and
                            // IndicatorMaxValue hold when this line is reached. In Write's order
                            // FixTotal comes before both, so they are values set before Read was
                            // called. With both at 0, MaxValue becomes 10.
                            IndicatorFixTotal = float.Parse(value);
                            if (IndicatorMinValue == IndicatorMaxValue)
                            {
                                IndicatorMaxValue = IndicatorMinValue + 10;
                            }
                            // Swaps an inverted range, for example min 80 and max 20 become min 20
                            // and max 80.
                            if (IndicatorMinValue > IndicatorMaxValue)
                            {
                                double m = IndicatorMinValue;
                                IndicatorMinValue = IndicatorMaxValue;
                                IndicatorMaxValue = m;
                            }
                            break;
                        case "IndicatorMinValue":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorMinValue = float.Parse(value);
                            break;
                        case "IndicatorMaxValue":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorMaxValue = float.Parse(value);
                            break;
                        case "IndicatorTicDelta":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorTicDelta = float.Parse(value);
                            // A zero tic step is derived as a tenth of the range, for example min
                            // 0 and max 50 give 5. This uses the min and max lines, which Write
                            // places just before this key.
                            if (IndicatorTicDelta == 0)
                                IndicatorTicDelta = (IndicatorMaxValue - IndicatorMinValue) / 10;

                            break;
                        case "IndicatorColorBackground":
                            // Display types 1 to 6 (below BarChart) skip this key entirely, so the
                            // field keeps its previous value.
                            if (IndicatorDisplayType < (int)IndicatorType.BarChart)
                            { break; }
                            if (value.Length <= 0)
                            {
                                value = "#ffdcc8";
                                IndicatorColorBackground = System.Drawing.ColorTranslator.FromHtml(value).Name;
                                break;
                            }
                            // The value is hexadecimal in the Win32 layout 0x00BBGGRR, where the
                            // low byte is red. For example "8000" parses to 0x8000, FromWin32
                            // gives green 0x80, and ToHtml gives "#008000".
                            int iColor = Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                            IndicatorColorBackground = System.Drawing.ColorTranslator.ToHtml(
                                System.Drawing.ColorTranslator.FromWin32(iColor));
                            break;
                        case "IndicatorLegendPosition":
                            if (value.Length <= 0) { value = "0"; }
                            IndicatorLegendPosition = Int16.Parse(value);
                            break;
                        case "IndicatorTitleFontSize":
                            if (value.Length <= 0) { value = "12"; }
                            IndicatorTitleFontSize = Int16.Parse(value);
                            break;
                        case "IndicatorTitleFontBold":

                            if (value.Length <= 0) { value = "0"; }
                            IndicatorTitleFontBold = (value == "1") ? true : false;
                            break;
                        case "IndicatorLegendFontSize":
                            if (value.Length <= 0) { value = "10"; }
                            IndicatorLegendFontSize = Int16.Parse(value);
                            break;
                        case "ChartFloatStyle":
                            if (value.Length <= 0) { value = "0"; }
                            ChartFloatStyle = Int16.Parse(value);
                            break;
                        case "IndicatorColorTitle":
                            if (value.Length <= 0)
                            {
                                // An empty value sets the title color from the HTML literal rather
                                // than from a Win32 number.
                                IndicatorColorTitle = System.Drawing.ColorTranslator.FromHtml("#000000").Name;
                                break;
                            }
                            iColor = Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                            IndicatorColorTitle = System.Drawing.ColorTranslator.ToHtml(
                                System.Drawing.ColorTranslator.FromWin32(iColor));
                            break;
                        case "IndicatorColorText":
                            if (value.Length <= 0) { value = "0"; }
                            // Uses the same hexadecimal Win32 to HTML conversion as the background
                            // color.
                            iColor = Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                            IndicatorColorText = System.Drawing.ColorTranslator.ToHtml(
                                System.Drawing.ColorTranslator.FromWin32(iColor));
                            break;
                        case "IndicatorColorNeedle":
                            if (value.Length <= 0) { value = "400000"; }
                            iColor = Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                            IndicatorColorNeedle = System.Drawing.ColorTranslator.ToHtml(
                                System.Drawing.ColorTranslator.FromWin32(iColor));
                            break;
                        case "IndicatorColorBand":
                            if (value.Length <= 0) { value = "0000ff"; }
                            iColor = Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                            IndicatorColorBand = System.Drawing.ColorTranslator.ToHtml(
                                System.Drawing.ColorTranslator.FromWin32(iColor));
                            break;
                        case "IndicatorBKImageFilename":
                            IndicatorBKImageFilename = value;
                            break;

                        case "MetricID":
                            MetricID = value;
                            break;
                        case "MetricDescription":
                            // Only '=' and CRLF markers are decoded here; brackets were never
                            // escaped for the description.
                            MetricDescription = value.Replace(szEqual, "=").Replace(szNewLine, "\r\n");
                            break;
                        case "IsSearchMetric":
                            if (value.Length <= 0)
                            { value = "0"; }
                            IsSearchMetric = (value == "1") ? true : false;
                            break;
                        case "RecordsToSearch":
                            RecordsToSearch = value;
                            break;
                        case "SavedSearchToUse":
                            // Only szEqual is decoded; a CRLF inside this value would have split
                            // the line when written.
                            SavedSearchToUse = value.Replace(szEqual, "=");
                            break;
                        case "Function":
                            Function = value;
                            break;
                        case "PrimaryField":
                            PrimaryField = value;
                            break;
                        case "GroupBy":
                            GroupBy = value;
                            break;
                        case "GroupByBehavior":
                            GroupByBehavior = value;
                            break;
                        case "Activities":
                            Activities = value;
                            break;
                        case "CompletionStatus":
                            CompletionStatus = value;
                            break;
                        case "User":
                            // The filter values that the writers escape get szEqual turned back
                            // into '='; the others are taken as is.
                            User = value.Replace(szEqual, "=");
                            break;
                        case "SubjectActivities":
                            SubjectActivities = value.Replace(szEqual, "=");
                            break;
                        case "ProductsServices":
                            ProductsServices = value;
                            break;
                        case "Categories":
                            Categories = value;
                            break;
                        case "Priority":
                            Priority = value.Replace(szEqual, "=");
                            break;
                        case "Location":
                            Location = value.Replace(szEqual, "=");
                            break;
                        case "Resources":
                            Resources = value.Replace(szEqual, "=");
                            break;
                        case "DateRange":
                            DateRange = value;
                            break;
                        case "TeamTerritoryLeader":
                            TeamTerritoryLeader = value;
                            break;
                        case "TeamTerritoryLeaderID":
                            TeamTerritoryLeaderID = value.Replace(szEqual, "=");
                            break;
                        case "Owner":
                            Owner = value;
                            break;
                        case "ReadAccess":
                            ReadAccess = value;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends to the caller's string, one "key=value" line per field ending in CRLF, and
        /// returns nothing. The order matters to Read(String): IndicatorDisplayType comes before
        /// IndicatorColorBackground, and MinValue and MaxValue come before TicDelta.
        /// KIND_SQL_STATEMENT goes last without a CRLF, so anything appended later continues its
        /// line. Null strings written by concatenation become empty values, but a null value that
        /// is passed to Replace or FromHtml makes the call throw.
        /// </summary>
        public void Write(ref String KINFile)
        {
            KINFile += "Version=" + Version + "\r\n";
            KINFile += "IndicatorDisplayType=" + IndicatorDisplayType.ToString() + "\r\n";
            String ts = IndicatorVisible ? "1" : "0";
            KINFile += "IndicatorVisible=" + ts + "\r\n";
            String te = IndicatorEnableScale ? "1" : "0";
            KINFile += "IndicatorEnableScale=" + te + "\r\n";
            KINFile += "IndicatorOrder=" + IndicatorOrder.ToString() + "\r\n";
            // Only '=' and CRLF are escaped in the text form; Read(String) also accepts bracket
            // markers, but this writer never produces them.
            KINFile += "IndicatorTitle=" + IndicatorTitle.Replace("=", szEqual).Replace("\r\n", szNewLine) + "\r\n";
            KINFile += "IndicatorWidth=" + IndicatorWidth.ToString() + "\r\n";
            KINFile += "IndicatorHeight=" + IndicatorHeight.ToString() + "\r\n";
            String ti = IndicatorShowCurrency ? "1" : "0";
            KINFile += "IndicatorShowCurrency=" + ti + "\r\n";
            // This key spelling must stay identical to the matching case in Read(String), or the
            // decimals setting would be ignored when read back.
            KINFile += "IndicatorNuberOfDecimals=" + IndicatorNumberOfDecimals.ToString() + "\r\n";
            KINFile += "IndicatorTextSize=" + IndicatorTextSize.ToString() + "\r\n";
            // The doubles use culture-dependent ToString(), the same culture Read(String) parses
            // them with.
            KINFile += "IndicatorScalingUnit=" + IndicatorScalingUnit.ToString() + "\r\n";
            KINFile += "IndicatorAlarmValue=" + IndicatorAlarmValue.ToString() + "\r\n";
            String tv = IndicatorEnable ? "1" : "0";
            KINFile += "IndicatorEnable=" + tv + "\r\n";
            String tn = IndicatorNotify ? "1" : "0";
            KINFile += "IndicatorNotify=" + tn + "\r\n";
            String tb = IndicatorBeep ? "1" : "0";
            KINFile += "IndicatorBeep=" + tb + "\r\n";
            String tw = IndicatorPlayWave ? "1" : "0";
            KINFile += "IndicatorPlayWave=" + tw + "\r\n";
            String tc = CompoundUseImage ? "1" : "0";
            KINFile += "CompoundUseImage=" + tc + "\r\n";
            KINFile += "CompoundIndicators=" + CompoundIndicators + "\r\n";
            KINFile += "CompoundIndicatorBarWidth=" + CompoundIndicatorBarWidth.ToString() + "\r\n";
            KINFile += "CompoundIndicatorBarHeight=" + CompoundIndicatorBarHeight.ToString() + "\r\n";
            KINFile += "CompoundIndicatorBarSpacer=" + CompoundIndicatorBarSpacer.ToString() + "\r\n";
            String tg = CompoundIndicatorGridOn ? "1" : "0";
            KINFile += "CompoundIndicatorGridOn=" + tg + "\r\n";
            String ts1 = CompoundIndicatorPieSliceSpacerOn ? "1" : "0";
            KINFile += "CompoundIndicatorPieSliceSpacerOn=" + ts1 + "\r\n";
            String tv1 = CompoundIndicatorPieShowValueInLegend ? "1" : "0";
            KINFile += "CompoundIndicatorPieShowValueInLegend=" + tv1 + "\r\n";
            KINFile += "CompoundControlWidth=" + CompoundControlWidth.ToString() + "\r\n";
            KINFile += "CompoundControlHeight=" + CompoundControlHeight.ToString() + "\r\n";
            KINFile += "CompoundControlSpacer=" + CompoundControlSpacer.ToString() + "\r\n";
            KINFile += "IndicatorFixTotal=" + IndicatorFixTotal.ToString() + "\r\n";
            KINFile += "IndicatorMinValue=" + IndicatorMinValue.ToString() + "\r\n";
            KINFile += "IndicatorMaxValue=" + IndicatorMaxValue.ToString() + "\r\n";
            KINFile += "IndicatorTicDelta=" + IndicatorTicDelta.ToString() + "\r\n";
            // Converts the HTML color back to a Win32 integer in uppercase hexadecimal without
            // leading zeros, for example "#008000" gives 0x8000 and then "8000", which Read parses
            // back with NumberStyles.HexNumber.
            KINFile += "IndicatorColorBackground=" + System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorBackground)).ToString("X") + "\r\n";
            KINFile += "IndicatorLegendPosition=" + IndicatorLegendPosition.ToString() + "\r\n";
            KINFile += "IndicatorTitleFontSize=" + IndicatorTitleFontSize.ToString() + "\r\n";
            String to = IndicatorTitleFontBold ? "1" : "0";
            KINFile += "IndicatorTitleFontBold=" + to + "\r\n";
            KINFile += "IndicatorLegendFontSize=" + IndicatorLegendFontSize.ToString() + "\r\n";
            KINFile += "ChartFloatStyle=" + ChartFloatStyle.ToString() + "\r\n";
            KINFile += "IndicatorColorTitle=" + System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorTitle)).ToString("X") + "\r\n";
            KINFile += "IndicatorColorText=" + System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorText)).ToString("X") + "\r\n";
            KINFile += "IndicatorColorNeedle=" + System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorNeedle)).ToString("X") + "\r\n";
            KINFile += "IndicatorColorBand=" + System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorBand)).ToString("X") + "\r\n";
            KINFile += "IndicatorBKImageFilename=" + IndicatorBKImageFilename + "\r\n";
            // ClickThru uses its own "#MXEQ#" token instead of szEqual; Read(String) decodes
            // exactly that token.
            KINFile += "ClickThru=" + ClickThru.Replace("=", "#MXEQ#") + "\r\n";
            KINFile += "MetricID=" + MetricID + "\r\n";
            KINFile += "MetricDescription=" + MetricDescription.Replace("=", szEqual).Replace("\r\n", szNewLine) + "\r\n";
            String tp = IsSearchMetric ? "1" : "0";
            KINFile += "IsSearchMetric=" + tp + "\r\n";
            KINFile += "RecordsToSearch=" + RecordsToSearch + "\r\n";
            KINFile += "SavedSearchToUse=" + SavedSearchToUse.Replace("=", szEqual) + "\r\n";
            KINFile += "Function=" + Function + "\r\n";
            KINFile += "PrimaryField=" + PrimaryField + "\r\n";
            KINFile += "GroupBy=" + GroupBy + "\r\n";
            KINFile += "GroupByBehavior=" + GroupByBehavior + "\r\n";
            KINFile += "Activities=" + Activities + "\r\n";
            KINFile += "CompletionStatus=" + CompletionStatus + "\r\n";
            KINFile += "User=" + User.Replace("=", szEqual) + "\r\n";
            KINFile += "SubjectActivities=" + SubjectActivities.Replace("=", szEqual) + "\r\n";
            KINFile += "ProductsServices=" + ProductsServices + "\r\n";
            KINFile += "Categories=" + Categories + "\r\n";
            KINFile += "Priority=" + Priority.Replace("=", szEqual) + "\r\n";
            KINFile += "Location=" + Location.Replace("=", szEqual) + "\r\n";
            KINFile += "Resources=" + Resources.Replace("=", szEqual) + "\r\n";
            KINFile += "DateRange=" + DateRange + "\r\n";
            KINFile += "TeamTerritoryLeader=" + TeamTerritoryLeader + "\r\n";
            KINFile += "TeamTerritoryLeaderID=" + TeamTerritoryLeaderID.Replace("=", szEqual) + "\r\n";
            KINFile += "Owner=" + Owner + "\r\n";
            KINFile += "ReadAccess=" + ReadAccess + "\r\n";
            // Written unescaped, without a trailing CRLF, and last, so Read(String) takes
            // everything after the prefix as the statement.
            KINFile += "KIND_SQL_STATEMENT=" + KIND_SQL_STATEMENT;

        }

        /// <summary>
        /// Assigns every public field from the element, unlike Read(String). The scale range is
        /// checked only after all fields are loaded, so the result does not depend on element
        /// order. Each call supplies the key name, and for typed fields a literal whose type
        /// selects the DashboardProperties overload and so the type of the value returned.
        /// </summary>
        public void Read(XmlElement xmlDbElem)
        {
            // MetricID comes from an attribute because Write(XmlElement) stores it with
            // SetAttribute.
            MetricID = xmlDbElem.GetAttribute("MetricID");
            // ClickThru and KIND_SQL_STATEMENT both have the "#MXEQ#" token turned back into '='.
            ClickThru = DashboardProperties.ReadPropertyElement(xmlDbElem, "ClickThru").Replace("#MXEQ#", "=");
            KIND_SQL_STATEMENT = DashboardProperties.ReadPropertyElement(xmlDbElem, "KIND_SQL_STATEMENT").Replace("#MXEQ#", "=");
            Version = DashboardProperties.ReadPropertyElement(xmlDbElem, "Version");
            IndicatorDisplayType = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorDisplayType", 1);
            IndicatorVisible = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorVisible", false);
            IndicatorEnableScale = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorEnableScale", true);
            IndicatorOrder = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorOrder", 0);
            // The trailing CRLF that Write(XmlElement) appends to the title is removed here,
            // so it does not stay at the end of the loaded title.
            IndicatorTitle = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorTitle").TrimEnd('\r', '\n').Replace(squareLeftBracket, "[").Replace(squareRightBracket, "]").Replace(szEqual, "=").Replace(szNewLine, "\r\n"); ;
            // The title line above trims the CRLF before decoding. A CRLF that was inside the
            // title has become szNewLine by then, so it is not trimmed: "x\r\n" is written as "x"
            // plus szNewLine plus CRLF, trimmed to "x" plus szNewLine, and decoded back to
            // "x\r\n".
            IndicatorWidth = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorWidth", 150);
            IndicatorHeight = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorHeight", 100);
            IndicatorShowCurrency = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorShowCurrency", false);
            // The XML key is spelled IndicatorNumberOfDecimals, unlike the key in the text form.
            IndicatorNumberOfDecimals = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorNumberOfDecimals", (Int16)2);
            // The literal passed with the key is TEXTSIZE[2], which is 16.
            IndicatorTextSize = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorTextSize", TEXTSIZE[2]);
            IndicatorScalingUnit = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorScalingUnit", 1.0);
            IndicatorAlarmValue = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorAlarmValue", 0.0);
            IndicatorEnable = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorEnable", false);
            IndicatorNotify = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorNotify", false);
            IndicatorBeep = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorBeep", true);
            IndicatorPlayWave = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorPlayWave", true);
            CompoundUseImage = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundUseImage", false);
            CompoundIndicators = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundIndicators");
            CompoundIndicatorBarWidth = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundIndicatorBarWidth", 40L);
            CompoundIndicatorBarHeight = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundIndicatorBarHeight", 200L);
            CompoundIndicatorBarSpacer = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundIndicatorBarSpacer", 0L);
            CompoundIndicatorGridOn = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundIndicatorGridOn", true);
            CompoundIndicatorPieSliceSpacerOn = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundIndicatorPieSliceSpacerOn", false);
            CompoundIndicatorPieShowValueInLegend = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundIndicatorPieShowValueInLegend", true);
            CompoundControlWidth = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundControlWidth", 300L);
            CompoundControlHeight = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundControlHeight", 10L);
            CompoundControlSpacer = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompoundControlSpacer", 0L);
            IndicatorFixTotal = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorFixTotal", 0.0);
            IndicatorMinValue = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorMinValue", 0.0);
            IndicatorMaxValue = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorMaxValue", 0.0);
            IndicatorTicDelta = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorTicDelta", 0.0);
            // Colors go through ReadColorPropertyElement, which takes an int with the key and
            // returns the string stored in the field.
            IndicatorColorBackground = DashboardProperties.ReadColorPropertyElement(xmlDbElem, "IndicatorColorBackground", 16768200);
            IndicatorLegendPosition = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorLegendPosition", (Int16)0);
            IndicatorTitleFontSize = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorTitleFontSize", (Int16)12);
            IndicatorTitleFontBold = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorTitleFontBold", false);
            IndicatorLegendFontSize = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorLegendFontSize", (Int16)10);
            ChartFloatStyle = DashboardProperties.ReadPropertyElement(xmlDbElem, "ChartFloatStyle", (Int16)0);
            IndicatorColorTitle = DashboardProperties.ReadColorPropertyElement(xmlDbElem, "IndicatorColorTitle", 0);
            IndicatorColorText = DashboardProperties.ReadColorPropertyElement(xmlDbElem, "IndicatorColorText", 0);
            IndicatorColorNeedle = DashboardProperties.ReadColorPropertyElement(xmlDbElem, "IndicatorColorNeedle", 400000);
            IndicatorColorBand = DashboardProperties.ReadColorPropertyElement(xmlDbElem, "IndicatorColorBand", 255);
            IndicatorBKImageFilename = DashboardProperties.ReadPropertyElement(xmlDbElem, "IndicatorBKImageFilename", "");

            // The description decodes '=' and CRLF markers but not brackets, matching
            // Write(XmlElement).
            MetricDescription = DashboardProperties.ReadPropertyElement(xmlDbElem, "MetricDescription").Replace(szEqual, "=").Replace(szNewLine, "\r\n"); ;
            IsSearchMetric = DashboardProperties.ReadPropertyElement(xmlDbElem, "IsSearchMetric", false); ;
            RecordsToSearch = DashboardProperties.ReadPropertyElement(xmlDbElem, "RecordsToSearch"); ;
            SavedSearchToUse = DashboardProperties.ReadPropertyElement(xmlDbElem, "SavedSearchToUse").Replace(szEqual, "=");
            Function = DashboardProperties.ReadPropertyElement(xmlDbElem, "Function");
            PrimaryField = DashboardProperties.ReadPropertyElement(xmlDbElem, "PrimaryField");
            GroupBy = DashboardProperties.ReadPropertyElement(xmlDbElem, "GroupBy");
            GroupByBehavior = DashboardProperties.ReadPropertyElement(xmlDbElem, "GroupByBehavior");
            Activities = DashboardProperties.ReadPropertyElement(xmlDbElem, "Activities");
            CompletionStatus = DashboardProperties.ReadPropertyElement(xmlDbElem, "CompletionStatus");
            User = DashboardProperties.ReadPropertyElement(xmlDbElem, "User").Replace(szEqual, "=");
            SubjectActivities = DashboardProperties.ReadPropertyElement(xmlDbElem, "SubjectActivities").Replace(szEqual, "=");
            ProductsServices = DashboardProperties.ReadPropertyElement(xmlDbElem, "ProductsServices");
            Categories = DashboardProperties.ReadPropertyElement(xmlDbElem, "Categories");
            Priority = DashboardProperties.ReadPropertyElement(xmlDbElem, "Priority").Replace(szEqual, "=");
            Location = DashboardProperties.ReadPropertyElement(xmlDbElem, "Location").Replace(szEqual, "=");
            Resources = DashboardProperties.ReadPropertyElement(xmlDbElem, "Resources").Replace(szEqual, "=");
            DateRange = DashboardProperties.ReadPropertyElement(xmlDbElem, "DateRange");
            TeamTerritoryLeader = DashboardProperties.ReadPropertyElement(xmlDbElem, "TeamTerritoryLeader");
            // TrimEnd comes before decoding, so a CRLF stored inside the ID as szNewLine would not
            // be affected.
            TeamTerritoryLeaderID = DashboardProperties.ReadPropertyElement(xmlDbElem, "TeamTerritoryLeaderID").TrimEnd('\r', '\n').Replace(szEqual, "=");
            Owner = DashboardProperties.ReadPropertyElement(xmlDbElem, "Owner");
            ReadAccess = DashboardProperties.ReadPropertyElement(xmlDbElem, "ReadAccess");

            // An empty range is widened by 10, for example min 20 and max 20 become max 30. This
            // runs before the swap, and the swap cannot make the two equal.
            if (IndicatorMinValue == IndicatorMaxValue)
            {
                IndicatorMaxValue = IndicatorMinValue + 10;
            }
            // An inverted range is swapped, for example min 80 and max 20 become min 20 and max
            // 80.
            if (IndicatorMinValue > IndicatorMaxValue)
            {
                double m = IndicatorMinValue;
                IndicatorMinValue = IndicatorMaxValue;
                IndicatorMaxValue = m;
            }
            // A zero tic step becomes a tenth of the range, for example min 20 and max 80 give 6.
            // Since the range is positive by this point, the result is non-zero.
            if (IndicatorTicDelta == 0)
                IndicatorTicDelta = (IndicatorMaxValue - IndicatorMinValue) / 10;
        }

        /// <summary>
        /// Writes every field under the same names Read(XmlElement) reads, with MetricID as an
        /// attribute and the rest through DashboardProperties.WritePropertyElement. Escaping
        /// follows the same rules as the text form, plus bracket escaping and a trailing CRLF for
        /// the title and a trailing CRLF for TeamTerritoryLeaderID.
        /// </summary>
        public void Write(XmlElement xmlDbElem)
        {
            // MetricID is written as an attribute, so Read(XmlElement) must read it with
            // GetAttribute.
            xmlDbElem.SetAttribute("MetricID", MetricID);
            DashboardProperties.WritePropertyElement(xmlDbElem, "Version", Version);
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorDisplayType", IndicatorDisplayType.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorVisible", IndicatorVisible ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorEnableScale", IndicatorEnableScale ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorOrder", IndicatorOrder.ToString());
            // This is the only field whose square brackets are escaped. A CRLF is added after the
            // escaped text and is removed again on read.
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorTitle", IndicatorTitle.Replace("=", szEqual).Replace("\r\n", szNewLine).Replace("[", squareLeftBracket).Replace("]", squareRightBracket) + "\r\n");
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorWidth", IndicatorWidth.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorHeight", IndicatorHeight.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorShowCurrency", IndicatorShowCurrency ? "1" : "0");
            // The key spelling here differs from Write(ref String); Read(XmlElement) uses this
            // spelling.
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorNumberOfDecimals", IndicatorNumberOfDecimals.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorTextSize", IndicatorTextSize.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorScalingUnit", IndicatorScalingUnit.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorAlarmValue", IndicatorAlarmValue.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorEnable", IndicatorEnable ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorNotify", IndicatorNotify ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorBeep", IndicatorBeep ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorPlayWave", IndicatorPlayWave ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundUseImage", CompoundUseImage ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundIndicators", CompoundIndicators);
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundIndicatorBarWidth", CompoundIndicatorBarWidth.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundIndicatorBarHeight", CompoundIndicatorBarHeight.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundIndicatorBarSpacer", CompoundIndicatorBarSpacer.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundIndicatorGridOn", CompoundIndicatorGridOn ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundIndicatorPieSliceSpacerOn", CompoundIndicatorPieSliceSpacerOn ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundIndicatorPieShowValueInLegend", CompoundIndicatorPieShowValueInLegend ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundControlWidth", CompoundControlWidth.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundControlHeight", CompoundControlHeight.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompoundControlSpacer", CompoundControlSpacer.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorFixTotal", IndicatorFixTotal.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorMinValue", IndicatorMinValue.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorMaxValue", IndicatorMaxValue.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorTicDelta", IndicatorTicDelta.ToString());
            // Converts the HTML color to a Win32 integer written as uppercase hexadecimal, the
            // form the color fields are stored in.
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorColorBackground", System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorBackground)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorLegendPosition", IndicatorLegendPosition.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorTitleFontSize", IndicatorTitleFontSize.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorTitleFontBold", IndicatorTitleFontBold ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorLegendFontSize", IndicatorLegendFontSize.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "ChartFloatStyle", ChartFloatStyle.ToString());
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorColorTitle", System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorTitle)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorColorText", System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorText)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorColorNeedle", System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorNeedle)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorColorBand", System.Drawing.ColorTranslator.ToWin32(System.Drawing.ColorTranslator.FromHtml(IndicatorColorBand)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlDbElem, "IndicatorBKImageFilename", IndicatorBKImageFilename);
            // '=' becomes "#MXEQ#" rather than szEqual, matching the token both Reads decode for
            // ClickThru.
            DashboardProperties.WritePropertyElement(xmlDbElem, "ClickThru", ClickThru.Replace("=", "#MXEQ#"));
            // Only '=' and CRLF are escaped for the description; brackets are left as is.
            DashboardProperties.WritePropertyElement(xmlDbElem, "MetricDescription", MetricDescription.Replace("=", szEqual).Replace("\r\n", szNewLine));
            DashboardProperties.WritePropertyElement(xmlDbElem, "IsSearchMetric", IsSearchMetric ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlDbElem, "RecordsToSearch", RecordsToSearch);
            // SavedSearchToUse and the escaped filter fields below get only '=' replaced, matching
            // the szEqual decoding in Read(XmlElement).
            DashboardProperties.WritePropertyElement(xmlDbElem, "SavedSearchToUse", SavedSearchToUse.Replace("=", szEqual));
            DashboardProperties.WritePropertyElement(xmlDbElem, "Function", Function);
            DashboardProperties.WritePropertyElement(xmlDbElem, "PrimaryField", PrimaryField);
            DashboardProperties.WritePropertyElement(xmlDbElem, "GroupBy", GroupBy);
            DashboardProperties.WritePropertyElement(xmlDbElem, "GroupByBehavior", GroupByBehavior);
            DashboardProperties.WritePropertyElement(xmlDbElem, "Activities", Activities);
            DashboardProperties.WritePropertyElement(xmlDbElem, "CompletionStatus", CompletionStatus);
            DashboardProperties.WritePropertyElement(xmlDbElem, "User", User.Replace("=", szEqual));
            DashboardProperties.WritePropertyElement(xmlDbElem, "SubjectActivities", SubjectActivities.Replace("=", szEqual));
            DashboardProperties.WritePropertyElement(xmlDbElem, "ProductsServices", ProductsServices);
            DashboardProperties.WritePropertyElement(xmlDbElem, "Categories", Categories);
            DashboardProperties.WritePropertyElement(xmlDbElem, "Priority", Priority.Replace("=", szEqual));
            DashboardProperties.WritePropertyElement(xmlDbElem, "Location", Location.Replace("=", szEqual));
            DashboardProperties.WritePropertyElement(xmlDbElem, "Resources", Resources.Replace("=", szEqual));
            DashboardProperties.WritePropertyElement(xmlDbElem, "DateRange", DateRange);
            DashboardProperties.WritePropertyElement(xmlDbElem, "TeamTerritoryLeader", TeamTerritoryLeader);
            // A CRLF is added after the escaped ID and is removed by Read(XmlElement).
            DashboardProperties.WritePropertyElement(xmlDbElem, "TeamTerritoryLeaderID", TeamTerritoryLeaderID.Replace("=", szEqual) + "\r\n");
            DashboardProperties.WritePropertyElement(xmlDbElem, "Owner", Owner);
            DashboardProperties.WritePropertyElement(xmlDbElem, "ReadAccess", ReadAccess);
            // The SQL statement is written last and as is, with no escaping.
            DashboardProperties.WritePropertyElement(xmlDbElem, "KIND_SQL_STATEMENT", KIND_SQL_STATEMENT);
        }

    }
}
