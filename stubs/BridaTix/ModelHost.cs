// Stand-in for the members of the BridaTix MaHost COM server (see MaHost.cs) that the object model (Valraria.Model)
// calls, which can't be had here. They work on the host's state:
//   DataMachines  Data_Machine_Id, Machine_Name: the machines that write into the databases, by the id their records
//                 carry in Data_Machine_Id; RetrieveDataMachineName answers the name of one
// EnableTimeZoneConversion keeps, per host instance (one connection), whether dates are converted between time zones.
// The row sets (RowSet.cs) serve three more calls of the model: SelectAllRelated selects as Select does (a row set
// here holds no related rows apart), SetEnumValue(column, list) keeps the rows whose column is one of a comma-separated
// list (values may be quoted), and Account's UpdateLastModifyFieldsBasedOnEmail stamps Last_Modify_Date (now, as
// yyyy-MM-dd,HH:mm) on the accounts whose Email1, Email2 or Email3 is the address.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BridaTix.Server
{
    public partial class MaHost
    {
        private bool timeZoneConversion;

        /// <summary>Whether EnableTimeZoneConversion last turned the conversion on for this host.</summary>
        public bool TimeZoneConversion
        {
            get { return timeZoneConversion; }
        }

        public void EnableTimeZoneConversion(bool bEnable)
        {
            timeZoneConversion = bEnable;
        }

        public bool RetrieveDataMachineName(string sLoginStr, int nDataMachineId, out string pName)
        {
            CheckLogin(sLoginStr);
            pName = null;
            Table machines = Table("DataMachines");
            lock (machines.rows)
            {
                Dictionary<string, object> row = machines.rows.Find(r => Is(r, "Data_Machine_Id", nDataMachineId));
                object name = null;
                row?.TryGetValue("Machine_Name", out name);
                pName = name == null ? null : Convert.ToString(name, CultureInfo.InvariantCulture);
            }
            return pName != null;
        }
    }

    internal partial class RowSet
    {
        private static readonly string[] emailColumns = { "Email1", "Email2", "Email3" };

        /// <summary>The row-set calls of the object model that are not plain row-set operations.</summary>
        private bool CallModel(string name, object[] args, out object result)
        {
            result = null;
            switch (name)
            {
                case "SelectAllRelated":
                    result = Select(0);
                    return true;
                case "SetEnumValue":
                    string column = args[0] as string;
                    if (column == null)
                    {
                        return false;
                    }
                    Condition anyOf = new Condition { And = false };
                    foreach (string item in Convert.ToString(args[1], CultureInfo.InvariantCulture).Split(','))
                    {
                        anyOf.Items.Add(new Condition { Column = column, Kind = "=", Low = item.Trim().Trim('\'') });
                    }
                    groups.Peek().Items.Add(anyOf);
                    return true;
                case "UpdateLastModifyFieldsBasedOnEmail":
                    string stamp = DateTime.Now.ToString("yyyy-MM-dd,HH:mm", CultureInfo.InvariantCulture);
                    foreach (Dictionary<string, object> row in table.rows)
                    {
                        if (Array.Exists(emailColumns, c => row.ContainsKey(c) && Values.Compare(row[c], args[0]) == 0))
                        {
                            row["Last_Modify_Date"] = stamp;
                        }
                    }
                    return true;
            }
            return false;
        }
    }
}
