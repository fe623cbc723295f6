/*
 * Holds one case as plain fields. DeadLine stays DateTime.MinValue until it is set, and Rows
 * starts as an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace BrivoRia
{
    /// <summary>A customer service case found on the server.</summary>
    public class ValrariaCSCase
    {
        public string Key;
        public string CaseNumber;
        public string Subject;
        public string CompanyName;
        public string ContactName;
        public string OwnerName;
        public string StatusName;
        public bool IsOpened;
        public DateTime DeadLine = DateTime.MinValue;
        public string DisplayFirstColValue;
        public List<string> Rows = new List<string>();
    }
}
