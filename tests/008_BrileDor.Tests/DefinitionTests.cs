/*
 * Checks that BrileDor's dashboard, key indicator and metric properties survive being written and
 * read back, both as INI text and as XML attributes. It also checks that deleting indicators
 * deletes the search metrics they own. The asserts show the value markers: [MXEQ] reads as "=",
 * [MXNL] as CRLF, and _Max_DB_L_S_B_ and _Max_DB_R_S_B_ as square brackets. Writing puts each
 * marker back. Metrics keeps metrics in a dictionary, so a deletion test can see which ones were
 * removed.
 */
using System.Collections.Generic;
using System.Xml;
using BrileDor;
using Xunit;

public class DefinitionTests
{
    /// <summary>
    /// Definition holds a SETTINGS section and two indicators. G1 has display type 1 and order 2.
    /// C1 has type 7 and order 1, and lists M_N and M_S as CompoundIndicators, which have no
    /// sections of their own here.
    /// </summary>
    internal const string Definition =
        "[SETTINGS]\r\nDashboard_Name=Sales[MXEQ]2025\r\nDashboard_ID=DB1\r\nDashboard_Description=Line one[MXNL]line two\r\n" +
        "Dashboard_OwnerID=U1\r\nBackgroundColor=FF\r\nOwner=U1\r\nReadAccess=PUBL\r\n" +
        "[G1]\r\nIndicatorDisplayType=1\r\nIndicatorVisible=1\r\nIndicatorOrder=2\r\nIndicatorTitle=Open _Max_DB_L_S_B_deals_Max_DB_R_S_B_\r\n" +
        "IndicatorWidth=200\r\nIndicatorHeight=200\r\nIndicatorMaxValue=100\r\nIndicatorTicDelta=10\r\nIndicatorTitleFontSize=12\r\n" +
        "[C1]\r\nIndicatorDisplayType=7\r\nIndicatorVisible=1\r\nIndicatorOrder=1\r\nIndicatorTitle=By region\r\nIndicatorWidth=300\r\nIndicatorHeight=200\r\n" +
        "CompoundIndicators=M_N;M_S;\r\nCompoundIndicatorValueColors=#2F3293;#8EC63F;\r\nIndicatorColorBackground=FFFFFF\r\nIndicatorTitleFontSize=12\r\n" +
        "IndicatorLegendFontSize=8\r\nIndicatorLegendPosition=3\r\nIndicatorMaxValue=50\r\nIndicatorTicDelta=10\r\n";

    [Fact]
    public void IniDefinition_IsReadAndWrittenBack()
    {
        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read(Definition);
        // Reading decodes [MXEQ] into "=" and [MXNL] into CRLF.
        Assert.Equal("Sales=2025", dashboard.Dashboard_Name);
        Assert.Equal("Line one\r\nline two", dashboard.Dashboard_Description);
        // The stored code "FF" is read as the name "Red", yet Write puts "FF" back, so the shown
        // name and the stored code differ.
        Assert.Equal("Red", dashboard.BackgroundColor);
        // G1 and C1 make two indicators.
        Assert.Equal(2, dashboard.GetNumberOfKeyIndicators());
        Assert.Equal("Open [deals]", dashboard.GetKeyIndicatorByID("G1").IndicatorTitle);

        // Write hands back the INI text through this ref string, which starts empty.
        string ini = "";
        dashboard.Write(ref ini);
        // Writing turns the "=" back into [MXEQ], so the text matches what was read.
        Assert.Contains("Dashboard_Name=Sales[MXEQ]2025\r\n", ini);
        Assert.Contains("BackgroundColor=FF\r\n", ini);
        DashboardProperties again = new DashboardProperties();
        again.Read(ini);
        Assert.Equal(dashboard.Dashboard_Description, again.Dashboard_Description);
        Assert.Equal("C1", again.GetKeyIndicatorByIndex(1).IndicatorID);
        // C1's position and its compound list must both come through the text round trip
        // unchanged.
        Assert.Equal("M_N;M_S;", again.GetKeyIndicatorByID("C1").CompoundIndicators);
        Assert.Equal("Open [deals]", again.GetKeyIndicatorByID("G1").IndicatorTitle);
    }

    [Fact]
    public void IniDefinition_NameWithSquareBracketsIsWrittenAndReadBack()
    {
        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read(Definition);
        // Written raw, a name with real square brackets could look like a section header. Read
        // back, it must come out intact, with the owner and both indicators still found.
        dashboard.Dashboard_Name = "Sales [2025]";
        string ini = "";
        dashboard.Write(ref ini);
        DashboardProperties again = new DashboardProperties();
        again.Read(ini);
        Assert.Equal("Sales [2025]", again.Dashboard_Name);
        Assert.Equal("U1", again.Dashboard_OwnerID);
        Assert.Equal(2, again.GetNumberOfKeyIndicators());
    }

    [Fact]
    public void IniDefinition_SettingWithARawEqualsSignIsIgnored()
    {
        DashboardProperties dashboard = new DashboardProperties();
        // The name line holds a raw "=", so it must not be read as "a=b", while the next line
        // still sets Dashboard_ID.
        dashboard.Read("[SETTINGS]\r\nDashboard_Name=a=b\r\nDashboard_ID=DB2\r\n");
        Assert.Equal("DB2", dashboard.Dashboard_ID);
        Assert.NotEqual("a=b", dashboard.Dashboard_Name);
    }

    [Fact]
    public void XmlDefinition_IsWrittenAndReadBack()
    {
        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read(Definition);
        XmlDocument xml = new XmlDocument();
        XmlElement root = xml.CreateElement("Dashboard");
        XmlElement indicator = xml.CreateElement("KeyIndicator");
        // The dashboard settings go onto root as attributes and C1 onto its own element. The
        // attribute keeps the [MXEQ] marker, just as the INI text does.
        dashboard.Write(root);
        dashboard.GetKeyIndicatorByID("C1").Write(indicator);
        Assert.Equal("Sales[MXEQ]2025", root.GetAttribute("Dashboard_Name"));

        DashboardProperties again = new DashboardProperties();
        again.Read(root);
        KeyIndicatorProperties chart = new KeyIndicatorProperties();
        chart.Read(indicator);
        // Reading from XML decodes the markers and the colour name the same way the INI reader
        // does.
        Assert.Equal("Sales=2025", again.Dashboard_Name);
        Assert.Equal("Line one\r\nline two", again.Dashboard_Description);
        Assert.Equal("Red", again.BackgroundColor);
        Assert.Equal("C1", chart.IndicatorID);
        Assert.Equal(7, chart.IndicatorDisplayType);
        Assert.Equal("M_N;M_S;", chart.CompoundIndicators);
        // The legend position comes back as a short, 3.
        Assert.Equal((short)3, chart.IndicatorLegendPosition);
    }

    [Fact]
    public void IndicatorSettings_SurviveXmlAndIniRoundTrips()
    {
        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read(Definition);
        KeyIndicatorProperties chart = dashboard.GetKeyIndicatorByID("C1");
        // The title mixes an equals sign with a line break, and both forms must encode and decode
        // them.
        chart.IndicatorTitle = "Sales = 2025\r\nby region";
        chart.IndicatorTicDelta = 5;
        // The chained assignment sets all three flags to true.
        chart.CompoundIndicatorBarHorizontal = chart.IndicatorDisplayBorder = chart.IndicatorTextRowFontBold = true;
        chart.CompoundIndicatorDisplayLegend = false;
        XmlElement xml = new XmlDocument().CreateElement("KeyIndicator");
        chart.Write(xml);
        KeyIndicatorProperties again = new KeyIndicatorProperties();
        again.Read(xml);
        Assert.Equal(chart.IndicatorTitle, again.IndicatorTitle);
        Assert.Equal(5, again.IndicatorTicDelta);
        Assert.True(again.CompoundIndicatorBarHorizontal && again.IndicatorDisplayBorder && again.IndicatorTextRowFontBold);
        Assert.False(again.CompoundIndicatorDisplayLegend);

        string ini = "";
        dashboard.Write(ref ini);
        DashboardProperties fromIni = new DashboardProperties();
        fromIni.Read(ini);
        // C1 was changed through the reference GetKeyIndicatorByID returned, so writing the whole
        // dashboard carries the new title into the INI text.
        Assert.Equal(chart.IndicatorTitle, fromIni.GetKeyIndicatorByID("C1").IndicatorTitle);
    }

    [Fact]
    public void MetricTitle_SurvivesRepeatedXmlRoundTrips()
    {
        MetricProperties metric = new MetricProperties();
        metric.IndicatorTitle = "Won = [closed]";
        metric.TeamTerritoryLeaderID = "T1";
        // Two write and read cycles, each on a fresh element, show that decoding neither drops nor
        // doubles markers. The "=" and brackets in the title stay the same.
        for (int i = 0; i < 2; i++)
        {
            XmlElement xml = new XmlDocument().CreateElement("Metric");
            metric.Write(xml);
            metric = new MetricProperties();
            metric.Read(xml);
        }
        Assert.Equal("Won = [closed]", metric.IndicatorTitle);
        Assert.Equal("T1", metric.TeamTerritoryLeaderID);
    }

    [Fact]
    public void MetricDefinition_IsWrittenAndReadBack()
    {
        MetricProperties metric = new MetricProperties();
        metric.MetricID = "M_N";
        metric.IsSearchMetric = true;
        metric.RecordsToSearch = "OPPORTUNITY";
        metric.Function = "SUM";
        metric.GroupBy = "Region";
        // ClickThru itself contains "=" and "|", and the read-back string must equal it exactly.
        metric.ClickThru = "CLICK_THROUGH_LIST=OPPORTUNITY|Open deals";
        string ini = "";
        metric.Write(ref ini);

        MetricProperties again = new MetricProperties();
        again.Read(ini);
        Assert.True(again.IsSearchMetric);
        Assert.Equal("OPPORTUNITY", again.RecordsToSearch);
        Assert.Equal("SUM", again.Function);
        Assert.Equal("Region", again.GroupBy);
        Assert.Equal(metric.ClickThru, again.ClickThru);
    }

    /// <summary>
    /// Metrics implements IDSPGenerator over Stored. GetMetric gives the stored metric or null, and
    /// DeleteMetric removes by id and reports whether the id was there.
    /// </summary>
    private class Metrics : IDSPGenerator
    {
        public readonly Dictionary<string, MetricProperties> Stored = new Dictionary<string, MetricProperties>();
        public void Close() { }
        public MetricProperties GetMetric(string userID, string loginString, string metricID)
        {
            MetricProperties metric;
            return Stored.TryGetValue(metricID, out metric) ? metric : null;
        }
        public bool DeleteMetric(string userID, string loginString, string dashboardID, string metricID)
        {
            return Stored.Remove(metricID);
        }
    }

    [Fact]
    public void DeletingACompoundIndicator_DeletesItsHiddenMembersAndTheirSearchMetrics()
    {
        DashboardProperties dashboard = new DashboardProperties();
        // C1 lists three members. M_N has a hidden section, M_S a visible one, and M_X no section
        // at all.
        dashboard.Read("[SETTINGS]\r\nDashboard_ID=DB1\r\n" +
            "[C1]\r\nIndicatorDisplayType=7\r\nCompoundIndicators=M_N;M_S;M_X;\r\n" +
            "[M_N]\r\nIndicatorDisplayType=1\r\nIndicatorVisible=0\r\n" +
            "[M_S]\r\nIndicatorDisplayType=1\r\nIndicatorVisible=1\r\n");
        Metrics metrics = new Metrics();
        foreach (string id in new[] { "M_N", "M_S", "M_X" })
        {
            // M_N and M_S are search metrics and M_X is not.
            metrics.Stored[id] = new MetricProperties { MetricID = id, IsSearchMetric = id != "M_X" };
        }

        // The assertions require C1 and its hidden member M_N to go. Visible M_S stays. Only M_N's
        // metric is deleted, leaving M_S and M_X stored.
        dashboard.DeleteKeyIndicator(new MaxDashboards(metrics), "DEMO", "U1", "login", 0, "C1");

        Assert.Null(dashboard.GetKeyIndicatorByID("C1"));
        Assert.Null(dashboard.GetKeyIndicatorByID("M_N"));
        Assert.NotNull(dashboard.GetKeyIndicatorByID("M_S"));
        Assert.Equal(new[] { "M_S", "M_X" }, new List<string>(metrics.Stored.Keys).ToArray());
    }

    [Fact]
    public void DeletingAllIndicators_SkipsMembersAlreadyDeletedWithTheirCompound()
    {
        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read("[SETTINGS]\r\nDashboard_ID=DB1\r\n[C1]\r\nIndicatorDisplayType=7\r\nCompoundIndicators=M_N;\r\n" +
            "[M_N]\r\nIndicatorDisplayType=1\r\nIndicatorVisible=0\r\n");
        // M_N goes along with C1, and the call must still end with zero indicators rather than
        // stop on the member that is already gone.
        dashboard.DeleteAllKeyIndicators(new MaxDashboards(new Metrics()), "DEMO", "U1", "login", 0);
        Assert.Equal(0, dashboard.GetNumberOfKeyIndicators());
    }
}
