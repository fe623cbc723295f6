using System;
using System.Collections.Generic;
using Valraria.ServiceBus.Interface;
using QuaneTec.Client.Object;
using QuaneTec.Client;
using Valraria.Notification.WebFormatter;

namespace Valraria.Notification.EmailFormatter
{
    /// <summary>
    /// Builds one email per recipient, addressed to that recipient, with a link back to the entity
    /// that raised the notification.
    /// </summary>
    public class EmailFormatter
    {
        private const int ADDRESS_BOOK_ENTITY_TYPE = 1;
        private const int OPPORTUNITY_ENTITY_TYPE = 2;
        private const int CS_ENTITY_TYPE = 5;

        internal static void WriteEmail(IMessage E, Valraria.Notification.WebFormatter.NotificationServiceEvent notification)
        {

            E.Logging.Info("Writing email to database " + E.DBID);
            
            Writer  writer = new Writer(E);

            // write email to each recipient
            foreach (String recipient in notification.Recipients)
            {
                // using Web Data API user get email recipient's email and display name
                UserSchema userSchema = writer.ReadUserSchema();
                // A failed read also returns an empty list, so an unknown user and a service error
                // are both skipped here without a log entry.
                List<User> users = writer.ReadUserList(userSchema, recipient);

                // no user found so don't write an email
                if (users.Count>0)
                {
                    //  Email
                    var email = users[0].Property<Email>("Email1");
                    // can have multiple email adresses so we use the first one
                    var emailAddress = email.Property<MxString>("Address").Value;

                    // couldn't find an email address so can't send one
                    if (!String.IsNullOrEmpty(emailAddress))
                    {

                        // Only the first matching user is used if the key query returns more than
                        // one.
                        MxString userDisplayNameField = users[0].Property<MxString>("DisplayName");
                        var displayName = userDisplayNameField.Value;

                        // build url to send in the email so recipient can click and the lauch the web client
                        var database = "?ab=" + E.DBID + "&";
                        var URL = notification.WebURL + database + GetSearchStringParameter(notification.EntityType, notification.EntryKeyID, notification.EntryKeyNumber);


                        EmailMessageSchema emailMessageSchema = writer.ReadEmailMessageSchema();
                        var emailMessage = new EmailMessage(emailMessageSchema);
                        // From
                        var emailAddressFrom = new EmailAddress(emailMessageSchema.Property<EmailAddressSchema>("From"));
                        // The recipient's own address is used as both sender and sole To address.
                        emailAddressFrom.Address = emailAddress;
                        emailAddressFrom.DisplayName = displayName;
                        emailMessage.Property<EmailAddress>("From").Address = emailAddressFrom.Address;
                        emailMessage.Property<EmailAddress>("From").DisplayName = emailAddressFrom.DisplayName;

                        // To
                        emailMessage.Property<EmailAddressEnum>("To").Add(emailAddressFrom);

                        // Subject
                        emailMessage.Property<MxString>("Subject").Value = notification.Subject;

                        // Body
                        emailMessage.Property<MxString>("Body").Value = notification.Body + "\r\n\r\n" + URL;

                        // Type 0 = stard email
                        emailMessage.Property<MxRefInteger>("Type").Value = 0;

                        // add email to database
                        if (!writer.CreateEmailMessage(emailMessage, emailMessageSchema))
                        {
                            // A failed save is logged and the loop moves on to the next recipient.
                            E.Logging.Error("Fail to create email for database " + E.DBID);                           
                        }
                    }
                    else
                    {                       
                        E.Logging.Error("User " + recipient + " in database " + E.DBID + " does not have an email address");
                    }
                }
                
            }


        }

        // Create a string to put in the email.
        // The string after go in the web app will search for the entity that triggered the notification so the recipient can go to it.
        // Must be escaped properly so the go part works.
        private static string GetSearchStringParameter(int EntityType, String keyId, int keyNumber)
        {
            // Only the address book query uses keyNumber, unquoted as a number.
            switch (EntityType)
            {
                case ADDRESS_BOOK_ENTITY_TYPE:
                    // EscapeDataString percent-encodes the quotes, commas and parentheses so the
                    // whole query survives as one URL parameter value.
                    return "ss=" + Uri.EscapeDataString("AND(EQ(\"ClientId\", \"" + keyId + "\"),EQ(\"ContactNumber\", " + keyNumber+ "))");
                case OPPORTUNITY_ENTITY_TYPE:
                    return "ssopp=" + Uri.EscapeDataString("EQ(\"OpportunityId\", \"" + keyId + "\")");
                case CS_ENTITY_TYPE:
                    return "sscscase=" + Uri.EscapeDataString("EQ(\"CaseId\", \"" + keyId + "\")");
                default:
                    throw new InvalidOperationException();

            }
        }
    }
}
