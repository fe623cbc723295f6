/*
 * Writes a user's calendar preferences from this group's fields onto a BridaTix IUsers record.
 * Save walks the settings in a fixed order. For each one it calls FieldPublicEqual with the
 * record's current value and the value derived from the field, and it assigns the record property
 * only when that call returns true. The anyChanged flag goes by ref through every call, so it
 * collects the result of all the comparisons. Some values are translated on the way: weekday work
 * flags become day indexes or -1, and user-name settings become an encoded string, the all-users
 * constant or an empty string.
 */
namespace Valraria.Data
{
    #region Using directives
    using BridaTix;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    #endregion

    public partial class User
    {
        public partial class CalendarClass : MxAbObject
        {
            #region Methods

            #region Internal Methods

            /// <summary>
            /// Copies each calendar setting back onto the user record, writing a property only when
            /// FieldPublicEqual reports a difference; anyChanged is passed by ref so the caller learns
            /// whether any property in this or other groups changed.
            /// </summary>
            internal void Save(BridaTix.IUsers db, ref bool anyChanged)
            {
                // The comparison uses this captured copy, while the assignment below reads
                // StartOfWeekDay.m_iValue again.
                int cachedStartOfWeek = StartOfWeekDay.m_iValue; 

                if (FieldPublicEqual(db.Start_Of_Week_Day, cachedStartOfWeek, ref anyChanged))
                    db.Start_Of_Week_Day = StartOfWeekDay.m_iValue;

                // The seven Non_Work_Days slots run from Sunday in slot 1 to Saturday in slot 7. A
                // slot holds -1 when that day's work flag is true and the day's zero-based index
                // otherwise. For example, WorkSunday false stores 0 in Non_Work_Days_1, WorkMonday
                // false stores 1 in Non_Work_Days_2, and WorkSaturday true stores -1 in
                // Non_Work_Days_7.
                if (FieldPublicEqual(db.Non_Work_Days_1, WorkSunday.Value ? -1 : 0, ref anyChanged))
                    db.Non_Work_Days_1 = WorkSunday.Value ? -1 : 0;

                if (FieldPublicEqual(db.Non_Work_Days_2, WorkMonday.Value ? -1 : 1, ref anyChanged))
                    db.Non_Work_Days_2 = WorkMonday.Value ? -1 : 1;

                if (FieldPublicEqual(db.Non_Work_Days_3, WorkTuesday.Value ? -1 : 2, ref anyChanged))
                    db.Non_Work_Days_3 = WorkTuesday.Value ? -1 : 2;

                if (FieldPublicEqual(db.Non_Work_Days_4, WorkWednesday.Value ? -1 : 3, ref anyChanged))
                    db.Non_Work_Days_4 = WorkWednesday.Value ? -1 : 3;

                if (FieldPublicEqual(db.Non_Work_Days_5, WorkThursday.Value ? -1 : 4, ref anyChanged))
                    db.Non_Work_Days_5 = WorkThursday.Value ? -1 : 4;

                if (FieldPublicEqual(db.Non_Work_Days_6, WorkFriday.Value ? -1 : 5, ref anyChanged))
                    db.Non_Work_Days_6 = WorkFriday.Value ? -1 : 5;

                if (FieldPublicEqual(db.Non_Work_Days_7, WorkSaturday.Value ? -1 : 6, ref anyChanged))
                    db.Non_Work_Days_7 = WorkSaturday.Value ? -1 : 6;

                // The three default alarm settings are copied as raw integers, with no translation
                // or range check here.
                if (FieldPublicEqual(db.Alarm_On, DefaultAlarmOn.m_iValue, ref anyChanged))
                    db.Alarm_On = DefaultAlarmOn.m_iValue;

                if (FieldPublicEqual(db.Alarm_Lead_Time, DefaultAlarmLeadValue.m_iValue, ref anyChanged))
                    db.Alarm_Lead_Time = DefaultAlarmLeadValue.m_iValue;

                if (FieldPublicEqual(db.Alarm_Lead_Units, DefaultAlarmLeadUnits.m_iValue, ref anyChanged))
                    db.Alarm_Lead_Units = DefaultAlarmLeadUnits.m_iValue;

                // One rule turns a user-name setting into the stored string, and the three blocks
                // that follow repeat it. A null or empty value, or one equal to
                // UserData.UnchangedLabel, becomes an empty string. Constants.AllUsers is stored
                // as it is, without encoding, and any other value goes through User.EncodeToIso.
                // For example, with UserModify set to UnchangedLabel, CalendarUserModify is
                // compared against an empty string and may be set to it.
                string isoForUserModify;
                if (!String.IsNullOrEmpty(UserModify.m_sValue) && UserModify.m_sValue != UserData.UnchangedLabel)
                    if (UserModify.m_sValue == Constants.AllUsers)
                        isoForUserModify = Constants.AllUsers;
                    else
                        isoForUserModify = User.EncodeToIso(UserModify.m_sValue);
                else
                    isoForUserModify = "";
                // The record is compared against the translated string, so the check is made in
                // the stored form and not against the raw field text.
                if (FieldPublicEqual(db.CalendarUserModify, isoForUserModify, ref anyChanged))
                    db.CalendarUserModify = isoForUserModify;

                string userBusyIso;
                if (!String.IsNullOrEmpty(UserBusy.m_sValue) && UserBusy.m_sValue != UserData.UnchangedLabel)
                    if (UserBusy.m_sValue == Constants.AllUsers)
                        userBusyIso = Constants.AllUsers;
                    else
                        userBusyIso = User.EncodeToIso(UserBusy.m_sValue);
                else
                    userBusyIso = "";
                if (FieldPublicEqual(db.CalendarUserBusy, userBusyIso, ref anyChanged))
                    db.CalendarUserBusy = userBusyIso;


                // The hotlist settings follow the same rule, so an AllUsers value never reaches
                // EncodeToIso here either.
                string isoForHotlistUserModify;
                if (!String.IsNullOrEmpty(HotlistUserModify.m_sValue) && HotlistUserModify.m_sValue != UserData.UnchangedLabel)
                    if (HotlistUserModify.m_sValue == Constants.AllUsers)
                        isoForHotlistUserModify = Constants.AllUsers;
                    else
                        isoForHotlistUserModify = User.EncodeToIso(HotlistUserModify.m_sValue);
                else
                    isoForHotlistUserModify = "";

                if (FieldPublicEqual(db.HotlistUserModify, isoForHotlistUserModify, ref anyChanged))
                    db.HotlistUserModify = isoForHotlistUserModify;

                string isoForHotlistUserBusy;
                if (!String.IsNullOrEmpty(HotlistUserBusy.m_sValue) && HotlistUserBusy.m_sValue != UserData.UnchangedLabel)
                    if (HotlistUserBusy.m_sValue == Constants.AllUsers)
                        isoForHotlistUserBusy = Constants.AllUsers;
                    else
                        isoForHotlistUserBusy = User.EncodeToIso(HotlistUserBusy.m_sValue);
                else
                    isoForHotlistUserBusy = "";


                if (FieldPublicEqual(db.HotlistUserBusy, isoForHotlistUserBusy, ref anyChanged))
                    db.HotlistUserBusy = isoForHotlistUserBusy;

                // From here on, most settings are plain integers copied straight from each field's
                // m_iValue.
                if (FieldPublicEqual(db.Default_Cal_Interval, IntervalMinutes.m_iValue, ref anyChanged))
                    db.Default_Cal_Interval = IntervalMinutes.m_iValue;

                if (FieldPublicEqual(db.Default_Calendar, DefaultCalendarView.m_iValue, ref anyChanged))
                    db.Default_Calendar = DefaultCalendarView.m_iValue;

                if (FieldPublicEqual(db.Date_Format, DateFormat.m_iValue, ref anyChanged))
                    db.Date_Format = DateFormat.m_iValue;

                if (FieldPublicEqual(db.Ignore_All_Alarms, IgnoreAllAlarms.m_iValue, ref anyChanged))
                    db.Ignore_All_Alarms = IgnoreAllAlarms.m_iValue;

                if (FieldPublicEqual(db.Group_Appt_Rights, GroupApptRights.m_iValue, ref anyChanged))
                    db.Group_Appt_Rights = GroupApptRights.m_iValue;

                if (FieldPublicEqual(db.Ignore_Alarm_Conflict, IgnoreConflictChecking.m_iValue, ref anyChanged))
                    db.Ignore_Alarm_Conflict = IgnoreConflictChecking.m_iValue;

                if (FieldPublicEqual(db.Group_Appt_Rights, GroupApptRights.m_iValue, ref anyChanged))
                    db.Group_Appt_Rights = GroupApptRights.m_iValue;

                if (FieldPublicEqual(db.Forward_Unfinished, ForwardUnfinished.m_iValue, ref anyChanged))
                    db.Forward_Unfinished = ForwardUnfinished.m_iValue;

                if (FieldPublicEqual(db.Ignore_Holidays, IgnoreHolidays.m_iValue, ref anyChanged))
                    db.Ignore_Holidays = IgnoreHolidays.m_iValue;

                if (FieldPublicEqual(db.No_Follow_Up, NoFollowUp.m_iValue, ref anyChanged))
                    db.No_Follow_Up = NoFollowUp.m_iValue;

                if (FieldPublicEqual(db.AppointmentEmailNotification, EmailAppointmentNotification.m_iValue,
                    ref anyChanged))
                    db.AppointmentEmailNotification = EmailAppointmentNotification.m_iValue;

                // DefaultCalendarView gets the calendar-view option list and is marked exclusive.
                // Default_Calendar was already compared and written above, so these lines change
                // only the field's option-list settings and nothing that this call saves.
                int InfosetListID = Convert.ToInt32(OptionListID.OPTIONLIST_CALENDAR_VIEW);
                DefaultCalendarView.m_iOptionListId = InfosetListID;
                DefaultCalendarView.m_bOptionListExclusive = true;

                // No_Follow_Up was already handled from NoFollowUp above. This later check maps
                // SuppressFollowUp to 1 or 0, so whenever it writes, its value is the one left on
                // the record when Save returns.
                if (FieldPublicEqual(db.No_Follow_Up, SuppressFollowUp.Value? 1 : 0,
                    ref anyChanged))
                    db.No_Follow_Up = SuppressFollowUp.Value? 1 : 0;

                // These last three are copied from master integers, so the record receives the
                // whole m_iValue of each.
                if (FieldPublicEqual(db.Show_Non_Work_Days, ShowNonWorkDaysMaster.m_iValue, ref anyChanged))
                    db.Show_Non_Work_Days = ShowNonWorkDaysMaster.m_iValue;

                if (FieldPublicEqual(db.AppEmail_Flag, IncABsInEmailRemindersMaster.m_iValue, ref anyChanged))
                    db.AppEmail_Flag = IncABsInEmailRemindersMaster.m_iValue;

                if (FieldPublicEqual(db.Calendar_FirstWeek, FirstWeekOfYear.m_iValue, ref anyChanged))
                    db.Calendar_FirstWeek = FirstWeekOfYear.m_iValue;
            }

            #endregion


            #region Protected methods
            /// <summary>
            /// ResetKey is overridden with an empty body, so calling it on this group does nothing.
            /// </summary>
            public override void ResetKey(string sKey) { }

            /// <summary>
            /// Both branches hand the disposing flag unchanged to the base class. On the disposing
            /// path the call sits in a finally block after an empty try, and the class releases
            /// nothing of its own first.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
            {
                if(disposing)
                    try
                    {
                    }
                    finally
                    {
                        base.Dispose(disposing: true);
                    }
                else
                    base.Dispose(disposing: false);
            }

            #endregion

            #endregion
        }
    }
}
