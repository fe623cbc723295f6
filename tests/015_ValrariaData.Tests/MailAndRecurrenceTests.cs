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
            string to = "";
            Email.AddToEmailAddressString(ref to, "Ann Smith", "ann@Example.COM");
            Assert.Equal("/Ann Smith/ <ann@Example.COM>", to);
        }
    }
}
