/*
 * Holds one opportunity as plain fields. CloseDate stays DateTime.MinValue until set,
 * DisplayCloseDate starts as an empty string, and Rows starts as an empty list.
 */
using System;
using System.Collections.Generic;

namespace BrivoRia
{
    /// <summary>An opportunity found on the server.</summary>
    public class ValrariaOpportunity
    {
        public string Key;
        public string Objective;
        public string CompanyName;
        public string ContactName;
        public string OwnerName;
        public string Status;
        public string Stage;
        public DateTime CloseDate = DateTime.MinValue;
        public string DisplayCloseDate = "";
        public string DisplayFirstColValue;
        public List<string> Rows = new List<string>();
    }
}
