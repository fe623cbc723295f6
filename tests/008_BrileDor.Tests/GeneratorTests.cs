/*
 * Runs DSPGenerator's dashboard, metric and click-through calls inside a hand-built ASP.NET
 * request that has an in-process session. The static constructor registers login U1 on DEMO with
 * Rights_Dashboard = 7 and hands the server the generator's access key. xUnit runs the instance
 * constructor anew for every test. It builds the context and session, stores an AddressBookMaster
 * in ValrariaSession and opens the generator, so each test starts on an open generator.
 */
using System.IO;
using System.Web;
using System.Web.SessionState;
using BridaTix;
using BrileDor;
using Valraria.Data;
using Valraria.Web;
using Xunit;

/// <summary>
/// DSPGenerator as the dashboard pages drive it once signed in (the sign-in itself needs SQL Server): in an ASP.NET
/// request with a session holding the address book, on the BridaTix stand-in's tables.
/// </summary>
public class GeneratorTests
{
    private const string Login = "008-tests-login";
    /// <summary>
    /// One generator per test instance, opened by the constructor before any test method uses it.
    /// </summary>
    private readonly DSPGenerator generator = new DSPGenerator();

    static GeneratorTests()
    {
        MaHostClass.Server.AddLogin(Login, "U1", "DEMO", "127.0.0.1");
        MaHostClass.Server.Table("Users").Add(new { User_Id = "U1", Max_UD_Rights = new short[] { 0 }, Rights_Dashboard = 7 });
        // Behind the host's licence check: this test's own call hands it the generator's access key.
        BridaTix.Server.MaHost.AcceptAccessKey(DSPGenerator.sHIDDENMAACCESSPWD);
    }

    public GeneratorTests()
    {
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Dashboard/Default.aspx", ""), new HttpResponse(TextWriter.Null));
        // Attaches an in-process session with id s1 and a 20-minute timeout to the current
        // context, before ValrariaSession.AbMaster is set below.
        SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s1",
            new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        // The key is built from the same workspace and host that the login was registered with.
        ValrariaSession.AbMaster = new AddressBookMaster(AddressBook.GenerateAddressBookKey("DEMO", "127.0.0.1"));
        string server, message;
        // If Open fails with the registered login, every test stops here before its own code runs.
        Assert.True(generator.Open("DEMO", "U1", Login, out server, out message));
    }

    [Fact]
    public void Dashboard_IsSavedReadAndDeletedInTheLibrary()
    {
        DashboardProperties dashboard = new DashboardProperties();
        dashboard.Read(DefinitionTests.Definition);
        // The dashboard is passed by ref, and the Dashboard_ID read after this call is the one the
        // later library calls use.
        Assert.True(generator.SaveDashboard("U1", Login, "Sales 2026", ref dashboard));

        DashboardProperties read = generator.GetDashboard("U1", Login, dashboard.Dashboard_ID);
        Assert.Equal("Sales 2026", read.Dashboard_Name);
        // The shared definition holds two key indicators, and both come back from the library.
        Assert.Equal(2, read.GetNumberOfKeyIndicators());

        Assert.True(generator.DeleteDashboard("U1", Login, dashboard.Dashboard_ID));
        // After deletion GetDashboard returns null rather than throwing.
        Assert.Null(generator.GetDashboard("U1", Login, dashboard.Dashboard_ID));
    }

    [Fact]
    public void SearchMetric_IsComputedThroughValrariaData()
    {
        MaHostClass.Server.Table("Quota").Add(new { Quota_Id = "Q1", Owner_Id = "U1" });
        MaHostClass.Server.Table("Quota").Add(new { Quota_Id = "Q2", Owner_Id = "U1" });
        // A search metric over QUOTA records: with two quota rows owned by U1 the answer is
        // "M_Q=2;", that is the metric id, "=", the count and ";".
        MetricProperties metric = new MetricProperties { MetricID = "M_Q", IsSearchMetric = true, RecordsToSearch = "QUOTA", Function = "1" };

        Assert.Equal("M_Q=2;", generator.GetMetricStringValue("U1", Login, metric, 1, "", 0));
    }

    [Fact]
    public void ListClickThrough_LinksToTheSavedSearch()
    {
        SearchCatalog catalog = new SearchCatalog();
        catalog.Name.Value = "Open deals";
        ValrariaSession.AbMaster.CreateSearchCatalogAccess(Login).Insert(catalog);

        // The click-through text names a record type and, after "|", a saved search; the returned
        // link opens that search by its catalog key.
        string url = generator.ProcessClickThru("U1", Login, "CLICK_THROUGH_LIST=OPPORTUNITY|Open deals", DashboardPageType.DSPType_MobileDevice);

        Assert.StartsWith("Intro.aspx?au=PERSIST&se=ops&ss=", url);
        Assert.Contains(HttpUtility.UrlEncode(catalog.Key), url);
        // A dashboard click-through gives a relative link to that dashboard's page, here for web
        // access.
        Assert.Equal("DashboardWeb/Content/Default.aspx?dashboardID=7",
            generator.ProcessClickThru("U1", Login, "CLICK_THROUGH_DASHBOARD=7", DashboardPageType.DSPType_WebAccess));
    }
}
