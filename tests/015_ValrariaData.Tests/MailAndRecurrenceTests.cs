/*
 * Tests of e-mail recipient strings, recurring appointments and tracker lists. The appointment
 * tests set the recurrence fields and call Diskrepancy, which moves the date passed by ref
 * forward, with a later limit date as its second argument. One of them runs the step on a worker
 * task with a five-second limit, so a step that does not return fails the test instead of holding
 * it. The tracker test seeds two hash rows for one account and counts the rows listed.
 */
using System;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>Recipients kept by their address and recurring appointments stepped to their next date.</summary>
    public class MailAndRecurrenceTests : OnServer
    {
        [Fact]
        public void Email_AddressWithUpperCaseDomainIsKept()
        {
            // AddToEmailAddressString appends to the string passed by ref; starting from empty,
            // the result holds only this recipient, the name between slashes and the address in
            // angle brackets with its case kept.
            string to = "";
            Email.AddToEmailAddressString(ref to, "Ann Smith", "ann@Example.COM");
            Assert.Equal("/Ann Smith/ <ann@Example.COM>", to);
        }

        [Fact]
        public void Appointment_YearlyOnSaturdayMovesToMonday()
        {
            Appointment app = new Appointment();
            // The test treats frequency 4 as yearly, and move-to-weekday 1 shifts a weekend date
            // to the following Monday.
            app.RecurringFrequency.Value = 4;
            app.RecurringMoveToWeekday.Value = 1;
            DateTime next = new DateTime(2025, 5, 2);   // a year on: Saturday 2 May 2026
            app.Diskrepancy(ref next, new DateTime(2030, 1, 1));
            Assert.Equal(new DateTime(2026, 5, 4), next);
        }

        [Fact]
        public void Appointment_MonthlyWeekdayIndexAboveTheMonthsWeekdaysEnds()
        {
            Appointment app = new Appointment();
            // Frequency 2 with weekday index 1 and 25 occurrences is the monthly weekday case the
            // test names.
            app.RecurringFrequency.Value = 2;
            app.RecurringDayOfWeek.Value = 1;
            app.RecurringOccurrences.Value = 25;
            var step = System.Threading.Tasks.Task.Run(() => { DateTime next = new DateTime(2026, 1, 5); app.Diskrepancy(ref next, new DateTime(2030, 1, 1)); return next; });
            Assert.True(step.Wait(5000), "the step did not end");
            Assert.Equal(new DateTime(2026, 1, 30), step.Result);   // the month's last weekday
        }

        [Fact]
        public void EmailDocumentHash_AContactTrackedByTwoHashesIsListedOnce()
        {
            Table("Account").Add(new { Client_Id = "TRK5201", Contact_Number = 0, Data_Machine_Id = 1, Sequence_Number = 5201 });
            foreach (int id in new[] { 5202, 5203 })
                Table("EmailDocumentHash").Add(new { Record_Id = id, Record_Type = 4, Creator_Id = "TRACKER", Ref_Data_Machine_Id = 1, Ref_Sequence_Number = 5201 });

            // The access is built directly on a new MaHostClass instead of through the master, and
            // one row is expected, not one per hash.
            Assert.Equal(1, new EmailDocumentHashAccess(new BridaTix.MaHostClass(), Login).ReadTrackerList("TRACKER").Rows.Count);
        }
    }
}
