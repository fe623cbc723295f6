// Drives the dashboard generator as its pages do (DSPGenerator.LoadDashboardPage without the BridaTix library
// table and the metric queries): reads a dashboard definition (INI-style text), writes it back as text and as XML,
// loads each indicator section into an IndicatorImg, hands in metric values and click-through links, and writes the
// dashboard's HTML and each indicator's PNG; then opens DSPGenerator as the pages do.
//   mono BrileDor.Example.exe [definition.kin] [output folder]
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BrileDor;
using System.Web;
using System.Web.SessionState;
using Valraria.Data;
using Valraria.Web;

internal static class Program
{
    private static int Main(string[] args)
    {
        string definition = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sales.kin");
        string output = args.Length > 1 ? args[1] : "dashboard-out";
        Directory.CreateDirectory(output);

        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read(File.ReadAllText(definition));
        string ini = "";
        dashboard.Write(ref ini);
        File.WriteAllText(Path.Combine(output, "dashboard.kin"), ini);

        XmlDocument xml = new XmlDocument();
        XmlElement root = xml.CreateElement("Dashboard");
        xml.AppendChild(root);
        dashboard.Write(root);
        for (int i = 0; i < dashboard.GetNumberOfKeyIndicators(); i++)
        {
            XmlElement element = xml.CreateElement("KeyIndicator");
            dashboard.GetKeyIndicatorByIndex(i).Write(element);
            root.AppendChild(element);
        }
        xml.Save(Path.Combine(output, "dashboard.xml"));

        // Metric values and click-throughs, as the metric queries and ProcessClickThru would give them.
        SortedList<string, string> names = new SortedList<string, string> { { "M_NORTH", "North" }, { "M_SOUTH", "South" }, { "M_WEST", "West" } };
        SortedList<string, string> clickThrus = new SortedList<string, string>
        {
            { "M_NORTH", "Intro.aspx?au=PERSIST&se=ops&ss=north" },
            { "M_SOUTH", "Intro.aspx?au=PERSIST&se=ops&ss=south" },
            { "M_WEST", "Intro.aspx?au=PERSIST&se=ops&ss=west" },
        };

        ImgGenerator generator = new ImgGenerator();
        generator.SetDB("DEMO");
        generator.SetUserID("U1");
        generator.SetImgBaseRefURL("http://127.0.0.1/Dashboard/Default.aspx");
        generator.SetIndicatorValue("M_OPEN=72;M_NORTH=42;M_SOUTH=27;M_WEST=18");
        List<string> runtimeIds = new List<string>();
        for (int start = ini.IndexOf("\r\n["); start >= 0; )
        {
            int end = ini.IndexOf("\r\n[", start + 1);
            string section = end > start ? ini.Substring(start, end - start) : ini.Substring(start);
            start = end;
            string runtimeId = Guid.NewGuid().ToString();
            IndicatorImg indicator = new IndicatorImg();
            indicator.SetDashboardType(DashboardPageType.DSPType_WebAccess);
            indicator.SetRuntimeID(runtimeId);
            indicator.LoadIniProperties(section, true, false, false);
            indicator.SetIndicatorNames(names);
            indicator.SetIndicatorDescs(new SortedList<string, string>());
            indicator.SetIndicatorClickThrus(clickThrus);
            generator.AddIndicatorImage(dashboard.Dashboard_ID, runtimeId, indicator);
            runtimeIds.Add(runtimeId);
        }

        foreach (string runtimeId in runtimeIds)
        {
            IndicatorImg indicator = generator.GetIndicatorImg(runtimeId);
            if (indicator != null)
            {
                File.WriteAllBytes(Path.Combine(output, indicator.GetIndicatorID() + ".png"), generator.GetIndicatorImgBytesStream(runtimeId));
            }
        }
        string html = generator.GenerateHTMLPage(dashboard.Dashboard_ID, DashboardPageType.DSPType_WebAccess, 5, "", "");
        File.WriteAllText(Path.Combine(output, "dashboard.html"), "<!DOCTYPE html>\n<html><body>\n" + html + "\n</body></html>\n");
        Console.WriteLine("{0}: {1} indicators; wrote {2}", dashboard.Dashboard_Name, dashboard.GetNumberOfKeyIndicators(), Path.GetFullPath(output));

        // The generator itself, opened as the pages open it: in a request whose session holds the signed-in address
        // book. It starts its BridaTix host with the product's access key, which the stand-in refuses (no licence is
        // kept here), so the library table, the metric queries and the click-throughs stay behind that check.
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Dashboard/Default.aspx", ""), new HttpResponse(TextWriter.Null));
        SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("example",
            new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        ValrariaSession.AbMaster = new AddressBookMaster(AddressBook.GenerateAddressBookKey("DEMO", "127.0.0.1"));
        try
        {
            string server, message;
            new DSPGenerator().Open("DEMO", "U1", "example-login", out server, out message);
            Console.WriteLine("DSPGenerator.Open: {0}", message);
        }
        catch (Exception e)
        {
            Console.WriteLine("DSPGenerator.Open: {0}", e.Message);
        }
        return 0;
    }
}
