/*
 * Runs as a bus microservice that takes NotificationEvent messages, validates and unpacks each
 * one, and routes it by TargetKey. A TargetKey of 60000 writes one NotificationEvent record per
 * recipient, 60001 passes the event to EmailFormatter.WriteEmail, and any other value is dropped
 * without a log entry. Writer builds a WCF binding and a QuaneTecClient from the message's API
 * URL, token and password. It then offers schema builders and read and create calls that report
 * failure as false or an empty list instead of throwing. A new Writer, and so a new client, is
 * made for every message handled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using Valraria.ServiceBus.Interface;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;

namespace Valraria.Notification.WebFormatter
{
    public class WebFormatter : IMicroservice
    {
        private const int NOTIFICATION_TARGET = 60000;
        private const int EMAIL_TARGET = 60001;

        public List<String> GetMessageFilter()
        {
            // The single message name this service filters on, matched against the
            // NotificationEvent messages validated in Event.
            return new List<string> { "NotificationEvent" };
        }

        /// <summary>
        /// Both do nothing, since no state is kept between messages.
        /// </summary>
        public void Init(IServiceBusController S) { }
        public void Stop() { }

        public void Event(IMessage E)
        {
            // Invalid messages are logged and dropped. Valid messages with an unmatched TargetKey
            // fall through both branches.
            if (NotificationServiceEvent.ValidateMessageContents(E))
            {
                NotificationServiceEvent notification = new NotificationServiceEvent(E);

                if (notification.TargetKey == NOTIFICATION_TARGET)
                {
                    WriteNotification(E, notification);
                }
                else if (notification.TargetKey == EMAIL_TARGET)
                {
                    EmailFormatter.EmailFormatter.WriteEmail(E, notification);
                }
            }
            else
            {
                E.Logging.Error("NotificationEvent message format incorrect");               
            }
                 
        }

        // write notification to database
        private   void WriteNotification(IMessage E, NotificationServiceEvent notification)
        {
            E.Logging.Info("Writing notification to database " + E.DBID);

            Writer writer = new Writer(E);
           
            // Each recipient gets its own record. A failed create is logged and the loop goes on,
            // so one failing recipient does not stop the rest. An empty Recipients list writes
            // nothing.
            foreach (String recipient in notification.Recipients)
            {
                // The schema is rebuilt locally on every pass; this makes no server call.
                NotificationEventSchema nes = writer.ReadNotificationEventSchema();

                // create notification message
                NotificationEvent ne = new NotificationEvent(nes);
                ne.Property<MxUidKey>("Recipient").Assign(recipient);
                ne.Property<NotificationSetupKey>("SetupKey").Assign(notification.SetupKey);                
                ne.Property<NotificationTargetKey>("TargetKey").Assign(notification.TargetKey);
                // The integer EntityType is cast straight to MX.EntityType with no range check,
                // and stored together with the key id and number as one entity key.
                ne.Property<MxEntityKey>("EntryKey").Assign((MX.EntityType)notification.EntityType, notification.EntryKeyID, notification.EntryKeyNumber);


                // add notification (replaceable with another write function)
                if (!writer.CreateNotificationEvent(nes, ne))
                {
                    E.Logging.Error("Fail to create NotificationMessage for database " + E.DBID);
                }
            }
        }
 
    }

    // Writer class wraps calls to Web Data API
    internal class Writer
    {
        private QuaneTecClient client;
        private MxEnvironment env;
        public Writer(IMessage E)
        {
            // Connect into Valraria as with Web Data API
            BasicHttpBinding binding = new BasicHttpBinding();
            // Raises the largest accepted reply to 4,096,000 bytes, above the WCF default of
            // 65,536.
            binding.MaxReceivedMessageSize= 4096000;
            EndpointAddress endpoint = new EndpointAddress(E.API_URL);
            String userPassword = E.API_basicAuthenticationPassword;
            // check to see what the token suffix is
            bool useCredential = E.API_token.EndsWith("w");
            var isWebDataAPIHTTPS = E.API_URL.ToLowerInvariant().StartsWith("https://");
            // There are four cases. With credentials, https uses Transport and http uses
            // TransportCredentialOnly. Without credentials, https uses Transport and http uses
            // None.
            if (useCredential)
            {
                // set security mode
                if (isWebDataAPIHTTPS)
                {
                    binding.Security.Mode = BasicHttpSecurityMode.Transport;
                }
                else
                {
                    // TransportCredentialOnly authenticates over plain HTTP, without encrypting
                    // the messages, when the URL is not https.
                    binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                }

                // use username and password for credentials
                if (!String.IsNullOrEmpty(userPassword) && isWebDataAPIHTTPS)
                {
                    // A non-empty password selects Basic auth over https; otherwise Windows
                    // auth is used.
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                } // use NTUA as credentials
                else
                {
                    // Windows is chosen whenever the password is empty or the URL is http, so a
                    // password given with an http URL is not used.
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                }
            }
            else
            {
                if (isWebDataAPIHTTPS)
                {
                    binding.Security.Mode = BasicHttpSecurityMode.Transport;
                }
                else
                {
                    binding.Security.Mode = BasicHttpSecurityMode.None;
                }
            }

            env = new MxEnvironment(Compatibility.ValrariaCrmLive);
            client = new QuaneTecClient(env, binding, endpoint, null, null);

            // Repeats the binding's test so the client credentials match the ClientCredentialType
            // chosen above.
            if (useCredential)
            {
                if (!String.IsNullOrEmpty(userPassword) && isWebDataAPIHTTPS)
                {
                    // The user name is the running process's domain and account, not a value from
                    // the message; only the password comes from the message.
                    client.ClientCredentials.UserName.UserName = Environment.UserDomainName + "\\" + Environment.UserName;
                    client.ClientCredentials.UserName.Password = userPassword;

                }
                else
                {
                    // use Valraria login as credentials, this is the default behaviour.
                    client.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Delegation;
                }
            }

            // The token is set on every client, whichever credential branch ran.
            client.Token = E.API_token;


        }


        // Used to define schema for notification setup fields
        public NotificationEventSchema ReadNotificationEventSchema()
        {
            // Builds the schema locally with exactly the five fields that CreateNotificationEvent
            // scopes, unlike ReadEmailMessageSchema, which queries the server.
            NotificationEventSchema notificationEventSchema = new NotificationEventSchema(env, new FieldCode("/NotificationEvent"));

            // Each property is registered with a factory that receives its field code. Key types
            // also get a factory for their key object.
            notificationEventSchema.AddProperty("Key", code => new MxInt64KeySchema(notificationEventSchema.Environment, code, () => new NotificationEventKey()));
            notificationEventSchema.AddProperty("SetupKey", code => new MxInt32KeySchema(notificationEventSchema.Environment, code, () => new NotificationSetupKey()));
            notificationEventSchema.AddProperty("Recipient", code => new MxUidKeySchema(notificationEventSchema.Environment, code));
            notificationEventSchema.AddProperty("EntryKey", code => new MxEntityKeySchema(notificationEventSchema.Environment, code, () => new MxEntityKey()));
            notificationEventSchema.AddProperty("TargetKey", code => new MxInt32KeySchema(notificationEventSchema.Environment, code, () => new NotificationTargetKey()));


            return notificationEventSchema;
        }


        // Used to write a NotificationEvent to the database, returns true if working.
        public Boolean CreateNotificationEvent( NotificationEventSchema schema, NotificationEvent message)
        {
            // The Scope names the fields sent with the save. EntryKey is sent as its EntityType,
            // ID and Number parts.
            SaveEntityOperation<NotificationEventSchema, NotificationEvent> saveCreateOp = new SaveEntityOperation<NotificationEventSchema, NotificationEvent>
                (
                    "NotificationMessage",
                    new QuaneTec.Client.TJson.NotificationEventTransformer(schema),
                    message,
                    new Scope
                        {
                            "Key",
                            "SetupKey",
                            "Recipient",
                            "EntryKey/{EntityType, ID, Number}",
                            "TargetKey"
                        }
                    );

            QuaneTecClient.Result result = client.Execute(new QuaneTecClient.ServiceFn(client.NotificationMessageCreate), saveCreateOp);

            // A result code of 0 counts as success. Any other code gives false, and the result's
            // details are not kept.
            bool transaction_success = result.Code == 0;

            return transaction_success;

        }
         
        // read MX user schema
        public UserSchema ReadUserSchema()
        {
            // Key is needed for the query clause in ReadUserList. DisplayName and Email1 are the
            // fields requested there.
            UserSchema userSchema = new UserSchema(env, new FieldCode("/User"));

            userSchema.AddProperty("Key", code => new MxUidKeySchema(userSchema.Environment, code));
            userSchema.AddProperty("DisplayName", code => new MxStringSchema(userSchema.Environment, code));
            userSchema.AddProperty("Email1", code => new EmailSchema(userSchema.Environment, code));

            return userSchema;
        }

        // read MX user list
        public List<User> ReadUserList(UserSchema schema,String UserId)
        {
    
            MxUidKey uid = new MxUidKey(UserId);
            // Matches users whose Key equals the given id.
            Clause keyClause = new MxUidKeyClause("Key", "$EQ", uid);

            // Query for user
            ReadEntityOperation<UserSchema, User> UserRead = new ReadEntityOperation<UserSchema, User>("User", new QuaneTec.Client.TJson.UserTransformer(schema), schema, new Scope { "DisplayName", "Email1" }, keyClause);
            QuaneTecClient.Result result = client.Execute(new QuaneTecClient.ServiceFn(client.UserRead), UserRead);

            // A failed call and a call with no match both return an empty list, so callers cannot
            // tell them apart.
            List<User> users = new List<User>();
           
            // Transaction succeeded
            if (result.Code == 0)
            {
                // GetData is read from the operation after Execute, so the operation object
                // carries the rows back.
                foreach (User user in UserRead.GetData())
                {  
                    users.Add(user);
                }              
            }

            return users;
        }

        // Read MX EmailMessage schema
        public EmailMessageSchema ReadEmailMessageSchema()
        {
            EmailMessageSchema schema = new EmailMessageSchema(env, new FieldCode("/EmailMessage"));
            // Unlike the other schema builders, this asks the server for the field tree under
            // /EmailMessage, so each call costs a round trip.
            client.ReadSchema(schema, new MxStringClause("Key", "$TREE", "/EmailMessage"), null);


            return schema;
        }

        // Write MX EmailMessage
        public Boolean CreateEmailMessage(EmailMessage message, EmailMessageSchema schema)
        {

            SaveEntityOperation<EmailMessageSchema, EmailMessage> EmailMessageSaveCreateOp = new SaveEntityOperation<EmailMessageSchema, EmailMessage>
                (
                    "EmailMessage",
                    new QuaneTec.Client.TJson.EmailMessageTransformer(schema),
                    message,
                    new Scope { "From", "To", "Subject", "Body", "Type" }
                    );

            
            // Uses the NotificationMessageCreate service function with the EmailMessage operation,
            // sending only From, To, Subject, Body and Type. Success again means a zero result
            // code.
            QuaneTecClient.Result result = client.Execute(new QuaneTecClient.ServiceFn(client.NotificationMessageCreate), EmailMessageSaveCreateOp);

            bool transaction_success = result.Code == 0;

            return transaction_success;
        }
        
    }
}
