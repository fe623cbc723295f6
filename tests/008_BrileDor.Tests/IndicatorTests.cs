/*
 * Draws dashboard indicators with ImgGenerator and checks the PNG bytes, the HTML click maps and
 * the dashboard page markup. Load reads a definition into DashboardProperties, writes it back as
 * INI text and splits it at each section header. Each section becomes an IndicatorImg registered
 * as "R_" plus its indicator id, with Names and Links giving each metric its label and link.
 * Metric values are "id=value" pairs separated by ";" and can be replaced with SetIndicatorValue
 * before drawing again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using BrileDor;
using Xunit;

public class IndicatorTests
{
    /// <summary>
    /// Display names by metric id; the bar chart's alt texts and the pie's slice texts come from
    /// here.
    /// </summary>
    private static readonly SortedList<string, string> Names = new SortedList<string, string> { { "M_N", "North" }, { "M_S", "South" } };
    /// <summary>
    /// Click-through links by metric id; the maps show them with &amp; escaped as &amp;amp;.
    /// </summary>
    private static readonly SortedList<string, string> Links = new SortedList<string, string> { { "M_N", "Intro.aspx?se=ops&ss=north" }, { "M_S", "Intro.aspx?se=ops&ss=south" } };

    /// <summary>The indicator sections of a definition, loaded and registered as DSPGenerator.LoadDashboardPage does.</summary>
    private static ImgGenerator Load(string definition, string values, DashboardPageType type)
    {
        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read(definition);
        string ini = "";
        // Writing the properties back yields the INI text that the loop below splits into
        // sections.
        dashboard.Write(ref ini);
        ImgGenerator generator = new ImgGenerator();
        generator.SetDB("DEMO");
        generator.SetUserID("U1");
        generator.SetImgBaseRefURL("http://127.0.0.1/Dashboard/Default.aspx");
        generator.SetIndicatorValue(values);
        // Each section starts at a CRLF followed by "[", and the loop walks from one such header
        // to the next until IndexOf returns -1.
        for (int start = ini.IndexOf("\r\n["); start >= 0; )
        {
            // end is -1 for the last section, which then runs to the end of the text, and
            // assigning end to start ends the loop.
            int end = ini.IndexOf("\r\n[", start + 1);
            IndicatorImg indicator = new IndicatorImg();
            indicator.SetDashboardType(type);
            // For example, with headers at 10 and 50 the first section is the 40 characters from
            // 10, and the second runs from 50 to the end.
            indicator.LoadIniProperties(end > start ? ini.Substring(start, end - start) : ini.Substring(start), true, false, false);
            // The indicator and its registration use the same runtime id, so
            // GetIndicatorImg("R_G1") finds the gauge.
            indicator.SetRuntimeID("R_" + indicator.GetIndicatorID());
            indicator.SetIndicatorNames(Names);
            indicator.SetIndicatorDescs(new SortedList<string, string>());
            indicator.SetIndicatorClickThrus(Links);
            generator.AddIndicatorImage(dashboard.Dashboard_ID, "R_" + indicator.GetIndicatorID(), indicator);
            start = end;
        }
        return generator;
    }

    private static Bitmap Png(byte[] bytes)
    {
        // The first four bytes must match the start of the PNG signature before the bytes are
        // decoded as a Bitmap.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
        return new Bitmap(new MemoryStream(bytes));
    }

    [Fact]
    public void Gauge_IsDrawnFromTheMetricValue()
    {
        ImgGenerator generator = Load(DefinitionTests.Definition, "G1=20", DashboardPageType.DSPType_WebAccess);
        byte[] low = generator.GetIndicatorImgBytesStream("R_G1");
        generator.SetIndicatorValue("G1=90");
        byte[] high = generator.GetIndicatorImgBytesStream("R_G1");

        using (Bitmap image = Png(high))
        {
            Assert.Equal(generator.GetIndicatorImg("R_G1").GetImgWidth(), image.Width);
            Assert.True(image.Width > 200 && image.Height > 200);
        }
        // Values 20 and 90 must give different bytes, which shows that the value reaches the
        // drawing.
        Assert.NotEqual(low, high);

        // without a size it is drawn at the default size (162 by 100), not as the failure picture
        generator = Load(DefinitionTests.Definition.Replace("IndicatorWidth=200\r\nIndicatorHeight=200\r\n", ""), "G1=20", DashboardPageType.DSPType_WebAccess);
        using (Bitmap image = Png(generator.GetIndicatorImgBytesStream("R_G1")))
            Assert.Equal(162 + 8, image.Width);   // the failure picture is 300 wide; the frame adds 8
    }

    [Fact]
    public void BarChart_IsDrawnWithOneLinkedAreaPerBar()
    {
        // M_N at 40 and M_S at 10 give two bars of different heights.
        ImgGenerator generator = Load(DefinitionTests.Definition, "M_N=40;M_S=10", DashboardPageType.DSPType_WebAccess);
        using (Bitmap image = Png(generator.GetIndicatorImgBytesStream("R_C1")))
        {
            Assert.True(image.Width >= 300);
        }
        string map = generator.GetIndicatorImg("R_C1").GetClickMap();
        // Each match captures a rectangle's coords, its href and its alt word, and two matches
        // mean one area per metric.
        MatchCollection areas = Regex.Matches(map, "<area shape=\"rect\" coords=\"([^\"]*)\" href=\"([^\"]*)\" alt=\"(\\w+)\"");
        Assert.Equal(2, areas.Count);
        Assert.Equal("Intro.aspx?se=ops&amp;ss=north", areas[0].Groups[2].Value);
        Assert.Equal("South", areas[1].Groups[3].Value);
        // The taller bar's area reaches higher up the image (smaller top), both ending on the axis.
        string[] north = areas[0].Groups[1].Value.Split(','), south = areas[1].Groups[1].Value.Split(',');
        // Rect coords are left, top, right, bottom, so index 1 is the top and index 3 the bottom
        // edge that both bars share.
        Assert.True(float.Parse(north[1]) < float.Parse(south[1]));
        Assert.Equal(north[3], south[3]);
    }

    [Fact]
    public void PieChart_LinksEachSliceWithItsValue()
    {
        // Changing display type 7 to 8 turns the same chart indicator from bars into a pie.
        string definition = DefinitionTests.Definition.Replace("IndicatorDisplayType=7", "IndicatorDisplayType=8");
        ImgGenerator generator = Load(definition, "M_N=30;M_S=10", DashboardPageType.DSPType_WebAccess);
        // The image is drawn and checked as a PNG before the map is read, as in the bar test.
        Png(generator.GetIndicatorImgBytesStream("R_C1")).Dispose();
        string map = generator.GetIndicatorImg("R_C1").GetClickMap();
        // Each slice's alt text holds the metric name, its value in brackets and a fixed hint, and
        // each slice is one polygon area.
        Assert.Contains("href=\"Intro.aspx?se=ops&amp;ss=south\" alt=\"South (10) Click to view details\"", map);
        Assert.Equal(2, Regex.Matches(map, "<area shape=\"poly\"").Count);
    }

    [Fact]
    public void DashboardPage_ListsTheIndicatorsInOrderWithImageLinksAndMaps()
    {
        ImgGenerator generator = Load(DefinitionTests.Definition, "G1=50;M_N=40;M_S=10", DashboardPageType.DSPType_WebAccess);
        // The interval 5 passed here reappears in each refreshImage call; the private-indicator
        // test passes 0 and gets none.
        string html = generator.GenerateHTMLPage("DB1", DashboardPageType.DSPType_WebAccess, 5, "", "");

        // C1's div must come before G1's in the page.
        Assert.True(html.IndexOf("indicator_div_C1") < html.IndexOf("indicator_div_G1"));
        // Image links come from the base URL set in Load, with Default.aspx replaced by
        // Image.aspx, and they carry the type, workspace, user and runtime id.
        Assert.Contains("src=\"http://127.0.0.1/Dashboard/Image.aspx?GetIndicatorImg=yes&DashboardType=webaccess&Workspace=DEMO&UserID=U1&RuntimeID=R_G1\"", html);
        Assert.Contains("usemap=\"#C1\"", html);
        Assert.Contains("<map name=\"C1\"", html);
        Assert.Contains("IndicatorProperties('TypeAgauage', 'G1')", html);
        Assert.Contains("refreshImage(\"indicator_div_G1\", 5)", html);
        Assert.Contains("loadingDiv_G1", html);
    }

    [Fact]
    public void DashboardPage_ForMobileHasNoMenusLoadingOrRefresh()
    {
        // The same definition is loaded as mobile indicators.
        ImgGenerator generator = Load(DefinitionTests.Definition, "G1=50;M_N=40;M_S=10", DashboardPageType.DSPType_MobileDevice);
        string html = generator.GenerateHTMLPage("DB1", DashboardPageType.DSPType_MobileDevice, 5, "", "");

        Assert.Contains("DashboardType=mobile", html);
        Assert.DoesNotContain("loadingDiv_", html);
        Assert.DoesNotContain("refreshImage", html);
        // Mobile divs still carry the indicator type and a blocked context menu, but no loading
        // div or refresh call.
        Assert.Contains("<DIV ID=\"indicator_div_G1\" maxtype=\"maxindicator\" indicatorType=\"TypeAgauage\" oncontextmenu=\"return false;\"", html);
    }

    [Fact]
    public void DashboardPage_PrivateIndicatorCanNeitherBeEditedNorResized()
    {
        ImgGenerator generator = Load(DefinitionTests.Definition, "G1=50;M_N=40;M_S=10", DashboardPageType.DSPType_WebAccess);
        // Marking the gauge private adds resizable="no" to its div, and the interval 0 below means
        // no refresh call is written.
        generator.GetIndicatorImg("R_G1").SetPrivateIndicator();
        string html = generator.GenerateHTMLPage("DB1", DashboardPageType.DSPType_WebAccess, 0, "", "");

        Assert.Contains("<DIV ID=\"indicator_div_G1\" maxtype=\"maxindicator\" indicatorType=\"TypeAgauage\" oncontextmenu=\"return false;\" resizable=\"no\"", html);
        Assert.DoesNotContain("refreshImage", html);
    }
}
