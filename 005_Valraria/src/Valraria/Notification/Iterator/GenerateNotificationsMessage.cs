using Valraria.ServiceBus.Interface;
using System;
using System.Collections.Generic;

namespace Valraria.Notification.Iterator
{
    /// <summary>
    /// A message class that microservices use to communicate with each other
    /// Implement the IMessage interface
    /// </summary>
    public class GenerateNotificationsMessage : IMessage
    {
        // standard message
        public String Message
        {
            // The message name is fixed; the setter drops any value assigned to it.
            get { return "GenerateNotifications"; }
            set { }
        }

        public string API_token { get; set; }
        public string API_URL { get; set; }
        public string API_basicAuthenticationPassword { get; set; }        
        public string UserId { get; set; }

        public string DBID { get; set; }

        // optional reference to the event logger
        public ILogging Logging { get; set; }

        // optional extended message properties
        public Dictionary<String, Object> ExtendedProperties { get; set; }

        /// <summary>
        /// ExtendedProperties starts as an empty dictionary so callers can add entries without
        /// creating it first.
        /// </summary>
        public GenerateNotificationsMessage()
        {
            API_URL = null;            
            API_token = null;
            API_basicAuthenticationPassword = null;            
            UserId = null;
            DBID = null;
            Logging = null;
            ExtendedProperties = new Dictionary<String, Object>();
        }
    }
}
