/*
 * Checks that a bus message carries a database id, an API token, an API URL and nine extended
 * properties of exact types, then copies those properties into the public fields of a plain event
 * object. ValidateMessageContents must return true before the constructor runs. The constructor
 * casts each entry without checking, so a missing key or a wrong type would throw there. Callers
 * then read the fields to choose between writing a notification record and writing an email.
 */
using System;
using System.Collections.Generic;
using Valraria.ServiceBus.Interface;

namespace Valraria.Notification.WebFormatter
{
    public class NotificationServiceEvent
    {
        public int SetupKey;
        public List<string> Recipients;
        public string Subject;
        public string Body;
        public int EntityType;
        public string EntryKeyID;
        public int EntryKeyNumber;
        public string WebURL;
        public int TargetKey;

        /// <summary>
        /// Returns false at the first failing check, so any single missing or mistyped entry
        /// rejects the whole message. A Recipients entry holding an empty list still passes.
        /// </summary>
        internal static bool ValidateMessageContents(IMessage E)
        {
            if (String.IsNullOrEmpty(E.DBID) || String.IsNullOrEmpty(E.API_token) || String.IsNullOrEmpty(E.API_URL))
            { // Need database as well as token and Web Data API URL
                return false;
            }

            Dictionary<String, object> p = E.ExtendedProperties;
            if (!p.ContainsKey("SetupKey") || !p.ContainsKey("Recipients") || !p.ContainsKey("EntityType")
                || !p.ContainsKey("Subject") || !p.ContainsKey("Body")
                || !p.ContainsKey("EntryKeyID") || !p.ContainsKey("EntryKeyNumber") || !p.ContainsKey("WEB_URL") || !p.ContainsKey("TargetKey")
               )
            { // Message is missing one or more properties
                return false;
            }

            
            // Each is test matches only that exact boxed type: a boxed long in SetupKey, or a
            // string array in Recipients, fails instead of being converted.
            if (!(p["SetupKey"] is Int32))
            {
                return false;
            }

            if (!(p["Recipients"] is List<String>))
            {
                return false;
            }

            if (!(p["Subject"] is String))
            {
                return false;
            }

            if (!(p["Body"] is String))
            {
                return false;
            }

            if (!(p["EntityType"] is Int32))
            {
                return false;
            }

            if (!(p["EntryKeyID"] is String))
            {
                return false;
            }

            if (!(p["EntryKeyNumber"] is Int32))
            {
                return false;
            }

            if (!(p["WEB_URL"] is String))
            {
                return false;
            }

            if (!(p["TargetKey"] is Int32))
            {
                return false;
            }


            return true;

        }

        /// <summary>
        /// Assumes ValidateMessageContents passed. Otherwise these casts throw KeyNotFoundException
        /// or InvalidCastException.
        /// </summary>
        internal NotificationServiceEvent(IMessage E)
        {

            Dictionary<String, object> p = E.ExtendedProperties;

            SetupKey = (int)p["SetupKey"];
            // Keeps the same list object held in the message's properties, since a reference cast
            // makes no copy.
            Recipients = (List<String>)p["Recipients"];
            Subject = (String)p["Subject"];
            Body = (String)p["Body"];
            EntityType = (int)p["EntityType"];
            EntryKeyID = (String)p["EntryKeyID"];
            EntryKeyNumber =(int)p["EntryKeyNumber"];
            WebURL = (String)p["WEB_URL"];
            TargetKey = (int)p["TargetKey"];
        }
    }



}
