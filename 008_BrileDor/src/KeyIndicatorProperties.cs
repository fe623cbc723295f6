/*
 * Keeps the display, scale, alarm, chart and list settings of one dashboard key indicator, and
 * moves them to and from two stored forms: an ini-style text section and an XML element. The
 * string Read splits a section into key=value lines and parses each known key in one switch, and
 * Write(ref string) appends the same keys in the same text form. The XmlElement pair does the same
 * through DashboardProperties helpers, one element per field. Colors are held in memory as HTML
 * color text and stored as Win32 color numbers in hex. The title and description are escaped with
 * token strings on write and decoded on read.
 */
using System;
using System.Drawing;
using System.Xml;

namespace BrileDor
{
    /// <summary>
    /// Every setting is a public field with no validation on assignment. The ini reader only
    /// touches fields whose keys appear with a non-empty value, so an object that is read again
    /// keeps older values for keys that are missing. The XML reader assigns every field.
    /// </summary>
    [Serializable()]
    public class KeyIndicatorProperties
    {
        /// <summary>
        /// The numbers are explicit because IndicatorDisplayType stores them as plain ints, and
        /// code compares the two by casting. The ini reader's background-color case tests "less
        /// than BarChart", so it depends on BarChart, PieChart and ListControl staying the three
        /// highest values (7 to 9).
        /// </summary>
        public enum IndicatorType
        {
            /// <summary>
            /// The XML reader falls back to 1 when the element is missing, which selects this type.
            /// </summary>
            AngularGauge = 1,
            LinearGauge = 2,
            NumericLED = 3,
            NumericGauge = 4,
            Thermometer = 5,
            ColorBar = 6,
            BarChart = 7,
            PieChart = 8,
            ListControl = 9
        }

        /// <summary>
        /// No values are given, so they count from Left = 0 to Outside = 6 in declaration order.
        /// Reordering or inserting a member shifts every number after it.
        /// </summary>
        public enum Position
        {
            Left,
            Right,
            Top,
            Bottom,
            Inside,
            Center,
            Outside
        };

        /// <summary>
        /// These are pinned to 0 and 1 explicitly, the same numbers the readers use as the default
        /// sort order.
        /// </summary>
        public enum SortOrder
        {
            Ascending = 0,
            Descending = 1
        };

        /// <summary>
        /// Sizes run from largest to smallest. Index 2 (16) is the fallback for IndicatorTextSize,
        /// IndicatorTextRowFontSize and IndicatorTextColumnHeaderFontSize in both readers. The
        /// array is public, static and mutable, so changing an entry changes those fallbacks for
        /// every instance.
        /// </summary>
        public static short[] TEXTSIZE = new short[] { 24, 20, 16, 12, 8 };

        /// <summary>
        /// Written as the "[ID]" header line in ini form and as an XML attribute. The ini reader
        /// takes it from the line that ends in ']'.
        /// </summary>
        public string IndicatorID;
        /// <summary>
        /// Holds an IndicatorType number. The ini reader parses it with short.Parse, so text
        /// outside the short range throws OverflowException even though the field is an int.
        /// </summary>
        public int IndicatorDisplayType;
        public bool IndicatorVisible;
        public bool IndicatorEnableScale;
        public int IndicatorOrder;
        /// <summary>
        /// May contain '=', CR LF pairs and square brackets. Both writers encode all three, and
        /// both readers decode them.
        /// </summary>
        public string IndicatorTitle;
        public string IndicatorDescription;
        public int IndicatorWidth;
        public int IndicatorHeight;
        public bool IndicatorShowCurrency;
        /// <summary>
        /// The ini key for this field is "IndicatorNuberOfDecimals" and the XML element is
        /// "IndicatorNumberOfDecimals". Each reader and writer pair must keep its own spelling, or
        /// stored data stops matching.
        /// </summary>
        public short IndicatorNumberOfDecimals;
        public short IndicatorTextSize;
        public double IndicatorScalingUnit;
        public double IndicatorAlarmValue;
        public bool IndicatorEnable;
        public bool IndicatorNotify;
        public bool IndicatorBeep;
        public bool IndicatorPlayWave;
        public string IndicatorWaveFilename;
        public bool CompoundUseImage;
        public string CompoundIndicators;
        public string IndicatorCompoundBGColors;
        public string CompoundIndicatorBgImgs;
        public string CompoundIndicatorValueColors;
        public string CompoundIndicatorValueImgs;
        /// <summary>
        /// These Int64 values are written with ToString and read back with long.Parse in ini form.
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
        /// Both readers adjust these two so that min ends below max. The ini reader does it only
        /// when it reaches the IndicatorFixTotal key.
        /// </summary>
        public double IndicatorMinValue;
        public double IndicatorMaxValue;
        public double IndicatorTicDelta;
        /// <summary>
        /// Every Color field holds HTML color text as produced by ColorTranslator. Both writers
        /// pass it through ColorTranslator.FromHtml, so before Write each field must hold text that
        /// call accepts.
        /// </summary>
        public string IndicatorColorBackground;
        public short IndicatorLegendPosition;
        public short IndicatorTitleFontSize;
        public bool IndicatorTitleFontBold;
        public short IndicatorLegendFontSize;
        public short ChartFloatStyle;
        public string IndicatorColorTitle;
        public string IndicatorColorText;
        public string IndicatorColorNeedle;
        public string IndicatorColorBand;
        public string IndicatorBKImageFilename;
        /// <summary>
        /// Owner and ReadAccess are stored as plain text in both forms. Reset sets them to "".
        /// </summary>
        public string Owner;
        public string ReadAccess;
        public double IndicatorTicDeltaMinor;
        public bool CompoundIndicator3D;
        public bool CompoundIndicatorBarHorizontal;
        public bool CompoundIndicatorDisplayLegend;
        /// <summary>
        /// Stored as an int but parsed with short.Parse in ini form, so values past the short range
        /// throw.
        /// </summary>
        public int IndicatorNumberOfRows;
        public string IndicatorFields;
        public string IndicatorSortBy;
        /// <summary>
        /// Also parsed with short.Parse in ini form, and defaults to 0 in both readers.
        /// </summary>
        public int IndicatorSortOrder;
        public bool IndicatorDisplayBorder;
        public string IndicatorColorBorder;
        public string IndicatorColorTextRow;
        public short IndicatorTextRowFontSize;
        public bool IndicatorTextRowFontBold;
        public string IndicatorColorRowBackground;
        public bool IndicatorApplyBKColorALTRows;
        public string IndicatorColorTextColumnHeader;
        public short IndicatorTextColumnHeaderFontSize;
        public bool IndicatorTextColumnHeaderFontBold;
        public string IndicatorColorColumnHeaderBackground;
        /// <summary>
        /// Column widths and alignments are kept as raw strings. Nothing in this class splits or
        /// checks them.
        /// </summary>
        public string IndicatorColumnWidth;
        public string IndicatorColumnAlignment;

        /// <summary>
        /// These tokens replace '=' and CR LF pairs in the title and description. The ini reader
        /// treats '=' as the key separator and CR or LF as a line end, so both characters must be
        /// encoded before writing.
        /// </summary>
        private string szEqual = "[MXEQ]";
        private string szNewLine = "[MXNL]";

        /// <summary>
        /// These tokens replace square brackets in the title only. Writers apply them after szEqual
        /// and szNewLine, so the brackets inside those tokens are encoded too. Readers undo the
        /// bracket tokens first, reversing that order.
        /// </summary>
        private string squareLeftBracket = "_Max_DB_L_S_B_";
        private string squareRightBracket = "_Max_DB_R_S_B_";

        // Constructor
        public KeyIndicatorProperties()
        {
            // Only four strings get values here. Every other field keeps its language default: 0,
            // false or null.
            Reset();
        }

        /// <summary>
        /// Copies each public field from ip by assignment. Strings are immutable, so sharing their
        /// references is harmless. A null ip throws NullReferenceException at the first field read.
        /// </summary>
        public KeyIndicatorProperties(KeyIndicatorProperties ip)
        {
            // Every field Reset sets is then overwritten from ip, so the copy ends up matching ip.
            Reset();
            this.IndicatorID = ip.IndicatorID;
            this.IndicatorDisplayType = ip.IndicatorDisplayType;
            this.IndicatorVisible = ip.IndicatorVisible;
            this.IndicatorEnableScale = ip.IndicatorEnableScale;
            this.IndicatorOrder = ip.IndicatorOrder;
            this.IndicatorTitle = ip.IndicatorTitle;
            this.IndicatorDescription = ip.IndicatorDescription;
            this.IndicatorWidth = ip.IndicatorWidth;
            this.IndicatorHeight = ip.IndicatorHeight;
            this.IndicatorShowCurrency = ip.IndicatorShowCurrency;
            this.IndicatorNumberOfDecimals = ip.IndicatorNumberOfDecimals;
            this.IndicatorTextSize = ip.IndicatorTextSize;
            this.IndicatorScalingUnit = ip.IndicatorScalingUnit;
            this.IndicatorAlarmValue = ip.IndicatorAlarmValue;
            this.IndicatorEnable = ip.IndicatorEnable;
            this.IndicatorNotify = ip.IndicatorNotify;
            this.IndicatorBeep = ip.IndicatorBeep;
            this.IndicatorPlayWave = ip.IndicatorPlayWave;
            this.IndicatorWaveFilename = ip.IndicatorWaveFilename;
            this.CompoundUseImage = ip.CompoundUseImage;
            this.CompoundIndicators = ip.CompoundIndicators;
            this.IndicatorCompoundBGColors = ip.IndicatorCompoundBGColors;
            this.CompoundIndicatorBgImgs = ip.CompoundIndicatorBgImgs;
            this.CompoundIndicatorValueColors = ip.CompoundIndicatorValueColors;
            this.CompoundIndicatorValueImgs = ip.CompoundIndicatorValueImgs;
            this.CompoundIndicatorBarWidth = ip.CompoundIndicatorBarWidth;
            this.CompoundIndicatorBarHeight = ip.CompoundIndicatorBarHeight;
            this.CompoundIndicatorBarSpacer = ip.CompoundIndicatorBarSpacer;
            this.CompoundIndicatorGridOn = ip.CompoundIndicatorGridOn;
            this.CompoundIndicatorPieSliceSpacerOn = ip.CompoundIndicatorPieSliceSpacerOn;
            this.CompoundIndicatorPieShowValueInLegend = ip.CompoundIndicatorPieShowValueInLegend;
            this.CompoundControlWidth = ip.CompoundControlWidth;
            this.CompoundControlHeight = ip.CompoundControlHeight;
            this.CompoundControlSpacer = ip.CompoundControlSpacer;
            this.IndicatorFixTotal = ip.IndicatorFixTotal;
            this.IndicatorMinValue = ip.IndicatorMinValue;
            this.IndicatorMaxValue = ip.IndicatorMaxValue;
            this.IndicatorTicDelta = ip.IndicatorTicDelta;
            this.IndicatorColorBackground = ip.IndicatorColorBackground;
            this.IndicatorLegendPosition = ip.IndicatorLegendPosition;
            this.IndicatorTitleFontSize = ip.IndicatorTitleFontSize;
            this.IndicatorTitleFontBold = ip.IndicatorTitleFontBold;
            this.IndicatorLegendFontSize = ip.IndicatorLegendFontSize;
            this.ChartFloatStyle = ip.ChartFloatStyle;
            this.IndicatorColorTitle = ip.IndicatorColorTitle;
            this.IndicatorColorText = ip.IndicatorColorText;
            this.IndicatorColorNeedle = ip.IndicatorColorNeedle;
            this.IndicatorColorBand = ip.IndicatorColorBand;
            this.IndicatorBKImageFilename = ip.IndicatorBKImageFilename;
            this.Owner = ip.Owner;
            this.ReadAccess = ip.ReadAccess;
            this.IndicatorTicDeltaMinor = ip.IndicatorTicDeltaMinor;
            this.CompoundIndicator3D = ip.CompoundIndicator3D;
            this.CompoundIndicatorBarHorizontal = ip.CompoundIndicatorBarHorizontal;
            this.CompoundIndicatorDisplayLegend = ip.CompoundIndicatorDisplayLegend;
            this.IndicatorNumberOfRows = ip.IndicatorNumberOfRows;
            this.IndicatorFields = ip.IndicatorFields;
            this.IndicatorSortBy = ip.IndicatorSortBy;
            this.IndicatorSortOrder = ip.IndicatorSortOrder;
            this.IndicatorDisplayBorder = ip.IndicatorDisplayBorder;
            this.IndicatorColorBorder = ip.IndicatorColorBorder;
            this.IndicatorColorTextRow = ip.IndicatorColorTextRow;
            this.IndicatorTextRowFontSize = ip.IndicatorTextRowFontSize;
            this.IndicatorTextRowFontBold = ip.IndicatorTextRowFontBold;
            this.IndicatorColorRowBackground = ip.IndicatorColorRowBackground;
            this.IndicatorApplyBKColorALTRows = ip.IndicatorApplyBKColorALTRows;
            this.IndicatorColorTextColumnHeader = ip.IndicatorColorTextColumnHeader;
            this.IndicatorTextColumnHeaderFontSize = ip.IndicatorTextColumnHeaderFontSize;
            this.IndicatorTextColumnHeaderFontBold = ip.IndicatorTextColumnHeaderFontBold;
            this.IndicatorColorColumnHeaderBackground = ip.IndicatorColorColumnHeaderBackground;
            this.IndicatorColumnWidth = ip.IndicatorColumnWidth;
            this.IndicatorColumnAlignment = ip.IndicatorColumnAlignment;
        }



        //Reset with safe values only
        public void Reset()
        {
            // Only these strings are set. Numeric, bool and other string fields keep whatever they
            // held, so calling Reset on a used object does not clear them.
            IndicatorTitle = "";  // If empty no Indicator
            IndicatorDescription = "";
            Owner = "";
            ReadAccess = "";

            return;
        }

        //Read from ini file
        public void Read(string section)
        {
            // Splitting on CR and LF as separate characters turns "A=1\r\nB=2" into "A=1", "" and
            // "B=2". The empty entries are dropped by the length check below.
            char[] crlfList = { '\r', '\n' };
            string[] arrSect = section.Split(crlfList);

            // Each line is handled on its own. If a key appears twice, the later line wins. Keys
            // that never appear leave their fields unchanged.
            foreach (string sectLine in arrSect)
            {
                if (sectLine.Length > 0)
                {
                    string name = "";
                    string val = "";
                    // Split cuts at every '=', and only one-part and two-part results are handled.
                    // A line whose value contains a raw '=' gives three or more parts and is
                    // skipped entirely. This is why the title and description escape '='.
                    string[] arrNameVal = sectLine.Split('=');

                    // A line with no '=' is taken as a header only if it ends with ']'. Only that
                    // last character is removed, so "K7]" gives IndicatorID "K7". Any other line
                    // without '=' is ignored.
                    if (arrNameVal.Length == 1)
                    {
                        string temp = arrNameVal[0];
                        // Safe to take the last character here, because empty lines were filtered
                        // out above.
                        if (temp.Substring(temp.Length - 1, 1) == "]")
                        {
                            IndicatorID = temp.Substring(0, temp.Length - 1);
                        }
                        continue;
                    }
                    else if (arrNameVal.Length == 2)
                    {
                        name = arrNameVal[0];
                        val = arrNameVal[1];
                        // An empty value after '=' skips the key completely, so the field keeps
                        // its earlier value.
                        if (val.ToString() != "")
                        {
                            //compare the name
                            switch (name)
                            {
                                // The section must give this key before IndicatorColorBackground,
                                // because that case tests the type that has been read so far.
                                case "IndicatorDisplayType":
                                    //if empty set to most basic Angular Gauge
                                    if (val.Length <= 0) val = "1";
                                    IndicatorDisplayType = short.Parse(val);
                                    break;
                                // Only the exact text "1" gives true. "0", "true" or " 1" all give
                                // false. This matches the "1"/"0" that Write produces.
                                case "IndicatorVisible":
                                    //if empty set visibility off
                                    if (val.Length <= 0) val = "0";
                                    IndicatorVisible = (val == "1");
                                    break;
                                case "IndicatorEnableScale":
                                    //if empty set to most basic scale enabled or number or column enabled
                                    if (val.Length <= 0) val = "1";
                                    IndicatorEnableScale = (val == "1");
                                    break;
                                case "IndicatorOrder":
                                    if (val.Length <= 0) val = "0";
                                    // int.Parse, short.Parse, long.Parse and double.Parse throw on
                                    // text they cannot read. The exception leaves Read partway,
                                    // with the earlier fields already set.
                                    IndicatorOrder = int.Parse(val);
                                    break;
                                // Decoding runs in the reverse of Write's order: bracket tokens
                                // first, then szEqual and szNewLine. See the example in Write.
                                case "IndicatorTitle":   //Required (the remaining are not required if empty strings)
                                    if (val.Length <= 0) continue;
                                    IndicatorTitle = val.Replace(squareLeftBracket, "[").Replace(squareRightBracket, "]").Replace(szEqual, "=").Replace(szNewLine, "\r\n"); ;
                                    break;
                                case "IndicatorDescription":
                                    // Only '=' and line breaks are decoded here, matching Write,
                                    // which does not encode brackets in the description.
                                    if (val.Length <= 0) val = IndicatorTitle;
                                    IndicatorDescription = val.Replace(szEqual, "=").Replace(szNewLine, "\r\n"); ;
                                    break;
                                case "IndicatorWidth":
                                    if (val.Length <= 0) val = "150";
                                    IndicatorWidth = int.Parse(val);
                                    break;
                                case "IndicatorHeight":
                                    if (val.Length <= 0) val = "100";
                                    IndicatorHeight = int.Parse(val);
                                    break;
                                case "IndicatorShowCurrency":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorShowCurrency = (val == "1");
                                    break;
                                // This key spelling is the one Write produces, so the two must
                                // change together.
                                case "IndicatorNuberOfDecimals":
                                    if (val.Length <= 0) val = "2";
                                    IndicatorNumberOfDecimals = short.Parse(val);
                                    break;
                                case "IndicatorTextSize":
                                    if (val.Length <= 0)
                                        IndicatorTextSize = TEXTSIZE[2]; // 16 px size
                                    else
                                        IndicatorTextSize = short.Parse(val);
                                    break;
                                case "IndicatorScalingUnit":
                                    if (val.Length <= 0) val = "1";
                                    // double.Parse uses the current culture, as does ToString in
                                    // Write. A written value reads back the same only when the
                                    // decimal separator is the same at both times.
                                    IndicatorScalingUnit = double.Parse(val);
                                    break;
                                case "IndicatorAlarmValue":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorAlarmValue = double.Parse(val);
                                    break;
                                case "IndicatorEnable":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorEnable = (val == "1");
                                    break;
                                case "IndicatorNotify":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorNotify = (val == "1");
                                    break;
                                case "IndicatorBeep":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorBeep = (val == "1");
                                    break;
                                case "IndicatorPlayWave":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorPlayWave = (val == "1");
                                    break;
                                case "IndicatorWaveFilename":
                                    IndicatorWaveFilename = val;
                                    break;
                                case "CompoundUseImage":
                                    //if empty set to off
                                    if (val.Length <= 0) val = "0";
                                    CompoundUseImage = (val == "1");
                                    break;
                                case "CompoundIndicators":
                                    CompoundIndicators = val;
                                    break;
                                case "IndicatorCompoundBGColors":
                                    IndicatorCompoundBGColors = val;
                                    break;
                                case "CompoundIndicatorBgImgs":
                                    CompoundIndicatorBgImgs = val;
                                    break;
                                case "CompoundIndicatorValueColors":
                                    CompoundIndicatorValueColors = val;
                                    break;
                                case "CompoundIndicatorValueImgs":
                                    CompoundIndicatorValueImgs = val;
                                    break;
                                case "CompoundIndicatorBarWidth":
                                    if (val.Length <= 0) val = "40";
                                    CompoundIndicatorBarWidth = long.Parse(val);
                                    break;
                                case "CompoundIndicatorBarHeight":
                                    if (val.Length <= 0) val = "200";
                                    CompoundIndicatorBarHeight = long.Parse(val);
                                    break;
                                case "CompoundIndicatorBarSpacer":
                                    if (val.Length <= 0) val = "0";
                                    CompoundIndicatorBarSpacer = long.Parse(val);
                                    break;
                                case "CompoundIndicatorGridOn":
                                    if (val.Length <= 0) val = "1";
                                    CompoundIndicatorGridOn = (val == "1");
                                    break;
                                case "CompoundIndicatorPieSliceSpacerOn":
                                    if (val.Length <= 0) val = "0";
                                    CompoundIndicatorPieSliceSpacerOn = (val == "1");
                                    break;
                                case "CompoundIndicatorPieShowValueInLegend":
                                    if (val.Length <= 0) val = "1";
                                    CompoundIndicatorPieShowValueInLegend = (val == "1");
                                    break;
                                case "CompoundControlWidth":
                                    if (val.Length <= 0) val = "300";
                                    CompoundControlWidth = long.Parse(val);
                                    break;
                                case "CompoundControlHeight":
                                    if (val.Length <= 0) val = "10";
                                    CompoundControlHeight = long.Parse(val);
                                    break;
                                case "CompoundControlSpacer":
                                    if (val.Length <= 0) val = "0";
                                    CompoundControlSpacer = long.Parse(val);
                                    break;
                                case "IndicatorFixTotal":
                                    if (val.Length <= 0) val = "0";
                                    // Besides the total, this case fixes the min and max read so
                                    // far. With Min=50 and Max=20 earlier in the section, they
                                    // swap to 20 and 50. Min or Max lines that come after this key
                                    // are not adjusted.
                                    IndicatorFixTotal = double.Parse(val);

                                    // Equal bounds are widened: 5 and 5 become 5 and 15, so the
                                    // range never has zero width.
                                    if (IndicatorMinValue == IndicatorMaxValue)
                                        IndicatorMaxValue = IndicatorMinValue + 10;
                                    if (IndicatorMinValue > IndicatorMaxValue)
                                    {
                                        double tmpVal = IndicatorMinValue;
                                        IndicatorMinValue = IndicatorMaxValue;
                                        IndicatorMaxValue = tmpVal;
                                    }
                                    break;
                                case "IndicatorMinValue":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorMinValue = double.Parse(val);
                                    break;
                                case "IndicatorMaxValue":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorMaxValue = double.Parse(val);
                                    break;
                                case "IndicatorTicDelta":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorTicDelta = double.Parse(val);
                                    break;
                                case "IndicatorColorBackground":
                                    // Only BarChart (7), PieChart (8) and ListControl (9) keep a
                                    // stored background. If no type line came earlier, the type is
                                    // still 0 and this color line is skipped.
                                    if (IndicatorDisplayType < (int)IndicatorType.BarChart)
                                        break;
                                    if (val.Length <= 0)
                                    {
                                        val = "#ffdcc8";
                                        this.IndicatorColorBackground = ColorTranslator.FromHtml(val).Name;
                                    }
                                    else
                                    {
                                        // The value is a Win32 color written in hex, with red in
                                        // the low byte. For example, "0000ff" parses to 255, which
                                        // FromWin32 turns into a color with red 255. ToHtml then
                                        // gives the HTML text that is stored.
                                        int nCol = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                        this.IndicatorColorBackground = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nCol));
                                    }
                                    break;
                                case "IndicatorLegendPosition":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorLegendPosition = short.Parse(val);
                                    break;
                                case "IndicatorTitleFontSize":
                                    if (val.Length <= 0) val = "12";
                                    IndicatorTitleFontSize = short.Parse(val);
                                    break;
                                case "IndicatorTitleFontBold":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorTitleFontBold = (val == "1");
                                    break;
                                case "IndicatorLegendFontSize":
                                    if (val.Length <= 0) val = "10";
                                    IndicatorLegendFontSize = short.Parse(val);
                                    break;
                                case "ChartFloatStyle":
                                    if (val.Length <= 0) val = "0";
                                    ChartFloatStyle = short.Parse(val);
                                    break;
                                case "IndicatorColorTitle":
                                    if (val.Length <= 0)
                                    {
                                        IndicatorColorTitle = ColorTranslator.FromHtml("#000000").Name;
                                    }
                                    else
                                    {
                                        int nCol = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                        this.IndicatorColorTitle = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nCol));
                                    }
                                    break;
                                case "IndicatorColorText":
                                    if (val.Length <= 0) val = "0";
                                    // NumberStyles.HexNumber accepts bare hex digits only, so a
                                    // value with a "0x" prefix or a '#' throws FormatException.
                                    int nColText = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                    IndicatorColorText = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColText));
                                    break;
                                case "IndicatorColorNeedle":
                                    if (val.Length <= 0) val = "400000";        //decimal value is 4194304
                                    int nColNeedle = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                    IndicatorColorNeedle = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColNeedle));
                                    break;
                                case "IndicatorColorBand":
                                    if (val.Length <= 0) val = "0000ff";
                                    int nColBand = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                    IndicatorColorBand = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColBand));
                                    break;
                                case "IndicatorBKImageFilename":
                                    IndicatorBKImageFilename = val;
                                    break;
                                case "Owner":
                                    Owner = val;
                                    break;
                                case "ReadAccess":
                                    ReadAccess = val;
                                    break;
                                case "IndicatorTicDeltaMinor":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorTicDeltaMinor = double.Parse(val);
                                    break;
                                case "CompoundIndicator3D":
                                    if (val.Length <= 0) val = "0";
                                    CompoundIndicator3D = (val == "1");
                                    break;
                                case "CompoundIndicatorBarHorizontal":
                                    if (val.Length <= 0) val = "0";
                                    CompoundIndicatorBarHorizontal = (val == "1");
                                    break;
                                case "CompoundIndicatorDisplayLegend":
                                    if (val.Length <= 0) val = "1";
                                    CompoundIndicatorDisplayLegend = (val == "1");
                                    break;
                                case "IndicatorNumberOfRows":
                                    if (val.Length <= 0) val = "10";
                                    // Parsed as a short and widened to the int field.
                                    IndicatorNumberOfRows = short.Parse(val);
                                    break;
                                case "IndicatorFields":
                                    IndicatorFields = val;
                                    break;
                                case "IndicatorSortBy":
                                    IndicatorSortBy = val;
                                    break;
                                case "IndicatorSortOrder":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorSortOrder = short.Parse(val);
                                    break;
                                case "IndicatorDisplayBorder":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorDisplayBorder = (val == "1");
                                    break;
                                case "IndicatorColorBorder":
                                    if (val.Length <= 0) val = "0";
                                    int nColBorder = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                    this.IndicatorColorBorder = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColBorder));
                                    break;
                                case "IndicatorColorTextRow":
                                    if (val.Length <= 0) val = "0";
                                    int nColTextRow = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                    this.IndicatorColorTextRow = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColTextRow));
                                    break;
                                case "IndicatorTextRowFontSize":
                                    if (val.Length <= 0)
                                        IndicatorTextRowFontSize = TEXTSIZE[2]; // 16 px size
                                    else
                                        IndicatorTextRowFontSize = short.Parse(val);
                                    break;
                                case "IndicatorTextRowFontBold":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorTextRowFontBold = (val == "1");
                                    break;
                                case "IndicatorColorRowBackground":
                                    if (val.Length <= 0)
                                    {
                                        val = "#C0C0C0";
                                        this.IndicatorColorRowBackground = ColorTranslator.FromHtml(val).Name;
                                    }
                                    else
                                    {
                                        int nColRowBK = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                        this.IndicatorColorRowBackground = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColRowBK));
                                    }
                                    break;
                                case "IndicatorApplyBKColorALTRows":
                                    if (val.Length <= 0) val = "1";
                                    IndicatorApplyBKColorALTRows = (val == "1");
                                    break;
                                case "IndicatorColorTextColumnHeader":
                                    if (val.Length <= 0) val = "0";
                                    int nColTextColHdr = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                    this.IndicatorColorTextColumnHeader = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColTextColHdr));
                                    break;
                                case "IndicatorTextColumnHeaderFontSize":
                                    if (val.Length <= 0)
                                        IndicatorTextColumnHeaderFontSize = TEXTSIZE[2]; // 16 px size
                                    else
                                        IndicatorTextColumnHeaderFontSize = short.Parse(val);
                                    break;
                                case "IndicatorTextColumnHeaderFontBold":
                                    if (val.Length <= 0) val = "0";
                                    IndicatorTextColumnHeaderFontBold = (val == "1");
                                    break;
                                case "IndicatorColorColumnHeaderBackground":
                                    if (val.Length <= 0)
                                    {
                                        val = "#0000FF";
                                        this.IndicatorColorColumnHeaderBackground = ColorTranslator.FromHtml(val).Name;
                                    }
                                    else
                                    {
                                        int nColColHdrBK = int.Parse(val, System.Globalization.NumberStyles.HexNumber);
                                        this.IndicatorColorColumnHeaderBackground = ColorTranslator.ToHtml(ColorTranslator.FromWin32(nColColHdrBK));
                                    }
                                    break;
                                case "IndicatorColumnWidth":
                                    IndicatorColumnWidth = val;
                                    break;
                                case "IndicatorColumnAlignment":
                                    IndicatorColumnAlignment = val;
                                    break;
                                // Unknown keys are ignored. The continue moves straight on to the
                                // next line.
                                default:
                                    continue;
                            }
                        }
                    }
                }
            }

            // Gauges and numeric indicators always use a white background
            if (IndicatorDisplayType != (int)KeyIndicatorProperties.IndicatorType.BarChart &&
                IndicatorDisplayType != (int)KeyIndicatorProperties.IndicatorType.PieChart &&
                IndicatorDisplayType != (int)KeyIndicatorProperties.IndicatorType.ListControl)
            {
                // FromHtml accepts the "0x" prefix as a hex number, giving an opaque white whose
                // HTML form is stored.
                IndicatorColorBackground = ColorTranslator.ToHtml(ColorTranslator.FromHtml("0xFFFFFFFF"));
            }
        }		// Read()


        //Write to ini file
        public void Write(ref string KINFile)
        {
            // Appends to the caller's string through ref, so several indicators can be written
            // into one text one after another. The header and every key use the exact names the
            // string Read matches.
            KINFile += "[" + IndicatorID + "]\r\n" +
            "IndicatorDisplayType=" + IndicatorDisplayType.ToString() + "\r\n";

            // Each bool is written as "1" or "0", the only forms Read tells apart.
            string szIndicatorVisible = IndicatorVisible ? "1" : "0";
            KINFile += "IndicatorVisible=" + szIndicatorVisible + "\r\n";

            string szIndicatorEnableScale = IndicatorEnableScale ? "1" : "0";
            KINFile += "IndicatorEnableScale=" + szIndicatorEnableScale + "\r\n";

            // Title "A=B" first becomes "A[MXEQ]B". Bracket encoding then gives
            // "A_Max_DB_L_S_B_MXEQ_Max_DB_R_S_B_B". Read restores the brackets, giving "A[MXEQ]B",
            // and then "A=B". Changing the order on only one side breaks this round trip. Only CR
            // LF pairs are encoded, so a lone CR or LF stays in the text.
            KINFile += "IndicatorOrder=" + IndicatorOrder.ToString() + "\r\n" +
            "IndicatorTitle=" + IndicatorTitle.Replace("=", szEqual).Replace("\r\n", szNewLine).Replace("[", squareLeftBracket).Replace("]", squareRightBracket) + "\r\n" +
            "IndicatorDescription=" + IndicatorDescription.Replace("=", szEqual).Replace("\r\n", szNewLine) + "\r\n" +
            "IndicatorWidth=" + IndicatorWidth.ToString() + "\r\n" +
            "IndicatorHeight=" + IndicatorHeight.ToString() + "\r\n";

            string szIndicatorShowCurrency = IndicatorShowCurrency ? "1" : "0";
            KINFile += "IndicatorShowCurrency=" + szIndicatorShowCurrency + "\r\n";

            // The key uses the same spelling as Read's case label. Numbers are written with
            // current-culture ToString.
            KINFile += "IndicatorNuberOfDecimals=" + IndicatorNumberOfDecimals.ToString() + "\r\n" +
            "IndicatorTextSize=" + IndicatorTextSize.ToString() + "\r\n" +
            "IndicatorScalingUnit=" + IndicatorScalingUnit.ToString() + "\r\n" +
            "IndicatorAlarmValue=" + IndicatorAlarmValue.ToString() + "\r\n";

            string szIndicatorEnable = IndicatorEnable ? "1" : "0";
            KINFile += "IndicatorEnable=" + szIndicatorEnable + "\r\n";

            string szIndicatorNotify = IndicatorNotify ? "1" : "0";
            KINFile += "IndicatorNotify=" + szIndicatorNotify + "\r\n";

            string szIndicatorBeep = IndicatorBeep ? "1" : "0";
            KINFile += "IndicatorBeep=" + szIndicatorBeep + "\r\n";

            string szIndicatorPlayWave = IndicatorPlayWave ? "1" : "0";
            KINFile += "IndicatorPlayWave=" + szIndicatorPlayWave + "\r\n";

            // String fields are written as held. A null field becomes an empty value after '=',
            // which the string Read skips, so the field keeps its prior value on read.
            KINFile += "IndicatorWaveFilename=" + IndicatorWaveFilename + "\r\n";

            string szCompoundUseImage = CompoundUseImage ? "1" : "0";
            KINFile += "CompoundUseImage=" + szCompoundUseImage + "\r\n";

            KINFile += "CompoundIndicators=" + CompoundIndicators + "\r\n" +
            "IndicatorCompoundBGColors=" + IndicatorCompoundBGColors + "\r\n" +
            "CompoundIndicatorBgImgs=" + CompoundIndicatorBgImgs + "\r\n" +
            "CompoundIndicatorValueColors=" + CompoundIndicatorValueColors + "\r\n" +
            "CompoundIndicatorValueImgs=" + CompoundIndicatorValueImgs + "\r\n" +

            "CompoundIndicatorBarWidth=" + CompoundIndicatorBarWidth.ToString() + "\r\n" +
            "CompoundIndicatorBarHeight=" + CompoundIndicatorBarHeight.ToString() + "\r\n" +
            "CompoundIndicatorBarSpacer=" + CompoundIndicatorBarSpacer.ToString() + "\r\n";

            string szCompoundIndicatorGridOn = CompoundIndicatorGridOn ? "1" : "0";
            KINFile += "CompoundIndicatorGridOn=" + szCompoundIndicatorGridOn + "\r\n";

            string szCompoundIndicatorPieSliceSpacerOn = CompoundIndicatorPieSliceSpacerOn ? "1" : "0";
            KINFile += "CompoundIndicatorPieSliceSpacerOn=" + szCompoundIndicatorPieSliceSpacerOn + "\r\n";

            string szCompoundIndicatorPieShowValueInLegend = CompoundIndicatorPieShowValueInLegend ? "1" : "0";
            KINFile += "CompoundIndicatorPieShowValueInLegend=" + szCompoundIndicatorPieShowValueInLegend + "\r\n";

            // Each color is converted from HTML text to a Color, then to a Win32 int, then to
            // uppercase hex without leading zeros. For example, "#FF0000" becomes 255 and is
            // written as "FF". Read parses "FF" back to 255, so the color survives the round trip.
            KINFile += "CompoundControlWidth=" + CompoundControlWidth.ToString() + "\r\n" +
            "CompoundControlHeight=" + CompoundControlHeight.ToString() + "\r\n" +
            "CompoundControlSpacer=" + CompoundControlSpacer.ToString() + "\r\n" +
            "IndicatorFixTotal=" + IndicatorFixTotal.ToString() + "\r\n" +
            "IndicatorMinValue=" + IndicatorMinValue.ToString() + "\r\n" +
            "IndicatorMaxValue=" + IndicatorMaxValue.ToString() + "\r\n" +
            "IndicatorTicDelta=" + IndicatorTicDelta.ToString() + "\r\n" +
            "IndicatorColorBackground=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorBackground)).ToString("X") + "\r\n" +
            "IndicatorLegendPosition=" + IndicatorLegendPosition.ToString() + "\r\n" +
            "IndicatorTitleFontSize=" + IndicatorTitleFontSize.ToString() + "\r\n";

            string szIndicatorTitleFontBold = IndicatorTitleFontBold ? "1" : "0";
            KINFile += "IndicatorTitleFontBold=" + szIndicatorTitleFontBold + "\r\n";

            KINFile += "IndicatorLegendFontSize=" + IndicatorLegendFontSize.ToString() + "\r\n";
            KINFile += "ChartFloatStyle=" + ChartFloatStyle.ToString() + "\r\n";

            // The title, text, needle and band colors go through the same conversion as the
            // background.
            KINFile += "IndicatorColorTitle=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorTitle)).ToString("X") + "\r\n" +
            "IndicatorColorText=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorText)).ToString("X") + "\r\n" +
            "IndicatorColorNeedle=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorNeedle)).ToString("X") + "\r\n" +
            "IndicatorColorBand=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorBand)).ToString("X") + "\r\n" +
            "IndicatorBKImageFilename=" + IndicatorBKImageFilename + "\r\n" +
            "Owner=" + Owner + "\r\n" +
            "ReadAccess=" + ReadAccess + "\r\n" +
            "IndicatorTicDeltaMinor=" + IndicatorTicDeltaMinor.ToString() + "\r\n";

            string szCompoundIndicator3D = CompoundIndicator3D ? "1" : "0";
            KINFile += "CompoundIndicator3D=" + szCompoundIndicator3D + "\r\n";

            string szCompoundIndicatorBarHorizontal = CompoundIndicatorBarHorizontal ? "1" : "0";
            KINFile += "CompoundIndicatorBarHorizontal=" + szCompoundIndicatorBarHorizontal + "\r\n";

            string szCompoundIndicatorDisplayLegend = CompoundIndicatorDisplayLegend ? "1" : "0";
            KINFile += "CompoundIndicatorDisplayLegend=" + szCompoundIndicatorDisplayLegend + "\r\n";

            // List-control fields. The field list and sort column are written verbatim.
            KINFile += "IndicatorNumberOfRows=" + IndicatorNumberOfRows.ToString() + "\r\n" +
            "IndicatorFields=" + IndicatorFields + "\r\n" +
            "IndicatorSortBy=" + IndicatorSortBy + "\r\n" +
            "IndicatorSortOrder=" + IndicatorSortOrder.ToString() + "\r\n";

            string szIndicatorDisplayBorder = IndicatorDisplayBorder ? "1" : "0";
            // Border and row colors use the same Win32 hex conversion as the other colors.
            KINFile += "IndicatorDisplayBorder=" + szIndicatorDisplayBorder + "\r\n" +

            "IndicatorColorBorder=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorBorder)).ToString("X") + "\r\n" +
            "IndicatorColorTextRow=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorTextRow)).ToString("X") + "\r\n" +
            "IndicatorTextRowFontSize=" + IndicatorTextRowFontSize.ToString() + "\r\n";

            string szIndicatorTextRowFontBold = IndicatorTextRowFontBold ? "1" : "0";
            KINFile += "IndicatorTextRowFontBold=" + szIndicatorTextRowFontBold + "\r\n" +

            "IndicatorColorRowBackground=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorRowBackground)).ToString("X") + "\r\n";

            string szIndicatorApplyBKColorALTRows = IndicatorApplyBKColorALTRows ? "1" : "0";
            KINFile += "IndicatorApplyBKColorALTRows=" + szIndicatorApplyBKColorALTRows + "\r\n";

            // The column header text color is converted the same way. Its font size is written as
            // a number.
            KINFile += "IndicatorColorTextColumnHeader=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorTextColumnHeader)).ToString("X") + "\r\n" +
            "IndicatorTextColumnHeaderFontSize=" + IndicatorTextColumnHeaderFontSize.ToString() + "\r\n";

            string szIndicatorTextColumnHeaderFontBold = IndicatorTextColumnHeaderFontBold ? "1" : "0";
            KINFile += "IndicatorTextColumnHeaderFontBold=" + szIndicatorTextColumnHeaderFontBold + "\r\n" +

            "IndicatorColorColumnHeaderBackground=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorColumnHeaderBackground)).ToString("X") + "\r\n";

            // Column widths and alignments are written verbatim. A raw '=' inside them would make
            // the line unreadable to the string Read.
            KINFile += "IndicatorColumnWidth=" + IndicatorColumnWidth + "\r\n";
            KINFile += "IndicatorColumnAlignment=" + IndicatorColumnAlignment + "\r\n";

        }		//Write()

        /// XML Indicator
        //Read from xmlElem
        public void Read(XmlElement xmlElem)
        {
            // Every field is assigned below, so nothing from earlier state survives. GetAttribute
            // returns an empty string when the attribute is missing.
            IndicatorID = xmlElem.GetAttribute("IndicatorID");
            // The type of the last argument ((short), L suffix, D suffix, bool or string) decides
            // which ReadPropertyElement overload is called. Keep the casts when editing.
            IndicatorDisplayType = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorDisplayType", (short)1);
            IndicatorVisible = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorVisible", false);
            IndicatorEnableScale = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorEnableScale", true);
            IndicatorOrder = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorOrder", 0);
            // Same decoding order as the ini reader: bracket tokens first, then szEqual and
            // szNewLine.
            IndicatorTitle = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTitle").
                Replace(squareLeftBracket, "[").Replace(squareRightBracket, "]").Replace(this.szEqual, "=").Replace(this.szNewLine, "\r\n");
            IndicatorDescription = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorDescription").
                Replace(this.szEqual, "=").Replace(this.szNewLine, "\r\n");
            IndicatorWidth = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorWidth", 150);
            IndicatorHeight = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorHeight", 100);
            IndicatorShowCurrency = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorShowCurrency", false);
            // This reads the XML element name "IndicatorNumberOfDecimals", not the ini key
            // spelling.
            IndicatorNumberOfDecimals = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorNumberOfDecimals", (short)2);
            // TEXTSIZE[2] is 16, matching the ini reader's fallback.
            IndicatorTextSize = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTextSize", TEXTSIZE[2]);
            IndicatorScalingUnit = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorScalingUnit", 1D);
            IndicatorAlarmValue = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorAlarmValue", 1D);
            IndicatorEnable = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorEnable", false);
            IndicatorNotify = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorNotify", false);
            IndicatorBeep = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorBeep", false);
            IndicatorPlayWave = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorPlayWave", false);
            IndicatorWaveFilename = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorWaveFilename");
            CompoundUseImage = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundUseImage", false);
            CompoundIndicators = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicators");
            IndicatorCompoundBGColors = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorCompoundBGColors");
            CompoundIndicatorBgImgs = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorBgImgs");
            CompoundIndicatorValueColors = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorValueColors");
            CompoundIndicatorValueImgs = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorValueImgs");
            CompoundIndicatorBarWidth = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorBarWidth", 40L);
            CompoundIndicatorBarHeight = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorBarHeight", 200L);
            CompoundIndicatorBarSpacer = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorBarSpacer", 0L);
            CompoundIndicatorGridOn = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorGridOn", true);
            CompoundIndicatorPieSliceSpacerOn = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorPieSliceSpacerOn", false);
            CompoundIndicatorPieShowValueInLegend = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorPieShowValueInLegend", true);
            CompoundControlWidth = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundControlWidth", 300L);
            CompoundControlHeight = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundControlHeight", 10L);
            CompoundControlSpacer = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundControlSpacer", 0);
            IndicatorFixTotal = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorFixTotal", 0);
            IndicatorMinValue = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorMinValue", 0);
            IndicatorMaxValue = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorMaxValue", 0);
            IndicatorTicDelta = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTicDelta", 0);
            // The fallback is passed as a Win32 color int. Convert.ToInt32("FFDCC8", 16) gives
            // 16768200, the same number the ini reader's hex parse would produce from that text.
            IndicatorColorBackground = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorBackground", Convert.ToInt32("FFDCC8", 16));
            IndicatorLegendPosition = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorLegendPosition", (short)0);
            IndicatorTitleFontSize = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTitleFontSize", (short)12);
            IndicatorTitleFontBold = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTitleFontBold", false);
            IndicatorLegendFontSize = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorLegendFontSize", (short)10);
            ChartFloatStyle = DashboardProperties.ReadPropertyElement(xmlElem, "ChartFloatStyle", (short)0);
            IndicatorColorTitle = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorTitle", Convert.ToInt32("000000", 16));
            IndicatorColorText = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorText", 0);
            IndicatorColorNeedle = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorNeedle", 400000);
            // Convert.ToInt32("0000FF", 16) is 255, which is red in the low byte of a Win32 color.
            IndicatorColorBand = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorBand", Convert.ToInt32("0000FF", 16));
            IndicatorBKImageFilename = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorBKImageFilename");
            Owner = DashboardProperties.ReadPropertyElement(xmlElem, "Owner");
            ReadAccess = DashboardProperties.ReadPropertyElement(xmlElem, "ReadAccess");
            IndicatorTicDeltaMinor = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTicDeltaMinor", 0);
            CompoundIndicator3D = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicator3D", false);
            CompoundIndicatorBarHorizontal = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorBarHorizontal", false);
            CompoundIndicatorDisplayLegend = DashboardProperties.ReadPropertyElement(xmlElem, "CompoundIndicatorDisplayLegend", true);
            IndicatorNumberOfRows = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorNumberOfRows", (short)10);
            IndicatorFields = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorFields");
            IndicatorSortBy = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorSortBy");
            IndicatorSortOrder = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorSortOrder", (short)0);
            IndicatorDisplayBorder = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorDisplayBorder", false);
            IndicatorColorBorder = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorBorder", 0);
            IndicatorColorTextRow = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorTextRow", 0);
            IndicatorTextRowFontSize = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTextRowFontSize", TEXTSIZE[2]);
            IndicatorTextRowFontBold = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTextRowFontBold", false);
            IndicatorColorRowBackground = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorRowBackground", 12632256);
            IndicatorApplyBKColorALTRows = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorApplyBKColorALTRows", true);
            IndicatorColorTextColumnHeader = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorTextColumnHeader", 0);
            IndicatorTextColumnHeaderFontSize = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTextColumnHeaderFontSize", TEXTSIZE[2]);
            IndicatorTextColumnHeaderFontBold = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorTextColumnHeaderFontBold", false);
            IndicatorColorColumnHeaderBackground = DashboardProperties.ReadColorPropertyElement(xmlElem, "IndicatorColorColumnHeaderBackground", Convert.ToInt32("0000FF", 16));
            IndicatorColumnWidth = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorColumnWidth");
            IndicatorColumnAlignment = DashboardProperties.ReadPropertyElement(xmlElem, "IndicatorColumnAlignment");

            // Runs after all elements are read, so unlike the ini reader the order of elements
            // does not matter. Missing Min and Max both read as 0, giving a range of 0 to 10. Min
            // 50 with max 20 swaps to 20 and 50.
            if (IndicatorMinValue == IndicatorMaxValue)
                IndicatorMaxValue = IndicatorMinValue + 10;
            if (IndicatorMinValue > IndicatorMaxValue)
            {
                double tmpVal = IndicatorMinValue;
                IndicatorMinValue = IndicatorMaxValue;
                IndicatorMaxValue = tmpVal;
            }
        }		// Read()


        //Write to xmlElem
        public void Write(XmlElement xmlElem)
        {
            // Writes the same names that Read(XmlElement) looks up. The ID goes in as an
            // attribute, and each other field becomes a child element.
            xmlElem.SetAttribute("IndicatorID", IndicatorID);

            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorDisplayType", IndicatorDisplayType.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorVisible", (IndicatorVisible) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorEnableScale", (IndicatorEnableScale) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorOrder", IndicatorOrder.ToString());
            // Uses the same encoding and order as the ini writer, so a title decodes the same way
            // from either form.
            DashboardProperties.
                WritePropertyElement(xmlElem, "IndicatorTitle", IndicatorTitle.Replace("=", szEqual).Replace("\r\n", szNewLine).Replace("[", squareLeftBracket).Replace("]", squareRightBracket));
            DashboardProperties.
                WritePropertyElement(xmlElem, "IndicatorDescription", IndicatorDescription.Replace("=", szEqual).Replace("\r\n", szNewLine));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorWidth", IndicatorWidth.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorHeight", IndicatorHeight.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorShowCurrency", (IndicatorShowCurrency) ? "1" : "0");
            // The element name here is "IndicatorNumberOfDecimals", unlike the ini key.
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorNumberOfDecimals", IndicatorNumberOfDecimals.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTextSize", IndicatorTextSize.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorScalingUnit", IndicatorScalingUnit.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorAlarmValue", IndicatorAlarmValue.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorEnable", (IndicatorEnable) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorNotify", (IndicatorNotify) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorBeep", (IndicatorBeep) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorPlayWave", (IndicatorPlayWave) ? "1" : "0");
            // Text fields are passed as held, without any encoding.
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorWaveFilename", IndicatorWaveFilename);
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundUseImage", (CompoundUseImage) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicators", CompoundIndicators);
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorCompoundBGColors", IndicatorCompoundBGColors);
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorBgImgs", CompoundIndicatorBgImgs);
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorValueColors", CompoundIndicatorValueColors);
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorValueImgs", CompoundIndicatorValueImgs);
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorBarWidth", CompoundIndicatorBarWidth.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorBarHeight", CompoundIndicatorBarHeight.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorBarSpacer", CompoundIndicatorBarSpacer.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorGridOn", (CompoundIndicatorGridOn) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorPieSliceSpacerOn", (CompoundIndicatorPieSliceSpacerOn) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorPieShowValueInLegend", (CompoundIndicatorPieShowValueInLegend) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundControlWidth", CompoundControlWidth.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundControlHeight", CompoundControlHeight.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundControlSpacer", CompoundControlSpacer.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorFixTotal", IndicatorFixTotal.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorMinValue", IndicatorMinValue.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorMaxValue", IndicatorMaxValue.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTicDelta", IndicatorTicDelta.ToString());
            // Colors are stored as Win32 hex text such as "FF", produced the same way as in the
            // ini writer.
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorBackground", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorBackground)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorLegendPosition", IndicatorLegendPosition.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTitleFontSize", IndicatorTitleFontSize.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTitleFontBold", (IndicatorTitleFontBold) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorLegendFontSize", IndicatorLegendFontSize.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "ChartFloatStyle", ChartFloatStyle.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorTitle", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorTitle)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorText", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorText)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorNeedle", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorNeedle)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorBand", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorBand)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorBKImageFilename", IndicatorBKImageFilename);
            DashboardProperties.WritePropertyElement(xmlElem, "Owner", Owner);
            DashboardProperties.WritePropertyElement(xmlElem, "ReadAccess", ReadAccess);
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTicDeltaMinor", IndicatorTicDeltaMinor.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicator3D", (CompoundIndicator3D) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorBarHorizontal", (CompoundIndicatorBarHorizontal) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "CompoundIndicatorDisplayLegend", (CompoundIndicatorDisplayLegend) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorNumberOfRows", IndicatorNumberOfRows.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorFields", IndicatorFields);
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorSortBy", IndicatorSortBy);
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorSortOrder", IndicatorSortOrder.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorDisplayBorder", (IndicatorDisplayBorder) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorBorder", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorBorder)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorTextRow", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorTextRow)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTextRowFontSize", IndicatorTextRowFontSize.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTextRowFontBold", (IndicatorTextRowFontBold) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorRowBackground", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorRowBackground)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorApplyBKColorALTRows", (IndicatorApplyBKColorALTRows) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorTextColumnHeader", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorTextColumnHeader)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTextColumnHeaderFontSize", IndicatorTextColumnHeaderFontSize.ToString());
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorTextColumnHeaderFontBold", (IndicatorTextColumnHeaderFontBold) ? "1" : "0");
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColorColumnHeaderBackground", ColorTranslator.ToWin32(ColorTranslator.FromHtml(IndicatorColorColumnHeaderBackground)).ToString("X"));
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColumnWidth", IndicatorColumnWidth);
            DashboardProperties.WritePropertyElement(xmlElem, "IndicatorColumnAlignment", IndicatorColumnAlignment);
        }		// Write()
    }		// KeyIndicatorProperties class
}
