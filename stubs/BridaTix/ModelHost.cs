// Stand-in for the members of the BridaTix MaHost COM server (see MaHost.cs) that the object model (Valraria.Model)
// calls, which can't be had here. They work on the host's state:
//   DataMachines  Data_Machine_Id, Machine_Name: the machines that write into the databases, by the id their records
//                 carry in Data_Machine_Id; RetrieveDataMachineName answers the name of one
// EnableTimeZoneConversion keeps, per host instance (one connection), whether dates are converted between time zones.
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
}
