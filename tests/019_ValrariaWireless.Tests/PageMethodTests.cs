using System.Linq;
using System.Web;
using BridaTix;

using Valraria.Data;
using Valraria.Web;
using Xunit;

namespace Valraria.Wireless.Tests
{
    /// <summary>
    /// The jobs the mobile pages' markup reaches through their page methods, with the values the markup sends, signed
    /// in as SiteTests sets up (the pages themselves refresh their sign-in in the SQL Server token store first).
    /// </summary>
    public class PageMethodTests
    {
        [Fact]
        public void TheOpportunitySearchKeepsTheStatusAndCompanyChosen()
        {
            HttpContext context = SiteTests.Context("Content/Opportunities/TDefault.aspx", signedIn: true);

            // as the search page sends a lost opportunity of a company typed with a wildcard
            Assert.Equal("", Valraria.Wireless.Content.Opportunities.TDefault.DoAjaxOppSearch("", "s4", "Company", "Acme*"));

            string search = (string)context.Session["__opp_srchstr"];
            Assert.Contains(Search.EQ("Status", "4"), search);
            Assert.Contains(Search.LIKE("ParentName", "Acme%"), search);
        }

        [Fact]
        public void TheAddressBookSearchKeepsTheFieldAmongTheEntryTypesTicked()
        {
            HttpContext context = SiteTests.Context("Content/ABook/TDefault.aspx", signedIn: true);

            Assert.Null(Valraria.Wireless.Content.ABook.TDefault.DoAjaxAbSearch("Smi", "LastName", "0", "0", "0"));
            Assert.Equal("", Valraria.Wireless.Content.ABook.TDefault.DoAjaxAbSearch("Smi", "LastName", "0", "1", "0"));

            Assert.Contains(Search.LIKE("LastName", "Smi%"), (string)context.Session["__ab_srchstr"]);
        }

        [Fact]
        public void TheAssigneeListsOfTheCaseAndOpportunitySearchesKeepTwoUsersOfOneName()
        {
            SiteTests.Context("Content/CSCases/TDefault.aspx", signedIn: true);
            MaHostClass.Server.Table("Users").Add(new { User_Id = "LEE1", User_DisplayName = "Sam Lee", Max_UD_Rights = new short[] { 0 } });
            MaHostClass.Server.Table("Users").Add(new { User_Id = "LEE2", User_DisplayName = "Sam Lee", Max_UD_Rights = new short[] { 0 } });

            // each search page fills its search-for list by display name
            Assert.Contains("Sam Lee", Valraria.Wireless.Content.CSCases.TDefault.GetSearchForItems("Assign").Keys);
            Assert.Equal(User.GetUserKeyFromId("LEE1"), Valraria.Wireless.Content.Opportunities.TDefault.GetSearchForItems("TeamLeader")["Sam Lee"]);
        }

        [Fact]
        public void ATaskMarkedCompleteOnTheCalendarIsCompleteAndCanBeReopened()
        {
            SiteTests.Context("Content/Calendar/TDefault.aspx", signedIn: true);
            MaHostClass.Server.Table("HotList").Add(new { Record_Id = 71, Text = "Send the contract", Schedule_Date = "2026-12-16 09:00:00",
                Lead_Date = "2026-12-16 08:45:00", Snooze_End_Date = "2026-12-16 10:00:00", Owner_Id = "ADMIN", Creator_Id = "ADMIN" });
            TaskAccess tasks = ValrariaSession.AbMaster.CreateTaskAccess(SiteTests.Login);
            string key = tasks.ReadList().Cast<Task>().Single(t => t.Text.Value == "Send the contract").Key;

            // the calendar sends the key of the task's details link, URL-encoded; the change is stored before the
            // note that logs it, whose texts are under a resource named by a hidden string (absent)
            Valraria.Wireless.Content.Calendar.TDefault.performComplete(HttpUtility.UrlEncode(key), "true");
            Assert.Equal(1, tasks.ReadList(Search.KEY(key)).Cast<Task>().Single().Completed.Value);
            Valraria.Wireless.Content.Calendar.TDefault.performComplete(HttpUtility.UrlEncode(key), "true");
            Assert.Equal(0, tasks.ReadList(Search.KEY(key)).Cast<Task>().Single().Completed.Value);
        }
    }
}
