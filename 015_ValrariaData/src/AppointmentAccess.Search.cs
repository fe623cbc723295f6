/*
 * Answers search and dashboard questions about appointments. GetAppointmentKeysAffected starts
 * from one appointment key and returns the keys of related records, read through the shared
 * m_pAppointments cursor; it loosens its filter step by step until something matches. The metric
 * methods pull appointments through GetApptSearchMetricValueQueryString. That method turns a
 * date-range code into a window via GetSearchRangeDates and filters each appointment with the
 * LIKE-style matchers. On request the metric methods add TaskAccess results, merge them and drop
 * duplicates, count per group with ApptSearchToDataTable, then sort by a field label and cut to a
 * row count. Smaller members compare keys, expose fields and look up resource strings.
 */
using System;
using System.Runtime.InteropServices;
using BridaTix;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Data;
using System.Collections.Specialized;
using System.Globalization;
namespace Valraria.Data
{
    public partial class AppointmentAccess : MxAbAccessFiscal
    {
        /// <summary>
        /// Returns the key strings of the records found from one key: same id, narrowed to the
        /// key's number unless bForAllRecurring, and to the key's owner unless bForAllGroup. A key
        /// of another object type, or one whose number is not numeric, is caught below and yields
        /// an empty list. If the first query finds nothing, it retries without the recurring
        /// sub-filter, then also without the owner, and stops at the first query that returns rows.
        /// </summary>
        public ArrayList GetAppointmentKeysAffected (string appointmentKey,[MarshalAs (UnmanagedType.U1)] bool bForAllGroup,[MarshalAs (UnmanagedType.U1)] bool bForAllRecurring)
        {
            ArrayList co_ReturnKeys = new ArrayList();

            string sTempAppointmentId;
            int iTempAppointmentNumber;
            string sTempOwnerId;
            MxKey thisMxKey;

            try
            {
                // The key carries three values: Value1 is the appointment id, Value2 the number as
                // decimal text, Value3 the owner id.
                thisMxKey = new MxKey(appointmentKey);
                if (thisMxKey.IsForObject(ar.coe(23077)))
                {
                    sTempAppointmentId = thisMxKey.Value1;
                    iTempAppointmentNumber = int.Parse(thisMxKey.Value2);
                    sTempOwnerId = thisMxKey.Value3;
                }
                else
                {
                    // Thrown only to reach the catch below, which maps every bad key to the same
                    // empty id.
                    throw new MxKeyTypeException(appointmentKey);
                }
            }
            catch (Exception)
            {
                // An empty id skips all queries below, so the method returns the empty list.
                sTempAppointmentId = sTempOwnerId = String.Empty;
                iTempAppointmentNumber = 0;	// 0 means not applicable
            }

            if (0 < sTempAppointmentId.Length)
            {
                // Each attempt begins with Clear and then sets only its own filter values; the
                // same cursor object is reused for all three attempts.
                m_pAppointments.Clear();
                m_pAppointments.Appointment_Id = sTempAppointmentId;
                if (bForAllRecurring)
                {
                    // With bForAllRecurring the number is left out; instead Recurring_Id = 0 is
                    // set between SubFilterStart and SubFilterEnd rather than as a plain field
                    // condition.
                    m_pAppointments.SubFilterStart(true,true);
                    m_pAppointments.Recurring_Id = 0;
                    m_pAppointments.SubFilterEnd();
                }
                else
                {
                    m_pAppointments.Appointment_Number = iTempAppointmentNumber;
                }

                if (!bForAllGroup)
                    m_pAppointments.Owner_Id = sTempOwnerId;

                // Select(0) returns true when a first row is positioned, so the do-while reads
                // that row before GetNext moves on. EndSelect is called only after a successful
                // Select.
                if (m_pAppointments.Select(0))
                {
                    // One MxKey is reused: each pass sets its Value and adds its ToString text, so
                    // the list holds strings, not MxKey objects.
                    MxKey thisAffecedApptMxKey = new MxKey();
                    thisAffecedApptMxKey.ObjectName = ar.coe(23077);
                    do
                    {
                        sTempAppointmentId = m_pAppointments.Appointment_Id;
                        iTempAppointmentNumber = m_pAppointments.Appointment_Number;
                        sTempOwnerId = m_pAppointments.Owner_Id;
                        // Returned keys use the same id, number and owner form (MxKey.DELIM between) that is parsed above,
                        // so they can be passed back to this method.
                        thisAffecedApptMxKey.Value = sTempAppointmentId+MxKey.DELIM+Convert.ToString(iTempAppointmentNumber)+MxKey.DELIM+sTempOwnerId;
                        co_ReturnKeys.Add(thisAffecedApptMxKey.ToString());
                    } while(m_pAppointments.GetNext());
                    m_pAppointments.EndSelect();
                }
                else
                {
                    // Reached only when the first query found nothing, so the loop above never ran
                    // and the parsed id, number and owner are still intact here. This attempt sets
                    // Appointment_Number only when bForAllRecurring is false and has no
                    // Recurring_Id sub-filter; with bForAllRecurring false it is the same query as
                    // the first.
                    m_pAppointments.Clear();
                    m_pAppointments.Appointment_Id = sTempAppointmentId;
                    if (!bForAllRecurring)
                        m_pAppointments.Appointment_Number = iTempAppointmentNumber;
                    if (!bForAllGroup)
                        m_pAppointments.Owner_Id = sTempOwnerId;

                    if (m_pAppointments.Select(0))
                    {
                        MxKey thisAffecedApptMxKey = new MxKey();
                        thisAffecedApptMxKey.ObjectName = ar.coe(23077);
                        do
                        {
                            sTempAppointmentId = m_pAppointments.Appointment_Id;
                            iTempAppointmentNumber = m_pAppointments.Appointment_Number;
                            sTempOwnerId = m_pAppointments.Owner_Id;
                            thisAffecedApptMxKey.Value = sTempAppointmentId+MxKey.DELIM+Convert.ToString(iTempAppointmentNumber)+MxKey.DELIM+sTempOwnerId;
                            co_ReturnKeys.Add(thisAffecedApptMxKey.ToString());
                        } while(m_pAppointments.GetNext());
                        m_pAppointments.EndSelect();
                    }
                    else
                    {
                        // Last attempt: the owner condition is dropped even when bForAllGroup is
                        // false, so rows of other owners with the same id (and number, unless
                        // bForAllRecurring) are returned.
                        m_pAppointments.Clear();
                        m_pAppointments.Appointment_Id = sTempAppointmentId;
                        if(!bForAllRecurring)
                            m_pAppointments.Appointment_Number = iTempAppointmentNumber;

                        if (m_pAppointments.Select(0))
                        {
                            MxKey thisAffecedApptMxKey = new MxKey();
                            thisAffecedApptMxKey.ObjectName = ar.coe(23077);
                            do
                            {
                                sTempAppointmentId = m_pAppointments.Appointment_Id;
                                iTempAppointmentNumber = m_pAppointments.Appointment_Number;
                                sTempOwnerId = m_pAppointments.Owner_Id;
                                thisAffecedApptMxKey.Value = sTempAppointmentId+MxKey.DELIM+Convert.ToString(iTempAppointmentNumber)+MxKey.DELIM+sTempOwnerId;
                                co_ReturnKeys.Add(thisAffecedApptMxKey.ToString());
                            } while(m_pAppointments.GetNext());
                            m_pAppointments.EndSelect();
                        }
                    }
                }
                // Leaves the cursor cleared after any of the attempts, whether or not rows were
                // found.
                m_pAppointments.Clear();
            }

            // Empty when the key did not parse or no attempt matched.
            return co_ReturnKeys;
        }

        /// <summary>
        /// Treats two appointments as the same when both their id and number match. The owner is
        /// not compared, so copies with equal id and number for different owners count as one. A
        /// null argument throws NullReferenceException.
        /// </summary>
        [return : MarshalAs (UnmanagedType.U1)]
        public static bool IsTheSameAppointment (Appointment appt1, Appointment appt2)
        {
            if (appt1.AppointmentId.m_sValue == appt2.AppointmentId.m_sValue && appt1.AppointmentNumber.m_iValue == appt2.AppointmentNumber.m_iValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Key form of the check above. Both keys must be for the object type that
        /// GetAppointmentKeysAffected parses, and their Value1 and Value2 must compare equal with
        /// string.CompareTo, which is culture-sensitive. Value3, the owner, is ignored. A key of
        /// any other type yields false.
        /// </summary>
        [return : MarshalAs (UnmanagedType.U1)]
        public static bool IsTheSameAppointment (string Key1, string Key2)
        {
            MxKey k1 = new MxKey(Key1);
            if (k1.IsForObject(ar.coe(23077)))
            {
                MxKey k2 = new MxKey(Key2);
                if (k2.IsForObject(ar.coe(23077)))
                {
                    if ((k1.Value1.CompareTo(k2.Value1) == 0) && (k1.Value2.CompareTo(k2.Value2) == 0))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hands back the m_pCache table itself, not a copy, so changes the caller makes show up in
        /// it. When no cache exists, a new empty table is returned and changes to it are lost.
        /// </summary>
        public Hashtable RetrieveNewOrphanKeys()
        {
            if (m_pCache != null)
                return m_pCache;
            else
                return new Hashtable();
        }

        /// <summary>
        /// The as-cast stores null when the argument is not an ArrayList, replacing any list set
        /// before.
        /// </summary>
        public void SetSortedUserList(Object pSortedUserList)
        {
            m_pSortedUserList = pSortedUserList as ArrayList;
        }


        public string MostRecentLoggedNote
        {
            get
            {
                return m_sContextKey;
            }
        }

        /// <summary>
        /// Pass-through to m_sContextText; the setter stores the value unchanged.
        /// </summary>
        public string LoggingTimeZoneDisplay
        {
            get
            {
                return m_sContextText;
            }
            set
            {
                m_sContextText = value;
            }
        }

        /// <summary>
        /// Pass-through to m_dContextValue in both directions.
        /// </summary>
        public double LoggingTimeZoneOffset
        {
            get
            {
                return m_dContextValue;
            }

            set
            {
                m_dContextValue = value;
            }
        }

        /// <summary>
        /// Write-only: the value goes into m_bIncludeOverdue, and the MarshalAs attribute sends the
        /// bool as one byte across interop, as on the other bool members here.
        /// </summary>
        public bool CarryForward
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bIncludeOverdue = value; }
        }
        /// <summary>
        /// Builds a metric string from appointments, tasks or both, chosen by the exact text of
        /// activities: "Meetings Only", "Tasks Only", or anything else for both. The table is
        /// grouped by groupBy, optionally sorted, and reduced by GetDashboardIndicatorValue. The
        /// result is metricID, a bar, that value and a closing parenthesis; for example "M1" with
        /// "12" gives "M1|12)".
        /// </summary>
        public string GetSearchMetricValue(string metricID, string activities, string completionStatus, string user, string subjectActivities, string productsServices, string categories, string priority, string location, string resources, string dateRange, string primaryField, string groupBy, string sortBy, int sortOrder)
        {

            string groupByResult;
            DataTable apptTable = new DataTable();

            if (activities == "Meetings Only")
            {
                // Without fields the query gives one row per appointment with an empty count,
                // which ApptSearchToDataTable turns into one row per groupBy value with its count.
                apptTable = ApptSearchToDataTable(GetApptSearchMetricValueQueryString(completionStatus, user, subjectActivities, productsServices, categories, priority, location, resources, dateRange, primaryField, groupBy, String.Empty));
            }
            else if (activities == "Tasks Only")
            {
                TaskAccess tskAccess;
                tskAccess = new TaskAccess(m_pMaHost,m_sLoginString);
                tskAccess.SetFieldNamesResource(this.fieldNamesResource);

                 // The last argument is passed true here and false in the combined branch below.
                 apptTable = tskAccess.GetSearchMetricValue(completionStatus, user, subjectActivities, priority, dateRange, primaryField, groupBy, sortBy, sortOrder, true);
            }
            else
            {
                DataTable apptMetricResult = ApptSearchToDataTable(GetApptSearchMetricValueQueryString(completionStatus, user, subjectActivities, productsServices, categories, priority, location, resources, dateRange, primaryField, groupBy, string.Empty));
                TaskAccess tskAccess;
                tskAccess = new TaskAccess(m_pMaHost,m_sLoginString);
                tskAccess.SetFieldNamesResource(this.fieldNamesResource);
                //the rows of the combined dt are not in the right order, so it is sorted afterwards.

                DataTable tskMetricResult = tskAccess.GetSearchMetricValue(completionStatus, user, subjectActivities, priority, dateRange, primaryField, groupBy, sortBy, sortOrder, false);
                // The merge keeps the appointment table's columns and puts its rows first.
                // Duplicate removal then keeps one of any rows equal in every column, so an
                // appointment group and a task group with the same value and the same count end up
                // as a single row.
                apptTable = DeleteDuplicateWithDataRow(MergeDataTable(apptMetricResult, tskMetricResult));
            }
            //start sort for the dt if a sort field is given; the task only result keeps its order
            if (!string.IsNullOrEmpty(sortBy) && activities != "Tasks Only")
            {
                // The sort column is the display label of sortBy, read from a fresh Appointment
                // whose labels come from fieldNamesResource, because the table columns are named
                // by label rather than by field name.
                Appointment tempItem = new Appointment();
                tempItem.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
                string fieldName = GetFieldLabel(tempItem, sortBy);
                string strsortDirection;
                // sortOrder 0 sorts ascending; any other value, including negatives, sorts
                // descending.
                if (sortOrder == 0)
                {
                    strsortDirection = "ASC";
                }
                else
                {
                    strsortDirection = "DESC";
                }
                // An empty filter selects every row; the second argument orders the returned
                // array, while apptTable itself keeps its order.
                DataRow[] selectRows = apptTable.Select("", fieldName + " " + strsortDirection);

                //end sort
                groupByResult = GetDashboardIndicatorValue(selectRows, groupBy);
            }
            else
            {
                // Unsorted path: tasks-only results, and any request without sortBy, go in table
                // order.
                groupByResult = GetDashboardIndicatorValue(apptTable, groupBy);
            }

            return metricID + "|" + groupByResult + ")";

        }
        /// <summary>
        /// Returns at most numberOfRows rows for a list control. With groupBy, rows are counted per
        /// group and sorted by sortBy's label when the table has that column, otherwise by
        /// groupBy's label. With only fields, raw field rows are sorted by sortBy. Tasks-only
        /// results come from TaskAccess (regrouped in the groupBy case) without sorting or
        /// truncation here. With neither groupBy nor fields, an empty table without columns comes
        /// back.
        /// </summary>
        public DataTable GetSearchMetricValueForListControl(string activities, string completionStatus, string user, string subjectActivities, string productsServices, string categories, string priority, string location, string resources, string dateRange, string primaryField, string groupBy, int numberOfRows, string fields, string sortBy, int sortOrder)
        {
            DataTable dataTable = new DataTable();
            Appointment apptTemp;


            DataTable tempTable = new DataTable();
            TaskAccess tempTaskAccess = new TaskAccess(m_pMaHost, m_sLoginString);
            tempTaskAccess.SetFieldNamesResource(this.fieldNamesResource);

            apptTemp = new Appointment();
            apptTemp.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
            Task taskTemp = new Task();
            taskTemp.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
            bool bTasksOnly = false;

            string strsortDirection;
            // 0 means ascending and any other value descending; the same direction is used by
            // every sort call below.
            if (sortOrder == 0)
            {
                strsortDirection = "ASC";
            }
            else
            {
                strsortDirection = "DESC";
            }

            DataRow[] selectRows = null;
            //setting up sort string

            if (!string.IsNullOrEmpty(groupBy))
            {

                if (activities == "Meetings Only")
                {
                    dataTable = ApptSearchToDataTable(GetApptSearchMetricValueQueryString(completionStatus, user, subjectActivities, productsServices, categories, priority, location, resources, dateRange, primaryField, groupBy, string.Empty));
                }
                else if (activities == "Tasks Only")
                {
                    // The task table also goes through ApptSearchToDataTable: a two-column result
                    // is regrouped, and rows that already carry counts keep them.
                    dataTable = ApptSearchToDataTable(tempTaskAccess.GetSearchMetricValueForListControl(completionStatus, user, subjectActivities, priority, dateRange, primaryField, groupBy, numberOfRows, fields, sortBy, sortOrder, true));
                    bTasksOnly = true;
                }
                else
                {
                    DataTable tempApptTable = ApptSearchToDataTable(GetApptSearchMetricValueQueryString(completionStatus, user, subjectActivities, productsServices, categories, priority, location, resources, dateRange, primaryField, groupBy, string.Empty));
                    DataTable tempTaskTable;
                    tempTaskTable = ApptSearchToDataTable(tempTaskAccess.GetSearchMetricValueForListControl(completionStatus, user, subjectActivities, priority, dateRange, primaryField, groupBy, numberOfRows, fields, sortBy, sortOrder, false));

                    // Appointment rows come first in the merge, and rows equal in every column are
                    // kept once.
                    dataTable = DeleteDuplicateWithDataRow(MergeDataTable(tempApptTable, tempTaskTable));
                }
                if (!bTasksOnly && !string.IsNullOrEmpty(sortBy))
                {
                    string fieldName = GetFieldLabel(apptTemp, sortBy);

                    // The sortBy column may be absent, since the grouped table holds only the
                    // groupBy and count columns; in that case the rows are ordered by the groupBy
                    // label instead.
                    if (dataTable.Columns.Contains(fieldName))
                    {
                        selectRows = dataTable.Select("", fieldName + " " + strsortDirection);
                    }

                    else
                    {
                        string groupByfieldName = GetFieldLabel(apptTemp, groupBy);
                        selectRows = dataTable.Select("", groupByfieldName + " " + strsortDirection);
                    }
                }
                else
                {
                    // Without sortBy, or for tasks only (which returns just below), rows are
                    // ordered by the groupBy label.
                    string fieldName = GetFieldLabel(apptTemp, groupBy);
                    selectRows = dataTable.Select("", fieldName + " " + strsortDirection);
                }

                // Tasks-only returns the grouped table whole; the sorted selectRows and the
                // numberOfRows limit are not used for it.
                if (bTasksOnly)
                    return dataTable;
            }
            else if (!string.IsNullOrEmpty(fields))
            {

                if (activities == "Meetings Only")
                {
                    // With fields, the appointment rows are used raw, one per appointment, so no
                    // grouping happens.
                    dataTable = GetApptSearchMetricValueQueryString(completionStatus, user, subjectActivities, productsServices, categories, priority, location, resources, dateRange, primaryField, groupBy, fields);
                }
                else if (activities == "Tasks Only")
                {
                    dataTable = tempTaskAccess.GetSearchMetricValueForListControl(completionStatus, user, subjectActivities, priority, dateRange, primaryField, groupBy, numberOfRows, fields, sortBy, sortOrder, true);
                    return dataTable;
                }
                else
                {
                    DataTable tempApptTable = GetApptSearchMetricValueQueryString(completionStatus, user, subjectActivities, productsServices, categories, priority, location, resources, dateRange, primaryField, groupBy, fields);
                    DataTable tempTaskTable;
                    tempTaskTable = tempTaskAccess.GetSearchMetricValueForListControl(completionStatus, user, subjectActivities, priority, dateRange, primaryField, groupBy, numberOfRows, fields, sortBy, sortOrder, false);
                    // Unlike the grouped branches, no duplicate removal is done here, so identical
                    // appointment and task rows both stay.
                    dataTable = MergeDataTable(tempApptTable, tempTaskTable);
                }
                // Precondition: sortBy's label must name a column of the merged table, or
                // DataTable.Select throws.
                string fieldName = GetFieldLabel(apptTemp, sortBy);
                selectRows = dataTable.Select("", fieldName + " " + strsortDirection);

            }
            //end sort
            DataTable thetempDataTable;
            // Clone copies only the columns, so the result has the source schema and the sorted
            // rows are imported one by one.
            thetempDataTable = dataTable.Clone();

            if (selectRows != null)
            {
                for (int i = 0; i < selectRows.Length; i++)
                {
                    DataRow theDataRow = selectRows[i];
                    // Stops after numberOfRows rows; zero or a negative count yields the schema
                    // with no rows. For example, 12 sorted groups with numberOfRows 5 return the
                    // first five.
                    if (thetempDataTable.Rows.Count < numberOfRows)
                        thetempDataTable.ImportRow(theDataRow);
                    else
                        break;
                }
            }
            return thetempDataTable;
        }


        /// <summary>
        /// The resources are looked up in the assembly of the object's runtime type. For a derived
        /// class defined in another assembly, that is the derived class's assembly, not this one.
        /// </summary>
        public System.Resources.ResourceManager GetResourceManager(string name)
        {
            return new System.Resources.ResourceManager(name, this.GetType().Assembly);
        }

        /// <summary>
        /// A customized shared string for the owner wins. Otherwise the string of that name is read
        /// from the MaxCustomStringResource resources, or null comes back when that name has no
        /// value there.
        /// </summary>
        public string GetApptCustomString(string strID, string OwnerAddressBookKey, string OwnerAddressBookUserId)
        {
            ResourceManager CustomStringResourceManager = new ResourceManager("Valraria.Data.MaxCustomStringResource", this.GetType().Assembly);
            NameValueCollection thisCustomStringTable = MxAbObject.GetCustomizedSharedStrings(OwnerAddressBookKey, OwnerAddressBookUserId);
            string strResult;
            if (thisCustomStringTable[strID] != null)
            {
                strResult = thisCustomStringTable[strID];
            }
            else
            {
                strResult = CustomStringResourceManager.GetString(strID);
            }
            return strResult;
        }

        /// <summary>
        /// Turns a date-range code into start and end dates as short-date strings in the current
        /// culture. Both days are inclusive and are computed from today in the logged-in user's
        /// time zone. The code is compared case-insensitively against the MxSearchString constants;
        /// an unknown code yields today for both. An open start is returned as an empty string.
        /// </summary>
        private void GetSearchRangeDates(string searchRange, ref string startDate, ref string endDate)
        {

            DateTime start_Date = DateTime.MinValue;
            DateTime endDateRange = DateTime.MinValue;

            object userIDValue;
            m_pMaHost.GetConnectionUserId(m_sLoginString, out userIDValue);

            string sFullUserId = userIDValue.ToString().ToUpper();
            UserAccess userAccess = new UserAccess(m_pMaHost, m_sLoginString);
            TimeZoneInfo objTimeZoneInfo = null;
            bool bValue = true;
            // bValue goes in as true and may be changed by the call. It is then compared with the
            // zone's SupportsDaylightSavingTime to choose between using the zone as it is and
            // rebuilding it.
            userAccess.GetUserTimeZoneInfo(User.GetUserKeyFromId(sFullUserId), ref objTimeZoneInfo, ref bValue);

            TimeZoneInfo theTimeZoneInfo = null;

            if (objTimeZoneInfo != null)
            {
                if (objTimeZoneInfo.SupportsDaylightSavingTime == bValue)
                {
                    //the user time zone is a standard windows Time Zone, just use it.
                    theTimeZoneInfo = objTimeZoneInfo;
                }
                else
                {
                    //the user time zone is Exchange Time Zone, we need to create a custom TimeZoneInfo from its base offset.
                    TimeSpan timeSpan = objTimeZoneInfo.BaseUtcOffset;
                    // The rebuilt zone carries only the base UTC offset, with no adjustment rules,
                    // so conversions into it never apply daylight saving.
                    theTimeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(objTimeZoneInfo.Id, timeSpan, objTimeZoneInfo.DisplayName, objTimeZoneInfo.StandardName);
                }
            }

            // All quarter and fiscal bounds are fetched up front, whatever the code, before the
            // date chain runs.
            string strStartOfQuarter = GetThisQuarterStartDate();
            string strEndOfQuarter = GetThisQuarterEndDate();
            string strStartOfNextQuarter = GetNextQuarterStartDate();
            string strEndOfNextQuarter = GetNextQuarterEndDate();
            string strStartOfLastQuarter = GetLastQuarterStartDate();
            string strEndOfLastQuarter = GetLastQuarterEndDate();
            string fiscalStartDate = GetQ1StartDate(GetCurrentFiscalYear());


            DateTime dtCurrentDate = DateTime.Now;

            if (theTimeZoneInfo != null)
            {
                // Server local time is converted into the user's zone before the date part is
                // taken, so "today" is the user's calendar day; without a zone it stays server
                // local.
                dtCurrentDate = TimeZoneInfo.ConvertTime(dtCurrentDate, TimeZoneInfo.Local, theTimeZoneInfo);
            }
            // The time of day is dropped; every range below is built from midnight of that day.
            DateTime dtTodayDate = new DateTime(dtCurrentDate.Year, dtCurrentDate.Month, dtCurrentDate.Day);
            dtCurrentDate = dtTodayDate;
            if (String.Compare(searchRange, MxSearchString.DateTodayCode, ignoreCase: true) == 0)
            {
                endDateRange = dtCurrentDate;
                start_Date = dtCurrentDate;
            }
            else if (String.Compare(searchRange, MxSearchString.DateBeforeTodayCode, ignoreCase: true) == 0)
            {
                start_Date = DateTime.MinValue;
                // Open start: MinValue makes the start string empty at the end.
                endDateRange = dtCurrentDate.AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateTomorrowCode, ignoreCase: true) == 0)
            {
                DateTime tomorrow = dtCurrentDate.AddDays(1d);
                endDateRange = tomorrow;
                start_Date = tomorrow;
            }
            else if (String.Compare(searchRange, MxSearchString.DateBeforeTomorrowCode, ignoreCase: true) == 0)
            {
                start_Date = DateTime.MinValue;
                endDateRange = dtCurrentDate;
            }
            else if (String.Compare(searchRange, MxSearchString.DateYesterdayCode, ignoreCase: true) == 0)
            {
                DateTime yesterDay = dtCurrentDate.AddDays(-1d);
                endDateRange = yesterDay;
                start_Date = yesterDay;
            }
            else if (String.Compare(searchRange, MxSearchString.DateThisWeekCode, ignoreCase: true) == 0)
            {

                // Weeks run Sunday to Saturday, since DayOfWeek counts Sunday as 0. On a Wednesday
                // (3), the start is three days back and the end is six days after that, the
                // Saturday.
                int dayOfTheWeek = Convert.ToInt32(dtCurrentDate.DayOfWeek);
                start_Date = dtCurrentDate.AddDays(-dayOfTheWeek);
                endDateRange = start_Date.AddDays(6);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNextWeekCode, ignoreCase: true) == 0)
            {
                // Next week applies the same Sunday rule to the date seven days ahead.
                DateTime NextWeekdate = dtCurrentDate.AddDays(7);
                int dayOfTheWeek = Convert.ToInt32(NextWeekdate.DayOfWeek);
                start_Date = NextWeekdate.AddDays(-dayOfTheWeek);
                endDateRange = start_Date.AddDays(6);

            }
            else if (String.Compare(searchRange, MxSearchString.DateLastWeekCode, ignoreCase: true) == 0)
            {
                DateTime lastWeekdate = dtCurrentDate.AddDays(-7);
                int dayOfTheWeek = Convert.ToInt32(lastWeekdate.DayOfWeek);
                start_Date = lastWeekdate.AddDays(-dayOfTheWeek);
                endDateRange = start_Date.AddDays(6);

            }
            else if (String.Compare(searchRange, MxSearchString.DateWeek2DateCode, ignoreCase: true) == 0)
            {
                int dayOfTheWeek = Convert.ToInt32(dtCurrentDate.DayOfWeek);
                start_Date = dtCurrentDate.AddDays(-dayOfTheWeek);
                endDateRange = dtCurrentDate;
            }
            else if (String.Compare(searchRange, MxSearchString.DateThisMonthCode, ignoreCase: true) == 0)
            {
                DateTime firstDayBOFTheMonth = new DateTime(dtCurrentDate.Year, dtCurrentDate.Month, 1);
                start_Date = firstDayBOFTheMonth;
                // The first of the month plus one month, less one day, gives its last day, 28 to
                // 31 as the month requires.
                endDateRange = start_Date.AddMonths(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNextMonthCode, ignoreCase: true) == 0)
            {
                // AddMonths clamps a 31st to the end of a shorter month, but only the year and
                // month are used afterwards, so the clamping has no effect on the result.
                DateTime currentMonth = dtCurrentDate.AddMonths(1);
                DateTime firstDayBOFTheMonth = new DateTime(currentMonth.Year, currentMonth.Month, 1);
                start_Date = firstDayBOFTheMonth;
                endDateRange = start_Date.AddMonths(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLastMonthCode, ignoreCase: true) == 0)
            {
                DateTime lastMonth = dtCurrentDate.AddMonths(-1);
                DateTime firstDayBOFTheMonth = new DateTime(lastMonth.Year, lastMonth.Month, 1);
                start_Date = firstDayBOFTheMonth;
                endDateRange = start_Date.AddMonths(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateMonth2DateCode, ignoreCase: true) == 0)
            {
                DateTime firstDayBOFTheMonth = new DateTime(dtCurrentDate.Year, dtCurrentDate.Month, 1);
                start_Date = firstDayBOFTheMonth;
                endDateRange = dtCurrentDate;
            }
            else if (String.Compare(searchRange, MxSearchString.DateCurrentFiscalQuarterCode, ignoreCase: true) == 0)
            {
                // Quarter bounds come back as strings and are parsed with Convert.ToDateTime in
                // the current culture; the fiscal-year codes below parse with the invariant
                // culture instead.
                start_Date = Convert.ToDateTime(strStartOfQuarter);
                endDateRange = Convert.ToDateTime(strEndOfQuarter);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNextFiscalQuarterCode, ignoreCase: true) == 0)
            {
                start_Date = Convert.ToDateTime(strStartOfNextQuarter);
                endDateRange = Convert.ToDateTime(strEndOfNextQuarter);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLastFiscalQuarterCode, ignoreCase: true) == 0)
            {
                start_Date = Convert.ToDateTime(strStartOfLastQuarter);
                endDateRange = Convert.ToDateTime(strEndOfLastQuarter);
            }
            else if (String.Compare(searchRange, MxSearchString.DateFiscalYear2DateCode, ignoreCase: true) == 0)
            {
                start_Date = Convert.ToDateTime(fiscalStartDate);
                endDateRange = dtCurrentDate;
            }
            else if (String.Compare(searchRange, MxSearchString.DateCurrentCalendarYearCode, ignoreCase: true) == 0)
            {
                DateTime start_dateOfThisYear = new DateTime(dtCurrentDate.Year, 1, 1);
                start_Date = start_dateOfThisYear;
                endDateRange = start_Date.AddYears(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNextCalendarYearCode, ignoreCase: true) == 0)
            {
                DateTime nextStart_DateOfYear = new DateTime(dtCurrentDate.Year + 1, 1, 1);

                start_Date = nextStart_DateOfYear;
                endDateRange = start_Date.AddYears(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLastCalendarYearCode, ignoreCase: true) == 0)
            {
                DateTime lastStart_DateOfYear = new DateTime(dtCurrentDate.Year - 1, 1, 1);
                start_Date = lastStart_DateOfYear;
                endDateRange = start_Date.AddYears(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateYear2DateCode, ignoreCase: true) == 0)
            {
                DateTime dtStartOfYearToDateDate = new DateTime(dtCurrentDate.Year, 1, 1);
                start_Date = dtStartOfYearToDateDate;
                endDateRange = dtTodayDate;
            }

            else if (String.Compare(searchRange, MxSearchString.DateCurrentFiscalYearCode, ignoreCase: true) == 0)
            {
                // A fiscal year starts at the Q1 start of the current, next or previous fiscal
                // year and ends the day before the same date one year on.
                start_Date = DateTime.Parse(GetQ1StartDate(GetCurrentFiscalYear()), CultureInfo.InvariantCulture);
                endDateRange = start_Date.AddYears(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNextFiscalYearCode, ignoreCase: true) == 0)
            {
                start_Date = DateTime.Parse(GetQ1StartDate(GetCurrentFiscalYear() + 1), CultureInfo.InvariantCulture);
                endDateRange = start_Date.AddYears(1).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLastFiscalYearCode, ignoreCase: true) == 0)
            {
                start_Date = DateTime.Parse(GetQ1StartDate(GetCurrentFiscalYear() - 1), CultureInfo.InvariantCulture);
                endDateRange = start_Date.AddYears(1).AddDays(-1);
            }
            #region get search range from the other criteria
            else if (String.Compare(searchRange, MxSearchString.DateAfterTodayCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate.AddDays(1d);
                // After today has no real end: the end is set a thousand years ahead.
                endDateRange = dtCurrentDate.AddYears(1000);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext30DaysCode, ignoreCase: true) == 0)
            {
                // Next N days run from today to today plus N, so they cover N+1 calendar days.
                start_Date = dtCurrentDate;
                endDateRange = dtCurrentDate.AddDays(30);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext60DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate;
                endDateRange = dtCurrentDate.AddDays(60);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext90DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate;
                endDateRange = dtCurrentDate.AddDays(90);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext180DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate;
                endDateRange = dtCurrentDate.AddDays(180);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext365DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate;
                endDateRange = dtCurrentDate.AddDays(365);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast30DaysCode, ignoreCase: true) == 0)
            {
                // Last N days end yesterday and start N+1 days back: for 30, the span is today-31
                // to today-1, 31 days, with today excluded.
                start_Date = dtCurrentDate.AddDays(-31);
                endDateRange = dtCurrentDate.AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast60DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate.AddDays(-61);
                endDateRange = dtCurrentDate.AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast90DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate.AddDays(-91);
                endDateRange = dtCurrentDate.AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast180DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate.AddDays(-181);
                endDateRange = dtCurrentDate.AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast365DaysCode, ignoreCase: true) == 0)
            {
                start_Date = dtCurrentDate.AddDays(-366);
                endDateRange = dtCurrentDate.AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext2MonthsCode, ignoreCase: true) == 0)
            {
                // Next N months begin on the first day of next month and end on the last day of
                // the Nth month after. For example, next 3 months in month 5 run from the first of
                // month 6 to the end of month 8.
                DateTime nextMonthOfStart = dtCurrentDate.AddMonths(1);
                DateTime firstDayOfNextMonth = new DateTime(nextMonthOfStart.Year, nextMonthOfStart.Month, 1);
                start_Date = firstDayOfNextMonth;
                endDateRange = start_Date.AddMonths(2).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext3MonthsCode, ignoreCase: true) == 0)
            {
                DateTime nextMonthOfStart = dtCurrentDate.AddMonths(1);
                DateTime firstDayOfNextMonth = new DateTime(nextMonthOfStart.Year, nextMonthOfStart.Month, 1);
                start_Date = firstDayOfNextMonth;
                endDateRange = start_Date.AddMonths(3).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext6MonthsCode, ignoreCase: true) == 0)
            {
                DateTime nextMonthOfStart = dtCurrentDate.AddMonths(1);
                DateTime firstDayOfNextMonth = new DateTime(nextMonthOfStart.Year, nextMonthOfStart.Month, 1);
                start_Date = firstDayOfNextMonth;
                endDateRange = start_Date.AddMonths(6).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateNext12MonthsCode, ignoreCase: true) == 0)
            {
                DateTime nextMonthOfStart = dtCurrentDate.AddMonths(1);
                DateTime firstDayOfNextMonth = new DateTime(nextMonthOfStart.Year, nextMonthOfStart.Month, 1);
                start_Date = firstDayOfNextMonth;
                endDateRange = start_Date.AddMonths(12).AddDays(-1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast2MonthsCode, ignoreCase: true) == 0)
            {
                // Last N months are whole months before the current one: the end is the last day
                // of the previous month, and the start moves N-1 months back from it to that
                // month's first day. In month 3, last 3 months run from the first of month 12 of
                // the prior year to the end of month 2.
                DateTime firstDayOfCurrentMonth = new DateTime(dtCurrentDate.Year, dtCurrentDate.Month, 1);
                endDateRange = firstDayOfCurrentMonth.AddDays(-1);
                DateTime FirstDayBOFLast2Months = endDateRange.AddMonths(-1);
                start_Date = new DateTime(FirstDayBOFLast2Months.Year, FirstDayBOFLast2Months.Month, 1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast3MonthsCode, ignoreCase: true) == 0)
            {
                DateTime firstDayOfCurrentMonth = new DateTime(dtCurrentDate.Year, dtCurrentDate.Month, 1);
                endDateRange = firstDayOfCurrentMonth.AddDays(-1);
                DateTime FirstDayBOFLast3Months = endDateRange.AddMonths(-2);
                start_Date = new DateTime(FirstDayBOFLast3Months.Year, FirstDayBOFLast3Months.Month, 1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast6MonthsCode, ignoreCase: true) == 0)
            {
                DateTime firstDayOfCurrentMonth = new DateTime(dtCurrentDate.Year, dtCurrentDate.Month, 1);
                endDateRange = firstDayOfCurrentMonth.AddDays(-1);
                DateTime FirstDayBOFLast6Months = endDateRange.AddMonths(-5);
                start_Date = new DateTime(FirstDayBOFLast6Months.Year, FirstDayBOFLast6Months.Month, 1);
            }
            else if (String.Compare(searchRange, MxSearchString.DateLast12MonthsCode, ignoreCase: true) == 0)
            {
                DateTime firstDayOfCurrentMonth = new DateTime(dtCurrentDate.Year, dtCurrentDate.Month, 1);
                endDateRange = firstDayOfCurrentMonth.AddDays(-1);
                DateTime FirstDayBOFLast12Months = endDateRange.AddMonths(-11);
                start_Date = new DateTime(FirstDayBOFLast12Months.Year, FirstDayBOFLast12Months.Month, 1);
            }
            #endregion

            else
            {
                // Unknown or empty codes fall back to today only.
                start_Date = endDateRange = dtCurrentDate;
            }

            // DateTime.MinValue marks an open start and becomes an empty string; the end is always
            // formatted. "d" is the current culture's short date, which the caller parses back
            // with DateTime.Parse.
            if (start_Date != DateTime.MinValue)
                startDate = start_Date.ToString("d");
            else
                startDate = "";

			endDate = endDateRange.ToString("d");
        }

        /// <summary>
        /// Compares text with a SQL-LIKE style filter, case-insensitive through ToUpper. A lone "%"
        /// matches anything. Where % sits at the ends chooses prefix, suffix or contains matching,
        /// and every % is stripped before comparing. A filter with % only in the middle, such as
        /// "a%b", goes to the exact branch and so matches only text holding that literal percent
        /// sign.
        /// </summary>
        [return : MarshalAs (UnmanagedType.U1)]
        private bool LikeStringCompare(string dataValue, string Filter)
        {
            bool returnValue = true;
            if (Filter != "%")
            {
                //the search criteria like:1%, look for anything starts with 1
                if (Filter.EndsWith("%") && !Filter.StartsWith("%"))
                {
                    if (!dataValue.ToUpper().StartsWith(Filter.ToUpper().Replace("%","")))
                    {
                        return false;
                    }
                }
                //the search criteria like:%1 look for anything ends with 1
                else if (Filter.StartsWith("%") && !Filter.EndsWith("%"))
                {
                    if (!dataValue.ToUpper().EndsWith(Filter.ToUpper().Replace("%", "")))
                    {
                        return false;
                    }
                }
                //the search criteria like:%1%, look for anything contains  1
                else if (Filter.EndsWith("%"))
                {
                    // Reached only when the filter both starts and ends with %, so "%1%" matches
                    // "A1B"; "%%" strips to an empty string, which every value contains.
                    if (!dataValue.ToUpper().Contains(Filter.ToUpper().Replace("%", "")))
                    {
                        return false;
                    }
                }
                //search criteria might be some string like:prod200Test,which always try to get exactly string.
                else
                {
                    if (dataValue.ToUpper() != Filter.ToUpper())
                    {
                        returnValue = false;
                    }
                    else
                    {
                        returnValue = true;
                    }
                }

            }
            return returnValue;
        }
        /// <summary>
        /// The metric rows of the appointments the arguments select, in the form TaskAccess gives
        /// its tasks: without fields one row per appointment holding its groupBy value (the count
        /// column left empty, to be counted by ApptSearchToDataTable); with fields (';'-separated)
        /// one row of those fields' values. Subject, priority, location and resources match like
        /// LikeStringCompare (a trailing "%" added when there is none).
        /// </summary>
        private DataTable GetApptSearchMetricValueQueryString(string completionStatus, string user, string subjectActivities, string productsServices, string categories, string priority, string location, string resources, string dateRange, string primaryField, string groupBy, string fields)
        {
            Appointment labelItem = new Appointment();
            labelItem.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
            DataTable table = new DataTable();
            // Without fields there is one column, for groupBy (empty when groupBy is null). With
            // fields, each ';'-separated name gets its own column in the given order, because row
            // values are filled by position later.
            string[] fieldList = string.IsNullOrEmpty(fields) ? new string[] { groupBy ?? "" } : fields.Split(';');
            foreach (string field in fieldList)
            {
                string label = string.IsNullOrEmpty(field) ? "" : GetFieldLabel(labelItem, field);
                while (table.Columns.Contains(label)) label = label + " ";
                table.Columns.Add(label, typeof(string)).AllowDBNull = true;
            }
            if (string.IsNullOrEmpty(fields))
            {
                // The count column's caption is read from a resource. The column stays null in
                // every row here, and ApptSearchToDataTable counts each null as one.
                ResourceManager rm = new ResourceManager(ar.coe(30809), GetType().Assembly);
                table.Columns.Add(rm.GetString(ar.coe(7212)), typeof(int)).AllowDBNull = true;
            }

            string sOwnerKey = "";
            // An empty user leaves the owner key empty; the current-user code maps to the
            // logged-in user's key, and any other value is read as a user id.
            if (!string.IsNullOrEmpty(user))
                sOwnerKey = (user == MxSearchString.UserCurrentCode) ? GetLoggedInUserKey() : User.GetUserKeyFromId(user);
            string sStart = "", sEnd = "";
            if (!string.IsNullOrEmpty(dateRange))
            {
                string startDate = "", endDate = "";
                GetSearchRangeDates(dateRange, ref startDate, ref endDate);
                // An empty start from GetSearchRangeDates becomes DateTime.MinValue. The end is
                // pushed to the last second of its day, so an end date covers appointments until
                // 23:59:59 on that day. Both bounds are written in MxDateTimePattern with
                // invariant formatting.
                sStart = startDate.Length > 0 ? DateTime.Parse(startDate).ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo) : DateTime.MinValue.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
                sEnd = DateTime.Parse(endDate).AddDays(1).AddSeconds(-1).ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
            }

            // Only owner and date reach ReadListSpecial; the other criteria are checked in memory,
            // and an appointment is skipped at the first one it fails.
            foreach (Appointment appt in ReadListSpecial("", sOwnerKey, "", new ArrayList(), sStart, sEnd, false, false, 0))
            {
                // completionStatus is compared as text with the Completed integer, so "1" matches
                // the value 1; an empty status matches every appointment.
                if (!string.IsNullOrEmpty(completionStatus) && appt.Completed.m_iValue.ToString() != completionStatus) continue;
                // IsLike treats an empty filter as a match, so only the criteria actually given
                // narrow the list.
                if (!IsLike(appt.Text.m_sValue, subjectActivities) || !IsLike(appt.Priority.m_sValue, priority)) continue;
                // Location and resources pass when at least one member matches.
                if (!string.IsNullOrEmpty(location) && !AnyLike(appt.m_pLocations, location)) continue;
                if (!string.IsNullOrEmpty(resources) && !AnyLike(appt.m_pResources, resources)) continue;
                DataRow row = table.NewRow();
                for (int column = 0; column < fieldList.Length; column++)
                {
                    string value = ReadFieldValue(appt, fieldList[column]);
                    // Empty values are stored as DBNull, which later groups and de-duplicates the
                    // same way as an empty string.
                    row[column] = string.IsNullOrEmpty(value) ? (object)DBNull.Value : value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// An empty filter matches everything, and a null value is compared as empty. A filter
        /// without a trailing % gets one, so "Ab" is a prefix match and "%Ab" becomes "%Ab%", a
        /// contains match rather than a suffix match.
        /// </summary>
        private bool IsLike(string value, string filter)
        {
            if (string.IsNullOrEmpty(filter)) return true;
            return LikeStringCompare(value ?? "", filter.EndsWith("%") ? filter : filter + "%");
        }

        /// <summary>
        /// True at the first member whose AppMember display name, or for other objects whose string
        /// form, matches; an empty collection gives false.
        /// </summary>
        private bool AnyLike(IEnumerable members, string filter)
        {
            foreach (object member in members)
            {
                AppMember appMember = member as AppMember;
                if (IsLike(appMember != null ? appMember.DisplayName : Convert.ToString(member), filter)) return true;
            }
            return false;
        }

        /// <summary>The display text of the appointment's field of that name; empty when it has none.</summary>
        private string ReadFieldValue(Appointment appt, string fieldName)
        {
            // Field names are compared with ==, exactly and case-sensitively, and the first match
            // wins.
            foreach (MxField field in appt.FieldList)
            {
                if (field.FieldName == fieldName) return GetFieldDisplayValue(field);
            }
            return "";
        }

        /// <summary>
        /// Groups metric rows by their first column: one row per value, its count (second column)
        /// the sum of the rows' counts, a row with an empty count counting one. Already grouped
        /// rows therefore keep their counts. A table of other than two columns is returned as is.
        /// </summary>
        internal static DataTable ApptSearchToDataTable(DataTable rawTable)
        {
            // Any table other than two columns, such as a fields listing, passes through
            // unchanged.
            if (rawTable.Columns.Count != 2) return rawTable;
            DataTable grouped = rawTable.Clone();
            // The dictionary maps each group's text to its output row, so groups keep the order of
            // their first appearance. For example, rows (High, null), (Low, null), (High, 4) give
            // (High, 5) and (Low, 1).
            Dictionary<string, DataRow> groups = new Dictionary<string, DataRow>();
            foreach (DataRow row in rawTable.Rows)
            {
                // Convert.ToString turns DBNull into an empty string, so null and empty group
                // values fall into one group, which keeps the first row's value.
                string name = Convert.ToString(row[0]);
                long count = row.IsNull(1) ? 1 : Convert.ToInt64(row[1]);
                DataRow target;
                if (!groups.TryGetValue(name, out target))
                {
                    target = grouped.NewRow();
                    target[0] = row[0];
                    target[1] = Convert.ChangeType(0, grouped.Columns[1].DataType);
                    grouped.Rows.Add(target);
                    groups.Add(name, target);
                }
                // Sums run in long and are converted back to the count column's type, int for
                // appointment tables, so a sum past that type's range throws OverflowException.
                target[1] = Convert.ChangeType(Convert.ToInt64(target[1]) + count, grouped.Columns[1].DataType);
            }
            return grouped;
        }

        /// <summary>A copy of the table without the rows that repeat an earlier row value for value.</summary>
        private DataTable DeleteDuplicateWithDataRow(DataTable table)
        {
            DataTable result = table.Clone();
            HashSet<string> seen = new HashSet<string>();
            foreach (DataRow row in table.Rows)
            {
                if (seen.Add(string.Join("\u0001", row.ItemArray))) result.ImportRow(row);
            }
            return result;
        }

        /// <summary>
        /// The result has dt1's columns; dt1's rows come first, then dt2's, imported into that
        /// schema.
        /// </summary>
        private DataTable MergeDataTable(DataTable dt1, DataTable dt2)
        {
            DataTable newDataTable = new DataTable();
            newDataTable = dt1.Clone();

            foreach (DataRow row in dt1.Rows)
            {
                newDataTable.ImportRow(row);
            }
            foreach (DataRow row in dt2.Rows)
            {
                newDataTable.ImportRow(row);
            }
            return newDataTable;
        }
    }
}
