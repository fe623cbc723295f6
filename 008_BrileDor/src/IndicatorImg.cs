/*
 * Renders one dashboard indicator (angular or linear gauge, numeric or text readout, thermometer,
 * colour bar, bar or pie chart, or data table) into a framed PNG and, for the charts, an HTML
 * image map of clickable areas. Settings arrive as name=value lines through LoadIniProperties, and
 * lookup tables of names, descriptions and click-through links arrive through the SetIndicator*
 * setters. Values come through the SetValue overloads: the string overload re-renders when the
 * number changes, and GetImgBytesStream renders on demand. RenderImg loads the frame bitmaps,
 * dispatches on the indicator type to a renderer, and encodes the result as PNG. Each renderer
 * draws a temporary canvas and hands it to DrawFramedImage, which wraps it in frame pieces and
 * stores the result in m_bitmapCanvas. The PNG bytes stay cached in m_pngImage until Clear, while
 * ClearBitmaps frees the GDI+ bitmaps after a render so the next render reloads them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Collections.Generic;
using Valraria.Data;
using System.Web.UI.DataVisualization.Charting;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Data;

namespace BrileDor
{
	/// <summary>
	/// Holds every setting, value and cached bitmap for one indicator. Most fields are filled by
	/// LoadIniProperties and read by the renderers, so a field changed later only shows up at the
	/// next RenderImg.
	/// </summary>
	[Serializable]
	public class IndicatorImg
	{
		/// <summary>
		/// Numeric codes read from the IndicatorDisplayType setting and cast back by
		/// GetIndicatorType and RenderImg. LoadIniProperties also compares them with &gt;=, so the
		/// background colour setting is only taken for the bar chart, pie chart and list types (7
		/// and above).
		/// </summary>
		public enum IndicatorType
		{
			TypeAgauage = 1,
			TypeLgauage = 2,
			TypeNumGauage = 3,
			TypeTextIndicator = 4,
			TypeThermometer = 5,
			TypeColorBar = 6,
			TypeJSBarChart = 7,
			TypeJSPieChart = 8, 
			TypeListControl = 9
		}

		/// <summary>
		/// Only stored and returned by SetRuntimeID and GetRuntimeID; rendering never reads it.
		/// </summary>
		string m_sRuntimeUniqueID = null;
		/// <summary>
		/// Chooses the desktop or mobile click-through for GetClickMap, GetIndicatorAutoClickThru
		/// and the chart map builders. Every type other than the mobile one takes the desktop path.
		/// </summary>
		DashboardPageType m_eDashboardType = DashboardPageType.DSPType_WindowsClient;
		/// <summary>
		/// Scale end and tick step that SetStartEndAndGridIntervalValues falls back to when the
		/// value to show is zero or negative, for every type except the bar chart.
		/// </summary>
		const double DEFAULT_END_VALUE = 10;
		const double DEFAULT_TICK_INTERVAL = 1;
		/// <summary>
		/// Candidate text sizes. Index 2 (16) is the default taken when a text-size setting is
		/// missing.
		/// </summary>
		short[] TEXTSIZE = new short[] {24, 20, 16, 12, 8};

		/// <summary>
		/// Escape tokens that let a title or description carry line breaks, '=' and square brackets
		/// through the line-based settings text, which is split on '=' and uses brackets for the ID
		/// line. LoadIniProperties swaps them back for the real characters.
		/// </summary>
		string szNewLine = "[MXNL]";
		string szEqual = "[MXEQ]";
		string squareLeftBracket = "_Max_DB_L_S_B_";
		string squareRightBracket = "_Max_DB_R_S_B_";

		/// <summary>
		/// Bar-chart fallbacks used by SetStartEndAndGridIntervalValues when the largest bar value
		/// is zero or negative: end 50, major step 10, minor step 5.
		/// </summary>
		const double DEFAULT_CHART_END_VALUE = 50;
		const double DEFAULT_CHART_TICK_INTERVAL = 10;
		const double DEFAULT_CHART_TICK_INTERVAL_MINOR = 5;

		bool m_bDirty = false;
		/// <summary>
		/// Scale bounds and major tick step. The gauge, thermometer, colour bar and bar chart
		/// renderers overwrite m_fMaxValue (and the tick steps for the first four) from the current
		/// value before drawing. As a result, the loaded IndicatorMaxValue mainly matters to the
		/// min/max checks done when IndicatorFixTotal is read.
		/// </summary>
		double m_fMaxValue = DEFAULT_END_VALUE;
		double m_fMinValue = 0;
		double m_fTicDelta = DEFAULT_TICK_INTERVAL;
		/// <summary>
		/// Taken from a bracketed [ID] line in the settings. It keys the value and click-through
		/// tables and names the HTML map.
		/// </summary>
		string m_sIndicatorID = null;

		/// <summary>
		/// Optional resource name for the gauge face. Renderers lower-case it and strip the file
		/// extension before looking it up, and fall back to a built-in face when no resource
		/// matches.
		/// </summary>
		string m_sBackgroundImageFilename = "";

		/// <summary>
		/// PNG bytes of the last render. GetImgBytesStream renders only while this is null; Clear
		/// and the angular gauge renderer reset it.
		/// </summary>
		MemoryStream m_pngImage = null;
		/// <summary>
		/// Final framed bitmap written by DrawFramedImage. GetImgWidth and GetImgHeight read its
		/// size, rendering again when it has been freed.
		/// </summary>
		System.Drawing.Image m_bitmapCanvas = null;
		/// <summary>
		/// Frame pieces drawn around every render by DrawFramedImage. RenderImg loads the whole set
		/// from the resource table whenever m_bitmapFrameTopLeft is null. ClearBitmaps disposes and
		/// nulls all of them, so each render after a clear reloads the set.
		/// </summary>
		System.Drawing.Image m_bitmapFrameTopLeft = null;
		System.Drawing.Image m_bitmapFrameTopCenter = null;
		System.Drawing.Image m_bitmapFrameTopRight = null;
		System.Drawing.Image m_bitmapFrameMiddleLeft = null;
		System.Drawing.Image m_bitmapFrameMiddleRight = null;
		System.Drawing.Image m_bitmapFrameBottomLeft = null;
		System.Drawing.Image m_bitmapFrameBottomCenter = null;
		System.Drawing.Image m_bitmapFrameBottomRight = null;
		/// <summary>
		/// Extra corner piece, drawn only when the indicator is interactive and neither the
		/// dashboard nor the indicator is read-only or private.
		/// </summary>
		System.Drawing.Image m_bitmapFrameBottomRightResizable = null;
		/// <summary>
		/// Strip the title is written on. Its height also shifts every chart image-map coordinate
		/// down, because the chart sits below it in the framed image.
		/// </summary>
		System.Drawing.Image m_bitmapFrameHeader = null;

		/// <summary>
		/// Value text as last passed to SetValue(string). The numeric/text renderer shows it
		/// unchanged when it starts with the current culture's currency symbol.
		/// </summary>
		string m_sActualValue = "0";

		int m_nIndicatorDisplayOrder = 0;
		/// <summary>
		/// Holds an IndicatorType code. It stays 0 until the settings name a type, and RenderImg's
		/// switch has no case for 0.
		/// </summary>
		int m_nIndicatorType;
		bool m_bVisible;
		/// <summary>
		/// Read only by the colour bar renderer, which reserves room for the widest scale label
		/// only when this is set.
		/// </summary>
		bool m_bEnableScale;
		string m_sTitle = null;

		int m_nWidth;
		int m_nHeight;

		// For compound indicators
		long m_nBarWidth;
		/// <summary>
		/// Bar size and gap in pixels for the drawn bar chart. The bar width is also the width of
		/// each clickable area in its image map.
		/// </summary>
		long m_nBarHeight;
		long m_nBarPieSpacer;
		bool m_bBarGridOn;
		bool m_bShowValueInLegend;
		bool m_bPieSliceSpacerOn = false;


		/// <summary>
		/// Divisor applied to every value in SetValue(string); 0 means no scaling. The gauge
		/// renderers also append "(xN)" to the title when it is neither 0 nor 1.
		/// </summary>
		double m_fScalingUnit;
		/// <summary>
		/// With the alarm enabled, a value at or above m_fAlarmValue switches the gauge drawing to
		/// the alarm band colour. Renderers that draw a scale also mark the alarm position, but
		/// only when it lies between 0 and the scale maximum.
		/// </summary>
		double m_fAlarmValue = 0.0;
		bool m_bAlarmEnable = false;
		bool m_bAlarmNotify = false;
		bool m_bAlarmBeep = false;
		bool m_bAlarmPlayWave = false;
		string m_sAlarmPlayWaveFilename = null;
		string m_sDescription = null;
		string m_sClickThru = null;
		string m_sClickThruMobile = null;

		/// <summary>
		/// When set, bars, legend swatches and pie slices are painted with named resource images
		/// instead of flat colours.
		/// </summary>
		bool m_bUserBarImage = false;


		// For JS Group chart
		long m_nCompoundControlWidth;
		/// <summary>
		/// Semicolon-separated settings for grouped charts. LoadGroupChartProperties splits them
		/// into the parallel lists below, where entry i of each list belongs to member indicator i.
		/// </summary>
		long m_nCompoundControlHeight;
		long  m_nCompoundControlSpacer;
		string m_sCompoundIndicators;
		string m_sCompoundIndicatorBgColors;
		string m_sCompoundIndicatorValueColors;
		string m_sCompoundIndicatorBgImgs;
		string m_sCompoundIndicatorValueImgs;
		/// <summary>
		/// Member indicator keys of a grouped chart, in drawing order. The colour and image lists
		/// beside it are indexed by the same position and may be shorter; renderers then fall back
		/// to default colours or images.
		/// </summary>
		List<string> m_listGroupIndicators = new List<string>();
		List<string> m_listGroupIndicatorsBgColors = new List<string>();
		List<string> m_listGroupIndicatorsBgImgs = new List<string>();
		List<string> m_listGroupIndicatorsValueColors = new List<string>();
		List<string> m_listGroupIndicatorsValueImgs = new List<string>();

		// For list control 
		public bool NoDecimal = false;
		// All properties
		bool m_bShowCurrency = false;
		/// <summary>
		/// Decimal places for the plain text readout only; it is written into a cloned culture's
		/// number format at render time.
		/// </summary>
		short m_nDecimals = 0;
		short m_nTextSize;
		/// <summary>
		/// Gradient end colour for charts and the list control. The gauges use gradientColorDark
		/// instead.
		/// </summary>
		System.Drawing.Color m_colorBackground;
		System.Drawing.Color m_colorText;
		System.Drawing.Color m_colorTitleText; 
		System.Drawing.Color m_colorNeedle;    
		System.Drawing.Color m_colorAlarmBand;

		/// <summary>
		/// Compared with the DashboardLegendPositions codes to place legends and chart labels.
		/// </summary>
		short m_nLegendPosition = 0;
		short m_nLegendFontSize;
		short m_nTitleFontSize;
		short m_nTitleFontBold = 0;
		/// <summary>
		/// Any non-zero value makes IsStartAtNewRow report true.
		/// </summary>
		short m_nChartFloatStyle = 0;

		/// <summary>
		/// Parsed from IndicatorFixTotal; reading that setting also normalises the min/max pair.
		/// </summary>
		double m_fFixTotal = 0;

		/// <summary>
		/// Current value after division by the scaling unit; all renderers draw from this number.
		/// </summary>
		double m_fActualValue;

		/// <summary>
		/// Top colour of every gradient background. Gauges fade to gradientColorDark, while charts
		/// and the list control fade to m_colorBackground.
		/// </summary>
		System.Drawing.Color gradientColorLight = System.Drawing.ColorTranslator.FromHtml("#FFFFFF");
		System.Drawing.Color gradientColorDark = System.Drawing.ColorTranslator.FromHtml("#DCDCDC");
		/// <summary>
		/// Minor grid step. Only the bar chart axis reads it, and the scale helper rewrites it for
		/// gauges.
		/// </summary>
		double m_fTicDeltaMinor = 1;
		bool m_bCompoundIndicator3D = false;
		bool m_bCompoundIndicatorBarHorizontal = false;
		bool m_bCompoundIndicatorDisplayLegend = true;

		// For Text and List indicator
		int m_nIndicatorNumberOfRows = 0;
		/// <summary>
		/// Semicolon-separated field list for the text and list indicators. After loading, it is
		/// kept in step with the column width and alignment lists, entry by entry.
		/// </summary>
		string m_sIndicatorFields = null;
		string m_sIndicatorSortBy = null;
		int m_nIndicatorSortOrder = 0;
		bool m_bIndicatorDisplayBorder = false;
		System.Drawing.Color m_colorBorder;
		System.Drawing.Color m_colorRowText;
		short m_nIndicatorTextRowFontSize;
		bool m_bIndicatorTextRowFontBold = false;
		System.Drawing.Color m_colorRowBackground;
		bool m_bIndicatorApplyBKColorALTRows = false;
		System.Drawing.Color m_colorColumnHeaderText;
		short m_nIndicatorTextColumnHeaderFontSize;
		bool m_bIndicatorTextColumnHeaderFontBold = false;
		System.Drawing.Color m_colorColumnHeaderBackground;
		/// <summary>
		/// Parallel to m_sIndicatorFields: widths are percentages of the table width, and
		/// alignments are the codes "0", "5" and "1" read by DrawTableCell.
		/// </summary>
		string m_sIndicatorColumnWidth = null;
		string m_sIndicatorColumnAlignment = null;

		/// <summary>
		/// These flags can only be switched on through their setters. The private flags replace the
		/// drawing with a placeholder and stop click-through links from being copied in at render
		/// time.
		/// </summary>
		bool m_bReadOnlyIndicator = false;
		bool m_bPrivateIndicator = false;
		bool m_bPrivateMetric = false;

		/// <summary>
		/// Gate what GetClickMap returns for desktop and mobile pages respectively; the map itself
		/// is built regardless.
		/// </summary>
		bool m_bClickThruEnabled = true;
		bool m_bClickThruMobileEnabled = true;

		string m_sOwner = "";
		string m_sReadAccess = "";

		/// <summary>
		/// Lookup tables keyed by indicator ID. The setters store the caller's own table objects,
		/// so later edits by the caller are seen at the next render. Grouped charts look up each
		/// member key in them.
		/// </summary>
		SortedList<string, string> m_mapIndicatorValues;
		SortedList<string, string> m_mapIndicatorNames;
		SortedList<string, string> m_mapIndicatorDescriptions;
		SortedList<string, string> m_mapIndicatorClickThruMobiles;
		SortedList<string, string> m_mapIndicatorClickThrus;
		/// <summary>
		/// Row source for the list control. The first drawn row is the column names; each later row
		/// comes from one DataRow.
		/// </summary>
		DataTable m_mapListControlValueTable;
		bool m_bIsSearchMetric;
		/// <summary>
		/// Copied from the load call. Together with the read-only and private flags, they decide
		/// whether the resize corner is drawn.
		/// </summary>
		bool m_bInteractive = false;
		bool m_bReadOnlyDashboard;

		string m_sGroupBy = null;
		/// <summary>
		/// Passed to MxDouble.ToCurrencyString whenever a value is shown as currency.
		/// </summary>
		string m_sCorporateCurrencyPrefix;

		/// <summary>
		/// HTML &lt;map&gt; element built by the chart renderers; GetClickMap hands it out.
		/// </summary>
		string m_sClickMapHTML = "";

		/// <summary>
		/// Returns the stored map only when click-through is enabled for the current page type.
		/// Otherwise it returns an empty string, so a disabled page gets no clickable areas even
		/// though the map exists.
		/// </summary>
		public string GetClickMap()
		{
			bool bEnabled = false;
			switch (m_eDashboardType)
			{
				case DashboardPageType.DSPType_MobileDevice: 
					if (m_bClickThruMobileEnabled) 
						bEnabled = true;
					break;
				case DashboardPageType.DSPType_WindowsClient: 
				default:
					if (m_bClickThruEnabled) 
						bEnabled = true;
					break;
			}

			if (bEnabled)
				return m_sClickMapHTML;
			else
				return "";
		}

		public void SetClickThruEnabled(bool b)
		{
			m_bClickThruEnabled = b;
		}
		public void SetClickThruMobileEnabled(bool b)
		{
			m_bClickThruMobileEnabled = b;
		}
		/// <summary>
		/// Each setter keeps a reference to the caller's table rather than a copy.
		/// </summary>
		public void SetIndicatorNames(SortedList<string, string> list)
		{
			m_mapIndicatorNames = list;
		}
		public void SetIndicatorDescs(SortedList<string, string> list)
		{
			m_mapIndicatorDescriptions = list;
		}
		public void SetIndicatorClickThruMobiles(SortedList<string, string> list)
		{
			m_mapIndicatorClickThruMobiles = list;
		}
		public void SetIndicatorClickThrus(SortedList<string, string> list)
		{
			m_mapIndicatorClickThrus = list;
		}
		/// <summary>
		/// Drops the rendered canvas and the cached PNG, so the next GetImgBytesStream renders
		/// again. It also empties the click-through strings and map. Frame pieces are kept for
		/// reuse.
		/// </summary>
		public void Clear()
		{
			if (m_bitmapCanvas != null) {
				m_bitmapCanvas.Dispose();
				m_bitmapCanvas = null;
			}
			m_pngImage = null;

			m_sClickThruMobile = "";
			m_sClickThru = "";
			m_sClickMapHTML = "";
		}

		/// <summary>
		/// Disposes every GDI+ bitmap held between renders but leaves m_pngImage alone, so the
		/// encoded bytes survive while native memory is returned. Because m_bitmapFrameTopLeft
		/// becomes null, the next RenderImg reloads all frame pieces.
		/// </summary>
		public void ClearBitmaps()
		{
			if (m_bitmapCanvas != null) {
				m_bitmapCanvas.Dispose();
			}
			m_bitmapCanvas = null;

			if (m_bitmapFrameTopLeft != null) {
				m_bitmapFrameTopLeft.Dispose();
			}
			m_bitmapFrameTopLeft = null;

			if (m_bitmapFrameTopCenter != null) {
				m_bitmapFrameTopCenter.Dispose();
			}
			m_bitmapFrameTopCenter = null;

			if (m_bitmapFrameTopRight != null) {
				m_bitmapFrameTopRight.Dispose();
			}
			m_bitmapFrameTopRight = null;

			if (m_bitmapFrameMiddleLeft != null) {
				m_bitmapFrameMiddleLeft.Dispose();
			}
			m_bitmapFrameMiddleLeft = null;

			if (m_bitmapFrameMiddleRight != null) {
				m_bitmapFrameMiddleRight.Dispose();
			}

			m_bitmapFrameMiddleRight = null;			

			if (m_bitmapFrameBottomLeft != null) {
				m_bitmapFrameBottomLeft.Dispose();
			}
			m_bitmapFrameBottomLeft = null;

			if (m_bitmapFrameBottomCenter != null) {
				m_bitmapFrameBottomCenter.Dispose();
			}
			m_bitmapFrameBottomCenter = null;

			if (m_bitmapFrameBottomRight != null) {
				m_bitmapFrameBottomRight.Dispose();
			}
			m_bitmapFrameBottomRight = null;

			if (m_bitmapFrameBottomRightResizable != null) {
				m_bitmapFrameBottomRightResizable.Dispose();
			}
			m_bitmapFrameBottomRightResizable = null;

			if (m_bitmapFrameHeader != null) {
				m_bitmapFrameHeader.Dispose();
			}
			m_bitmapFrameHeader = null;
		}

		public bool IsVisible()
		{
			return m_bVisible;
		}

		public long GetDisplayOrder()
		{
			return m_nIndicatorDisplayOrder;
		}

		public IndicatorType GetIndicatorType()
		{
			return (IndicatorType)m_nIndicatorType;
		}

		/// <summary>
		/// True for any non-zero float style loaded from ChartFloatStyle.
		/// </summary>
		public bool IsStartAtNewRow()
		{
			if (m_nChartFloatStyle != 0) 
			{
				return true;
			}

			return false;
		}
		public string GetIndicatorID()
		{
			return m_sIndicatorID;
		}

		public string GetIndicatorName()
		{
			return m_sTitle;
		}

		public string GetIndicatorDesc()
		{
			return m_sDescription;
		}
	
		/// <summary>
		/// Returns the mobile or desktop link depending on the page type. RenderImg recomputes both
		/// fields from the click-through tables on every render, so a link loaded from the settings
		/// only lasts until the first render.
		/// </summary>
		public string GetIndicatorAutoClickThru()
		{
			string click = "";
			switch (m_eDashboardType)
			{
				case DashboardPageType.DSPType_MobileDevice: 
				{
					click = m_sClickThruMobile;
					break;
				}
				case DashboardPageType.DSPType_WindowsClient: 
				default:
				{
					click = m_sClickThru;
					break;
				}
			}
			
			return click;
		}

		/// <summary>
		/// Always the desktop link, whatever the page type.
		/// </summary>
		public string GetIndicatorClickThru()
		{
			return m_sClickThru;
		}

		public string GetIndicatorClickThruWindowsClient()
		{
			return m_sClickThru;
		}
		public string GetIndicatorClickThruMobile()
		{
			return m_sClickThruMobile;
		}
		/// <summary>
		/// Loads with interactive, read-only-dashboard and render-only all off.
		/// </summary>
		public void LoadIniProperties(string sIni)
		{
			LoadIniProperties(sIni, false, false, false);
		}
		/// <summary>
		/// Reads the two flags from img, which may be this same instance, so reloading settings
		/// keeps the current interactive and read-only state.
		/// </summary>
		public void UpdateIniProperties(IndicatorImg img, string sIni)
		{
			LoadIniProperties(sIni, img.m_bInteractive, img.m_bReadOnlyDashboard, false);
		}
		public void UpdateIniProperties(IndicatorImg img, string sIni, bool renderOnly)
		{
			LoadIniProperties(sIni, img.m_bInteractive, img.m_bReadOnlyDashboard, renderOnly);
		}
		public string GetIndicatorOwner()
		{
			return m_sOwner;
		}

		public string GetIndicatorReadAccess()
		{
			return m_sReadAccess;
		}
		public bool GetReadOnlyDashboard()
		{
			return m_bReadOnlyDashboard;
		}

		/// <summary>
		/// These setters only switch flags on; nothing in this class turns them back off.
		/// </summary>
		public void SetReadOnlyIndicator()
		{
			m_bReadOnlyIndicator = true;
		}
		public bool GetReadOnlyIndicator()
		{
			return m_bReadOnlyIndicator;
		}

		public void SetPrivateIndicator()
		{
			m_bPrivateIndicator = true;
		}
		public bool GetPrivateIndicator()
		{
			return m_bPrivateIndicator;
		}
		public void SetPrivateMetric()
		{
			m_bPrivateMetric = true;
		}
		public bool GetPrivateMetric()
		{
			return m_bPrivateMetric;
		}
		public void SetIsSearchMetric()
		{
			m_bIsSearchMetric = true;
		}
		public bool GetIsSearchMetric()
		{
			return m_bIsSearchMetric;
		}
		public void SetGroupBy(string groupBy)
		{
			m_sGroupBy = groupBy;
		}
		public string GetGroupBy()
		{
			return m_sGroupBy;
		}

		public void SetCorporateCurrencyPrefix(string corporateCurrencyPrefix)
		{
			m_sCorporateCurrencyPrefix = corporateCurrencyPrefix;
		}

		public int GetIndicatorNumberOfRows()
		{
			return m_nIndicatorNumberOfRows;
		}	

		public string GetIndicatorFields()
		{
			return m_sIndicatorFields;
		}	

		public string GetIndicatorSortBy()
		{
			return m_sIndicatorSortBy;
		}	

		public int GetIndicatorSortOrder()
		{
			return m_nIndicatorSortOrder;
		}

		public List<string> GetListGroupIndicators()
		{
			return m_listGroupIndicators;
		}

		public SortedList<string, string> GetIndicatorClickThrus()
		{
			return m_mapIndicatorClickThrus;
		}

		public SortedList<string, string> GetIndicatorNames()
		{
			return m_mapIndicatorNames;
		}

		public void SetIndicatorWidth(int width)
		{
			m_nWidth = width;
		}
		public void SetIndicatorHeight(int height)
		{
			m_nHeight = height;
		}
		/// <summary>
		/// Rebuilds the member keys from a "name=..." value holding segments that end in the
		/// "[s|e|p]" delimiter. Only every other segment is kept, and each kept segment is prefixed
		/// with the first existing key. For example, base key "K" and
		/// "X=a[s|e|p]1[s|e|p]b[s|e|p]2[s|e|p];" gives K a and K b, with the "1" and "2" segments
		/// skipped. A default colour is appended for each new key.
		/// </summary>
		public void SetListGroupIndicators(string metricValue)
		{
			string delimiter = "[s|e|p]";
			int nFind = -1;
			string subValue = "";
			int i = 1;

			// The list must already hold at least one key; its first entry becomes the prefix for
			// every new key.
			string szKeyBase = m_listGroupIndicators[0];

			m_listGroupIndicators.Clear();

			// Keeps only the text after the first '=' and drops the final character.
			metricValue = metricValue.Substring(metricValue.IndexOf('=')+1);
			metricValue = metricValue.Substring(0, metricValue.Length-1);

			nFind = metricValue.IndexOf(delimiter);

			// Each pass takes the text before the next delimiter, then skips one more delimited
			// segment. A trailing segment with no delimiter after it is never taken.
			while (nFind > -1)
			{
				subValue = metricValue.Substring(0, nFind);
				metricValue = metricValue.Substring(nFind + delimiter.Length);
				nFind = metricValue.IndexOf(delimiter);

				if (nFind > -1)
				{
					metricValue = metricValue.Substring(nFind + delimiter.Length);
					nFind = metricValue.IndexOf(delimiter);
				}

				m_listGroupIndicators.Add(szKeyBase + subValue);

				// Twelve default bar colours, handed out in order as keys are added.
				string[] defaultKeyColors = {
					"#8ec63f", "#00a650", "#03afef", "#0153a5", "#2f3293", "#91268e",
					"#9d060d", "#ec145b", "#ec1d25", "#f36621", "#f7971e", "#fdf202"
											};

				// Wraps the counter, so the 13th key reuses the first colour.
				if (i > 12)
					i = 1;

				// Appends to the value colour list without clearing it first, so colours already
				// there keep their positions ahead of these.
				m_listGroupIndicatorsValueColors.Add(defaultKeyColors[i-1]);
				i++;
			}
		}
		/// <summary>
		/// Parses the settings text one line at a time. An "[ID]" line sets the indicator ID,
		/// "name=value" lines set the matching field, and the column lists are tidied afterwards.
		/// Unless renderOnly is set, grouped-chart lists are rebuilt or the background reset. Lines
		/// are handled in order, so settings that read other fields (the background colour,
		/// IndicatorFixTotal) see only what earlier lines set. Unknown names are ignored. A
		/// malformed number makes Parse throw out of this method, leaving the fields read so far in
		/// place.
		/// </summary>
		public void LoadIniProperties(string sIni, bool interactive, bool readOnlyDashboard, bool renderOnly)
		{
			m_bInteractive = interactive;
			m_bReadOnlyDashboard = readOnlyDashboard;
			// Splitting on CR and LF separately turns each CRLF into an extra empty entry; the
			// length check below skips those.
			char [] szDelimiter = { '\r', '\n' };
			string [] sMetrics = sIni.Split(szDelimiter);
			for (int i = 0; i<sMetrics.Length; i++)
			{
				if (sMetrics[i].Length > 0)
				{
					// Only the first non-empty ClickThru line is kept. "#MXEQ#" restores '='
					// characters that would otherwise break the name=value split.
					if ((m_sClickThru == null || m_sClickThru.Length <= 0))
					{
						if (sMetrics[i].IndexOf("ClickThru=") == 0)
							m_sClickThru = sMetrics[i].Replace("ClickThru=","").Replace("#MXEQ#","=");
					}
					if ((m_sClickThruMobile == null || m_sClickThruMobile.Length <= 0))
					{
						if (sMetrics[i].IndexOf("ClickThruMobile=") == 0)
							m_sClickThruMobile = sMetrics[i].Replace("ClickThruMobile=","").Replace("#MXEQ#","=");
					}

					// A line with more than one '=' splits into three or more parts, leaves name
					// and value empty, and is ignored. Values must therefore escape their '='
					// characters.
					char [] szSeparator = { '=' };
					string szMetricName = "";
					string szMetricValue = "";
					string [] sMetricNameValue = sMetrics[i].Split(szSeparator);

					if (sMetricNameValue.Length == 1)
					{
						string szKey = sMetricNameValue[0];

						// The line has no '=' here and is not empty, so the one-character checks
						// cannot fail; "[Sales01]" gives the ID "Sales01".
						if (szKey.Substring(0,1) == "[" && szKey.Substring(szKey.Length - 1,1) == "]")
							m_sIndicatorID = szKey.Substring(1, szKey.Length - 2);
					}
					else
					{
						if (sMetricNameValue.Length == 2)
						{
							szMetricName = sMetricNameValue[0];
							szMetricValue = sMetricNameValue[1];
						}

						// A setting with an empty value leaves its field as it was.
						if (szMetricValue.Length > 0)
						{
							int nTemp;
							switch (szMetricName)
							{
								case "IndicatorOrder":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_nIndicatorDisplayOrder = Int32.Parse(szMetricValue);
									break;
								}
								case "IndicatorDisplayType":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "1";
									m_nIndicatorType = Int32.Parse(szMetricValue);
									break;
								}
								// Any value other than "0" counts as true here, while the alarm
								// flags below accept only "1".
								case "IndicatorVisible":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bVisible = (szMetricValue == "0") ? false : true ;
									break;
								}
								case "IndicatorEnableScale":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "1";
									m_bEnableScale = (szMetricValue == "0") ? false : true ;
									break;
								}

								case "IndicatorShowCurrency":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bShowCurrency = (szMetricValue == "0") ? false : true ;
									break;
								}
								// The key is matched exactly as spelled in the settings text.
								case "IndicatorNuberOfDecimals":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "2";
									m_nDecimals = System.Int16.Parse(szMetricValue);
									break;
								}
								case "IndicatorTextSize":
								{
									if (szMetricValue.Length <= 0) 
										m_nTextSize = TEXTSIZE[2];	// Use default medium size
									else
										m_nTextSize = System.Int16.Parse(szMetricValue);
									break;
								}

								// Bracket tokens are restored first, then [MXEQ] becomes '=' and
								// [MXNL] becomes CRLF.
								case "IndicatorTitle":
								{
									if (szMetricValue.Length <= 0) continue;

									m_sTitle = szMetricValue.Replace(squareLeftBracket, "[").Replace(squareRightBracket, "]").Replace(szEqual, "=").Replace(szNewLine, "\r\n");

									break;
								}
								// Descriptions get '=' and line breaks restored but not the
								// bracket tokens.
								case "IndicatorDescription":
								{
									if (szMetricValue.Length <= 0) szMetricValue = m_sTitle;
									m_sDescription = szMetricValue.Replace(szEqual, "=").Replace(szNewLine, "\r\n");
									break;
								}
								case "IndicatorWidth":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "150";
									m_nWidth = Int32.Parse(szMetricValue);
									break;
								}
								case "IndicatorHeight":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "100";
									m_nHeight = Int32.Parse(szMetricValue);
									break;
								}
								case "IndicatorScalingUnit":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "1";
									m_fScalingUnit = System.Double.Parse(szMetricValue);
									break;
								}
								case "IndicatorAlarmValue":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_fAlarmValue = System.Double.Parse(szMetricValue);
									break;
								}
								// Only "1" enables; any other non-empty value disables.
								case "IndicatorEnable":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bAlarmEnable = (szMetricValue == "1") ? true : false;
									break;
								}
								case "IndicatorNotify":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bAlarmNotify = (szMetricValue == "1") ? true : false;
									break;
								}
								case "IndicatorBeep":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bAlarmBeep = (szMetricValue == "1") ? true : false;
									break;
								}
								case "IndicatorPlayWave":
								{
                                    if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bAlarmPlayWave = (szMetricValue == "1") ? true : false;
									break;
								}
								case "IndicatorWaveFilename":
								{
									m_sAlarmPlayWaveFilename = szMetricValue;
									break;
								}
								case "CompoundIndicators":
								{
									m_sCompoundIndicators = szMetricValue;
									break;
								}
								case "IndicatorCompoundBGColors":
								{
									m_sCompoundIndicatorBgColors = szMetricValue;
									break;
								}
								case "CompoundIndicatorBgImgs":
								{
									m_sCompoundIndicatorBgImgs = szMetricValue;
									break;
								}
								case "CompoundIndicatorValueColors":
								{
									m_sCompoundIndicatorValueColors = szMetricValue;
									break;
								}
								case "CompoundIndicatorValueImgs":
								{
									m_sCompoundIndicatorValueImgs = szMetricValue;
									break;
								}
								case "CompoundUseImage":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bUserBarImage = (szMetricValue == "1") ? true : false ;
									break;
								}
								case "CompoundIndicatorBarWidth":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "40";
									m_nBarWidth = System.Int64.Parse(szMetricValue);
									break;
								}
								case "CompoundIndicatorBarHeight":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "200";
									m_nBarHeight = System.Int64.Parse(szMetricValue);
									break;
								}
								case "CompoundIndicatorBarSpacer":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_nBarPieSpacer = System.Int64.Parse(szMetricValue);
									break;
								}
								case "CompoundIndicatorGridOn":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "1";
									m_bBarGridOn = (szMetricValue == "0") ? false : true ;
									break;
								}

								case "CompoundIndicatorPieSliceSpacerOn":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bPieSliceSpacerOn = (szMetricValue == "0") ? false : true ;
									break;
								}

								case "CompoundIndicatorPieShowValueInLegend":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "1";
									m_bShowValueInLegend = (szMetricValue == "0") ? false : true ;
									break;
								}

								case "CompoundControlWidth":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "300";
									m_nCompoundControlWidth = System.Int64.Parse(szMetricValue);
									break;
								}
								case "CompoundControlHeight":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "300";
									m_nCompoundControlHeight = System.Int64.Parse(szMetricValue);
									break;
								}
								case "CompoundControlSpacer":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "10";
									m_nCompoundControlSpacer = System.Int64.Parse(szMetricValue);
									break;
								}
								case "IndicatorMinValue":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_fMinValue = double.Parse(szMetricValue);
									break;
								}
								case "IndicatorMaxValue":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_fMaxValue = double.Parse(szMetricValue);
									break;
								}
								// Besides storing the total, this enforces a usable range from the
								// min and max read so far. Equal bounds get a span of 10 (3 and 3
								// become 3 and 13), and reversed bounds are swapped (20 and 5
								// become 5 and 20). It only sees bounds that appeared on earlier
								// lines.
								case "IndicatorFixTotal":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_fFixTotal = double.Parse(szMetricValue);
									if (m_fMinValue == m_fMaxValue)
									{
										m_fMaxValue = m_fMinValue + 10;
									}
									if (m_fMinValue > m_fMaxValue)
									{
										double temp = m_fMinValue;
										m_fMinValue = m_fMaxValue;
										m_fMaxValue = temp;
									}
									break;
								}
								case "IndicatorTicDelta":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_fTicDelta = double.Parse(szMetricValue);
									break;
								}
								// Taken only when the type already read is a bar chart, pie chart
								// or list control. A background line that comes before
								// IndicatorDisplayType is therefore ignored.
								case "IndicatorColorBackground":
								{
									if (m_nIndicatorType >= (int)IndicatorType.TypeJSBarChart)
									{
										if (szMetricValue.Length <= 0)
										{
											szMetricValue = "#ffdcc8";
											m_colorBackground = ColorTranslator.FromHtml(szMetricValue); 
										}
										else
										{
											// Colours arrive as hex text read in Win32 order, low
											// byte red, then green, then blue; "FF0000" therefore
											// becomes pure blue.
											nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
											m_colorBackground = ColorTranslator.FromWin32(nTemp);
										}
									}
									break;
								}
								case "IndicatorLegendPosition":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_nLegendPosition = Int16.Parse(szMetricValue); 
									break;
								}
								// An explicit 0 falls back to 12 so the title font is never
								// created with size zero.
								case "IndicatorTitleFontSize":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "12";
									m_nTitleFontSize = Int16.Parse(szMetricValue); 
									if (m_nTitleFontSize == 0)
										m_nTitleFontSize = 12;
									break;
								}
								case "IndicatorTitleFontBold":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_nTitleFontBold = Int16.Parse(szMetricValue); 
									break;
								}
								case "IndicatorLegendFontSize":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "10";
									m_nLegendFontSize = Int16.Parse(szMetricValue); 
									break;
								}
								case "ChartFloatStyle":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_nChartFloatStyle = Int16.Parse(szMetricValue);
									break;
								}

								case "IndicatorColorTitle":
								{
									if (szMetricValue.Length <= 0)
									{
										m_colorTitleText = ColorTranslator.FromHtml("#000000"); 
									}
									else
									{
										nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
										m_colorTitleText = ColorTranslator.FromWin32(nTemp);
									}
									break;
								}
								case "IndicatorColorText":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
									m_colorText = ColorTranslator.FromWin32(nTemp); 
									break;
								}
								case "IndicatorColorNeedle":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "400000";
									nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
									m_colorNeedle = ColorTranslator.FromWin32(nTemp); 
									break;
								}
								case "IndicatorColorBand":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0000ff";
									nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
									m_colorAlarmBand = ColorTranslator.FromWin32(nTemp); 
									break;
								}
								case "IndicatorBKImageFilename":
								{
									m_sBackgroundImageFilename = szMetricValue;
									break;
								}
								case "Owner":
								{
									m_sOwner = szMetricValue;
									break;
								}
								case "ReadAccess":
								{
									m_sReadAccess = szMetricValue;
									break;
								}
								case "IndicatorTicDeltaMinor":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_fTicDeltaMinor = double.Parse(szMetricValue);
									break;
								}
								case "CompoundIndicator3D":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bCompoundIndicator3D = (szMetricValue == "1") ? true : false ;
									break;
								}
								case "CompoundIndicatorBarHorizontal":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bCompoundIndicatorBarHorizontal = (szMetricValue == "1") ? true : false ;
									break;
								}
								case "CompoundIndicatorDisplayLegend":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "1";
									m_bCompoundIndicatorDisplayLegend = (szMetricValue == "1") ? true : false ;
									break;
								}
								case "IndicatorNumberOfRows":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "10";
									m_nIndicatorNumberOfRows = Int16.Parse(szMetricValue);
									break;
								}
								case "IndicatorFields":
								{
									m_sIndicatorFields = szMetricValue;
									break;
								}
								case "IndicatorSortBy":
								{
									m_sIndicatorSortBy = szMetricValue;
									break;
								}
								case "IndicatorSortOrder":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_nIndicatorSortOrder = Int16.Parse(szMetricValue);
									break;
								}
								case "IndicatorDisplayBorder":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "1";
									m_bIndicatorDisplayBorder = (szMetricValue == "1") ? true : false ;
									break;
								}
								case "IndicatorColorBorder":
								{
									if (szMetricValue.Length <= 0)
									{
										szMetricValue = "#FFFFFF";
										m_colorBorder = ColorTranslator.FromHtml(szMetricValue);
									}
									else
									{
										nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
										m_colorBorder = ColorTranslator.FromWin32(nTemp);
									}
									break;
								}
								case "IndicatorColorTextRow":
								{
									if (szMetricValue.Length <= 0)
									{
										szMetricValue = "#000000";
										m_colorRowText = ColorTranslator.FromHtml(szMetricValue);
									}
									else
									{
										nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
										m_colorRowText = ColorTranslator.FromWin32(nTemp);
									}
									break;
								}
								// Row text size in points, used as-is by DrawTableCell.
								case "IndicatorTextRowFontSize":
								{
									if (szMetricValue.Length <= 0) 
										m_nIndicatorTextRowFontSize = TEXTSIZE[2];	// Use default medium size
									else
										m_nIndicatorTextRowFontSize = System.Int16.Parse(szMetricValue);
									break;
								}
								case "IndicatorTextRowFontBold":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bIndicatorTextRowFontBold = (szMetricValue == "1") ? true : false ;
									break;
								}

								case "IndicatorColorRowBackground":
								{
									if (szMetricValue.Length <= 0)
									{
										szMetricValue = "#C0C0C0";
										m_colorRowBackground = ColorTranslator.FromHtml(szMetricValue);
									}
									else
									{
										nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
										m_colorRowBackground = ColorTranslator.FromWin32(nTemp);
									}
									break;
								}

								case "IndicatorApplyBKColorALTRows":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bIndicatorApplyBKColorALTRows = (szMetricValue == "1") ? true : false ;
									break;
								}

								case "IndicatorColorTextColumnHeader":
								{
									if (szMetricValue.Length <= 0)
									{
										szMetricValue = "#000000";
										m_colorColumnHeaderText = ColorTranslator.FromHtml(szMetricValue);
									}
									else
									{
										nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
										m_colorColumnHeaderText = ColorTranslator.FromWin32(nTemp);
									}
									break;
								}
								case "IndicatorTextColumnHeaderFontSize":
								{
									if (szMetricValue.Length <= 0) 
										m_nIndicatorTextColumnHeaderFontSize = TEXTSIZE[2];	// Use default medium size
									else
										m_nIndicatorTextColumnHeaderFontSize = System.Int16.Parse(szMetricValue);
									break;
								}
								case "IndicatorTextColumnHeaderFontBold":
								{
									if (szMetricValue.Length <= 0) szMetricValue = "0";
									m_bIndicatorTextColumnHeaderFontBold = (szMetricValue == "1") ? true : false ;
									break;
								}

								case "IndicatorColorColumnHeaderBackground":
								{
									if (szMetricValue.Length <= 0)
									{
										szMetricValue = "#8efdfd";
										m_colorColumnHeaderBackground = ColorTranslator.FromHtml(szMetricValue);
									}
									else
									{
										nTemp = Int32.Parse(szMetricValue, System.Globalization.NumberStyles.HexNumber);
										m_colorColumnHeaderBackground = ColorTranslator.FromWin32(nTemp);
									}
									break;
								}

								case "IndicatorColumnWidth":
								{
									m_sIndicatorColumnWidth = szMetricValue;
									break;
								}

								case "IndicatorColumnAlignment":
								{
									m_sIndicatorColumnAlignment = szMetricValue;
									break;
								}
							}
						}
					}
				}
			}

			// Tidies the three table lists when all are present with the same count: blank field
			// entries are dropped along with their width and alignment, and the rest are trimmed.
			// For example, "A; ;B", "30;20;50" and "0;5;1" become "A;B", "30;50" and "0;1". With
			// mismatched counts, all three are left untouched.
			if (m_sIndicatorFields != null && m_sIndicatorColumnWidth != null && m_sIndicatorColumnAlignment != null)
			{
				char[] cTokenizer = {';'};
				string[] aFields = m_sIndicatorFields.Split(cTokenizer);
				string[] aColumnWidths = m_sIndicatorColumnWidth.Split(cTokenizer);
				string[] aColumnAlignments = m_sIndicatorColumnAlignment.Split(cTokenizer);
				int nIndex;

				if (aFields.Length == aColumnWidths.Length && aColumnWidths.Length == aColumnAlignments.Length)
				{
					// All three strings are emptied first, then rebuilt entry by entry so they
					// stay aligned.
					m_sIndicatorFields = m_sIndicatorColumnWidth = m_sIndicatorColumnAlignment = "";
					for (nIndex = 0 ; nIndex < aFields.Length ; nIndex++)
					{
						if (aFields[nIndex].Trim() != "")
						{
							if (m_sIndicatorFields != "")
							{
								m_sIndicatorFields += ";";
								m_sIndicatorColumnWidth += ";";
								m_sIndicatorColumnAlignment += ";";
							}

							m_sIndicatorFields += aFields[nIndex].Trim();
							m_sIndicatorColumnWidth += aColumnWidths[nIndex].Trim();
							m_sIndicatorColumnAlignment += aColumnAlignments[nIndex].Trim();
						}
					}
				}
			}

			// A render-only reload skips this step, so the group lists (including those built by
			// SetListGroupIndicators) and the background colour survive.
			if (!renderOnly)
			{
				if (m_nIndicatorType == (int)IndicatorType.TypeJSBarChart 
					|| m_nIndicatorType == (int)IndicatorType.TypeJSPieChart)
				{
					LoadGroupChartProperties();
				}
				else if (m_nIndicatorType != (int)IndicatorType.TypeListControl)
				{
					// Types other than the grouped charts and the list get their background colour
					// reset on every full load.
					m_colorBackground = ColorTranslator.FromHtml("0xFFFFFFFF"); 
				}
			}
		}

		/// <summary>
		/// Rebuilds the five parallel group lists from the semicolon strings. With no member keys,
		/// all five stay empty. Colour and image strings may hold fewer entries than keys;
		/// renderers check counts and fall back to defaults for missing ones.
		/// </summary>
		private void LoadGroupChartProperties()
		{
			m_listGroupIndicators.Clear();
			m_listGroupIndicatorsBgColors.Clear();
			m_listGroupIndicatorsBgImgs.Clear();
			m_listGroupIndicatorsValueColors.Clear();
			m_listGroupIndicatorsValueImgs.Clear();

			if (!string.IsNullOrEmpty(m_sCompoundIndicators))
			{
				char[] cTokenizer = null;
				cTokenizer = new char[] {';'};

				string[] sTempIndicators = (m_sCompoundIndicators == null) ? null : m_sCompoundIndicators.Split(cTokenizer);
				string[] sTempIndicatorBgColors = (m_sCompoundIndicatorBgColors == null) ? null : m_sCompoundIndicatorBgColors.Split(cTokenizer);
				string[] sTempIndicatorBgImgs = (m_sCompoundIndicatorBgImgs == null) ? null : m_sCompoundIndicatorBgImgs.Split(cTokenizer);
				string[] sTempIndicatorValueColors = (m_sCompoundIndicatorValueColors == null) ? null : m_sCompoundIndicatorValueColors.Split(cTokenizer);
				string[] sTempIndicatorValueImgs = (m_sCompoundIndicatorValueImgs == null) ? null : m_sCompoundIndicatorValueImgs.Split(cTokenizer);

				for(int i = 0 ; sTempIndicators != null && i < sTempIndicators.Length ; i++)
				{
					m_listGroupIndicators.Add(sTempIndicators[i]);
				}
				for(int i = 0 ; sTempIndicatorBgColors != null && i < sTempIndicatorBgColors.Length ; i++)
				{
					m_listGroupIndicatorsBgColors.Add(sTempIndicatorBgColors[i]);
				}
				for(int i = 0 ; sTempIndicatorBgImgs != null && i < sTempIndicatorBgImgs.Length ; i++)
				{
					m_listGroupIndicatorsBgImgs.Add(sTempIndicatorBgImgs[i]);
				}
				for(int i = 0 ; sTempIndicatorValueColors != null && i < sTempIndicatorValueColors.Length ; i++)
				{
					m_listGroupIndicatorsValueColors.Add(sTempIndicatorValueColors[i]);
				}
				for(int i = 0 ; sTempIndicatorValueImgs != null && i < sTempIndicatorValueImgs.Length ; i++)
				{
					m_listGroupIndicatorsValueImgs.Add(sTempIndicatorValueImgs[i]);
				}
			}
		}
		public void SetDashboardType(DashboardPageType eType)
		{
			m_eDashboardType = eType;
		}

		public void SetRuntimeID(string sRuntimeID)
		{
			m_sRuntimeUniqueID = sRuntimeID;
		}

		public string GetRuntimeID()
		{
			return m_sRuntimeUniqueID;
		}

		/// <summary>
		/// Renders only when no PNG is cached, then frees the bitmaps at once, since only the
		/// encoded bytes are needed. ToArray hands back a fresh copy of the buffer.
		/// </summary>
		public byte[] GetImgBytesStream()
		{
			if (m_pngImage == null)
			{
				RenderImg();
				ClearBitmaps();
			}
			return m_pngImage.ToArray();
		}
		/// <summary>
		/// Stores the whole table for the grouped charts. Any other type takes its own value from
		/// the table by ID and renders through SetValue(string). Grouped charts are not rendered
		/// here; their values are read at the next RenderImg.
		/// </summary>
		public void SetValue(SortedList<string, string> list)
		{
			m_mapIndicatorValues = list;
			if (m_nIndicatorType != (int)IndicatorType.TypeJSBarChart 
				&& m_nIndicatorType != (int)IndicatorType.TypeJSPieChart
				&& list.ContainsKey(m_sIndicatorID))
			{
				string szValue = list[m_sIndicatorID];
				SetValue(szValue);
			}
		}
		public void SetValue(DataTable table)
		{
			m_mapListControlValueTable = table;
		}
		/// <summary>
		/// Parses the value, divides it by the scaling unit and renders. On the normal path,
		/// rendering happens only when the parsed number differs from the stored one. For example,
		/// "5000" with a scaling unit of 1000 stores 5. An empty string counts as 0.
		/// </summary>
		public virtual void SetValue(string sValue)
		{
			try
			{
				double fValue = (string.IsNullOrEmpty(sValue)) ? 0 : double.Parse(sValue);
				if (fValue != m_fActualValue)
				{
					m_sActualValue = sValue;
					m_fActualValue = fValue;

					if (m_fScalingUnit != 0)
						m_fActualValue /= m_fScalingUnit;

					RenderImg();
				}
			}
			catch (Exception)
			{
				m_sActualValue = sValue;
				m_fActualValue = double.Parse(sValue, System.Globalization.NumberStyles.Currency);
				if (m_fScalingUnit != 0)
					m_fActualValue /= m_fScalingUnit;
				RenderImg();
			}

			// The PNG is already encoded, so the bitmaps are freed right away; GetImgBytesStream
			// keeps working from m_pngImage.
			ClearBitmaps();
		}
		/// <summary>
		/// Builds the final bitmap by wrapping tmpCanvas in frame pieces: top, header strip and
		/// bottom edges above and below, side pieces left and right, and corners. The title goes in
		/// the header strip. The result replaces m_bitmapCanvas, and tmpCanvas is disposed here.
		/// The drawing steps use every frame piece without checking, so RenderImg must have loaded
		/// them. With hypothetical pieces 5 px thick and a 20 px header, a 200x100 canvas becomes
		/// 210x130.
		/// </summary>
		private void DrawFramedImage(System.Drawing.Image tmpCanvas, string title, Font fontTitle, Brush brushTitle)
		{
			if (tmpCanvas == null)
				return;

			int iTempCanvasWidth = tmpCanvas.Width;
			int iTempCanvasHeight = tmpCanvas.Height;

			//Determine new image size
			int iNewImgWidth = iTempCanvasWidth;
			// Height gains the top, header and bottom pieces; width gains the two side pieces.
			int iNewImgHeight = iTempCanvasHeight;
			if (m_bitmapFrameTopLeft != null) 
			{
				iNewImgHeight += m_bitmapFrameTopCenter.Height;
			}
			if (m_bitmapFrameHeader != null) 
			{
				iNewImgHeight += m_bitmapFrameHeader.Height;
			}
			if (m_bitmapFrameBottomLeft != null) 
			{
				iNewImgHeight += m_bitmapFrameBottomCenter.Height;
			}
			if (m_bitmapFrameMiddleLeft != null) 
			{
				iNewImgWidth += m_bitmapFrameMiddleLeft.Width;
			}
			if (m_bitmapFrameMiddleRight != null) 
			{
				iNewImgWidth += m_bitmapFrameMiddleRight.Width;
			}
			m_bitmapCanvas = new Bitmap(iNewImgWidth, iNewImgHeight);
			Graphics graphics = Graphics.FromImage(m_bitmapCanvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			
			//Move the image to the new location and create the border
			graphics.DrawImage(tmpCanvas, m_bitmapFrameTopLeft.Width, m_bitmapFrameTopCenter.Height + m_bitmapFrameHeader.Height);
			// Content sits below the top edge and header strip and to the right of the left edge.
			// The side pieces are stretched to cover the header plus content height.
			graphics.DrawImage(m_bitmapFrameTopLeft, 0, 0);
			graphics.DrawImage(m_bitmapFrameMiddleLeft, new Rectangle(0, m_bitmapFrameTopLeft.Height, m_bitmapFrameMiddleLeft.Width, m_bitmapFrameHeader.Height + iTempCanvasHeight));
			graphics.DrawImage(m_bitmapFrameBottomLeft, 0, m_bitmapFrameTopLeft.Height + m_bitmapFrameHeader.Height + iTempCanvasHeight);
			
			// Edge and header pieces are drawn once per pixel column, so pieces of any width tile
			// across the full content width.
			for(int i = m_bitmapFrameTopLeft.Width; i < iTempCanvasWidth + m_bitmapFrameTopLeft.Width; i++)
			{
				graphics.DrawImage(m_bitmapFrameTopCenter, i, 0);
				graphics.DrawImage(m_bitmapFrameHeader, new Rectangle(i, m_bitmapFrameTopCenter.Height + 1, m_bitmapFrameHeader.Width, m_bitmapFrameHeader.Height));
				graphics.DrawImage(m_bitmapFrameBottomCenter, i - 1, m_bitmapFrameTopCenter.Height + m_bitmapFrameHeader.Height + iTempCanvasHeight);
			}
			// Line breaks become spaces so the title fits the single-line header. The text box is
			// the header height minus 3 px top and bottom margins, and an ellipsis trims text that
			// is too long.
			if(title.Length > 0)
			{
				title = title.Replace("\r\n", " ");
				int iMarginY = 3;
				int iMarginX = 5;
				int iFontSize = m_bitmapFrameHeader.Height - 2 * iMarginY;
				System.Drawing.Rectangle r = new Rectangle(m_bitmapFrameTopRight.Width + iMarginX,
																	m_bitmapFrameTopCenter.Height + iMarginY,
																	iNewImgWidth - m_bitmapFrameTopLeft.Width - m_bitmapFrameTopRight.Width - 2 * iMarginX,
																	iFontSize);
				StringFormat strFormat = new StringFormat();		
				strFormat.Alignment = StringAlignment.Near;
				strFormat.LineAlignment = StringAlignment.Center;
				strFormat.Trimming = StringTrimming.EllipsisCharacter;
				graphics.DrawString(title, fontTitle, brushTitle, r, strFormat);
			}
			// The right column is drawn after the title, so title text that overflows sideways is
			// covered by the right edge.
			graphics.DrawImage(m_bitmapFrameTopRight, m_bitmapFrameTopLeft.Width + iTempCanvasWidth, 0);
			graphics.DrawImage(m_bitmapFrameMiddleRight, new Rectangle(m_bitmapFrameTopLeft.Width + iTempCanvasWidth, m_bitmapFrameTopRight.Height, m_bitmapFrameMiddleRight.Width, m_bitmapFrameHeader.Height + iTempCanvasHeight));
			graphics.DrawImage(m_bitmapFrameBottomRight, m_bitmapFrameBottomLeft.Width + iTempCanvasWidth - 1, m_bitmapFrameTopRight.Height + m_bitmapFrameHeader.Height + iTempCanvasHeight);
			
			// The resize corner appears only on editable, interactive dashboards for indicators
			// that are not private.
			if (m_bInteractive && !m_bReadOnlyDashboard && !m_bReadOnlyIndicator && !m_bPrivateIndicator)
			{
				graphics.DrawImage(m_bitmapFrameBottomRightResizable, 
					iNewImgWidth - m_bitmapFrameBottomRight.Width - m_bitmapFrameBottomRightResizable.Width,
					iNewImgHeight - m_bitmapFrameBottomRight.Height - m_bitmapFrameBottomRightResizable.Height);
			}

			// Disposing tmpCanvas here means the caller's reference now points to a disposed
			// image.
			graphics.Dispose();
			graphics=null;
			tmpCanvas.Dispose();
			tmpCanvas = null;
		}
		/// <summary>
		/// Rebuilds m_bitmapCanvas and m_pngImage from the current settings and value. It reloads
		/// frame pieces if they were freed, refreshes both click-through links from the tables, and
		/// runs the renderer for the type. Any exception from a renderer is turned into a framed
		/// 300x100 image describing the failure, so the caller still gets a PNG.
		/// </summary>
		public void RenderImg()
		{
			// The previous canvas is disposed first; each renderer ends by assigning a new one
			// through DrawFramedImage.
			if (m_bitmapCanvas != null)
			{
				m_bitmapCanvas.Dispose();
				m_bitmapCanvas = null;
			}

			// The whole set is loaded together, keyed on the top-left piece, which ClearBitmaps
			// nulls along with the rest.
			if (m_bitmapFrameTopLeft == null )
			{
				System.Object obj = null;

				obj = Resource1.ResourceManager.GetObject("top_left", Resource1.Culture);
				m_bitmapFrameTopLeft = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("top_center", Resource1.Culture);
				m_bitmapFrameTopCenter = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("top_right", Resource1.Culture);
				m_bitmapFrameTopRight = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("middle_left", Resource1.Culture);
				m_bitmapFrameMiddleLeft = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("middle_right", Resource1.Culture);
				m_bitmapFrameMiddleRight = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("bottom_left", Resource1.Culture);
				m_bitmapFrameBottomLeft = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("bottom_center", Resource1.Culture);
				m_bitmapFrameBottomCenter = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("bottom_right", Resource1.Culture);
				m_bitmapFrameBottomRight = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("bottom_right_resizable", Resource1.Culture);
				m_bitmapFrameBottomRightResizable = (Bitmap) obj;
				obj = null;

				obj = Resource1.ResourceManager.GetObject("frame_header", Resource1.Culture);
				m_bitmapFrameHeader = (Bitmap) obj;
				obj = null;
			}

			// Private indicators and metrics get no click-through; otherwise the link comes from
			// the table by this indicator's ID, or is empty when the ID is not in it.
			if (!m_bPrivateIndicator && !m_bPrivateMetric && (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(m_sIndicatorID))) 
				m_sClickThru = m_mapIndicatorClickThrus[m_sIndicatorID];
			else
				m_sClickThru = "";

			if (!m_bPrivateIndicator && !m_bPrivateMetric && (m_mapIndicatorClickThruMobiles != null && m_mapIndicatorClickThruMobiles.ContainsKey(m_sIndicatorID))) 
				m_sClickThruMobile = m_mapIndicatorClickThruMobiles[m_sIndicatorID];
			else
				m_sClickThruMobile = "";

			// Each case draws into m_bitmapCanvas through DrawFramedImage.
			try
			{
				switch((IndicatorType)m_nIndicatorType)
				{
					case IndicatorType.TypeAgauage:
						RenderAguageImg();break;
					case IndicatorType.TypeLgauage:
						RenderLgaugeImg();break;
					case IndicatorType.TypeNumGauage:
						RenderNumLCDGauage(true);break;
					case IndicatorType.TypeTextIndicator:
						RenderNumLCDGauage(false);break;
					case IndicatorType.TypeThermometer:
						RenderThermometerImg();break;
					case IndicatorType.TypeColorBar:
						RenderColorBarImg();break;
					case IndicatorType.TypeJSBarChart:
						RenderMSBarChart();break;
					case IndicatorType.TypeJSPieChart:
						RenderMSPieChart();break;
					case IndicatorType.TypeListControl:
						RenderListControl();break;
				}
			}
			catch(Exception e)
			{
				// Readable type name for the error text.
				string szIndicatorType = "";
				switch((IndicatorType)m_nIndicatorType)
				{
					case IndicatorType.TypeAgauage:
						szIndicatorType = "IndicatorType.TypeAgauage";break;
					case IndicatorType.TypeLgauage:
						szIndicatorType = "IndicatorType.TypeLgauage";break;
					case IndicatorType.TypeNumGauage:
						szIndicatorType = "IndicatorType.TypeNumGauage";break;
					case IndicatorType.TypeTextIndicator:
						szIndicatorType = "IndicatorType.TypeTextIndicator";break;
					case IndicatorType.TypeThermometer:
						szIndicatorType = "IndicatorType.TypeThermometer";break;
					case IndicatorType.TypeColorBar:
						szIndicatorType = "IndicatorType.TypeColorBar";break;
					case IndicatorType.TypeJSBarChart:
						szIndicatorType = "IndicatorType.TypeJSBarChart";break;
					case IndicatorType.TypeJSPieChart:
						szIndicatorType = "IndicatorType.TypeJSPieChart";break;
					case IndicatorType.TypeListControl:
						szIndicatorType = "IndicatorType.TypeListControl";break;
				}

				// Error text is dark blue on white and centred, with the failure message on its
				// own line.
				Font fontTitle = new Font("Microsoft Sans Serif", 10);
				Brush brushTitle = new SolidBrush(Color.DarkBlue);

				int iCanvasWidth = 300;
				int iCanvasHeight = 100;

				System.Drawing.Image errImg = new Bitmap(iCanvasWidth, iCanvasHeight);
				Graphics graphicErr = Graphics.FromImage(errImg);
				Rectangle recCanvas = new Rectangle(0, 0, errImg.Width, errImg.Height);
				Brush brushWhite = new SolidBrush(Color.White);

				graphicErr.FillRectangle(brushWhite, recCanvas);
				StringFormat strFormat = new StringFormat();		
				strFormat.Alignment = StringAlignment.Center;

				// The label falls back to the ID, then to " N/A ", so the message always names
				// something.
				string szLabel = m_sTitle;
				if (szLabel == null || szLabel.Length <= 0)
					szLabel = m_sIndicatorID;
				if (szLabel == null || szLabel.Length <= 0)
					szLabel = " N/A ";

				string szMyErrMessage = string.Format("Failed to render image for indicator type:{0};\r\nIndicator Name: {1}\r\n{2}",
													szIndicatorType,
													szLabel,
													e.Message);

				graphicErr.DrawString(szMyErrMessage, fontTitle, brushTitle, recCanvas, strFormat);
				graphicErr.Dispose();	// release GDI mem
				// An empty title skips the header text, so no font or brush is needed.
				DrawFramedImage(errImg, "", null, null);

				errImg.Dispose();	// release GDI mem
				errImg = null;
			}

			// Encodes whichever canvas now exists, the rendered one or the error image.
			m_pngImage = new MemoryStream();
			m_bitmapCanvas.Save(m_pngImage, ImageFormat.Png);
		}

		/// <summary>
		/// Blanks the whole canvas to white and writes the label centred in its lower half, so
		/// nothing of the real value shows.
		/// </summary>
		void DrawPrivateIndicator(Graphics graphics, int iCanvasWidth, int iCanvasHeight)
		{
			Font fontTitle = new Font("Microsoft Sans Serif", 8);
			Brush brushTitle = new SolidBrush(Color.Black);

			System.Drawing.RectangleF recPrivateText = new System.Drawing.RectangleF(0, iCanvasHeight / 2, iCanvasWidth, iCanvasHeight / 2);
			StringFormat strFormat = new StringFormat();		
			strFormat.Alignment = StringAlignment.Center;
			graphics.FillRectangle(new SolidBrush(Color.White), 0, 0, iCanvasWidth, iCanvasHeight);
			graphics.DrawString("Private Indicator", fontTitle, brushTitle, recPrivateText, strFormat);
		}

		void DrawPrivateMetric(Graphics graphics, int iCanvasWidth, int iCanvasHeight)
		{
			Font fontTitle = new Font("Microsoft Sans Serif", 8);
			Brush brushTitle = new SolidBrush(Color.Black);

			System.Drawing.RectangleF recPrivateText = new System.Drawing.RectangleF(0, iCanvasHeight / 2, iCanvasWidth, iCanvasHeight / 2);
			StringFormat strFormat = new StringFormat();		
			strFormat.Alignment = StringAlignment.Center;
			graphics.FillRectangle(new SolidBrush(Color.White), 0, 0, iCanvasWidth, iCanvasHeight);
			graphics.DrawString("Private Metric", fontTitle, brushTitle, recPrivateText, strFormat);
		}

		/// <summary>
		/// Draws the angular gauge: a half-circle scale from 180° on the left down to 0° on the
		/// right, a triangular needle from the pivot, a hub bitmap over the pivot, and the
		/// formatted value below. Scale end and step come from the current value through
		/// SetStartEndAndGridIntervalValues. The face bitmap is resized to the canvas width and the
		/// height minus 14 px, and scale positions are fixed fractions of that face.
		/// </summary>
		private void RenderAguageImg()
		{
            // The scale is sized from the value itself: 37 becomes a scale from the minimum up to
            // 50 in steps of 5.
            m_fMaxValue = m_fActualValue;
            SetStartEndAndGridIntervalValues(ref m_fMaxValue, ref m_fTicDelta, ref m_fTicDeltaMinor);

			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);
			Font fontDark = new Font("Microsoft Sans Serif", 8);
			Brush brushDark = new SolidBrush(Color.Gray);
			Brush brushNeedle = new SolidBrush(m_colorNeedle);
			Brush brushBand = new SolidBrush(m_colorAlarmBand);
			Brush brushAL = new SolidBrush(m_colorText);
			Brush brushActualValue = new SolidBrush(ColorTranslator.FromWin32(Int32.Parse("400080", System.Globalization.NumberStyles.HexNumber)));
			Font fontBold = new Font("Microsoft Sans Serif", 9, FontStyle.Bold);
			object obj = null;

			// The face is a named resource; the filename is lower-cased and its extension
			// stripped, with the default face used when nothing matches.
			if (m_sBackgroundImageFilename.Length <= 0)
			{
				obj = Resource1.ResourceManager.GetObject("angular_1", Resource1.Culture);
			}
			else
			{
				string sImgName = m_sBackgroundImageFilename.ToLower().Replace(".jpg", "").Replace(".png", "");
				obj = Resource1.ResourceManager.GetObject(sImgName, Resource1.Culture);
				if (obj == null)
					obj = Resource1.ResourceManager.GetObject("angular_1", Resource1.Culture);
			}

			// Sizes of 10 or less get defaults (162x100), then anything below 130x60 is raised.
			// Width 5 becomes 162, width 100 becomes 130, and height 50 becomes 60.
			if (m_nWidth <= 10) 
				m_nWidth = 162;
			if (m_nHeight <= 10) 
				m_nHeight = 100;

			if (m_nWidth < 130) 
				m_nWidth = 130;
			if (m_nHeight < 60) 
				m_nHeight = 60;

			int iCanvasWidth = m_nWidth;
			int iCanvasHeight = m_nHeight;

			System.Drawing.Image tempCanvas = new Bitmap(iCanvasWidth, iCanvasHeight);
			Graphics graphics = Graphics.FromImage(tempCanvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			LinearGradientBrush linGrBrush;
			linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, tempCanvas.Width, tempCanvas.Height), gradientColorLight, gradientColorDark, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0,0, tempCanvas.Width, tempCanvas.Height);

			int iTitleSpacer = 14;
			// Appends "(xN)" once; the Contains check stops repeated renders from stacking it. A
			// scaling unit of 1000 turns "Sales" into "Sales\r\n(x1000)".
			if (!m_sTitle.Contains("\r\n(x") && m_fScalingUnit != 1 && m_fScalingUnit != 0) m_sTitle = m_sTitle + "\r\n(x" + m_fScalingUnit + ")";

			int imageSpacerX = iCanvasWidth;
			int imageSpacerY = iCanvasHeight - iTitleSpacer;
			System.Drawing.Image image = new Bitmap((Bitmap)obj, imageSpacerX, imageSpacerY);
			Graphics imageGraphics = Graphics.FromImage(image);
			imageGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

			//Draw Scale
			float fScaleWidth = image.Width;
			// Pivot and tick radii are fixed fractions of the face size. At 162x86 the major ticks
			// lie on an ellipse about 42.6 px wide and 36.6 px high around a pivot about 59 px
			// down.
			float fScaleHeight = image.Height;
			float fScaleLineWidth = 6;
			float fScaleCenterX = (fScaleWidth - fScaleLineWidth) / 2;
			float fScaleCenterY = fScaleHeight * 58 / 84;
			double fmaxValue = m_fMaxValue;
			double fminValue = m_fMinValue;
			double factualValue = m_fActualValue;
			double ftickInterval = m_fTicDelta;
			// Number of major steps; with min 0, max 50 and step 5 that gives 10.
			double fmajorTickIntervalCount = (m_fMaxValue - m_fMinValue) / m_fTicDelta;

			//If the actual value is greater than the pre-defined scale, create a larger scale for it
			if (m_fActualValue > fmaxValue)
			{
				// Stretches the scale end 10% past the value while keeping the step count, so each
				// label step grows.
				fmaxValue = m_fActualValue * 1.1;
				ftickInterval = (fmaxValue - fminValue) / fmajorTickIntervalCount;
			}
			float fMajTickHeight = 4;
			float fMajTickX = fScaleWidth / 2 - fScaleWidth * 32 / 135;
			float fMajTickY = fScaleHeight / 2 - fScaleHeight * 10 / 135;
			float fMinTickX = fMajTickX - 4;
			float fMinTickY = fMajTickY - 4;
			double fCurrentScale = fminValue;
			double fAngle, fAngleOffSet;
			// Angle per step: 10 steps give 18°, so labels 0, 5, ... 50 land at 180°, 162°, ...
			// 0°.
			fAngleOffSet = 180 / fmajorTickIntervalCount;
			fAngle = 180.0;
			// Angles run in the usual mathematical sense; y is subtracted below because screen y
			// grows downward.
			while (fAngle >= 0.0)
			{
				// convert angle to radians for use by Sin and Cos
				double radAngle = fAngle * Math.PI / 180.0;

				// scale tick
				float x2 = fScaleCenterX + fMajTickX * (float)Math.Cos(radAngle);
				// Tick dots are 4 px circles on the inner ellipse.
				float y2 = fScaleCenterY - fMajTickY * (float)Math.Sin(radAngle);
				imageGraphics.FillEllipse(brushAL, x2, y2, fMajTickHeight, fMajTickHeight);

				//Draw scale value
				float x2Value = fMajTickX + (float)(fScaleWidth * 8 / 135);
				// Labels sit on a wider ellipse than the dots, centred on their computed point.
				float y2Value = fMajTickY + (float)(fScaleHeight * 10 / 135);
				float x3 = fScaleCenterY - y2Value * (float)(Math.Sin(radAngle));
				float x4 = fScaleCenterX + x2Value * (float)(Math.Cos(radAngle));
				string str = string.Format("{0}", fCurrentScale);
				SizeF measure;
				measure = imageGraphics.MeasureString(str, fontDark);
				float x4Mid = x4 - measure.Width / 2;
				float x3Mid = x3 - measure.Height / 2;
				// Labels on the right half are pushed at least 3 px right of their dot, and labels
				// on the left half are kept clear of it, so text never covers a tick.
				if (fAngle < 90f && fAngle >= 0f && x4Mid < x2 + 2)
				{
					if (x4Mid <= x2 + 3) 
					{
						x4Mid = x2 + 3;
					}
				}
				else if (fAngle <= 180f && fAngle > 90f && x4Mid + measure.Width + 2 > x2)
				{
					if(x4Mid + measure.Width < x2 - 3)
						x4Mid = x2 - 3 - measure.Width;
					x4Mid += 2;
				}
				else
				{
					x4Mid += 2;
				}

				imageGraphics.DrawString(str, fontDark, brushAL, x4Mid, x3Mid);

				fCurrentScale += ftickInterval;
				fAngle -= fAngleOffSet;
			} 

			//Needle
			System.Object objNeedle = Resource1.ResourceManager.GetObject("needle", Resource1.Culture);
			// The hub bitmap is scaled to 20% of the needle radius, keeping its aspect ratio, and
			// centred on the pivot.
			Bitmap needle = new Bitmap((Bitmap)objNeedle);
			int iNewNeedleHeight = (int)(fMinTickY * 0.2);
			int iNewNeedleWidth = needle.Width * iNewNeedleHeight / needle.Height;
			Bitmap sNeedle = new Bitmap((Bitmap)objNeedle, iNewNeedleWidth, iNewNeedleHeight);
			float iHotCenterX = (float)(sNeedle.Width * 0.5);
			float iHotCenterY = sNeedle.Height * 12 / 24;

			float fPathThickness = (float)(iNewNeedleHeight * 0.7);
			double fValue;

			// Maps the value to an angle: the minimum gives 180°, the maximum 0°, and 25 on a
			// 0..50 scale gives 90°, straight up.
			fValue = 180 * (1 - (factualValue - fminValue) / (fmaxValue - fminValue));
			// Values below the scale minimum are pinned slightly past the left end.
			if (fValue > 180)
			{
				fValue = 190;
			}

			double radValue = fValue * Math.PI / 180.0;
			double endLineY = fScaleCenterY - fMinTickY * Math.Sin(radValue);
			double endLineX = fScaleCenterX + fMinTickX * Math.Cos(radValue);
			// The needle is a triangle: two base points ±90° from the needle direction around the
			// pivot, with the tip on the inner radius.
			double additionalAngle = fValue + 90;
			double oppositeAngle = additionalAngle + 180;
			double radValue1 = additionalAngle * Math.PI / 180.0;
			double radValue2 = oppositeAngle * Math.PI / 180.0;
			double lineToX1 = fScaleCenterX + (fPathThickness - 2) * Math.Cos(radValue1) / 2;
			double lineToY1 = fScaleCenterY - (fPathThickness - 2) * Math.Sin(radValue1) / 2;

			double lineToX2 = fScaleCenterX + (fPathThickness - 2) * Math.Cos(radValue2) / 2;
			double lineToY2 = fScaleCenterY - (fPathThickness - 2) * Math.Sin(radValue2) / 2;

			GraphicsPath pathNeedle = new GraphicsPath();
			pathNeedle.AddLine((float)lineToX1, (float)lineToY1, (float)endLineX, (float)endLineY);
			pathNeedle.AddLine((float)endLineX, (float)endLineY, (float)lineToX2, (float)lineToY2);
			// The needle turns to the alarm band colour once the alarm is enabled and the value
			// reaches the alarm level.
			if (m_bAlarmEnable && m_fActualValue >= m_fAlarmValue)
				imageGraphics.FillPath(brushBand, pathNeedle);
			else
				imageGraphics.FillPath(brushNeedle, pathNeedle);
			// Moves the origin so the hub's centre lands on the pivot, draws it, then undoes both
			// moves in reverse order.
			imageGraphics.TranslateTransform(fScaleCenterX, fScaleCenterY);
			imageGraphics.TranslateTransform(-iHotCenterX, - iHotCenterY);
			imageGraphics.DrawImage(sNeedle, new Point(0,0));
			imageGraphics.TranslateTransform(iHotCenterX, iHotCenterY);
			imageGraphics.TranslateTransform(-fScaleCenterX, - fScaleCenterY);

			//Draw Text of the metric value
			string szActualValue = "";
			// Currency formatting goes through MxDouble.ToCurrencyString with the corporate
			// prefix; otherwise the culture's "N" format is used.
			if (m_bShowCurrency)
			{
				szActualValue = Valraria.Data.MxDouble.ToCurrencyString(factualValue, CultureInfo.CurrentCulture, m_sCorporateCurrencyPrefix);
			}
			else
			{
					szActualValue = factualValue.ToString("N", CultureInfo.CurrentCulture);
			}

			System.Drawing.RectangleF recString = new System.Drawing.RectangleF(
													0,
													fScaleCenterY + fPathThickness / 2 + 1,
													fScaleWidth, 
													fScaleHeight);

			StringFormat strFormat = new StringFormat();		
			strFormat.Alignment = StringAlignment.Center;
			imageGraphics.DrawString(szActualValue, fontBold, brushActualValue, recString, strFormat);

			// The old canvas and cached PNG are dropped before DrawFramedImage creates the new
			// canvas.
			if (m_bitmapCanvas != null)
			{
				m_bitmapCanvas.Dispose();
				m_bitmapCanvas = null;
			}
			m_pngImage = null;

			int iInnerCanvasWidth = image.Width;
			int iInnerCanvasHeight = image.Height;

			int iMainImgLeftPos = (iCanvasWidth - iInnerCanvasWidth) / 2;
			int iMainImgTopPos = 5;
			// Private indicators and metrics replace the gauge with a placeholder while keeping
			// the background, frame and title.
			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, iCanvasWidth, iCanvasHeight);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, iCanvasWidth, iCanvasHeight);
			}
			else
			{
				graphics.DrawImage(image, 
					iMainImgLeftPos, 
					iMainImgTopPos,
					iInnerCanvasWidth,
					iInnerCanvasHeight);
			}

			Brush brushTitle = new SolidBrush(m_colorTitleText);
			DrawFramedImage(tempCanvas, m_sTitle, fontTitle, brushTitle);

			graphics.Dispose();
			graphics=null;
			tempCanvas.Dispose();
			tempCanvas = null;
		}

		/// <summary>
		/// Draws the linear gauge: a horizontal band with tick marks and labels from the minimum to
		/// the scale end, a small triangular pointer at the value, an optional alarm stripe, and
		/// the formatted value below. The scale comes from the value through
		/// SetStartEndAndGridIntervalValues.
		/// </summary>
		private void RenderLgaugeImg()
		{
			m_fMaxValue = m_fActualValue;
			SetStartEndAndGridIntervalValues(ref m_fMaxValue, ref m_fTicDelta, ref m_fTicDeltaMinor);
			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);
			Brush brushNeedle = new SolidBrush(m_colorNeedle);
			Brush brushBand = new SolidBrush(m_colorAlarmBand);
			Brush brushAL = new SolidBrush(m_colorText);
			object obj = null;
			if (m_sBackgroundImageFilename.Length <= 0)
			{
				obj = Resource1.ResourceManager.GetObject("numeric_1", Resource1.Culture);
			}
			else
			{
				string sImgName = m_sBackgroundImageFilename.ToLower().Replace(".jpg", "").Replace(".png", "");
				obj = Resource1.ResourceManager.GetObject(sImgName, Resource1.Culture);
				if (obj == null)
					obj = Resource1.ResourceManager.GetObject("numeric_1", Resource1.Culture);
			}

			if (m_nWidth <= 10) m_nWidth = 162;
			if (m_nHeight <= 10) m_nHeight = 100;

			if (m_nWidth < 130) m_nWidth = 130;
			if (m_nHeight < 60) m_nHeight = 60;

			int iCanvasWidth = m_nWidth;
			int iCanvasHeight = m_nHeight;

			System.Drawing.Image tempCanvas = new Bitmap(iCanvasWidth, iCanvasHeight);
			Graphics graphics = Graphics.FromImage(tempCanvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			
			LinearGradientBrush linGrBrush;
			linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, tempCanvas.Width, tempCanvas.Height), gradientColorLight, gradientColorDark, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0,0, tempCanvas.Width, tempCanvas.Height);

			int iTitleSpacer = 14;
			if (!m_sTitle.Contains("\r\n(x") && m_fScalingUnit != 1 && m_fScalingUnit != 0) m_sTitle = m_sTitle + "\r\n(x" + m_fScalingUnit + ")";

			int imageSpacerX = iCanvasWidth;
			int imageSpacerY = iCanvasHeight - iTitleSpacer;
			System.Drawing.Image image = new Bitmap((Bitmap)obj, imageSpacerX, imageSpacerY);
			Graphics imageGraphics = Graphics.FromImage(image);
			imageGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

			// The band is 80% of the face width less 16 px, 20% of 80% of its height tall, and
			// centred. On a 162x86 face it is about 113.6 x 13.8 px, starting near x 24.2 and y
			// 36.1.
			int spacer = 8;
			float graphWidth = (float)(image.Width * 0.8);
			float graphHeight = (float)(image.Height * 0.8);
			float width = graphWidth - spacer * 2;
			float height = (float)(graphHeight * 0.2);
			float posX = (image.Width - width) / 2;
			float posY = (image.Height - height) / 2;
			// The band background is resized to the band height, then drawn once per pixel column
			// to tile it across the band width.
			System.Drawing.Image bitmapBandBG = new Bitmap(Resource1.linearBandBg, Resource1.linearBandBg.Width, (int)height);
			
			//Draw scale backgrounds
			for(int i = (int)posX ; i <= (int)(posX + width) ; i++)
			{
				imageGraphics.DrawImage(bitmapBandBG, new PointF(i + 1, posY));
			}

			// Whole number of steps; each step gets an equal share of the band width.
			int iMajorTickCount = (int)((m_fMaxValue - m_fMinValue) / m_fTicDelta);
			double fmaxValue = m_fMaxValue;
			double fminValue = m_fMinValue;
			double ftickInterval = m_fTicDelta;
			double factualValue = m_fActualValue;
			float fTickIntervalWidth = width / iMajorTickCount;

			//If the actual value is great than the attribute, create a larger scale for it
			if (m_fActualValue >= m_fMaxValue)
			{
				// The scale is widened to 120% of the value. The integer cast and integer division
				// make the new step a whole number.
				fmaxValue = factualValue * 1.2;
				ftickInterval = (int)(fmaxValue - fminValue) / iMajorTickCount;
			}

			// The stripe runs from the alarm position to the right end of the band, drawn only
			// when the alarm lies between 0 and the scale end.
			if (m_bAlarmEnable)
			{
				if (m_fMaxValue > m_fAlarmValue && m_fAlarmValue >= 0)
				{
					System.Drawing.Pen penBand = new Pen(brushBand);
					penBand.Width = 5;
					float alarmY = posY + 3;
					float alarmXStart = (float)(posX +  width * (m_fAlarmValue / fmaxValue));   
					float alarmXEnd = (float)(posX + width);
					imageGraphics.DrawLine(penBand, alarmXStart, alarmY, alarmXEnd, alarmY);
				}
			}

			//Draw major tick and values
			double fInterval = ftickInterval * iMajorTickCount;
			// After this loop, str holds the last label drawn, which the pointer position uses.
			Brush brushText = new SolidBrush(m_colorText);
			Font fontText = new Font("Microsoft Sans Serif", 8);
			float fMajorTickIndex = 0;
			string str = "0";
			fminValue = m_fMinValue;
			// Labels run from the minimum up to and including the scale end, each centred over its
			// tick.
			while(fminValue <= fmaxValue)
			{
				str = string.Format("{0}", fminValue);
				SizeF measure = imageGraphics.MeasureString(str, fontText);
				float strX = posX + fTickIntervalWidth * fMajorTickIndex - measure.Width / 2;
				float strY = posY - measure.Height;
				imageGraphics.DrawString(str, fontText, brushText, strX, strY);

				Pen penTick = new Pen(brushText);
				strX = posX + fTickIntervalWidth * fMajorTickIndex;
				strY = posY;
				imageGraphics.DrawLine(penTick, strX, strY, strX, strY + height);
				fMajorTickIndex++;
				fminValue += ftickInterval;
			} 
			
			//Needle
			GraphicsPath pathNeedle = new GraphicsPath();
			// The pointer sits at value ÷ last label across the band: 25 with labels ending at 50
			// lands halfway along.
			float iHotCenterX = posX + (float)(width * (factualValue / System.Convert.ToDouble(str)));
			float iHotCenterY = posY;
			pathNeedle.AddLine(iHotCenterX, iHotCenterY, iHotCenterX + 4, iHotCenterY + 12);
			pathNeedle.AddLine(iHotCenterX + 4, iHotCenterY + 12, iHotCenterX - 4, iHotCenterY + 12);
			imageGraphics.FillPath(brushNeedle, pathNeedle);

			//Draw Currency text
			string szActualValue = "";
			// The value is centred under the band, 10 px lower than the centre of the space below
			// it.
			if (m_bShowCurrency)
			{
				szActualValue = Valraria.Data.MxDouble.ToCurrencyString(factualValue, CultureInfo.CurrentCulture, m_sCorporateCurrencyPrefix);
			}
			else
			{
				szActualValue = factualValue.ToString("N", CultureInfo.CurrentCulture);
			}
			SizeF sizeActualValue = imageGraphics.MeasureString(szActualValue, fontText);
			float strActualX = (image.Width - sizeActualValue.Width) / 2;
			float strActualY = (image.Height - sizeActualValue.Height + height) / 2 + 10;
			System.Drawing.Brush brushBlack = new SolidBrush(Color.Black);
			imageGraphics.DrawString(szActualValue, fontText, brushBlack, strActualX, strActualY);

			int iInnerCanvasWidth = image.Width;
			int iInnerCanvasHeight = image.Height;

			int iMainImgLeftPos = (iCanvasWidth - iInnerCanvasWidth) / 2;
			int iMainImgTopPos = 5;
			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, iCanvasWidth, iCanvasHeight);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, iCanvasWidth, iCanvasHeight);
			}
			else
			{
				graphics.DrawImage(image, 
					iMainImgLeftPos, 
					iMainImgTopPos,
					iInnerCanvasWidth,
					iInnerCanvasHeight);
			}

			Brush brushTitle = new SolidBrush(m_colorTitleText);
			DrawFramedImage(tempCanvas, m_sTitle, fontTitle, brushTitle);

			obj = null;
			tempCanvas.Dispose();
			tempCanvas = null;
			fontTitle.Dispose();
			fontTitle = null;
			fontText.Dispose();
			fontText = null;
			graphics.Dispose();
			graphics=null;
			imageGraphics.Dispose();
			imageGraphics=null;
			// Release memory before exiting
			image.Dispose();
			image=null;

			brushBand.Dispose();
			brushAL.Dispose();
			brushNeedle.Dispose();
			brushText.Dispose();
			brushTitle.Dispose();
			brushBand = null;
			brushAL = null;
			brushNeedle = null;
			brushText = null;
		}

		/// <summary>
		/// Draws the numeric readout. With bLCD set, it uses a digital-style font loaded from
		/// embedded font data, right-aligned; otherwise a regular font at the configured text size,
		/// centred, with m_nDecimals decimal places. The number is drawn in the alarm colour when
		/// alarmed and in the needle colour otherwise, on a face resized to the canvas.
		/// </summary>
		private unsafe void RenderNumLCDGauage(bool bLCD)
		{
			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);
			Brush brushNeedle = new SolidBrush(m_colorNeedle);
			Brush brushBand = new SolidBrush(m_colorAlarmBand);
			Brush brushAL = new SolidBrush(m_colorText);
			object obj = null;
			if (m_sBackgroundImageFilename.Length <= 0)
			{
				obj = Resource1.ResourceManager.GetObject("numeric_1", Resource1.Culture);
			}
			else
			{
				string sImgName = m_sBackgroundImageFilename.ToLower().Replace(".jpg", "").Replace(".png", "");
				obj = Resource1.ResourceManager.GetObject(sImgName, Resource1.Culture);
				if (obj == null)
					obj = Resource1.ResourceManager.GetObject("numeric_1", Resource1.Culture);
			}

			if (m_nWidth <= 10) 
				m_nWidth = 162;
			if (m_nHeight <= 10) 
				m_nHeight = 100;

			if (m_nWidth < 130) 
				m_nWidth = 130;
			if (m_nHeight < 60) 
				m_nHeight = 60;

			int iCanvasWidth = m_nWidth;
			int iCanvasHeight = m_nHeight;

			System.Drawing.Image tempCanvas = new Bitmap(iCanvasWidth, iCanvasHeight);
			Graphics graphics = Graphics.FromImage(tempCanvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			
			LinearGradientBrush linGrBrush;
			linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, tempCanvas.Width, tempCanvas.Height), gradientColorLight, gradientColorDark, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0,0, tempCanvas.Width, tempCanvas.Height);

			int iTitleSpacer = 14;
			if (!m_sTitle.Contains("\r\n(x") && m_fScalingUnit != 1 && m_fScalingUnit != 0) m_sTitle = m_sTitle + "\r\n(x" + m_fScalingUnit + ")";

			int imageSpacerX = iCanvasWidth;
			int imageSpacerY = iCanvasHeight - iTitleSpacer;
			System.Drawing.Image image = new Bitmap((Bitmap)obj, imageSpacerX, imageSpacerY);
			Graphics imageGraphics = Graphics.FromImage(image);
			imageGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

			//Draw text on the background image
			float fScaleWidth = image.Width;
			float fScaleHeight = image.Height;
			// Font scale factors relative to the face size; a 100 px tall canvas gives an 86 px
			// face and a factor of about 1.02, so the digital font is about 18.4 pt.
			float fFontSizeX = imageSpacerX / 135.0f;
			float fFontSizeY = imageSpacerY / 84.0f;

			FontFamily fontFamily;
			Font fontNum;
			float fFontSize;
			// The embedded font bytes are registered in a private collection so the font can be
			// used without being installed.
			PrivateFontCollection fonts = new PrivateFontCollection();
			unsafe {
				// fixed pins the byte array so its address stays valid while AddMemoryFont reads
				// from it.
				fixed(byte* pFontData = Resource1.DS_DIGIB)
				{
					fonts.AddMemoryFont((IntPtr)pFontData, Resource1.DS_DIGIB.Length);
				}
			}
			fontFamily = fonts.Families[0];

			if (bLCD)
			{
				fFontSize = 18 * fFontSizeY;
				fontNum = new Font(
					fontFamily,
					fFontSize,
					FontStyle.Bold);
			}
			else
			{
				fFontSize = m_nTextSize * 1.1f * fFontSizeY;
				fontNum = new Font(
					"Microsoft Sans Serif",
					fFontSize,
					FontStyle.Regular);
			}

			// The placeholder text is always replaced by one of the formatted strings below.
			string str = "88888888";
			if (bLCD)
			{
				if (m_bShowCurrency)
				{
					str = Valraria.Data.MxDouble.ToCurrencyString(m_fActualValue, CultureInfo.CurrentCulture, m_sCorporateCurrencyPrefix);
				}
				else
				{
					str = m_fActualValue.ToString("N", CultureInfo.CurrentCulture);
				}
			}
			else
			{
				if (m_bShowCurrency)
				{
					str = Valraria.Data.MxDouble.ToCurrencyString(m_fActualValue, CultureInfo.CurrentCulture, m_sCorporateCurrencyPrefix);
				}
				else
				{
					// A new CultureInfo created with user overrides off is writable, so its
					// decimal digit count can be set without touching the shared current culture.
					System.Globalization.NumberFormatInfo format = new CultureInfo(CultureInfo.CurrentCulture.ToString(), false).NumberFormat;
					format.NumberDecimalDigits = m_nDecimals;
					str = m_fActualValue.ToString("N", format);
				}
			}

			// The text box spans the middle 80% of the face width and is centred vertically on the
			// measured text height.
			float strCanvasWidth = (float)(image.Width * 0.8);
			SizeF size = imageGraphics.MeasureString(str, fontNum);
			RectangleF recString = new RectangleF(
													(float)(image.Width * 0.1), 
													(image.Height - size.Height) / 2, 
													strCanvasWidth, 
													size.Height);

			StringFormat strFormat = new StringFormat();		
			strFormat.Alignment = (bLCD) ? StringAlignment.Far : StringAlignment.Center;
			// When not formatting as currency but the raw input already starts with a currency
			// symbol, the raw text is shown as given.
			if (!m_bShowCurrency && m_sActualValue.Length > 0 && m_sActualValue.StartsWith(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol))
				str = m_sActualValue;

			if (m_bAlarmEnable && m_fActualValue >= m_fAlarmValue)
				imageGraphics.DrawString(str, fontNum, brushBand, recString, strFormat);
			else
				imageGraphics.DrawString(str, fontNum, brushNeedle, recString, strFormat);

			int iInnerCanvasWidth = image.Width;
			int iInnerCanvasHeight = image.Height;

			int iMainImgLeftPos = (iCanvasWidth - iInnerCanvasWidth) / 2;
			int iMainImgTopPos = 5;
			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, iCanvasWidth, iCanvasHeight);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, iCanvasWidth, iCanvasHeight);
			}
			else
			{
				graphics.DrawImage(image, 
					iMainImgLeftPos, 
					iMainImgTopPos,
					iInnerCanvasWidth,
					iInnerCanvasHeight);
			}

			Brush brushTitle = new SolidBrush(m_colorTitleText);
			DrawFramedImage(tempCanvas, m_sTitle, fontTitle, brushTitle);

			obj = null;
			tempCanvas.Dispose();
			tempCanvas = null;
			fontTitle.Dispose();
			fontTitle = null;
			fontNum.Dispose();
			fontNum = null;
			fontFamily.Dispose();
			fonts.Dispose();

			graphics.Dispose();
			graphics=null;
			imageGraphics.Dispose();
			imageGraphics=null;
			// Release memory before exiting
			image.Dispose();
			image=null;

			brushBand.Dispose();
			brushAL.Dispose();
			brushNeedle.Dispose();
			brushTitle.Dispose();
			brushBand = null;
			brushAL = null;
			brushNeedle = null;
		}


		/// <summary>
		/// Draws the thermometer. A "bottom" image (the alarm variant when alarmed) is drawn at
		/// full height, and a "top" image is drawn over it, clipped to the area above the value
		/// level, so the bottom image shows only from the level down. Scale labels sit to the left,
		/// the value text above, and an alarm marker beside the tube. Canvas height is at least 240
		/// px.
		/// </summary>
		private void RenderThermometerImg()
		{
			m_fMaxValue = m_fActualValue;
			SetStartEndAndGridIntervalValues(ref m_fMaxValue, ref m_fTicDelta, ref m_fTicDeltaMinor);
			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);

			int iMajorTickCount = (int)((m_fMaxValue - m_fMinValue) / m_fTicDelta);
			double fmaxValue = m_fMaxValue;
			double fminValue = m_fMinValue;
			double ftickInterval = m_fTicDelta;
			double factualValue = m_fActualValue;
			// Adds steps until the scale covers the value, raising the end with them; since the
			// scale already comes from the value, this rarely runs.
			while(factualValue > ftickInterval * iMajorTickCount)
			{
				iMajorTickCount++;
				fmaxValue = ftickInterval * iMajorTickCount;
			}
			// The alarm state picks both the bottom image and the value text colour.
			Image bgTop = Resource1.thermo_bgTop;
			Image bttBottom;
			Brush brushThermo;
			if (m_bAlarmEnable && m_fActualValue >= m_fAlarmValue)
			{
				brushThermo = new SolidBrush(m_colorAlarmBand);
				bttBottom = Resource1.thermo_alarm;
			}
			else
			{
				brushThermo = new SolidBrush(m_colorNeedle);
				bttBottom = Resource1.thermo_bgBottom;
			}

			if (m_nWidth <= 10) m_nWidth = 162;
			if (m_nHeight <= 10) m_nHeight = 100;

			if (m_nWidth < 130) m_nWidth = 130;
			// Height is raised to at least 240, leaving room for the 45 px top margin, the 15 px
			// bottom margin and the 14 px title allowance.
			if (m_nHeight < 240) m_nHeight = 240;

			int iCanvasWidth = m_nWidth;
			int iCanvasHeight = m_nHeight;

			System.Drawing.Image tempCanvas = new Bitmap(iCanvasWidth, iCanvasHeight);
			Graphics graphics = Graphics.FromImage(tempCanvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			
			LinearGradientBrush linGrBrush;
			linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, tempCanvas.Width, tempCanvas.Height), gradientColorLight, gradientColorDark, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0,0, tempCanvas.Width, tempCanvas.Height);

			int iGraphTopMargin = 45;
			int iGraphBottomMargin = 15;
			int iTitleHeight = 14;
			Brush brushText = new SolidBrush(m_colorText);

			Font fontText = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);

			if (!m_sTitle.Contains("\r\n(x") && m_fScalingUnit != 1 && m_fScalingUnit != 0) m_sTitle = m_sTitle + "\r\n(x" + m_fScalingUnit + ")";

			// Tube images take 36% of the width and the height left after margins: a 240 px canvas
			// gives 240 − 45 − 14 − 15 = 166 px.
			int iBgWidth = (int)(iCanvasWidth * 0.36);
			int iBgHeight = iCanvasHeight - iGraphTopMargin - iTitleHeight - iGraphBottomMargin;
			bgTop = new Bitmap(bgTop, iBgWidth, iBgHeight);
			bttBottom = new Bitmap(bttBottom, iBgWidth, iBgHeight);

			Brush brushScale = new SolidBrush(m_colorText);
			Font fontScale = new Font("Microsoft Sans Serif", 8);
			float height = bgTop.Height + iGraphTopMargin + iGraphBottomMargin;
			float bgTopX = 0;

			// A scratch bitmap exists only to measure the widest label, which decides where the
			// tube starts.
			Bitmap temMesureBitmap = new Bitmap(200, 200);
			Graphics tempGraph = Graphics.FromImage(temMesureBitmap);
			string szLastMajorTick = string.Format("{0}", fmaxValue);
			SizeF szfMaxMajorTick = tempGraph.MeasureString(szLastMajorTick, fontScale);
			bgTopX = szfMaxMajorTick.Width;
			float iLastMajorTickStrHeight = szfMaxMajorTick.Height;
			tempGraph.Dispose();
			temMesureBitmap.Dispose();

			//Calculate and show graph size
			float fXPos = bgTopX;
			float fYStartPos = height - iGraphBottomMargin;
			// Pixels per step use integer division: 166 px over 10 steps gives 16, not 16.6.
			float fYScaleEasySpacer = bgTop.Height / iMajorTickCount;
			float fScaleXOffset = -10;

			// The −10 offset pulls the tube 10 px left over the label column.
			Bitmap bmpFull = new Bitmap((int)bgTopX + (int)fScaleXOffset + bgTop.Width, (int)height);
			Graphics bmpGrp = Graphics.FromImage(bmpFull);
			bmpGrp.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

			float fScaleX = 0;
			float fScaleY = 0;
			float fBgBtmX = 0;
			float fBgBtmY = 0;
			fBgBtmX = bgTopX + fScaleXOffset;
			fBgBtmY = iGraphTopMargin;
			// Both images start 5 px below the top margin.
			bmpGrp.DrawImage(bttBottom, (int)fBgBtmX, (int)(fBgBtmY + 5), bttBottom.Width, bttBottom.Height);

			double fValueDelta = ftickInterval * iMajorTickCount;
			// Level line: the baseline minus value × pixels per unit. With baseline 211, 16 px per
			// step of 5 and value 25, it is 211 − 80 = 131, so the top image shows only above y
			// 131.
			double fValueRange = fYStartPos - (factualValue - fminValue) * (fYScaleEasySpacer / ftickInterval);
			Rectangle rec = new Rectangle((int)fBgBtmX, 0, bgTop.Width, (int)fValueRange);
			bmpGrp.SetClip(rec);
			bmpGrp.DrawImage(bgTop, (int)fBgBtmX, (int)(fBgBtmY + 5), bgTop.Width, bgTop.Height);
			bmpGrp.ResetClip();

			int i = 0;
			fValueDelta = fminValue;
			float fScaleInnerXPos = 0;
			Font tmpScaleFont = fontScale;
			Brush tmpBrushText = brushScale;
			// Labels run up to m_fMaxValue, the scale end before any growth above.
			while (fValueDelta <= m_fMaxValue)
			{
				string str = string.Format("{0}", fValueDelta);
				SizeF measureInner = bmpGrp.MeasureString(str, tmpScaleFont);
				fScaleX = fXPos - measureInner.Width;
				fScaleY = fYStartPos - fYScaleEasySpacer * i;
				bmpGrp.DrawString(str, tmpScaleFont, tmpBrushText, fScaleX, fScaleY - measureInner.Height / 2);
				fScaleInnerXPos = measureInner.Width;
				i++;
				fValueDelta += ftickInterval;
			} 

			// The drawing is offset by half the spare width measured against the tube image, not
			// the full drawing's width.
			int fScaleOffsetX = (iCanvasWidth - bttBottom.Width) / 2;

			string szActualValue = "";
			if (m_bShowCurrency)
			{
				szActualValue = Valraria.Data.MxDouble.ToCurrencyString(factualValue, CultureInfo.CurrentCulture, m_sCorporateCurrencyPrefix);
			}
			else
			{
				szActualValue = factualValue.ToString("N", CultureInfo.CurrentCulture);
			}


			Font actualValueFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);

			//Draw the height actual value
			float strCanvasX = (fScaleOffsetX + fScaleInnerXPos + fScaleXOffset + bgTop.Width / 2);
			// The value text box is centred on a point near the tube's middle, sits 20 px from the
			// top and fills the rest of the top margin.
			float strCanvasWidth = (iCanvasWidth - strCanvasX) * 2;
			float szActualY = graphics.MeasureString(szActualValue, actualValueFont, (int)strCanvasWidth).Height;
			float strActualHeight = graphics.MeasureString(szActualValue, actualValueFont).Height;
			RectangleF recString;
			recString = new RectangleF();
			recString.X = iCanvasWidth - strCanvasWidth;
			recString.Y = 20;
			recString.Width = iCanvasWidth - recString.X;
			recString.Height = iGraphTopMargin - recString.Y;

			StringFormat strFormat = new StringFormat();		
			strFormat.Alignment = StringAlignment.Center;
			if (!m_bPrivateIndicator && !m_bPrivateMetric)
				graphics.DrawString(szActualValue, actualValueFont, brushThermo, recString, strFormat);

			// Draw the alarm value
			if (m_bAlarmEnable)
			{
				// The marker is a small filled triangle pointing at the alarm level, placed at a
				// fixed fraction across the tube, and drawn only when the alarm lies between 0 and
				// the scale end.
				if (m_fMaxValue > m_fAlarmValue && m_fAlarmValue >= 0)
				{
					// Draw triangle to indicate the alarm
					float fAlarmYPos = (float)(fYStartPos - (m_fAlarmValue - fminValue) * (fYScaleEasySpacer / ftickInterval));
					GraphicsPath pathAlarm = new GraphicsPath();
					float xScale = 0.64912283f;
					float alarmXStart = bgTopX + fScaleXOffset + bgTop.Width * xScale;   
					float alarmXEnd = alarmXStart + 10;   
					pathAlarm.AddLine(alarmXStart, fAlarmYPos, alarmXEnd, fAlarmYPos - 5);
					alarmXEnd = alarmXStart + 10;
					pathAlarm.AddLine(alarmXEnd, fAlarmYPos - 5, alarmXEnd, fAlarmYPos + 5);
					Brush parmBursh = new SolidBrush(Color.Brown);
					bmpGrp.FillPath(parmBursh, pathAlarm);
				}
			}

			// Private states cover the whole drawing, but the value text is suppressed separately
			// above.
			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, iCanvasWidth, iCanvasHeight);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, iCanvasWidth, iCanvasHeight);
			}
			else
			{
				graphics.DrawImage(bmpFull, fScaleOffsetX, 0, bmpFull.Width, bmpFull.Height);
			}
			Brush brushTitle = new SolidBrush(m_colorTitleText);
			DrawFramedImage(tempCanvas, m_sTitle, fontTitle, brushTitle);

			bgTop.Dispose();
			bgTop = null;
			bttBottom.Dispose();
			bttBottom = null;

			graphics.Dispose();
			graphics=null;
			bmpGrp.Dispose();
			bmpGrp=null;
			bmpFull.Dispose();
			bmpFull = null;

			tempCanvas.Dispose();
			tempCanvas=null;

			rec = default(Rectangle);
			fontTitle.Dispose();
			fontTitle = null;
			fontScale.Dispose();
			fontScale = null;
			fontText.Dispose();
			fontText = null;
			actualValueFont.Dispose();
			actualValueFont = null;

			brushScale.Dispose();
			brushThermo.Dispose();
			brushTitle.Dispose();
			brushScale = null;
			brushThermo = null;
			brushTitle = null;
		}

		/// <summary>
		/// Draws the colour bar: a vertical bar image shown only from the value level down, scale
		/// labels on its left, the value printed just above the fill, and an optional alarm
		/// triangle on its right. The scale comes from the value through
		/// SetStartEndAndGridIntervalValues; canvas height is at least 240 px.
		/// </summary>
		private void RenderColorBarImg()
		{
			m_fMaxValue = m_fActualValue;
			SetStartEndAndGridIntervalValues(ref m_fMaxValue, ref m_fTicDelta, ref m_fTicDeltaMinor);
			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);


			int iMajorTickCount = (int)((m_fMaxValue - m_fMinValue) / m_fTicDelta);
			double fmaxValue = m_fMaxValue;
			double fminValue = m_fMinValue;
			double ftickInterval = m_fTicDelta;
			double factualValue = m_fActualValue;
			// Steps are added until the scale covers the value. Unlike the thermometer, the end
			// value used by the label loop is left as it was.
			while(factualValue > ftickInterval * iMajorTickCount)
			{
				iMajorTickCount++;
			}
			object obj = null;
			string sBgImgName = m_sBackgroundImageFilename;
			if (sBgImgName == null || sBgImgName.Length <= 0)
			{
				obj = Resource1.ResourceManager.GetObject("colorbar_1", Resource1.Culture);
			}
			else
			{
				// This renderer also strips ".bmp" before the resource lookup.
				string sImgName = sBgImgName.ToLower().Replace(".jpg", "").Replace(".bmp", "").Replace(".png", "");
				obj = Resource1.ResourceManager.GetObject(sImgName, Resource1.Culture);
				if (obj == null)
					obj = Resource1.ResourceManager.GetObject("colorbar_1", Resource1.Culture);
			}

			if (m_nWidth <= 10) m_nWidth = 162;
			if (m_nHeight <= 10) m_nHeight = 100;

			if (m_nWidth < 130) m_nWidth = 130;
			if (m_nHeight < 240) m_nHeight = 240;

			int iCanvasWidth = m_nWidth;
			int iCanvasHeight = m_nHeight;

			System.Drawing.Image tempCanvas = new Bitmap(iCanvasWidth, iCanvasHeight);
			Graphics graphics = Graphics.FromImage(tempCanvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			
			LinearGradientBrush linGrBrush;
			linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, tempCanvas.Width, tempCanvas.Height), gradientColorLight, gradientColorDark, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0,0, tempCanvas.Width, tempCanvas.Height);

			int iGraphTopMargin = 35;
			int iGraphBottomMargin = 15;
			int iTitleHeight = 14;
			Brush brushText = new SolidBrush(m_colorText);
			Font fontText = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);

			if (!m_sTitle.Contains("\r\n(x") && m_fScalingUnit != 1 && m_fScalingUnit != 0) m_sTitle = m_sTitle + "\r\n(x" + m_fScalingUnit + ")";

			// The bar image is 25% of the canvas width, with height left after the 35 px top
			// margin, 15 px bottom margin and 14 px title allowance.
			int iBgWidth = (int)(iCanvasWidth * 0.25);
			int iBgHeight = iCanvasHeight - iGraphTopMargin - iTitleHeight - iGraphBottomMargin;
			System.Drawing.Image image = new Bitmap((Bitmap)obj, iBgWidth, iBgHeight);
			obj = null;
			Brush brushThermo = new SolidBrush(m_colorNeedle);
			float iBgWidthCalc = image.Width;
			float iBgHeightCalc = image.Height;

			Brush brushScale = new SolidBrush(Color.Gray);
			Font fontScale = new Font("Microsoft Sans Serif", 8);
			float height = (float)(iBgHeightCalc + iGraphTopMargin + iGraphBottomMargin);
			float bgTopX = 0;

			Bitmap tempGraphObjForMeasure = new Bitmap(200, 200);
			Graphics tempGraph = Graphics.FromImage(tempGraphObjForMeasure);

			float iLastMajorTickStrHeight = 0;
			// Room for labels is reserved only when scale display is enabled; otherwise labels
			// start at x 0 and are drawn partly off the left edge.
			bool bEnableScale = m_bEnableScale;
			if (bEnableScale)
			{
				// Width is measured on the last whole step: a maximum of 30 with step 5 measures
				// "30".
				double fValue = m_fMaxValue - m_fMaxValue % ftickInterval;
				string szLastMajorTick = string.Format("{0}", fValue);
				SizeF szfMaxMajorTick = tempGraph.MeasureString(szLastMajorTick, fontScale);

				bgTopX = szfMaxMajorTick.Width;
				iLastMajorTickStrHeight = szfMaxMajorTick.Height;
			}
			tempGraph.Dispose();
			tempGraphObjForMeasure.Dispose();

			//Calculate and show graph size
			float fXPos = bgTopX;
			float fYStartPos = height - iGraphBottomMargin;
			// Float division here, so 186 px over 6 steps gives 31 px per step.
			float fYScaleEasySpacer = iBgHeightCalc / iMajorTickCount;
			float fScaleXOffset = 3;

			// The drawing holds labels, a 3 px gap, the bar and 20 px for the alarm triangle.
			Bitmap imageBmp = new Bitmap((int)bgTopX + (int)(fScaleXOffset + iBgWidthCalc + 20), (int)height);
			Graphics bmpGrp = Graphics.FromImage(imageBmp);
			bmpGrp.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

			float fScaleX = 0;
			float fScaleY = 0;
			float fBgBtmX = 0;
			float fBgBtmY = 0;

			fBgBtmX = bgTopX + fScaleXOffset;
			fBgBtmY = iGraphTopMargin;

			//Draw color in accordance with the background image
			double fValueDelta = ftickInterval * iMajorTickCount;
			// The image is drawn with its top at the value level and clipped to the strip between
			// that level and the baseline, so a higher value reveals more of the image.
			double fValueRange = fYStartPos - (factualValue - fminValue) * (fYScaleEasySpacer / ftickInterval);
			Rectangle rec = new Rectangle((int)(fBgBtmX + fScaleXOffset), (int)fValueRange, iBgWidth, (int)(fYStartPos - fValueRange));
			bmpGrp.SetClip(rec);
			bmpGrp.DrawImage(image, (int)(fBgBtmX + fScaleXOffset), (int)fValueRange, iBgWidth, iBgHeight);
			bmpGrp.ResetClip();

			//Output major tick value at the left side
			int iMajorIndex = 0;
			fValueDelta = fminValue;
			float fScaleInnerXPos = 0;
			Font tmpScaleFont = fontScale;
			Brush tmpBrushText = brushScale;
			// Labels run from the minimum to the scale end, each vertically centred on its step
			// line.
			while(fValueDelta <= fmaxValue)
			{
				string str = string.Format("{0}", fValueDelta);
				SizeF measureInner = bmpGrp.MeasureString(str, tmpScaleFont);
				fScaleX = fXPos - measureInner.Width;
				fScaleY = fYStartPos - fYScaleEasySpacer * iMajorIndex;
				iLastMajorTickStrHeight = measureInner.Height;
				fScaleInnerXPos = measureInner.Width;
				bmpGrp.DrawString(str, tmpScaleFont, tmpBrushText, fScaleX, fScaleY - iLastMajorTickStrHeight / 2);
				iMajorIndex++;
				fValueDelta += ftickInterval;
			} 

			// The triangle sits just right of the bar at the alarm level, shown only when the
			// alarm lies between 0 and the scale end.
			if (m_bAlarmEnable)
			{
				if (m_fMaxValue > m_fAlarmValue && m_fAlarmValue >= 0)
				{
					// Draw triangle to indicate the alarm
					float fAlarmTriangleYPos = (float)(fYStartPos - (m_fAlarmValue - fminValue) * (fYScaleEasySpacer / ftickInterval));
					GraphicsPath pathAlarm = new GraphicsPath();
					float alarmYPos = fAlarmTriangleYPos;
					float alarmXStart = bgTopX + iBgWidthCalc;   
					float alarmXEnd = alarmXStart + 10;   
					pathAlarm.AddLine(alarmXStart, alarmYPos, alarmXEnd, alarmYPos - 5);
					alarmXEnd = alarmXStart + 10;   
					pathAlarm.AddLine(alarmXEnd, alarmYPos - 5, alarmXEnd, alarmYPos + 5);
					Brush brushRed = new SolidBrush(m_colorAlarmBand);
					bmpGrp.FillPath(brushRed, pathAlarm);
				}
			}
			float fScaleOffsetX = (iCanvasWidth - imageBmp.Width) / 2;

			// The drawing is centred horizontally on the canvas.
			int iX = (iCanvasWidth - imageBmp.Width) / 2;
			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, iCanvasWidth, iCanvasHeight);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, iCanvasWidth, iCanvasHeight);
			}
			else
			{
				graphics.DrawImage(imageBmp, iX, 0, imageBmp.Width, imageBmp.Height);
			}

			//Draw the actual value
			string szActualValue = "";
			if (m_bShowCurrency)
			{
				szActualValue = Valraria.Data.MxDouble.ToCurrencyString(factualValue, CultureInfo.CurrentCulture, m_sCorporateCurrencyPrefix);
			}
			else
			{
				szActualValue = factualValue.ToString("N", CultureInfo.CurrentCulture);
			}

			Font actualValueFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);

			//Draw the height actual value
			float strCanvasX = (fScaleOffsetX + fScaleInnerXPos + fScaleXOffset + iBgWidthCalc / 2);
			// The value text box is centred on roughly the bar's midline.
			float strCanvasWidth = (iCanvasWidth - strCanvasX) * 2;
			float szActualY = graphics.MeasureString(szActualValue, actualValueFont, (int)strCanvasWidth).Height;
			float strActualHeight = graphics.MeasureString(szActualValue, actualValueFont).Height;
			RectangleF recString;
			recString = new RectangleF();
			recString.X = iCanvasWidth - strCanvasWidth;
			// The value text is placed 2 px above the top of the fill, so it rises with the value.
			recString.Y = (float)(fValueRange - strActualHeight - 2);
			recString.Width = iCanvasWidth - recString.X;
			recString.Height = szActualY;

			StringFormat strFormat = new StringFormat();		
			strFormat.Alignment = StringAlignment.Center;
			if (!m_bPrivateIndicator && !m_bPrivateMetric)
				graphics.DrawString(szActualValue, actualValueFont, brushThermo, recString, strFormat);

			Brush brushTitle = new SolidBrush(m_colorTitleText);
			DrawFramedImage(tempCanvas, m_sTitle, fontTitle, brushTitle);

			image.Dispose();
			image=null;

			graphics.Dispose();
			graphics=null;
			bmpGrp.Dispose();
			bmpGrp=null;
			imageBmp.Dispose();
			imageBmp = null;

			tempCanvas.Dispose();
			tempCanvas=null;
			fontTitle.Dispose();
			fontTitle = null;
			fontScale.Dispose();
			fontScale = null;
			fontText.Dispose();
			fontText = null;

			brushScale.Dispose();
			brushThermo.Dispose();
			brushTitle.Dispose();
			brushScale = null;
			brushThermo = null;
			brushTitle = null;
		}

		/// <summary>
		/// Draws a bar chart with GDI+: a legend of colour swatches and names placed by legend
		/// position, a value axis with labels and optional grid lines, one bar per member
		/// indicator, and an image map with one rectangle per bar. Bars use m_fMaxValue and
		/// m_fTicDelta as they stand. Nothing is drawn inside the frame unless the legend has a
		/// non-zero size.
		/// </summary>
		private void RenderBarChart()
		{
			float spacer = 5;
			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);
			Brush brushTitle = new SolidBrush(m_colorTitleText);
			Image canvas = new Bitmap(m_nWidth, m_nHeight);
			Graphics graphics = Graphics.FromImage(canvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			
			// Fill Color in Canvas
			LinearGradientBrush linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, m_nWidth, m_nHeight), gradientColorLight, m_colorBackground, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0, 0, m_nWidth, m_nHeight);
			SizeF sizeTitle = graphics.MeasureString(m_sTitle, fontTitle);
			Font fontlegend = new Font("Microsoft Sans Serif", (float)(m_nLegendFontSize * 0.8));
			Brush brushText = new SolidBrush(m_colorText);
			float barWidth = 20;
			float barHeight = fontlegend.GetHeight();
			float spaceBarText = 5;
			float legendWidth = 0;
			float legendHeight = 0;
			// The legend is as wide as the longest entry (20 px swatch, 5 px gap, text, 5 px), and
			// one font height plus 5 px per entry tall.
			foreach(string key in m_listGroupIndicators)
			{
				string szStrLegend;
				if (m_mapIndicatorNames != null && m_mapIndicatorNames.ContainsKey(key))
				{
					szStrLegend = m_mapIndicatorNames[key];
				}
				else
				{
					szStrLegend = "";
				}
				SizeF sizeStrLegend = graphics.MeasureString(szStrLegend, fontlegend);
				float iLegendLenghth = barWidth + spaceBarText + sizeStrLegend.Width + spaceBarText;
				if (legendWidth < iLegendLenghth)
					legendWidth = iLegendLenghth;
				legendHeight += barHeight + spacer;
			}

			float legendPosX;
			float legendPosY;
			// Top or bottom legends leave the full width to the plot and take height instead; side
			// legends take width and leave the height.
			switch(m_nLegendPosition)
			{
				case (int)DashboardLegendPositions.DSPLegendPositions_Top: // top
				case (int)DashboardLegendPositions.DSPLegendPositions_Bottom: // bottom
					legendPosX = m_nWidth;
					break;
				default: // left and right 
					legendPosX = m_nWidth - legendWidth - spaceBarText;
					break;
			}

			switch(m_nLegendPosition)
			{
				case (int)DashboardLegendPositions.DSPLegendPositions_Top: // top
				case (int)DashboardLegendPositions.DSPLegendPositions_Bottom: // bottom
					legendPosY = m_nHeight - sizeTitle.Height - spacer * 2 - legendHeight;
					break;
				default: // left and right
					legendPosY = m_nHeight - sizeTitle.Height - spacer * 2;
					break;
			}
			if (legendWidth > 0 && legendHeight > 0)
			{
				// Draw Color Bars and Legends 
				Image legendCanvas = new Bitmap((int)legendWidth, (int)legendHeight);
				// Entry i uses colour or image i, falling back to a default colour or "colorbar_1"
				// when the lists are shorter.
				Graphics legendGraphics = Graphics.FromImage(legendCanvas);
				legendGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

				legendGraphics.FillRectangle(linGrBrush, 0 , 0, legendWidth, legendHeight);
				float legendStartX = 0;
				float legendStartY = 0;
				System.Object objLegendBarImg = null;
				for (int iter = 0 ; iter < m_listGroupIndicators.Count ; iter++)
				{
					string key = m_listGroupIndicators[iter];

					string szBarColor = "";
					if (m_listGroupIndicatorsValueColors != null && m_listGroupIndicatorsValueColors.Count > iter)
					{
						szBarColor = m_listGroupIndicatorsValueColors[iter];
					}
					else
					{
						szBarColor = "#2f3293";
					}

					string szLegendBarImg = "";
					if (m_listGroupIndicatorsValueImgs != null && m_listGroupIndicatorsValueImgs.Count > iter)
					{
						szLegendBarImg = m_listGroupIndicatorsValueImgs[iter];
					}
					else
					{
						szLegendBarImg = "colorbar_1";
					}


					// With images enabled, the named resource is drawn as the swatch; otherwise a
					// solid swatch in the entry's colour.
					if (m_bUserBarImage)
					{
						objLegendBarImg = null;
						if (szLegendBarImg.Length <= 0)
						{
							objLegendBarImg = Resource1.ResourceManager.GetObject("colorbar_1", Resource1.Culture);
						}
						else
						{
							string sImgName = szLegendBarImg.ToLower().Replace(".jpg", "");
							objLegendBarImg = Resource1.ResourceManager.GetObject(sImgName, Resource1.Culture);
						}
						Bitmap bmpLegendBarImg = (Bitmap) objLegendBarImg;

						legendGraphics.DrawImage(bmpLegendBarImg, legendStartX, legendStartY, barWidth, barHeight);
					}
					else
					{
						//Find corresponding bar color
						if (szBarColor == null || szBarColor.Length <= 0) szBarColor = "#2f3293";

						Brush brushBARFILL = new SolidBrush(ColorTranslator.FromHtml(szBarColor));
						legendGraphics.FillRectangle(brushBARFILL, legendStartX, legendStartY, barWidth, barHeight);
					}
					legendStartX += barWidth + spacer;
					string szLegendString;
					if (m_mapIndicatorNames != null && m_mapIndicatorNames.ContainsKey(key))
					{
						szLegendString = m_mapIndicatorNames[key];
					}
					else
					{
						szLegendString = key;
					}
					legendGraphics.DrawString(szLegendString, fontlegend, brushText, legendStartX, legendStartY);
					legendStartX = 0;
					legendStartY += barHeight + spacer;
				}

				float legendCalulaatedX = 0;
				float legendCalulaatedY = 0;
				float recTopLeftX = 0;
				float recTopLeftY = 0;
				float frameOffsetX = 0;
				float frameOffsetY = 0;
				if (m_bitmapFrameTopLeft != null) 
				{
					frameOffsetX += m_bitmapFrameTopLeft.Width;
					frameOffsetY += m_bitmapFrameTopLeft.Height;
				}
				// Places the legend and the plot so they do not overlap, clamping the legend
				// inside the canvas. recTopLeftX/Y record where the plot lands, which the
				// image-map coordinates need.
				switch(m_nLegendPosition)
				{
					case (int)DashboardLegendPositions.DSPLegendPositions_Top: // top
						legendCalulaatedY += spacer * 2 + sizeTitle.Height;
						legendCalulaatedX = (m_nWidth - legendWidth) / 2;

						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;

						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;

						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;

						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;

						recTopLeftX = 0;
						recTopLeftY = legendCalulaatedY + legendHeight + spacer;
						break;
					case (int)DashboardLegendPositions.DSPLegendPositions_Bottom: // buttom
						legendCalulaatedX = (m_nWidth - legendWidth) / 2;
						legendCalulaatedY = spacer + sizeTitle.Height + spacer + legendPosY + spacer;
						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;
						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;
						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;
						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;
						recTopLeftX = 0;
						recTopLeftY = spacer + sizeTitle.Height + spacer;
						break;
					case (int)DashboardLegendPositions.DSPLegendPositions_Right: // right
						legendCalulaatedX = legendPosX + spacer;
						legendCalulaatedY = 2 * spacer + sizeTitle.Height;
						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;
						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;
						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;
						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;
						recTopLeftX = 0;
						recTopLeftY = spacer + sizeTitle.Height + spacer;
						break;
					case (int)DashboardLegendPositions.DSPLegendPositions_Left: // left
					default:
						legendCalulaatedX = spacer;
						legendCalulaatedY = 2 * spacer + sizeTitle.Height;
						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;
						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;
						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;
						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;
						recTopLeftX = legendCalulaatedX + legendWidth + spacer;
						recTopLeftY = spacer + sizeTitle.Height + spacer;
						break;
				}
				if (!m_bPrivateIndicator && !m_bPrivateMetric)
					graphics.DrawImage(legendCanvas, legendCalulaatedX, legendCalulaatedY);

				// Draw charts
				Image imgInnerCanvas = new Bitmap((int)legendPosX, (int)legendPosY);
				// The plot is drawn on its own bitmap sized by the space left for it, then copied
				// to the canvas at recTopLeftX/Y.
				Graphics imgInnerGraphics = Graphics.FromImage(imgInnerCanvas);
				imgInnerGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				Font legendFont = new Font("Microsoft Sans Serif", 8);

				// Background Color
				imgInnerGraphics.FillRectangle(linGrBrush, 0, 0, legendPosX, legendPosY);
				float calXAxisStrWidth = 0f;
				double fminValue = m_fMinValue;

				SizeF sizeStr = default(SizeF);
				// Finds the widest axis label; after the loop, sizeStr holds the last label's
				// size, which sets the axis origin.
				while (fminValue <= m_fMaxValue)
				{
					string str = string.Format("{0}", fminValue);
					sizeStr = imgInnerGraphics.MeasureString(str, legendFont);
					if (calXAxisStrWidth < sizeStr.Width)
						calXAxisStrWidth = sizeStr.Width;

					fminValue += m_fTicDelta;
				} 

				// Vertical space per step: 200 px of plot with 13 px labels leaves 174 px, and
				// 0..50 by 10 is 6 steps, so 29 px each.
				float calYAxisStrHeight = legendPosY - sizeStr.Height * 2;
				int iMajorTickCount = (int)((m_fMaxValue - m_fMinValue) / m_fTicDelta) + 1;
				float fIncrement = calYAxisStrHeight / iMajorTickCount;

				//Draw vertical line
				Pen penAxis = new Pen(brushText);
				PointF ptCalOrig = new PointF();
				PointF ptCalOrigYTop = new PointF();
				PointF ptCalOrigXMax = new PointF();
				// The axis origin is just right of the labels and half a label height above the
				// bottom reserve.
				ptCalOrig.X = sizeStr.Width + 1;
				ptCalOrig.Y = calYAxisStrHeight - sizeStr.Height / 2;
				ptCalOrigYTop.X = ptCalOrig.X;
				ptCalOrigYTop.Y = 0;
				ptCalOrigXMax.X = legendPosX;
				ptCalOrigXMax.Y = ptCalOrig.Y;
				imgInnerGraphics.DrawLine(penAxis, ptCalOrig, ptCalOrigYTop);
				imgInnerGraphics.DrawLine(penAxis, ptCalOrig, ptCalOrigXMax);

				// Draw values on vertical axis and horizontal grid lines if
				float calXCordinates = 0;
				// Labels climb from the origin one step at a time. Grid lines are drawn for every
				// label except the first, which already sits on the x axis.
				float calYCordinates = ptCalOrig.Y;
				StringFormat strFormXAxis = new StringFormat();
				strFormXAxis.Alignment = StringAlignment.Far;
				Pen penHorizontal = new Pen(new SolidBrush(ColorTranslator.FromHtml("#CECECE")));

				fminValue = m_fMinValue;
				while (fminValue <= m_fMaxValue)
				{
					string str = string.Format("{0}", fminValue);
					RectangleF rectLabel = new RectangleF(calXCordinates, calYCordinates - ((float)sizeStr.Height / 2), sizeStr.Width, sizeStr.Height);
					imgInnerGraphics.DrawString(str, legendFont, brushText, rectLabel, strFormXAxis);
					if (m_bBarGridOn && fminValue != m_fMinValue)
					{
						//First value is not showing grid line
						PointF ptGraphBegin = new PointF(ptCalOrig.X, calYCordinates);
						PointF ptGraphEnd = new PointF(ptCalOrigXMax.X, calYCordinates);
						imgInnerGraphics.DrawLine(penHorizontal, ptGraphBegin, ptGraphEnd);
					}

					calYCordinates -= fIncrement;
					fminValue += m_fTicDelta;
				} 

				// Pixels per value unit: 29 px per step of 10 gives 2.9, so a value of 35 gives a
				// bar 101.5 px tall.
				float fBarPos = fIncrement / (float)m_fTicDelta;
				calXCordinates = ptCalOrig.X + 3;
				calYCordinates = ptCalOrig.Y;
				string mapAreas = "";
				for (int iter = 0 ; iter < m_listGroupIndicators.Count ; iter++)
				{
					string key = m_listGroupIndicators[iter];
					if (key == null)
					{
						key = "";
					}

					if ((m_mapIndicatorValues != null) && (m_mapIndicatorValues.ContainsKey(key))) 
					{
						string szValue = m_mapIndicatorValues[key];
						// Bars are measured from the minimum and clamped so they never rise above
						// the top of the plot.
						float fValue = (float)((((string.IsNullOrEmpty(szValue)) ? 0 : double.Parse(szValue)) - m_fMinValue) * fBarPos);
						if (fValue > ptCalOrig.Y)
							fValue = ptCalOrig.Y;
						PointF ptValuePointBegin = new PointF(calXCordinates, calYCordinates - fValue);
						PointF ptValuePointEnd = new PointF(calXCordinates + m_nBarWidth, calYCordinates);
						// bar
						if (ptValuePointBegin.Y < 0)
							ptValuePointBegin.Y = 0;
						if (ptValuePointEnd.Y < 0)
							ptValuePointEnd.Y = 0;
						if (ptValuePointBegin.X > legendPosX)
							ptValuePointBegin.X = legendPosX;
						if (ptValuePointEnd.X > legendPosX)
							ptValuePointEnd.X = legendPosX;
						RectangleF recBar = new RectangleF(ptValuePointBegin.X, ptValuePointBegin.Y, m_nBarWidth, fValue);
						Brush barBGFillBrush;
						object objBar = null;
						// With images enabled, the member's image is stretched over the bar
						// ("colorbar_1" when missing); otherwise the bar is filled with its colour
						// or the default.
						if (m_bUserBarImage && m_listGroupIndicatorsValueImgs.Count > iter)
						{
							string szForeImageName = m_listGroupIndicatorsValueImgs[iter];
							if (szForeImageName == null || szForeImageName.Length <= 0)
							{
								objBar = Resource1.ResourceManager.GetObject("colorbar_1", Resource1.Culture);
							}
							else
							{
								string sImgName = szForeImageName.ToLower().Replace(".jpg", "");
								objBar = Resource1.ResourceManager.GetObject(sImgName, Resource1.Culture);
							}

							if (objBar != null)
							{
								Bitmap bmpBar = (Bitmap)objBar;
								imgInnerGraphics.DrawImage(bmpBar, recBar);
							}
						}
						else if (m_bUserBarImage && m_listGroupIndicatorsValueImgs.Count <= iter)
						{
							objBar = null;
							objBar = Resource1.ResourceManager.GetObject("colorbar_1", Resource1.Culture);
							if (objBar != null)
							{
								Bitmap bmpBar = (Bitmap)objBar;
								imgInnerGraphics.DrawImage(bmpBar, recBar);
							}
						}
						else if (m_listGroupIndicatorsValueColors.Count > iter)
						{
							string szBGColor = m_listGroupIndicatorsValueColors[iter];
							if (szBGColor == null || szBGColor.Length <= 0)
								szBGColor = "#2f3293";
							barBGFillBrush = new SolidBrush(ColorTranslator.FromHtml(szBGColor));
							imgInnerGraphics.FillRectangle(barBGFillBrush, recBar);
						}
						else if (m_listGroupIndicatorsValueColors.Count <= iter)
						{
							barBGFillBrush = new SolidBrush(ColorTranslator.FromHtml("#2f3293"));
							imgInnerGraphics.FillRectangle(barBGFillBrush, recBar);
						}


						// text
						SizeF sizeText = imgInnerGraphics.MeasureString(szValue, legendFont);
						// The value text is centred just above the bar's top.
						RectangleF recText = new RectangleF();
						float xText = recBar.X + recBar.Width / 2 - sizeText.Width / 2;
						float yText = recBar.Y - 1 - sizeText.Height;
						recText.X = xText;
						recText.Y = yText;
						recText.Width = sizeText.Width;
						recText.Height = sizeText.Height;
						imgInnerGraphics.DrawString(szValue, legendFont, brushText, recText);
						string szClickThru = "";
						string szDescription = null;
						// Mobile pages use the mobile link table; every other page type uses the
						// desktop table.
						switch (m_eDashboardType)
						{
							case DashboardPageType.DSPType_MobileDevice:
							{
								if (m_mapIndicatorClickThruMobiles != null && m_mapIndicatorClickThruMobiles.ContainsKey(key))
									szClickThru = m_mapIndicatorClickThruMobiles[key];
								break;
							}
							default:
							{
								if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(key))
									szClickThru = m_mapIndicatorClickThrus[key];
								break;
							}
						}
						// The tooltip uses the member's description, then its name, then the chart
						// title.
						if (m_mapIndicatorDescriptions != null && m_mapIndicatorDescriptions.ContainsKey(key))
							szDescription = m_mapIndicatorDescriptions[key];
						if (szDescription == null && m_mapIndicatorNames.ContainsKey(key))
							szDescription = m_mapIndicatorNames[key];
						if (szDescription == null || szDescription == "")
							szDescription = m_sTitle;

						// Area coordinates add the plot's position on the canvas and the frame's
						// top-left size, so they match the final framed image.
						float fTmpPttBeginX = ptValuePointBegin.X + recTopLeftX + frameOffsetX;
						float fTmpPttBeginY = ptValuePointBegin.Y + recTopLeftY + frameOffsetY;
						float fTmpPttFinishedX = ptValuePointEnd.X + recTopLeftX + frameOffsetX;
						float fTmpPttFinishedY = ptValuePointEnd.Y + recTopLeftY + frameOffsetY;
						// Link and description are attribute-encoded before being placed inside
						// the quoted HTML attributes.
						szClickThru = HttpUtility.HtmlAttributeEncode(szClickThru);
						szDescription = HttpUtility.HtmlAttributeEncode(szDescription);

						if (szClickThru.Length > 0)
						{
							mapAreas += string.Format("\r\n<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" href=\"{4}\" alt=\"{5}\" title=\"{6}\"/>", 
								fTmpPttBeginX, fTmpPttBeginY, fTmpPttFinishedX, fTmpPttFinishedY, szClickThru, szDescription, szDescription);
						}
						else
						{
							mapAreas += string.Format("\r\n<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" alt=\"{4}\" title=\"{5}\"/>", 
								fTmpPttBeginX, fTmpPttBeginY, fTmpPttFinishedX, fTmpPttFinishedY, szDescription, szDescription);
						}
					}

					// Every member advances the x position, even one with no value, so bars keep
					// their slots.
					calXCordinates += m_nBarWidth + m_nBarPieSpacer;
				}

				if (m_bPrivateIndicator)
				{
					DrawPrivateIndicator(graphics, canvas.Width, canvas.Height);
				}
				else if (m_bPrivateMetric)
				{
					DrawPrivateMetric(graphics, canvas.Width, canvas.Height);
				}
				else
				{
					graphics.DrawImage(imgInnerCanvas, recTopLeftX, recTopLeftY);
				}

				// The map is named and identified by the attribute-encoded indicator ID.
				m_sClickMapHTML = "\r\n<map name=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\" id=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\">";
				m_sClickMapHTML += mapAreas;
				m_sClickMapHTML += "\r\n</map>";
				imgInnerGraphics.Dispose();
				imgInnerGraphics=null;
				imgInnerCanvas.Dispose();
				imgInnerCanvas = null;
				legendGraphics.Dispose();
				legendGraphics=null;
				legendCanvas.Dispose();
				legendCanvas = null;
				linGrBrush.Dispose();
				linGrBrush = null;
			}

			// Drawn even when the legend was empty, giving a framed blank background.
			DrawFramedImage(canvas, m_sTitle, fontTitle, brushTitle);
			graphics.Dispose();
			graphics=null;
			canvas.Dispose();
			canvas = null;
		}

		/// <summary>
		/// Draws a bar or column chart with the charting library's Chart control. Each named member
		/// becomes one coloured point with a custom legend entry. The value axis comes from the
		/// largest value through SetStartEndAndGridIntervalValues. An image map is rebuilt from the
		/// chart's map areas after painting, with a script handler on each area that opens the
		/// indicator's properties on right-click.
		/// </summary>
		private void RenderMSBarChart()
		{
			// Zero sizes become 100 so the bitmap can be created.
			if (m_nWidth == 0)
				m_nWidth = 100;

			if (m_nHeight == 0)
				m_nHeight = 100;
			System.Drawing.Image canvas = new Bitmap(m_nWidth, m_nHeight);
			Graphics graphics = Graphics.FromImage(canvas);

			Rectangle rec = new Rectangle(0, 0, m_nWidth, m_nHeight);
			// Script for the right-click handler: unless isIndicatorLoading(this) is true, it
			// calls IndicatorProperties with the type name and the script-encoded ID and stops the
			// event bubbling. Returning false suppresses the browser's own menu. The whole script
			// is then attribute-encoded for use inside a quoted attribute.
			string szConMenu = HttpUtility.HtmlAttributeEncode("if (!isIndicatorLoading(this)) {IndicatorProperties('"+GetIndicatorType().ToString()+"', '"+HttpUtility.JavaScriptStringEncode(GetIndicatorID())+"'); event.stopPropagation? event.stopPropagation() : event.cancelBubble = true;} return false;");

			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, canvas.Width, canvas.Height);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, canvas.Width, canvas.Height);
			}
			else
			{
				// The legend font uses the loaded legend size directly, with no 0.8 factor.
				Font lgFont = new Font("Microsoft Sans Serif", m_nLegendFontSize);
				Chart newChart = new Chart();
				newChart.AntiAliasing = AntiAliasingStyles.All;
				newChart.Series.Add(new Series("barChartData"));
				newChart.Legends.Add(new Legend("barChartLegend"));
				newChart.ChartAreas.Add(new ChartArea("barChartArea"));
				newChart.Series["barChartData"].ChartType = (m_bCompoundIndicatorBarHorizontal) ? SeriesChartType.Bar : SeriesChartType.Column;
				newChart.Series["barChartData"].IsVisibleInLegend = false;
				newChart.Series["barChartData"].LabelFormat = "{N}";
				if (m_bUserBarImage)
				{
					newChart.Series["barChartData"]["DrawingStyle"] = "Cylinder";
				}
				// The sum of all member values is the denominator for the legend percentages.
				float fTotalBarValue = 0;
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string szKey = m_listGroupIndicators[i];
					if (m_mapIndicatorValues.ContainsKey(szKey))
						fTotalBarValue += (string.IsNullOrEmpty(m_mapIndicatorValues[szKey]) ? 0 : float.Parse(m_mapIndicatorValues[szKey]));
				}

				SortedList<string, string> legendTextList = new SortedList<string, string>();
				CultureInfo tmpculture = CultureInfo.CurrentCulture;

				// Legend text is the member's name, its formatted value, and optionally its share.
				// For example, 30 out of 120 shows as "North 30.00 (25.00%)" under a culture using
				// '.' decimals; spaces are removed from the percentage.
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string szKey = m_listGroupIndicators[i];
					string szString = szKey;
					if (m_mapIndicatorNames != null && m_mapIndicatorNames.ContainsKey(szKey))
					{
						szString = m_mapIndicatorNames[szKey];
					}
					float fPercent = 0;
					float fValue = 0;
					if(m_mapIndicatorValues.ContainsKey(szKey))
					{
						fValue = (string.IsNullOrEmpty(m_mapIndicatorValues[szKey]) ? 0 : float.Parse(m_mapIndicatorValues[szKey]));
						fPercent = fValue / fTotalBarValue;

						// A zero total makes 0/0 NaN; such shares show as 0%.
						if (fPercent.ToString() == "NaN")
							fPercent = 0;
						if (m_bShowCurrency)
						{
							szString = szString + " " + MxDouble.ToCurrencyString(fValue, tmpculture, m_sCorporateCurrencyPrefix);
						}
						else if (NoDecimal)
						{
							szString = szString + " " + fValue.ToString("N0", tmpculture);
						}
						else
						{
							szString = szString + " " + fValue.ToString("N", tmpculture);
						}
					}

					if (m_bShowValueInLegend)
					{
						szString = string.Format("{0} ({1})", szString, fPercent.ToString("P", tmpculture).Replace(" ", ""));
					}
					legendTextList[szKey] = szString; //Put the new calculated string to the list
				}

				// The axis maximum restarts at 0 and tracks the largest member value.
				m_fMaxValue = 0;
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string strIndex = m_listGroupIndicators[i];
					if (!string.IsNullOrEmpty(strIndex))
					{
						string key = strIndex;
						double val = 0;
						if (m_mapIndicatorNames != null && m_mapIndicatorNames.ContainsKey(strIndex))
						{
							key = m_mapIndicatorNames[strIndex];
						} 
						if (m_mapIndicatorValues != null && m_mapIndicatorValues.ContainsKey(strIndex)) 
						{
							val = (string.IsNullOrEmpty(m_mapIndicatorValues[strIndex]) ? 0 : double.Parse(m_mapIndicatorValues[strIndex]));

							if (val > m_fMaxValue)
								m_fMaxValue = val;
						}

						string szLengendText = key;
						if (legendTextList != null && legendTextList.ContainsKey(strIndex))
							szLengendText = legendTextList[strIndex];

						// X is the display name and also the tooltip, and the map-area search
						// later matches on that tooltip text.
						newChart.Series["barChartData"].Points.AddXY(key, val);
						DataPoint dp = newChart.Series["barChartData"].Points[newChart.Series["barChartData"].Points.Count -1];
					
						Color barColor = ColorTranslator.FromHtml("#2f3293");
						// Point i takes colour i when present and non-empty, otherwise the default
						// bar colour.
						if (m_listGroupIndicatorsValueColors.Count > i && !string.IsNullOrEmpty(m_listGroupIndicatorsValueColors[i]))
							barColor = ColorTranslator.FromHtml(m_listGroupIndicatorsValueColors[i]);
						
						dp.Color = barColor;
						dp.IsValueShownAsLabel = true;
						// Convert.ToInt64 rounds to the nearest whole number (halves to even), so
						// 2.5 is labelled 2.
						if (NoDecimal == true)
						{
							Int64 label = Convert.ToInt64(val);
							dp.Label = label.ToString("0.#");
						}
						dp.Font = lgFont;
						dp.ToolTip = key;

						//Add legend text
						LegendItem tmpLegendItem = new LegendItem();
						tmpLegendItem.Color = dp.Color;
						tmpLegendItem.Name = szLengendText;
						newChart.Legends["barChartLegend"].CustomItems.Add(tmpLegendItem);
					}
				}
				// Set Chart properties
				newChart.BackGradientStyle = GradientStyle.TopBottom;

				// Background fades from the light gradient colour at the top to the loaded
				// background colour.
				newChart.BackColor = gradientColorLight;
				newChart.BackSecondaryColor = m_colorBackground;

				newChart.ChartAreas["barChartArea"].BackColor = Color.White;
				newChart.ChartAreas["barChartArea"].AxisX.MajorGrid.Enabled = false;
				newChart.ChartAreas["barChartArea"].AxisX.MinorGrid.Enabled = false;

				// Only the adjusted maximum is kept: 37 becomes 50. The computed steps go to
				// locals, and the axis uses the loaded tick deltas.
				double fMajor = 0;
				double fMinor = 0;
				SetStartEndAndGridIntervalValues(ref m_fMaxValue, ref fMajor, ref fMinor);
				newChart.ChartAreas["barChartArea"].AxisY.Minimum = m_fMinValue;
				newChart.ChartAreas["barChartArea"].AxisY.Maximum = m_fMaxValue;
				newChart.ChartAreas["barChartArea"].AxisY.Interval = m_fTicDelta;
				newChart.ChartAreas["barChartArea"].AxisY.MajorGrid.Enabled = m_bBarGridOn && m_fTicDelta > 0;
				newChart.ChartAreas["barChartArea"].AxisY.MajorGrid.Interval = m_fTicDelta;
				newChart.ChartAreas["barChartArea"].AxisY.MinorGrid.Enabled = m_bBarGridOn && 	m_fTicDeltaMinor > 0;
				newChart.ChartAreas["barChartArea"].AxisY.MinorGrid.Interval = m_fTicDeltaMinor;
				newChart.ChartAreas["barChartArea"].AxisX.Interval = 1;
				newChart.ChartAreas["barChartArea"].AxisX.IsLabelAutoFit = true;
				newChart.ChartAreas["barChartArea"].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.LabelsAngleStep30;
				newChart.Legends["barChartLegend"].Enabled = m_bCompoundIndicatorDisplayLegend;
				newChart.Legends["barChartLegend"].BackColor = Color.Transparent;
				newChart.Legends["barChartLegend"].ForeColor = m_colorText;
				newChart.Legends["barChartLegend"].Font = lgFont;
				// Unlisted legend codes leave the chart's default docking.
				switch (m_nLegendPosition)
				{
					case (short)DashboardLegendPositions.DSPLegendPositions_Left:
					{
						newChart.Legends["barChartLegend"].Docking = Docking.Left;
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Right:
					{
						newChart.Legends["barChartLegend"].Docking = Docking.Right;
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Top:
					{
						newChart.Legends["barChartLegend"].Docking = Docking.Top;
						newChart.Legends["barChartLegend"].Alignment = StringAlignment.Center;
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Bottom:
					{
						newChart.Legends["barChartLegend"].Docking = Docking.Bottom;
						newChart.Legends["barChartLegend"].Alignment = StringAlignment.Center;
						break;
					}
				}
				newChart.ChartAreas["barChartArea"].Area3DStyle.Enable3D = m_bCompoundIndicator3D;

				newChart.Paint(graphics, rec);
				String mapAreas = "";
				float StartPointX =0;				
				float StartPointY =0;				

				// Map coordinates shift by the frame's top-left size and, below, by the header
				// height, to match the framed image.
				if (m_bitmapFrameTopLeft != null) 
				{
					StartPointX += m_bitmapFrameTopLeft.Width;
					StartPointY += m_bitmapFrameTopLeft.Height;
				}
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string strIndex = m_listGroupIndicators[i];
					if (!string.IsNullOrEmpty(strIndex))
					{
						string szClickThru = "";
						string szDescription = "";
						string szKey = strIndex;

						DashboardPageType dataSource = m_eDashboardType;
						//Get click action for the current data point

						if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(strIndex))
							szClickThru = HttpUtility.HtmlAttributeEncode(m_mapIndicatorClickThrus[strIndex]);
						// The description uses the member's description, else its name, else the
						// chart title.
						if (m_mapIndicatorDescriptions != null && m_mapIndicatorDescriptions.ContainsKey(strIndex))
							szDescription = HttpUtility.HtmlEncode(m_mapIndicatorDescriptions[strIndex]);
						// Added this so a value is set for the description
						else if (m_mapIndicatorNames.ContainsKey(strIndex))
							szDescription = HttpUtility.HtmlEncode(m_mapIndicatorNames[strIndex]);
						if (szDescription == null || szDescription == "")
							szDescription = HttpUtility.HtmlEncode(m_sTitle);
						if (m_mapIndicatorNames != null && m_mapIndicatorNames.ContainsKey(strIndex))
							szKey = m_mapIndicatorNames[strIndex];

						float[] pnts1 = null;
						float[] pnts2 = null;
						float[] pnts3 = null;
						// Finds this member's areas by tooltip: the first rectangle in 2-D, or up
						// to three polygons in 3-D where a bar is drawn in several faces. Two
						// members with the same display name would match the same areas.
						foreach(MapArea area in newChart.MapAreas)
						{
							if (area.ToolTip == szKey)
							{
								if (!m_bCompoundIndicator3D && area.Shape == MapAreaShape.Rectangle)
								{
									pnts1 = area.Coordinates;
									break;
								}
								else if (area.ToolTip == szKey && m_bCompoundIndicator3D && area.Shape == MapAreaShape.Polygon)
								{
									if (pnts1 == null)
									{
										pnts1 = area.Coordinates;
									}
									else if (pnts2 == null)
									{
										pnts2 = area.Coordinates;
									}
									else
									{
										pnts3 = area.Coordinates;
										break;
									}
								}
							}
						}
						if (pnts1 != null)
						{
							if (!m_bCompoundIndicator3D)
							{
								// Area coordinates are treated as percentages of the chart size
								// and scaled to pixels. They are written with the invariant
								// culture so HTML always gets '.' decimals.
								float menuXPrintStart = pnts1[0] / 100 * m_nWidth + StartPointX;
								float menuYPrintStart = pnts1[1] / 100 * m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
								float menuXPrintEnd = pnts1[2] / 100 * m_nWidth + StartPointX;
								float menuYPrintEnd = pnts1[3] / 100 * m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
								if (!string.IsNullOrEmpty(szClickThru))
								{
									mapAreas += string.Format("\r\n<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" href=\"{4}\" alt=\"{5}\" title=\"{6}\" oncontextmenu=\"{7}\"/>", 
										menuXPrintStart.ToString(CultureInfo.InvariantCulture), 
										menuYPrintStart.ToString(CultureInfo.InvariantCulture), 
										menuXPrintEnd.ToString(CultureInfo.InvariantCulture), 
										menuYPrintEnd.ToString(CultureInfo.InvariantCulture), szClickThru, szDescription, szDescription, szConMenu);
								}
								else
								{
									mapAreas += string.Format("\r\n<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" alt=\"{4}\" title=\"{5}\" oncontextmenu=\"{6}\"/>", 
										menuXPrintStart.ToString(CultureInfo.InvariantCulture), 
										menuYPrintStart.ToString(CultureInfo.InvariantCulture), 
										menuXPrintEnd.ToString(CultureInfo.InvariantCulture), 
										menuYPrintEnd.ToString(CultureInfo.InvariantCulture), szDescription, szDescription, szConMenu);
								}
							}
							else
							{
								string pntsTmpStr1 = "";
								string pntsTmpStr2 = "";
								string pntsTmpStr3 = "";

								// 3-D polygons are converted pair by pair into an x,y list, with
								// the trailing comma trimmed.
								for (int iter = 0 ; iter < pnts1.Length ; iter += 2)
								{
									float menuXPrintStartPos = pnts1[iter] / 100 * m_nWidth + StartPointX;
									float menuYPrintStartPos = pnts1[iter + 1] / 100 * m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
									pntsTmpStr1 += string.Format("{0},{1},", menuXPrintStartPos.ToString(CultureInfo.InvariantCulture), menuYPrintStartPos.ToString(CultureInfo.InvariantCulture));
								}
								pntsTmpStr1 = pntsTmpStr1.TrimEnd(",".ToCharArray());

								if (pnts2 != null)
								{
									for (int iter = 0 ; iter < pnts2.Length ; iter += 2)
									{
										float menuXPrintStartPos = pnts2[iter] / 100 * m_nWidth + StartPointX;
										float menuYPrintStartPos = pnts2[iter + 1] / 100 * m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
										pntsTmpStr2 += string.Format("{0},{1},", menuXPrintStartPos.ToString(CultureInfo.InvariantCulture), menuYPrintStartPos.ToString(CultureInfo.InvariantCulture));
									}
									pntsTmpStr2 = pntsTmpStr2.TrimEnd(",".ToCharArray());
								}

								if (pnts3 != null)
								{
									for (int iter = 0 ; iter < pnts3.Length ; iter += 2)
									{
										float menuXPrintStartPos = pnts3[iter] / 100 * m_nWidth + StartPointX;
										float menuYPrintStartPos = pnts3[iter + 1] / 100 * m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
										pntsTmpStr3 += string.Format("{0},{1},", menuXPrintStartPos.ToString(CultureInfo.InvariantCulture), menuYPrintStartPos.ToString(CultureInfo.InvariantCulture));
									}
									pntsTmpStr3 = pntsTmpStr3.TrimEnd(",".ToCharArray());
								}


								if (!string.IsNullOrEmpty(szClickThru))
								{
									mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" href=\"{1}\" alt=\"{2}\" title=\"{3}\" oncontextmenu=\"{4}\"/>", 
										pntsTmpStr1,
										szClickThru,
										szDescription, szDescription, szConMenu);
									if (!string.IsNullOrEmpty(pntsTmpStr2))
										mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" href=\"{1}\" alt=\"{2}\" title=\"{3}\" oncontextmenu=\"{4}\"/>", 
											pntsTmpStr2,
											szClickThru,
											szDescription, szDescription, szConMenu);
									if (!string.IsNullOrEmpty(pntsTmpStr3))
										mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" href=\"{1}\" alt=\"{2}\" title=\"{3}\" oncontextmenu=\"{4}\"/>", 
											pntsTmpStr3,
											szClickThru,
											szDescription, szDescription, szConMenu);
								}
								else
								{
									mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" alt=\"{1}\" title=\"{2}\" oncontextmenu=\"{3}\"/>", 
										pntsTmpStr1,
										szDescription, szDescription, szConMenu);
									if (!string.IsNullOrEmpty(pntsTmpStr2))
										mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" alt=\"{1}\" title=\"{2}\" oncontextmenu=\"{3}\"/>", 
											pntsTmpStr2,
											szDescription, szDescription, szConMenu);
									if (!string.IsNullOrEmpty(pntsTmpStr3))
										mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" alt=\"{1}\" title=\"{2}\" oncontextmenu=\"{3}\"/>", 
											pntsTmpStr3,
											szDescription, szDescription, szConMenu);
								}
							}
						}

						// The map is rebuilt from everything gathered so far on each pass, so
						// after the last member it holds all areas.
						m_sClickMapHTML = "\r\n<map name=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\" id=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\" oncontextmenu=\"" + szConMenu + "\">" ;
						m_sClickMapHTML += mapAreas;

						// A whole-chart area links to the indicator's own click-through. It comes
						// after the bar areas, and in an HTML image map the first matching area
						// wins, so clicks on bars still reach the bar links.
						if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(m_sIndicatorID) && !string.IsNullOrEmpty(m_mapIndicatorClickThrus[m_sIndicatorID]))
						{
							float menuXPrintPos = m_nWidth + StartPointX;
							float menuYPrintPos = m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
							string szPrintString = m_mapIndicatorClickThrus[m_sIndicatorID];
							string szIndicatorDescription = "";
							if (m_mapIndicatorDescriptions != null && m_mapIndicatorDescriptions.ContainsKey(m_sIndicatorID))
								szIndicatorDescription = m_mapIndicatorDescriptions[m_sIndicatorID];
							if (szIndicatorDescription == null || szIndicatorDescription == "")
								szIndicatorDescription = m_sTitle;

							m_sClickMapHTML += string.Format("\r\n<area shape=\"rect\" coords=\"{0},{1},{2},{3}\"  href=\"{4}\" alt=\"{5}\" title=\"{6}\" oncontextmenu=\"{7}\"/>", 
								0, m_bitmapFrameHeader.Height, menuXPrintPos.ToString(CultureInfo.InvariantCulture),
								menuYPrintPos.ToString(CultureInfo.InvariantCulture), HttpUtility.HtmlAttributeEncode(szPrintString), HttpUtility.HtmlAttributeEncode(szIndicatorDescription), HttpUtility.HtmlAttributeEncode(szIndicatorDescription), szConMenu);
						}
					
						// The map is only closed inside the loop, so a group whose member keys are
						// all empty leaves the previous map in place.
						m_sClickMapHTML += "\r\n</map>";
					}
				}
			}

			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);
			Brush brushTitle = new SolidBrush(m_colorTitleText);
			DrawFramedImage(canvas, m_sTitle, fontTitle, brushTitle);

			graphics.Dispose();
			graphics=null;
			canvas.Dispose();
			canvas = null;
		}

		/// <summary>
		/// Draws a pie chart with the charting library. Each member becomes a slice labelled with
		/// its legend text (name, value and optional share). Labels are shown inside or outside the
		/// pie, or as a docked legend, depending on the legend position. An image map is rebuilt
		/// from the chart's areas after painting.
		/// </summary>
		private void RenderMSPieChart()
		{
			System.Drawing.Image canvas = new Bitmap(m_nWidth, m_nHeight);
			Graphics graphics = Graphics.FromImage(canvas);
			Rectangle rec = new Rectangle(0, 0, m_nWidth, m_nHeight);
			string szConMenu = HttpUtility.HtmlAttributeEncode("if (!isIndicatorLoading(this)) {IndicatorProperties('"+GetIndicatorType().ToString()+"', '"+HttpUtility.JavaScriptStringEncode(GetIndicatorID())+"');} return false;");


			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, canvas.Width, canvas.Height);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, canvas.Width, canvas.Height);
			}
			else
			{
				
				Chart newChart = new Chart();
				newChart.AntiAliasing = AntiAliasingStyles.All;
				newChart.Series.Add(new Series("pieChartData"));
				newChart.Legends.Add(new Legend("pieChartLegend"));
				newChart.ChartAreas.Add(new ChartArea("pieChartArea"));
				newChart.Series["pieChartData"].ChartType = SeriesChartType.Pie;
				newChart.Series["pieChartData"].IsVisibleInLegend = false;
				// Slices start from the top of the pie.
				newChart.Series["pieChartData"]["PieStartAngle"] = "270";
				if (m_bUserBarImage)
				{
					newChart.Series["pieChartData"]["PieDrawingStyle"] = "SoftEdge";
				}
				// Shares use the same summing and NaN handling as the bar chart.
				float fTotalBarValue = 0;
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string szKey = m_listGroupIndicators[i];
					if (m_mapIndicatorValues.ContainsKey(szKey))
						fTotalBarValue += (string.IsNullOrEmpty(m_mapIndicatorValues[szKey]) ? 0 : float.Parse(m_mapIndicatorValues[szKey]));
				}

				SortedList<string, string> legendTextList = new SortedList<string, string>();
				CultureInfo tmpculture = CultureInfo.CurrentCulture;
				string currencysymbol = tmpculture.ToString();
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string szKey = m_listGroupIndicators[i];
					string szString = szKey;
					if (m_mapIndicatorNames != null && m_mapIndicatorNames.ContainsKey(szKey))
					{
						szString = m_mapIndicatorNames[szKey];
					}
					float fPercent = 0;
					float fValue = 0;
					if(m_mapIndicatorValues.ContainsKey(szKey))
					{
						fValue = (string.IsNullOrEmpty(m_mapIndicatorValues[szKey]) ? 0 : float.Parse(m_mapIndicatorValues[szKey]));
						fPercent = fValue / fTotalBarValue;

						if (fPercent.ToString() == "NaN")
							fPercent = 0;
						if (m_bShowCurrency)
						{
							szString = szString + " " + MxDouble.ToCurrencyString(fValue, tmpculture, m_sCorporateCurrencyPrefix);
						}
						else if (NoDecimal)
						{
							szString = szString + " " + fValue.ToString("N0", tmpculture);
						}
						else
						{
							szString = szString + " " + fValue.ToString("N", tmpculture);
						}
					}

					if (m_bShowValueInLegend)
					{
						szString = string.Format("{0} ({1})", szString, fPercent.ToString("P", tmpculture).Replace(" ", ""));
					}
					legendTextList[szKey] = szString; //Put the new calculated string to the list
				}

				// The slice's X label and tooltip are its full legend text, which the map-area
				// search later matches on.
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string strIndex = m_listGroupIndicators[i];
					if (!string.IsNullOrEmpty(strIndex))
					{
						string key = strIndex;
						double val = 0;
						if (legendTextList != null && legendTextList.ContainsKey(strIndex))
						{
							key = legendTextList[strIndex];
						}
						if (m_mapIndicatorValues != null && m_mapIndicatorValues.ContainsKey(strIndex)) 
						{
							val = (string.IsNullOrEmpty(m_mapIndicatorValues[strIndex]) ? 0 : double.Parse(m_mapIndicatorValues[strIndex]));
						}

						newChart.Series["pieChartData"].Points.AddXY(key, val);
						DataPoint dp = newChart.Series["pieChartData"].Points[newChart.Series["pieChartData"].Points.Count -1];
					
						Color barColor = ColorTranslator.FromHtml("#8ec63f");
						if (m_listGroupIndicatorsValueColors.Count > i && !string.IsNullOrEmpty(m_listGroupIndicatorsValueColors[i]))
							barColor = ColorTranslator.FromHtml(m_listGroupIndicatorsValueColors[i]);
						
						dp.Color = barColor;
						if (m_bPieSliceSpacerOn)
						{
							dp["Exploded"] = "True";
						}
						dp.ToolTip = key;
						// Inside and Outside put labels on the pie and add no legend items; every
						// other code turns slice labels off and adds a custom legend entry.
						if (m_nLegendPosition == (short)DashboardLegendPositions.DSPLegendPositions_Inside)
						{
							newChart.Series["pieChartData"]["PieLabelStyle"] =  "Inside";
							newChart.Series["pieChartData"].LabelForeColor = m_colorText;
						}
						else if (m_nLegendPosition == (short)DashboardLegendPositions.DSPLegendPositions_Outside)
						{
							newChart.Series["pieChartData"]["PieLabelStyle"] =  "Outside";
							newChart.Series["pieChartData"]["PieLineColor"] = m_colorText.ToArgb().ToString();
							newChart.Series["pieChartData"].LabelForeColor = m_colorText;
						}
						else
						{
							newChart.Series["pieChartData"]["PieLabelStyle"] = "Disabled";
							LegendItem tmpLegendItem = new LegendItem();
							tmpLegendItem.Color = dp.Color;
							tmpLegendItem.Name = dp.AxisLabel;
							newChart.Legends["pieChartLegend"].CustomItems.Add(tmpLegendItem);
						}
					}
				}
				newChart.BackGradientStyle = GradientStyle.TopBottom;
				newChart.BackColor = gradientColorLight;
				newChart.BackSecondaryColor = m_colorBackground;
				newChart.ChartAreas["pieChartArea"].BackColor = Color.Transparent;
				newChart.Legends["pieChartLegend"].BackColor = Color.Transparent;
				newChart.Legends["pieChartLegend"].ForeColor = m_colorText;
				Font lgFont = new Font("Microsoft Sans Serif", m_nLegendFontSize);
				newChart.Legends["pieChartLegend"].Font = lgFont;
				switch (m_nLegendPosition)
				{
					case (short)DashboardLegendPositions.DSPLegendPositions_Left:
					{
						newChart.Legends["pieChartLegend"].Docking = Docking.Left;
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Right:
					{
						newChart.Legends["pieChartLegend"].Docking = Docking.Right;
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Top:
					{
						newChart.Legends["pieChartLegend"].Docking = Docking.Top;
						newChart.Legends["pieChartLegend"].Alignment = StringAlignment.Center;
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Bottom:
					{
						newChart.Legends["pieChartLegend"].Docking = Docking.Bottom;
						newChart.Legends["pieChartLegend"].Alignment = StringAlignment.Center;
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Inside:
					{
						break;
					}
					case (short)DashboardLegendPositions.DSPLegendPositions_Outside:
					{
						break;
					}
				}

				newChart.ChartAreas["pieChartArea"].Area3DStyle.Enable3D = m_bCompoundIndicator3D;

				newChart.Paint(graphics, rec);

				string mapAreas = "";
				float StartPointX =0;				
				float StartPointY =0;				

				if (m_bitmapFrameTopLeft != null) 
				{
					StartPointX += m_bitmapFrameTopLeft.Width;
					StartPointY += m_bitmapFrameTopLeft.Height;
				}
				for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
				{
					string strIndex = m_listGroupIndicators[i];
					if (!string.IsNullOrEmpty(strIndex))
					{
						string szClickThru = "";
						string szDescription = "";
						string key = strIndex;
						string val = "0";

						DashboardPageType dataSource = m_eDashboardType;
						//Get click action for the current data point
						if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(strIndex))
							szClickThru = HttpUtility.HtmlAttributeEncode(m_mapIndicatorClickThrus[strIndex]);
						if (m_mapIndicatorDescriptions != null && m_mapIndicatorDescriptions.ContainsKey(strIndex))
							szDescription = HttpUtility.HtmlEncode(m_mapIndicatorDescriptions[strIndex]);
							// Added this so a value is set for the description
						else if (m_mapIndicatorNames.ContainsKey(strIndex))
							szDescription = HttpUtility.HtmlEncode(m_mapIndicatorNames[strIndex]);
						if (m_mapIndicatorValues != null && m_mapIndicatorValues.ContainsKey(strIndex)) 
							val = HttpUtility.HtmlEncode(m_mapIndicatorValues[strIndex]);
						if (legendTextList != null && legendTextList.ContainsKey(strIndex))
						{
							key = legendTextList[strIndex];
						}

						//Get the float array
						float[] pnts1 = null;
						// In 3-D, a slice may produce two polygons; in 2-D, the search stops at
						// the first.
						float[] pnts2 = null;
						foreach(MapArea area in newChart.MapAreas)
						{
							if (area.ToolTip == key)
							{
								if (pnts1 == null)
								{
									pnts1 = area.Coordinates;
									if (!m_bCompoundIndicator3D)
										break;
								}
								else
								{
									pnts2 = area.Coordinates;
									break;
								}
							}
						}

						// Change to click area
						if (string.IsNullOrEmpty(szClickThru))
							szDescription = string.Format("{0} ({1})", szDescription, val);
						else
							szDescription = string.Format("{0} ({1}) Click to view details", szDescription, val);

						// The area text adds the raw value in brackets, plus "Click to view
						// details" when the slice has a link.
						if (pnts1 != null)
						{
							string pntsTmpStr1 = "";
							string pntsTmpStr2 = "";

							for (int iter = 0 ; iter < pnts1.Length ; iter += 2)
							{
								float menuXPrintStartPos = pnts1[iter] / 100 * m_nWidth + StartPointX;
								float menuYPrintStartPos = pnts1[iter + 1] / 100 * m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
								pntsTmpStr1 += string.Format("{0},{1},", menuXPrintStartPos.ToString(CultureInfo.InvariantCulture), menuYPrintStartPos.ToString(CultureInfo.InvariantCulture));
							}
							pntsTmpStr1 = pntsTmpStr1.TrimEnd(",".ToCharArray());

							if (pnts2 != null)
							{
								for (int iter = 0 ; iter < pnts2.Length ; iter += 2)
								{
									float menuXPrintStartPos = pnts2[iter] / 100 * m_nWidth + StartPointX;
									float menuYPrintStartPos = pnts2[iter + 1] / 100 * m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
									pntsTmpStr2 += string.Format("{0},{1},", menuXPrintStartPos.ToString(CultureInfo.InvariantCulture), menuYPrintStartPos.ToString(CultureInfo.InvariantCulture));
								}
								pntsTmpStr2 = pntsTmpStr2.TrimEnd(",".ToCharArray());
							}

							if (!string.IsNullOrEmpty(szClickThru))
							{
								mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" href=\"{1}\" alt=\"{2}\" title=\"{3}\" oncontextmenu=\"{4}\" />", 
									pntsTmpStr1,
									szClickThru,
									szDescription, szDescription, szConMenu);
								if (!string.IsNullOrEmpty(pntsTmpStr2))
									mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" href=\"{1}\" alt=\"{2}\" title=\"{3}\" oncontextmenu=\"{4}\"/>", 
										pntsTmpStr2,
										szClickThru,
										szDescription, szDescription, szConMenu);
							}
							else
							{
								mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" alt=\"{1}\" title=\"{2}\"  oncontextmenu=\"{3}\"/>", 
									pntsTmpStr1,
									szDescription, szDescription, szConMenu);
								if (!string.IsNullOrEmpty(pntsTmpStr2))
									mapAreas += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" alt=\"{1}\" title=\"{2}\" oncontextmenu=\"{3}\"/>", 
										pntsTmpStr2,
										szDescription, szDescription, szConMenu);
							}
						}

						// As with the bar chart, the map is rebuilt on each pass and holds every
						// area after the last member.
						m_sClickMapHTML = "\r\n<map name=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\" id=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\">" ;
						m_sClickMapHTML += mapAreas;

						// The whole-chart area comes last so slice areas take priority.
						if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(m_sIndicatorID) && !string.IsNullOrEmpty(m_mapIndicatorClickThrus[m_sIndicatorID]))
						{
							float menuXPrintPos = m_nWidth + StartPointX;
							float menuYPrintPos = m_nHeight + StartPointY + m_bitmapFrameHeader.Height;
							string szPrintString = m_mapIndicatorClickThrus[m_sIndicatorID];
							string szIndicatorDescription = "";
							if (m_mapIndicatorDescriptions != null && m_mapIndicatorDescriptions.ContainsKey(m_sIndicatorID))
								szIndicatorDescription = m_mapIndicatorDescriptions[m_sIndicatorID];
							if (szIndicatorDescription == null || szIndicatorDescription == "")
								szIndicatorDescription = m_sTitle;
							szPrintString = HttpUtility.HtmlAttributeEncode(szPrintString);
							szIndicatorDescription = HttpUtility.HtmlAttributeEncode(szIndicatorDescription);

							m_sClickMapHTML += string.Format("\r\n<area shape=\"rect\" coords=\"{0},{1},{2},{3}\"  href=\"{4}\" alt=\"{5}\" title=\"{6}\" oncontextmenu=\"{7}\"/>", 
								0, m_bitmapFrameHeader.Height, menuXPrintPos.ToString(CultureInfo.InvariantCulture), 
								menuYPrintPos.ToString(CultureInfo.InvariantCulture), szPrintString, szIndicatorDescription, szIndicatorDescription, szConMenu);							
						}

						m_sClickMapHTML += "\r\n</map>";
					}
				}
			}

			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);
			Brush brushTitle = new SolidBrush(m_colorTitleText);
			DrawFramedImage(canvas, m_sTitle, fontTitle, brushTitle);

			graphics.Dispose();
			graphics=null;
			canvas.Dispose();
			canvas = null;
		}

		/// <summary>
		/// Draws a pie chart with GDI+. It computes each slice's angle from its share, clips to the
		/// wedge path and fills the wedge's bounding box with the member's colour or image. A
		/// legend or inside labels name the slices, and each slice gets a polygon area in the image
		/// map. Nothing inside the frame is drawn unless the legend has a non-zero size.
		/// </summary>
		private void RenderPieChart()
		{
			float spacer = 5;
			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);
			Brush brushTitle = new SolidBrush(m_colorTitleText);
			Image canvas = new Bitmap(m_nWidth, m_nHeight);
			Graphics graphics = Graphics.FromImage(canvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			
			LinearGradientBrush linGrBrush;
			linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, m_nWidth, m_nHeight), gradientColorLight, m_colorBackground, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0, 0, m_nWidth, m_nHeight);

			// Total of all member values; slices are drawn only when it is above 0.
			float fTotalBarValue = 0;
			for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
			{
				string szKey = m_listGroupIndicators[i];
				if (m_mapIndicatorValues.ContainsKey(szKey))
					fTotalBarValue += (string.IsNullOrEmpty(m_mapIndicatorValues[szKey]) ? 0 : float.Parse(m_mapIndicatorValues[szKey]));
			}

			SortedList<string, string> legendTextList = new SortedList<string, string>();
			// Legend text is the name, optionally with its share: 0.25 shows as "Name (25.00%)".
			for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
			{
				string szKey = m_listGroupIndicators[i];
				string szString = "";
				if (m_mapIndicatorNames != null && m_mapIndicatorNames.ContainsKey(szKey))
				{
					szString = m_mapIndicatorNames[szKey];
				}
				else
				{
					szString = szKey;
				}
				float fPercent = 0;
				if(m_mapIndicatorValues.ContainsKey(szKey))
				{
					fPercent = ((string.IsNullOrEmpty(m_mapIndicatorValues[szKey]) ? 0 : float.Parse(m_mapIndicatorValues[szKey])) / fTotalBarValue);

					if (fPercent.ToString() == "NaN")
						fPercent = 0;
				}
				if (m_bShowValueInLegend)
				{
					szString = string.Format("{0} ({1:0.00%})", szString, fPercent);
				}
				legendTextList[szKey] = szString; //Put the new calculated string to the list
			}

			// Draw Color Bars and Legends 
			SizeF sizeTitle = graphics.MeasureString(m_sTitle, fontTitle);
			Font fontlegend = new Font("Microsoft Sans Serif", (float)(m_nLegendFontSize * 0.8));
			Brush brushText = new SolidBrush(m_colorText);
			float barWidth = 20;
			float barHeight = fontlegend.GetHeight();
			float spaceBarText = 5;
			float legendWidth = 0;
			float legendHeight = 0;
			foreach(string key in m_listGroupIndicators)
			{
				string szStrLegend = "";
				if (legendTextList.ContainsKey(key))
				{
					szStrLegend = legendTextList[key];
				}
				SizeF sizeStrLegend = graphics.MeasureString(szStrLegend, fontlegend);
				float iLegendLenghth = barWidth + spaceBarText + sizeStrLegend.Width + spaceBarText;
				if (legendWidth < iLegendLenghth)
					legendWidth = iLegendLenghth;
				legendHeight += barHeight + spacer;
			}
			// Inside legends leave the whole width to the pie; Outside is laid out like a left
			// legend.
			float legendPosX;
			switch(m_nLegendPosition)
			{
				case (int)DashboardLegendPositions.DSPLegendPositions_Top: // top
				case (int)DashboardLegendPositions.DSPLegendPositions_Bottom: // bottom
				case (int)DashboardLegendPositions.DSPLegendPositions_Inside:
					legendPosX = m_nWidth;
					break;
				case (int)DashboardLegendPositions.DSPLegendPositions_Outside:
				default: // left and right 
					legendPosX = m_nWidth - legendWidth - spaceBarText;
					break;
			}

			float legendPosY;
			switch(m_nLegendPosition)
			{
				case (int)DashboardLegendPositions.DSPLegendPositions_Top: // top
				case (int)DashboardLegendPositions.DSPLegendPositions_Bottom: // bottom
					legendPosY = m_nHeight - sizeTitle.Height - spacer * 2 - legendHeight;
					break;
				case (int)DashboardLegendPositions.DSPLegendPositions_Inside:
				case (int)DashboardLegendPositions.DSPLegendPositions_Outside:
				default: // left and right
					legendPosY = m_nHeight - sizeTitle.Height - spacer * 2;
					break;
			}
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			// The title is also drawn across the top of the canvas here, separately from the frame
			// header.
			RectangleF rec = new RectangleF(0, spacer, m_nWidth, sizeTitle.Height);
			graphics.DrawString(m_sTitle, fontTitle, brushTitle, rec, format);
			

			if (legendWidth > 0 && legendHeight > 0)
			{
				Image legendCanvas = new Bitmap((int)legendWidth, (int)legendHeight);
				Graphics legendGraphics = Graphics.FromImage(legendCanvas);
				legendGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				float legendStartX = 0;
				float legendStartY = 0;
				System.Object objLegendPieImg = null;
				// No legend swatches are drawn for inside labels or private states, but the legend
				// size is still reserved.
				if (m_nLegendPosition != (int)DashboardLegendPositions.DSPLegendPositions_Inside && !m_bPrivateIndicator && !m_bPrivateMetric)
				{
					for (int iter = 0 ; iter < m_listGroupIndicators.Count ; iter++)
					{
						string key = m_listGroupIndicators[iter];
						string szPieColor = "";

						if (m_listGroupIndicatorsValueColors != null && m_listGroupIndicatorsValueColors.Count > iter)
						{
							szPieColor = m_listGroupIndicatorsValueColors[iter];
						}
						else
						{
							szPieColor = "#8ec63f";
						}
						string szLegendPieImg = "";
						if (m_listGroupIndicatorsValueImgs != null && m_listGroupIndicatorsValueImgs.Count > iter)
						{
							szLegendPieImg = m_listGroupIndicatorsValueImgs[iter];
						}
						else
						{
							szLegendPieImg = "pie_bg1";
						}

						if (m_bUserBarImage)
						{
							objLegendPieImg = null;
							if (szLegendPieImg.Length <= 0)
							{
								objLegendPieImg = Resource1.ResourceManager.GetObject("pie_bg1", Resource1.Culture);
							}
							else
							{
								string sImgName = szLegendPieImg.ToLower().Replace(".jpg", "");
								objLegendPieImg = Resource1.ResourceManager.GetObject(sImgName, Resource1.Culture);
							}
							Bitmap bmpLegendPieImg = (Bitmap) objLegendPieImg;
					
							legendGraphics.DrawImage(bmpLegendPieImg, legendStartX, legendStartY, barWidth, barHeight);
						}
						else
						{
							//Find corresponding bar color
							if (szPieColor == null || szPieColor.Length <= 0) szPieColor = "#8ec63f";
							
							Brush pieFillColor = new SolidBrush(ColorTranslator.FromHtml(szPieColor));
							legendGraphics.FillRectangle(pieFillColor, legendStartX, legendStartY, barWidth, barHeight);
						}
						legendStartX += barWidth + spacer;
						string szString = "";
						if ((legendTextList != null) && (legendTextList.ContainsKey(key)))
						{
							szString = legendTextList[key];
						}
						else
						{
							szString = key;
						}

						float fPercent = 0;
						if(m_mapIndicatorValues.ContainsKey(key))
						{
							fPercent = ((string.IsNullOrEmpty(m_mapIndicatorValues[key]) ? 0 : float.Parse(m_mapIndicatorValues[key])) / fTotalBarValue);

							if (fPercent.ToString() == "NaN")
								fPercent = 0;
						}

						legendGraphics.DrawString(szString, fontlegend, brushText, legendStartX, legendStartY);
						legendStartX = 0;
						legendStartY += barHeight + spacer;
					}
				}
				
				float legendCalulaatedX = 0;
				float legendCalulaatedY = 0;
				float recTopLeftX = 0;
				float recTopLeftY = 0;
				float frameOffsetX = 0;
				float frameOffsetY = 0;
				if (m_bitmapFrameTopLeft != null) 
				{
					frameOffsetX += m_bitmapFrameTopLeft.Width;
					frameOffsetY += m_bitmapFrameTopLeft.Height;
				}
				// Places legend and pie without overlap, clamping the legend inside the canvas.
				// recTopLeftX/Y record where the pie bitmap lands, for the image map.
				switch(m_nLegendPosition)
				{
					case (int)DashboardLegendPositions.DSPLegendPositions_Top: // top
						legendCalulaatedY += spacer * 2 + sizeTitle.Height;
						legendCalulaatedX = (m_nWidth - legendWidth) / 2;
						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;
						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;
						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;
						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;
						recTopLeftX = 0;
						recTopLeftY = legendCalulaatedY + legendHeight + spacer;
						break;
					case (int)DashboardLegendPositions.DSPLegendPositions_Bottom: // buttom
						legendCalulaatedX = (m_nWidth - legendWidth) / 2;
						legendCalulaatedY = spacer + sizeTitle.Height + spacer + legendPosY + spacer;
						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;
						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;
						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;
						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;
						recTopLeftX = 0;
						recTopLeftY = spacer + sizeTitle.Height + spacer;
						break;
					case (int)DashboardLegendPositions.DSPLegendPositions_Inside: // inside
						legendCalulaatedX = 0;
						legendCalulaatedY = 0;
						recTopLeftX = 0;
						recTopLeftY = 0;
						break;
					case (int)DashboardLegendPositions.DSPLegendPositions_Right: // right
						legendCalulaatedX = legendPosX + spacer;
						legendCalulaatedY = 2 * spacer + sizeTitle.Height;
						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;
						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;
						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;
						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;
						recTopLeftX = 0;
						recTopLeftY = spacer + sizeTitle.Height + spacer;
						break;
					case (int)DashboardLegendPositions.DSPLegendPositions_Outside:
					case (int)DashboardLegendPositions.DSPLegendPositions_Left: // left
					default:
						legendCalulaatedX = spacer;
						legendCalulaatedY = 2 * spacer + sizeTitle.Height;
						if (legendCalulaatedX + legendWidth > m_nWidth)
							legendCalulaatedX = m_nWidth - legendWidth;
						if (legendCalulaatedX < 0)
							legendCalulaatedX = spacer;
						if (legendCalulaatedY + legendHeight > m_nHeight)
							legendCalulaatedY = m_nHeight - legendHeight;
						if (legendCalulaatedY < 0)
							legendCalulaatedY = 0;
						recTopLeftX = legendCalulaatedX + legendWidth + spacer;
						recTopLeftY = spacer + sizeTitle.Height + spacer;
						break;
				}

				if (m_nLegendPosition != (int)DashboardLegendPositions.DSPLegendPositions_Inside)
				{
					graphics.DrawImage(legendCanvas, legendCalulaatedX, legendCalulaatedY);
				}

				// Draw charts
				float innerBarStartX = frameOffsetX;
				// The ellipse bounds start at the frame offset and take the space left for the
				// plot, minus twice the frame offset.
				float innerBarStartY = frameOffsetY;
				float pieInnerStartX = legendPosX;
				float pieInnerStartY = legendPosY;
				// Inside labels shrink the pie by two legend widths and one legend height so
				// labels fit around it.
				if (m_nLegendPosition == (int)DashboardLegendPositions.DSPLegendPositions_Inside)
				{
					pieInnerStartX -= legendWidth * 2;
					pieInnerStartY -= legendHeight;
					innerBarStartX += legendWidth;
					innerBarStartY += legendHeight / 2;
				}
				pieInnerStartX -= frameOffsetX * 2;
				pieInnerStartY -= frameOffsetY * 2;
				// Sizes are never allowed to reach zero or below; 5 px is the floor.
				if (pieInnerStartX <= 0) pieInnerStartX = 5;
				if (pieInnerStartY <= 0) pieInnerStartY = 5;

				float piePosX = 0;
				float piePosY = 0;

				float pieCanvasXLen = pieInnerStartX / 2;
				float pieCanvasYLen = pieInnerStartY / 2;
				float pieCanvasMidPosX = innerBarStartX + pieCanvasXLen;
				float pieCanvasMidPosY = innerBarStartY + pieCanvasYLen;
				Image pieCanvas = new Bitmap((int)legendPosX, (int)legendPosY);
				Graphics pieGraphics = Graphics.FromImage(pieCanvas);
				pieGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				Font fontText = new Font("Microsoft Sans Serif", 8);

				System.Drawing.Drawing2D.GraphicsPath pieGraphicsPath;
				pieGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();

				// The whole ellipse is first filled with the needle colour as a backdrop behind
				// the slices.
				pieGraphicsPath.Reset();
				pieGraphicsPath.AddArc(innerBarStartX, innerBarStartY, pieInnerStartX, pieInnerStartY, 0.0F, 360.0F);
				pieGraphics.SetClip(pieGraphicsPath);
				Brush brushShadow = new SolidBrush(m_colorNeedle);
				pieGraphics.FillRectangle(brushShadow, 0, 0, legendPosX, legendPosY);
				pieGraphics.ResetClip();


				string pointCoordinates = "";

				if (fTotalBarValue > 0)
				{
					for(int i = 0 ; i < m_listGroupIndicators.Count ; i++)
					{
						float fValue = 0;
						float fInTotalPerc = 0;
						float fCalPercPrint = 0;

						string szKey = m_listGroupIndicators[i];
						if (m_mapIndicatorValues.ContainsKey(szKey))
						{
							fValue = (string.IsNullOrEmpty(m_mapIndicatorValues[szKey]) ? 0 : float.Parse(m_mapIndicatorValues[szKey]));
							fInTotalPerc = fValue / fTotalBarValue;

							// Slice sweep in degrees: values 30 and 90 give 90° and 270°, so
							// slices run 0–90° and 90–360°.
							fCalPercPrint = 360 * fInTotalPerc;
						}

						// piePosX is the start angle and piePosY the end angle, both counted
						// anticlockwise from the right.
						piePosY = piePosX + fCalPercPrint;
						float printPiePosY = 360 - piePosY;
						float calculatedEdgeW = pieCanvasMidPosX;
						float calculatedEdgeH = pieCanvasMidPosY;
						float outlinePosX = innerBarStartX;
						float outlinePosY = innerBarStartY;
						float angleMidY = piePosX + (piePosY - piePosX) / 2;
						double angleRad = angleMidY * Math.PI / 180.0;
					
						float xPieBGOffset = 0;
						float yPieBGOffset = 0;

						// With slice spacing on, each slice shifts 3 px outward along its middle
						// angle.
						if (m_bPieSliceSpacerOn)
						{
							float sliceOffset = 3;
							xPieBGOffset = (float)(Math.Cos(angleRad) * sliceOffset);
							yPieBGOffset = - (float)(Math.Sin(angleRad) * sliceOffset);
							calculatedEdgeW += xPieBGOffset;
							calculatedEdgeH += yPieBGOffset;
							outlinePosX += xPieBGOffset;
							outlinePosY += yPieBGOffset;
						}

						//Draw Text
						if (m_nLegendPosition == (int)DashboardLegendPositions.DSPLegendPositions_Inside)
						{
							// Inside labels get a 10 px horizontal leader from the rim at the
							// slice's middle angle. Text sits to the left for middle angles from
							// 90° to 270° and to the right otherwise.
							string szKey1 = m_listGroupIndicators[i];
							string szLegendTextofKey1 = "";
							if ((m_mapIndicatorNames != null) && m_mapIndicatorNames.ContainsKey(szKey1))
							{
								szLegendTextofKey1 = m_mapIndicatorNames[szKey1];
							}
							else
							{
								szLegendTextofKey1 = szKey1;
							}
							if (m_bShowValueInLegend)
							{
								szLegendTextofKey1 = string.Format("{0} ({1:0.00%})", szLegendTextofKey1, fInTotalPerc);
							}
							
							float tmpPrintPosOfPointX = 0;
							float tmpPrintPosOfPointY = 0;

							if (angleMidY >= 90 && angleMidY <= 270)
							{
								tmpPrintPosOfPointX = calculatedEdgeW + (float)(Math.Cos(angleRad) * pieCanvasXLen) - 3;
							}
							else
							{
								tmpPrintPosOfPointX = calculatedEdgeW + (float)(Math.Cos(angleRad) * pieCanvasXLen) + 3;
							}
							tmpPrintPosOfPointY = 0;
							tmpPrintPosOfPointY = calculatedEdgeH - (float)(Math.Sin(angleRad) * pieCanvasYLen);

							System.Drawing.RectangleF rectTextPrintPos = new RectangleF();
							SizeF sizeString = pieGraphics.MeasureString(szLegendTextofKey1, fontlegend);

							PointF pointStart = new PointF();
							PointF pointEnd = new PointF();
							pointStart.X = tmpPrintPosOfPointX;
							pointStart.Y = tmpPrintPosOfPointY;
							pointEnd.Y = tmpPrintPosOfPointY;
							if (angleMidY >= 90 && angleMidY <= 270)
							{
								pointEnd.X = tmpPrintPosOfPointX - 10;
								rectTextPrintPos.X = pointEnd.X - sizeString.Width - 2;
								rectTextPrintPos.Y = pointEnd.Y - sizeString.Height / 2;
								rectTextPrintPos.Width = sizeString.Width;
							}
							else
							{
								pointEnd.X = tmpPrintPosOfPointX + 10;
								rectTextPrintPos.X = pointEnd.X + 2;
								rectTextPrintPos.Y = pointEnd.Y - sizeString.Height / 2;
								rectTextPrintPos.Width = sizeString.Width;
							}
							Pen penScale = new Pen(brushText);
							pieGraphics.DrawLine(penScale, pointStart, pointEnd);
							pieGraphics.DrawString(szLegendTextofKey1, fontlegend, brushText, rectTextPrintPos);
						}

						PointF pointCenter = (PointF)new Point();
						pointCenter.X = calculatedEdgeW;
						pointCenter.Y = calculatedEdgeH;
						// The wedge path is: start point on the rim, centre, end point, then the
						// arc.
						double radAngle1 = piePosX * Math.PI / 180.0;
						double radAngle2 = piePosY * Math.PI / 180.0;

						float printPtBeginX = (float)(calculatedEdgeW + Math.Cos(radAngle1) * pieCanvasXLen);
						float printPtFinishedX = (float)(calculatedEdgeW + Math.Cos(radAngle2) * pieCanvasXLen);
						float printPtBeginY = (float)(calculatedEdgeH - Math.Sin(radAngle1) * pieCanvasYLen);
						float printPtFinishedY = (float)(calculatedEdgeH - Math.Sin(radAngle2) * pieCanvasYLen);
						PointF printPoints = (PointF)new Point();
						printPoints.X = printPtBeginX;
						printPoints.Y = printPtBeginY;
						pieGraphicsPath.Reset();
						pieGraphicsPath.AddLine(printPoints, pointCenter);
						printPoints.X = printPtFinishedX;
						printPoints.Y = printPtFinishedY;
						pieGraphicsPath.AddLine(pointCenter, printPoints);
						// GDI+ arcs count clockwise on screen, so an anticlockwise span from a to
						// b is drawn as a clockwise arc starting at 360 − b and sweeping b − a.
						pieGraphicsPath.AddArc(outlinePosX, outlinePosY, pieInnerStartX, pieInnerStartY, printPiePosY, fCalPercPrint);

						// Clipping to the wedge and filling its bounding box colours exactly the
						// wedge, which also lets a rectangular image fill a slice.
						pieGraphics.SetClip(pieGraphicsPath);
						
						float tmpX = FindMinX(pieGraphicsPath);
						float tmpY = FindMinY(pieGraphicsPath);
						float fullXLen = FindMaxX(pieGraphicsPath) - tmpX;
						float fullYLen = FindMaxY(pieGraphicsPath) - tmpY;
						
						if (m_bUserBarImage)
						{
							string szBGImg = "";
							if(i < m_listGroupIndicatorsValueImgs.Count)
							{
								szBGImg = m_listGroupIndicatorsValueImgs[i];
							}
							if (szBGImg == null || szBGImg.Length <= 0)
							{
								// Missing slice images default to "pie_bg1" to "pie_bg12", cycling
								// after twelve slices.
								int tempIndex = i + 1;
								if (tempIndex > 12)
									tempIndex = 1;
								szBGImg = string.Format("pie_bg{0}", tempIndex);
							}
							string szNewImgName = szBGImg.ToLower().Replace(".jpg", "");
							System.Drawing.Image legendImg = (Bitmap)Resource1.ResourceManager.GetObject(szNewImgName, Resource1.Culture);
							if (legendImg != null)
							{
								float extendersRatio = 10f;
								pieGraphics.DrawImage(legendImg, tmpX, tmpY, fullXLen + extendersRatio, fullYLen + extendersRatio);
							}
						}
						else
						{
							string szPieBGColor = "";
							if(i < m_listGroupIndicatorsValueColors.Count)
							{
								szPieBGColor = m_listGroupIndicatorsValueColors[i];
							}
							if (szPieBGColor == null || szPieBGColor.Length <= 0)
								szPieBGColor = "#8ec63f";
							Brush legendColor = new SolidBrush(ColorTranslator.FromHtml(szPieBGColor));
							if (legendColor != null)
								pieGraphics.FillRectangle(legendColor, tmpX, tmpY, fullXLen, fullYLen);
						}

						pieGraphics.ResetClip();

						//Draw the connection points
						string szPointCoordinates = "";
						// The area polygon is the centre, the start point, rim points every 10°,
						// then the end point. A 0–90° slice gets rim points at 10°, 20° … 80°,
						// eleven points in all.
						szPointCoordinates += string.Format("{0},{1}", pointCenter.X + recTopLeftX + frameOffsetX, pointCenter.Y + recTopLeftY + frameOffsetY);
						szPointCoordinates += string.Format(",{0},{1}", printPtBeginX + recTopLeftX + frameOffsetX, printPtBeginY + recTopLeftY + frameOffsetY);
						float zoomBeginPos = piePosX + 10;
						float zoomFinishedPos = piePosY;
						for (float angleIndex = zoomBeginPos ; angleIndex < zoomFinishedPos ; angleIndex += 10)
						{
							double ldRadAngle = angleIndex * Math.PI / 180.0;
							float px = (float)(calculatedEdgeW + Math.Cos(ldRadAngle) * pieCanvasXLen);
							float py = (float)(calculatedEdgeH - Math.Sin(ldRadAngle) * pieCanvasYLen);
							szPointCoordinates += string.Format(",{0},{1}", px + recTopLeftX + frameOffsetX, py + recTopLeftY + frameOffsetY);
						}
						szPointCoordinates += string.Format(",{0},{1}", printPoints.X + recTopLeftX + frameOffsetX, printPoints.Y + recTopLeftY + frameOffsetY);

						string tmpClickThru = "";
						string tmpdescription = null;
						switch (m_eDashboardType)
						{
							case DashboardPageType.DSPType_MobileDevice:
							{
								if (m_mapIndicatorClickThruMobiles != null && m_mapIndicatorClickThruMobiles.ContainsKey(szKey))
									tmpClickThru = m_mapIndicatorClickThruMobiles[szKey];
								break;
							}
							case DashboardPageType.DSPType_WindowsClient: 
							default:
							{
								if (m_mapIndicatorClickThrus != null && m_mapIndicatorClickThrus.ContainsKey(szKey))
									tmpClickThru = m_mapIndicatorClickThrus[szKey];
								break;
							}
						}

						// Description falls back from description to name to empty, then gets the
						// value and the click hint appended.
						if (m_mapIndicatorDescriptions != null && m_mapIndicatorDescriptions.ContainsKey(szKey))
							tmpdescription = m_mapIndicatorDescriptions[szKey];
						// Added this so a value is set for the description
						if (tmpdescription == null && m_mapIndicatorNames.ContainsKey(szKey))
							tmpdescription = m_mapIndicatorNames[szKey];
						if (tmpdescription == null)
							tmpdescription = "";
						// Change to click area
						if (tmpClickThru.Length <= 0)
						{
							tmpClickThru = "";
							tmpdescription = string.Format("{0} ({1})", tmpdescription, fValue);
						}
						else
						{
							tmpdescription = string.Format("{0} ({1}) Click to view details", tmpdescription, fValue);
						}
						tmpClickThru = HttpUtility.HtmlAttributeEncode(tmpClickThru);
						tmpdescription = HttpUtility.HtmlAttributeEncode(tmpdescription);
						if (szPointCoordinates.Length > 0)
						{
							if (tmpClickThru.Length > 0)
							{
								pointCoordinates += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" href=\"{1}\" alt=\"{2}\" title=\"{3}\"/>", szPointCoordinates, tmpClickThru, tmpdescription, tmpdescription);
							}
							else
							{
								pointCoordinates += string.Format("\r\n<area shape=\"poly\" coords=\"{0}\" alt=\"{1}\" title=\"{2}\"/>", szPointCoordinates, tmpdescription, tmpdescription);
							}
						}

						piePosX = piePosY;
					}
				}

				if (m_bPrivateIndicator)
				{
					DrawPrivateIndicator(graphics, canvas.Width, canvas.Height);
				}
				else if (m_bPrivateMetric)
				{
					DrawPrivateMetric(graphics, canvas.Width, canvas.Height);
				}
				else
				{
					graphics.DrawImage(pieCanvas, recTopLeftX, recTopLeftY);
				}

				// The map holds every slice's polygon, named by the encoded indicator ID.
				m_sClickMapHTML = "\r\n<map name=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\" id=\"" + HttpUtility.HtmlAttributeEncode(m_sIndicatorID) + "\">" ;
				m_sClickMapHTML += pointCoordinates;
		
				m_sClickMapHTML += "\r\n</map>";

				pieGraphics.Dispose();
				pieGraphics=null;
				pieCanvas.Dispose();
				pieCanvas = null;

				legendGraphics.Dispose();
				legendGraphics=null;
				legendCanvas.Dispose();
				legendCanvas = null;
				linGrBrush.Dispose();
				linGrBrush = null;
			}

			DrawFramedImage(canvas, m_sTitle, fontTitle, brushTitle);
			graphics.Dispose();
			graphics=null;
			canvas.Dispose();
			canvas = null;
		}

		/// <summary>
		/// Draws the data table: a header row of column names, then one row per DataRow. Column
		/// widths are percentages of the table width and alignment codes come from the loaded
		/// lists. Doubles, dates and tick counts are formatted before drawing, and rows can
		/// alternate backgrounds.
		/// </summary>
		private void RenderListControl()
		{
			System.Drawing.Image canvas = new Bitmap(m_nWidth, m_nHeight);
			Graphics graphics = Graphics.FromImage(canvas);
			graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			LinearGradientBrush linGrBrush;
			linGrBrush = new LinearGradientBrush(new Rectangle(0, 0, m_nWidth, m_nHeight), gradientColorLight, m_colorBackground, LinearGradientMode.Vertical);
			graphics.FillRectangle(linGrBrush, 0, 0, m_nWidth, m_nHeight);

			int colLeftMargin = 12;
			int colRightMargin = 10;
			int rowTopBottomMargin = 20;
			System.Drawing.Brush brushTitle = new SolidBrush(m_colorTitleText);
			Font fontTitle = new Font("Microsoft Sans Serif", (float)(m_nTitleFontSize * 0.8), (m_nTitleFontBold == 0) ? FontStyle.Regular : FontStyle.Bold);

			if (m_bPrivateIndicator)
			{
				DrawPrivateIndicator(graphics, canvas.Width, canvas.Height);
			}
			else if (m_bPrivateMetric)
			{
				DrawPrivateMetric(graphics, canvas.Width, canvas.Height);
			}
			else
			{
				// The table starts 10 px from the left and 12 px from the top and is 20 px
				// narrower than the canvas.
				int nCanvasX = colRightMargin;
				int nCanvasY = colLeftMargin;

				int nListCanvasWidth = m_nWidth - 2 * colRightMargin;
				int nListCanvasHeigt = m_nHeight - rowTopBottomMargin;

				if (m_mapListControlValueTable != null)
				{
					string[] arrFieldColWidth = (string.IsNullOrEmpty(m_sIndicatorColumnWidth)) ? null : m_sIndicatorColumnWidth.Split(';');
					string[] arrFieldColAlign = (string.IsNullOrEmpty(m_sIndicatorColumnAlignment)) ? null : m_sIndicatorColumnAlignment.Split(';');

					// Row height splits the usable height over data rows plus the header: 180 px
					// over 10 rows gives 18 px each.
					int nRows = m_mapListControlValueTable.Rows.Count + 1; // include one header record
					int nColumns = m_mapListControlValueTable.Columns.Count;
					int nRowHeight = (int)(((float)(nListCanvasHeigt) / (float)nRows));

					if (nColumns > 0)
					{
						for (int nRowIndex = 0 ; nRowIndex < nRows ; nRowIndex += 1)
						{
							nCanvasX = colRightMargin;
							Color cellColor;
							for (int nColumnIndex = 0 ; nColumnIndex < nColumns  ; nColumnIndex += 1)
							{
								// Set the column width percentage for each column
								// Then set the alignment for each column
								string szColWidthPer = "";
								// Missing widths split the table evenly with integer percentages:
								// three columns get 33% each, leaving 1% unused.
								if (arrFieldColWidth != null && nColumnIndex < arrFieldColWidth.Length && !string.IsNullOrEmpty(arrFieldColWidth[nColumnIndex]))
									szColWidthPer = arrFieldColWidth[nColumnIndex];
								else
									szColWidthPer = (100 / nColumns).ToString();

								int nColWidth = (int)((nListCanvasWidth) * System.Convert.ToDouble(szColWidthPer) / 100);

								// Missing alignment defaults to centred ("5").
								string szColAlign = "5";
								if (arrFieldColAlign != null && nColumnIndex < arrFieldColAlign.Length && !string.IsNullOrEmpty(arrFieldColAlign[nColumnIndex]))
									szColAlign = arrFieldColAlign[nColumnIndex];

								if (nRowIndex == 0) 
								{
									//Header
									cellColor = m_colorColumnHeaderBackground;
									string szFoxCaption = m_mapListControlValueTable.Columns[nColumnIndex].ColumnName;
									DrawTableCell(graphics, nCanvasX, nCanvasY, nColWidth, nRowHeight, cellColor, m_bIndicatorDisplayBorder, m_colorBorder, szFoxCaption, 
										m_colorColumnHeaderText, m_nIndicatorTextColumnHeaderFontSize, m_bIndicatorTextColumnHeaderFontBold, szColAlign);
								}
								else 
								{
									// With alternating rows on, the first data row is transparent
									// and the second coloured, and so on.
									if (m_bIndicatorApplyBKColorALTRows)
									{
										cellColor = ((nRowIndex % 2) == 0) ? m_colorRowBackground : Color.Transparent;
									}
									else
									{
										cellColor = m_colorRowBackground;
									}
									string szColValue = m_mapListControlValueTable.Rows[nRowIndex - 1][nColumnIndex].ToString();
									// Doubles use "N", or "C" when the column carries a currency
									// prefix, with a positive DECIMALPLACES appended: a prefixed
									// column with 2 places uses "C2".
									if (!string.IsNullOrEmpty(szColValue) && m_mapListControlValueTable.Columns[nColumnIndex].DataType == typeof(double))
									{
										double doubleValue = double.Parse(szColValue);
										string szStringFormat = "N";
										string szCurrencyPrefix = null;
										if (m_mapListControlValueTable.Columns[nColumnIndex].ExtendedProperties.ContainsKey("CURRENCYPREFIX"))
										{
											szCurrencyPrefix = (string)m_mapListControlValueTable.Columns[nColumnIndex].ExtendedProperties["CURRENCYPREFIX"];
											szStringFormat = "C";
										}
										if (m_mapListControlValueTable.Columns[nColumnIndex].ExtendedProperties.ContainsKey("DECIMALPLACES"))
										{
											int iNumOfDecimals = int.Parse(m_mapListControlValueTable.Columns[nColumnIndex].ExtendedProperties["DECIMALPLACES"].ToString());
											if (iNumOfDecimals > 0)
												szStringFormat += iNumOfDecimals.ToString();
										}
										szColValue = doubleValue.ToString(szStringFormat, CultureInfo.CurrentCulture);

										// The formatted currency symbol is then replaced by the
										// column's own prefix.
										if (!string.IsNullOrEmpty(szCurrencyPrefix))
											szColValue = szColValue.Replace(CultureInfo.CurrentUICulture.NumberFormat.CurrencySymbol,szCurrencyPrefix);
									}
									else if (!string.IsNullOrEmpty(szColValue) && m_mapListControlValueTable.Columns[nColumnIndex].DataType == typeof(DateTime))
									{
										// Dates are shown in the culture's short date form.
										szColValue = DateTime.Parse(szColValue).ToShortDateString();
									}
									else if (!string.IsNullOrEmpty(szColValue) && m_mapListControlValueTable.Columns[nColumnIndex].DataType == typeof(long))
									{
										// Long values are read as tick counts and shown as a short
										// time of day.
										DateTime dtTime = new DateTime(Convert.ToInt64(szColValue));
										szColValue = dtTime.ToShortTimeString();
									}

									DrawTableCell(graphics, nCanvasX, nCanvasY, nColWidth, nRowHeight, cellColor, m_bIndicatorDisplayBorder, m_colorBorder, szColValue, 
										m_colorRowText, m_nIndicatorTextRowFontSize, m_bIndicatorTextRowFontBold, szColAlign);
								}

								// Columns advance by their own width, so percentages that sum past
								// 100 run off the right edge.
								nCanvasX += nColWidth;
							}
							nCanvasY += nRowHeight;
						}
					}
				}
			}
			DrawFramedImage(canvas, m_sTitle, fontTitle, brushTitle);
			canvas.Dispose();
		}
		/// <summary>
		/// Fills one cell, draws an optional 1 px border and writes the text vertically centred.
		/// Cells with zero or negative size are skipped entirely. Codes "0", "5" and "1" mean near,
		/// centre and far; any other code leaves StringFormat's default near alignment.
		/// </summary>
		private void DrawTableCell(Graphics graphic, int x, int y, int width, int height, Color backgroundColor, bool displayBorder, Color borderColor, string text, Color textColor, 
			short textFontSize, bool textBold, string textAlign)
		{
			if (width > 0 && height > 0)
			{
				Rectangle rec = new Rectangle(x, y, width, height);

				Brush brushFillColor = new SolidBrush(backgroundColor);
				graphic.FillRectangle(brushFillColor, rec);

				if (displayBorder)
				{
					Pen penBorderColor = new Pen(borderColor, 1);
					graphic.DrawRectangle(penBorderColor, rec);
				}

				if (!string.IsNullOrEmpty(text))
				{
					Brush brushTextColor = new SolidBrush(textColor);
					
					Font fontText;

					fontText = new Font("Microsoft Sans Serif", textFontSize, (textBold) ? FontStyle.Bold : FontStyle.Regular);
					
					StringFormat format = new StringFormat();		
					format.LineAlignment = StringAlignment.Center;

					switch (textAlign)
					{
						case "0":
							format.Alignment = StringAlignment.Near;
							break;
						case "5":
							format.Alignment = StringAlignment.Center;
							break;
						case "1":
							format.Alignment = StringAlignment.Far;
							break;
					}

					graphic.DrawString(text, fontText, brushTextColor, rec, format);
				}
			}
		}
		/// <summary>
		/// Derives a rounded scale end and tick steps from a peak value. It adds 10% headroom,
		/// rounds up to a multiple of 10, then picks a step of 10^(d−1), 5·10^(d−1) or 10^d by the
		/// leading magnitude. For example, 37 gives 50, step 5, minor 1; 8 gives 10, step 1, minor
		/// 0; and 900 gives 990, step 100, minor 50. A value of 0 or below takes the fixed
		/// defaults.
		/// </summary>
		private void SetStartEndAndGridIntervalValues(ref double maxValue, ref double ticDelta, ref double ticDeltaMinor)
		{
			if (maxValue > 0)
			{
				double iMaxValueBackup = maxValue;
				// 37 × 1.1 = 40.7, rounded up to 41, then up to the next multiple of 10, giving
				// 50.
				maxValue = Math.Ceiling(maxValue * 1.1);
				maxValue = maxValue + ((maxValue % 10 == 0) ? 0 : 10 - (maxValue % 10));

				// d is the digit count of the end divided by 10 (50 gives 1, 250 gives 2), and the
				// end is then scaled by 10^d.
				double iMaxOrginalDigit = (((int)(maxValue / 10)).ToString()).Length;
				double iStandardMaxDigit = maxValue / Math.Pow(10, iMaxOrginalDigit);
				// Scaled values of 1 or less get a step one decade below; up to 5, half the
				// decade; above 5, a full decade.
				if (iStandardMaxDigit <= 1)
				{
					ticDelta = Math.Pow(10, iMaxOrginalDigit - 1);
					ticDeltaMinor = (ticDelta % 2 == 0) ? ticDelta / 2 : 0;
				}
				else if (iStandardMaxDigit <= 5)
				{
					ticDelta = 5 * Math.Pow(10, iMaxOrginalDigit - 1);
					// The end is raised to a whole number of steps only when both it and the
					// original peak round up to an odd count of steps. For example, 210 gives 240;
					// 240 ÷ 50 and 210 ÷ 50 both round up to 5, so the end becomes 250.
					if (maxValue % ticDelta != 0 
						&& Math.Ceiling(((int)maxValue) / ticDelta) % 2 != 0
						&& Math.Ceiling(((int)iMaxValueBackup) / ticDelta) % 2 != 0)
					{
						maxValue = maxValue + (ticDelta - (maxValue % ticDelta));
					}
					ticDeltaMinor = (ticDelta % 2 == 0) ? ticDelta / 2 : 1;
				}
				else
				{
					ticDelta = Math.Pow(10, iMaxOrginalDigit);
					ticDeltaMinor = ticDelta / 2;
				}
			}
			else
			{
				// On this branch, only the bar chart sets a minor step; for other types the minor
				// step keeps its previous value.
				if (m_nIndicatorType == (int)IndicatorType.TypeJSBarChart)
				{
					maxValue = DEFAULT_CHART_END_VALUE;
					ticDelta = DEFAULT_CHART_TICK_INTERVAL;
					ticDeltaMinor = DEFAULT_CHART_TICK_INTERVAL_MINOR;
				}
				else
				{
					maxValue = DEFAULT_END_VALUE;
					ticDelta = DEFAULT_TICK_INTERVAL;
				}
			}
		}

		/// <summary>
		/// Min and max helpers return the bounding edges of a path's points. They start from the
		/// first point, so the path must hold at least one.
		/// </summary>
		private float FindMinX(System.Drawing.Drawing2D.GraphicsPath path)
		{
			float minPos = path.PathPoints[0].X;
			foreach(PointF p in path.PathPoints)
			{
				if (p.X < minPos)
					minPos = p.X;
			}

			return minPos;
		}
		private float FindMinY(System.Drawing.Drawing2D.GraphicsPath path)
		{
			float minPos = path.PathPoints[0].Y;
			foreach(PointF p in path.PathPoints)
			{
				if (p.Y < minPos)
					minPos = p.Y;
			}

			return minPos;
		}
		private float FindMaxX(System.Drawing.Drawing2D.GraphicsPath path)
		{
			float maxPos = path.PathPoints[0].X;
			foreach(PointF p in path.PathPoints)
			{
				if (p.X > maxPos)
					maxPos = p.X;
			}

			return maxPos;
		}
		private float FindMaxY(System.Drawing.Drawing2D.GraphicsPath path)
		{
			float maxPos = path.PathPoints[0].Y;
			foreach(PointF p in path.PathPoints)
			{
				if (p.Y > maxPos)
					maxPos = p.Y;
			}
			return maxPos;
		}
		/// <summary>
		/// When the canvas has been freed, this renders again, which also replaces the cached PNG
		/// and leaves the bitmaps loaded. 0 is returned only if no canvas results.
		/// </summary>
		public int GetImgWidth()
		{
			if (m_bitmapCanvas != null)
				return m_bitmapCanvas.Width;
			else
			{
				RenderImg();

				if (m_bitmapCanvas != null)
					return m_bitmapCanvas.Width;					
			}
			return 0;
		}

		/// <summary>
		/// Same re-render rule as GetImgWidth.
		/// </summary>
		public int GetImgHeight()
		{
			if (m_bitmapCanvas != null)
				return m_bitmapCanvas.Height;
			else
			{
				RenderImg();

				if (m_bitmapCanvas != null)
					return m_bitmapCanvas.Height;
			}

			return 0;
		}

		/// <summary>
		/// Renders a colour bar from fixed sample settings and returns its PNG bytes. The colour
		/// bar renderer rebuilds the scale from the value, so the 50 and 5 set here become an end
		/// of 30 with step 5 from the value 25. It calls the renderer directly, so the frame pieces
		/// must already be loaded by an earlier RenderImg. MemoryStream.ToArray still returns the
		/// bytes after the stream is closed.
		/// </summary>
		public byte[] TestRenderImg()
		{
			// For a certain setting that can be tested and observed
			m_fMaxValue = 50;
			m_fMinValue = 0;
			m_fTicDelta = 5;
			m_fActualValue = 25;
			m_colorText = Color.Gray;
			m_colorNeedle = Color.Blue;
			m_colorAlarmBand = Color.Red;
			m_bAlarmEnable = true;
			m_fAlarmValue = 10;
			m_bEnableScale = true;
			m_sTitle = "This is a test";
			RenderColorBarImg();
			System.IO.MemoryStream ms = new MemoryStream();
			m_bitmapCanvas.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			ms.Dispose();
			ms.Close();

			return ms.ToArray();
		}
	}
}
