/*
 * Keeps a user's calendar settings as typed field objects and fills them in two steps. Reset runs
 * first: it creates any field that is still null, adds each new field to the inherited FieldList,
 * and then writes fixed defaults. Load then overwrites most fields from a BridaTix.IUsers record.
 * It turns the stored non-work-day values into per-day flags through User.havePreferences and
 * passes the hotlist user strings through User.TranslateHotlistSymbol. Each MxBoolean is built
 * over its own MxBitMaster, passed by ref, and Load mostly sets those masters rather than the
 * booleans.
 */
using System;

namespace Valraria.Data
{
    public partial class User
    {
        [Serializable]
        public partial class CalendarClass : MxAbObject
        {
            /// <summary>
            /// Reset builds it with the arguments 0 and 999999 and gives it 30. Load copies
            /// Default_Cal_Interval into it and uses 30 when the stored value is 0.
            /// </summary>
            public MxInteger IntervalMinutes;
            /// <summary>
            /// Reset builds it with 0 and 3 and defaults it to 1. Load replaces that with
            /// Default_Calendar, copied as is.
            /// </summary>
            public MxInteger DefaultCalendarView;
            /// <summary>
            /// WorkingHoursFrom and WorkingHoursTo are both built with 0 and 47. Reset gives them
            /// no explicit default and Load never assigns them, so after Load they hold whatever
            /// Reset left in them.
            /// </summary>
            public MxInteger WorkingHoursFrom;
            public MxInteger WorkingHoursTo;
            /// <summary>
            /// Built with 0 and 6 and set to 0 by Reset. Load copies Start_Of_Week_Day into it
            /// without changing it.
            /// </summary>
            public MxInteger StartOfWeekDay;
            /// <summary>
            /// Each Work...Master holds the 1 or 0 behind the MxBoolean declared after it. Reset
            /// fills these masters from havePreferences with fixed arguments, and Load fills them
            /// from the user's Non_Work_Days values.
            /// </summary>
            internal MxBitMaster WorkSundayMaster;
            public MxBoolean WorkSunday;
            internal MxBitMaster WorkMondayMaster;
            public MxBoolean WorkMonday;
            internal MxBitMaster WorkTuesdayMaster;
            public MxBoolean WorkTuesday;
            internal MxBitMaster WorkWednesdayMaster;
            public MxBoolean WorkWednesday;
            internal MxBitMaster WorkThursdayMaster;
            public MxBoolean WorkThursday;
            internal MxBitMaster WorkFridayMaster;
            public MxBoolean WorkFriday;
            internal MxBitMaster WorkSaturdayMaster;
            public MxBoolean WorkSaturday;
            /// <summary>
            /// Reset sets DefaultAlarmOn to 1 and DefaultAlarmLeadValue to 10.
            /// DefaultAlarmLeadUnits, built with 0 and 5, gets no explicit default. Load copies all
            /// three from Alarm_On, Alarm_Lead_Time and Alarm_Lead_Units.
            /// </summary>
            public MxInteger DefaultAlarmOn;
            public MxInteger DefaultAlarmLeadValue;
            public MxInteger DefaultAlarmLeadUnits;
            /// <summary>
            /// The four user strings are built with 0 and 512 and share one option list id, which
            /// Reset sets on every call. Load writes only their m_sValue, so that id survives Load.
            /// </summary>
            public MxString UserModify;
            public MxString UserBusy;
            public MxString HotlistUserModify;
            public MxString HotlistUserBusy;
            /// <summary>
            /// ForwardUnfinished, IgnoreHolidays and IgnoreConflictChecking are built with 0 and 1.
            /// IgnoreConflictChecking is loaded from Ignore_Alarm_Conflict.
            /// </summary>
            public MxInteger ForwardUnfinished;
            public MxInteger IgnoreHolidays;
            public MxInteger IgnoreConflictChecking;
            /// <summary>
            /// IgnoreAllAlarms, GroupApptRights and NoFollowUp are masters whose names differ from
            /// the booleans built over them. Of the three, only GroupApptRights gets a nonzero
            /// default (1) from Reset.
            /// </summary>
            internal MxBitMaster IgnoreAllAlarms;
            public MxBoolean IgnoreAllAlarmsAndNotifications;
            internal MxBitMaster GroupApptRights;
            public MxBoolean AddModifyMultiUserAppointments;
            /// <summary>
            /// Load never copies No_Follow_Up into this master directly. It writes through
            /// SuppressFollowUp.ValueNoCheck instead.
            /// </summary>
            internal MxBitMaster NoFollowUp;
            public MxBoolean SuppressFollowUp;
            /// <summary>
            /// Built with 0 and 100 and given no explicit default by Reset. Load copies
            /// AppointmentEmailNotification into it.
            /// </summary>
            public MxInteger EmailAppointmentNotification;
            internal MxBitMaster IncludeiCalAttachmentMaster;
            public MxBoolean IncludeiCalAttachment;
            /// <summary>
            /// Load copies AppEmail_Flag into this master as a whole integer, so every bit of the
            /// stored flag is kept, not only the one its boolean was built with.
            /// </summary>
            internal MxBitMaster IncABsInEmailRemindersMaster;
            public MxBoolean IncludeAbsInEmailReminders;
            internal MxBitMaster ShowNonWorkDaysMaster;
            public MxBoolean ShowNonWorkDays;
            /// <summary>
            /// Built with 0 and 4 and defaulted to 3 by Reset. Load replaces it with
            /// Calendar_FirstWeek.
            /// </summary>
            public MxInteger FirstWeekOfYear;
            internal MxBitMaster DateFormat;
            public MxBoolean UseShortDateFormat;
            /// <summary>
            /// Its 0 and 30000 are far wider than the 512 of the user strings. Neither Reset's
            /// default block nor Load assigns it, so a repeat Reset leaves it empty.
            /// </summary>
            public MxString AddressFormat;

            /// <summary>
            /// All fields stay null until Reset runs. Load must not be called before
            /// that.
            /// </summary>
            public CalendarClass()
            {

            }

            private void InitializeCollections()
            {
             
            }

            /// <summary>
            /// Reset creates each field and adds it to FieldList on the first call. On later
            /// calls it only resets values, so FieldList never gains a second copy of a field
            /// however often this runs.
            /// </summary>
            internal void Reset()
            {
                // On the first call every field is null, so each block takes its creating branch
                // and adds exactly one entry to FieldList. The order of these blocks therefore
                // fixes the order in which fields are added.
                if (null == this.StartOfWeekDay)
                {
                    // Both branches build the same field and differ only in the label. They pass
                    // the resource text when populateFieldLabels is set and an empty string
                    // otherwise.
                    if (populateFieldLabels) { this.StartOfWeekDay = new MxInteger(Properties.Resources.IDI_org_StartOfWeekDay, Properties.Resources.IDS_org_StartOfWeekDay, 0, 6, true); this.FieldList.Add(this.StartOfWeekDay); }
                    else { this.StartOfWeekDay = new MxInteger(Properties.Resources.IDI_org_StartOfWeekDay, "", 0, 6, true); this.FieldList.Add(this.StartOfWeekDay); }
                }
                else
                { this.StartOfWeekDay.m_iValue = 0; } //cleanup in case empty

                // The master has to exist before its boolean is built, because the MxBoolean
                // constructor takes the master field by ref. Swapping these two steps would hand
                // that constructor a null master on the first call.
                if (null == this.WorkSundayMaster) { this.WorkSundayMaster = new MxBitMaster(0); } else { this.WorkSundayMaster.m_iValue = 0; }
                // On a repeat call the master was already zeroed on the line above. The else
                // branch zeroes the value reached through the boolean's master member too.
                if (null == this.WorkSunday)
                {
                    // The boolean is passed WorkSundayMaster by ref together with the argument 1.
                    // Every weekday below uses the same pattern.
                    if (populateFieldLabels) { this.WorkSunday = new MxBoolean(Properties.Resources.IDI_org_WorkSunday, Properties.Resources.IDS_org_WorkSunday, ref this.WorkSundayMaster, 1, false, true); this.FieldList.Add(this.WorkSunday); }
                    else { this.WorkSunday = new MxBoolean(Properties.Resources.IDI_org_WorkSunday, "", ref this.WorkSundayMaster, 1, false, true); this.FieldList.Add(this.WorkSunday); }
                }
                else
                { this.WorkSunday.master.m_iValue = 0; } //cleanup in case empty


                // Monday through Saturday repeat the Sunday pair exactly, each day with its own
                // master field.
                if (null == this.WorkMondayMaster) { this.WorkMondayMaster = new MxBitMaster(0); } else { this.WorkMondayMaster.m_iValue = 0; }
                if (null == this.WorkMonday)
                {
                    if (populateFieldLabels) { this.WorkMonday = new MxBoolean(Properties.Resources.IDI_org_WorkMonday, Properties.Resources.IDS_org_WorkMonday, ref this.WorkMondayMaster, 1, false, true); this.FieldList.Add(this.WorkMonday); }
                    else { this.WorkMonday = new MxBoolean(Properties.Resources.IDI_org_WorkMonday, "", ref this.WorkMondayMaster, 1, false, true); this.FieldList.Add(this.WorkMonday); }
                }
                else
                { this.WorkMonday.master.m_iValue = 0; } //cleanup in case empty

                if (null == this.WorkTuesdayMaster) { this.WorkTuesdayMaster = new MxBitMaster(0); } else { this.WorkTuesdayMaster.m_iValue = 0; }
                if (null == this.WorkTuesday)
                {
                    if (populateFieldLabels) { this.WorkTuesday = new MxBoolean(Properties.Resources.IDI_org_WorkTuesday, Properties.Resources.IDS_org_WorkTuesday, ref this.WorkTuesdayMaster, 1, false, true); this.FieldList.Add(this.WorkTuesday); }
                    else { this.WorkTuesday = new MxBoolean(Properties.Resources.IDI_org_WorkTuesday, "", ref this.WorkTuesdayMaster, 1, false, true); this.FieldList.Add(this.WorkTuesday); }
                }
                else
                { this.WorkTuesday.master.m_iValue = 0; } //cleanup in case empty

                if (null == this.WorkWednesdayMaster) { this.WorkWednesdayMaster = new MxBitMaster(0); } else { this.WorkWednesdayMaster.m_iValue = 0; }
                if (null == this.WorkWednesday)
                {
                    if (populateFieldLabels) { this.WorkWednesday = new MxBoolean(Properties.Resources.IDI_org_WorkWednesday, Properties.Resources.IDS_org_WorkWednesday, ref this.WorkWednesdayMaster, 1, false, true); this.FieldList.Add(this.WorkWednesday); }
                    else { this.WorkWednesday = new MxBoolean(Properties.Resources.IDI_org_WorkWednesday, "", ref this.WorkWednesdayMaster, 1, false, true); this.FieldList.Add(this.WorkWednesday); }
                }
                else
                { this.WorkWednesday.master.m_iValue = 0; } //cleanup in case empty

                if (null == this.WorkThursdayMaster) { this.WorkThursdayMaster = new MxBitMaster(0); } else { this.WorkThursdayMaster.m_iValue = 0; }
                if (null == this.WorkThursday)
                {
                    if (populateFieldLabels) { this.WorkThursday = new MxBoolean(Properties.Resources.IDI_org_WorkThursday, Properties.Resources.IDS_org_WorkThursday, ref this.WorkThursdayMaster, 1, false, true); this.FieldList.Add(this.WorkThursday); }
                    else { this.WorkThursday = new MxBoolean(Properties.Resources.IDI_org_WorkThursday, "", ref this.WorkThursdayMaster, 1, false, true); this.FieldList.Add(this.WorkThursday); }
                }
                else
                { this.WorkThursday.master.m_iValue = 0; } //cleanup in case empty

                if (null == this.WorkFridayMaster) { this.WorkFridayMaster = new MxBitMaster(0); } else { this.WorkFridayMaster.m_iValue = 0; }
                if (null == this.WorkFriday)
                {
                    if (populateFieldLabels) { this.WorkFriday = new MxBoolean(Properties.Resources.IDI_org_WorkFriday, Properties.Resources.IDS_org_WorkFriday, ref this.WorkFridayMaster, 1, false, true); this.FieldList.Add(this.WorkFriday); }
                    else { this.WorkFriday = new MxBoolean(Properties.Resources.IDI_org_WorkFriday, "", ref this.WorkFridayMaster, 1, false, true); this.FieldList.Add(this.WorkFriday); }
                }
                else
                { this.WorkFriday.master.m_iValue = 0; } //cleanup in case empty

                if (null == this.WorkSaturdayMaster) { this.WorkSaturdayMaster = new MxBitMaster(0); } else { this.WorkSaturdayMaster.m_iValue = 0; }
                if (null == this.WorkSaturday)
                {
                    if (populateFieldLabels) { this.WorkSaturday = new MxBoolean(Properties.Resources.IDI_org_WorkSaturday, Properties.Resources.IDS_org_WorkSaturday, ref this.WorkSaturdayMaster, 1, false, true); this.FieldList.Add(this.WorkSaturday); }
                    else { this.WorkSaturday = new MxBoolean(Properties.Resources.IDI_org_WorkSaturday, "", ref this.WorkSaturdayMaster, 1, false, true); this.FieldList.Add(this.WorkSaturday); }
                }
                else
                { this.WorkSaturday.master.m_iValue = 0; } //cleanup in case empty

                // DefaultAlarmOn, built with 0 and 1, is cleared here on repeat calls and set to 1
                // later in Reset.
                if (null == this.DefaultAlarmOn)
                {
                    if (populateFieldLabels) { this.DefaultAlarmOn = new MxInteger(Properties.Resources.IDI_org_DefaultAlarmOn, Properties.Resources.IDS_org_DefaultAlarmOn, 0, 1, true); this.FieldList.Add(this.DefaultAlarmOn); }
                    else { this.DefaultAlarmOn = new MxInteger(Properties.Resources.IDI_org_DefaultAlarmOn, "", 0, 1, true); this.FieldList.Add(this.DefaultAlarmOn); }
                }
                else
                { this.DefaultAlarmOn.m_iValue = 0; } //cleanup in case empty
                // Built with 0 and 999999. On a repeat call it is cleared here and then set to 10
                // by the default block at the end.
                if (null == this.DefaultAlarmLeadValue)
                {
                    if (populateFieldLabels) { this.DefaultAlarmLeadValue = new MxInteger(Properties.Resources.IDI_org_DefaultAlarmLeadValue, Properties.Resources.IDS_org_DefaultAlarmLeadValue, 0, 999999, true); this.FieldList.Add(this.DefaultAlarmLeadValue); }
                    else { this.DefaultAlarmLeadValue = new MxInteger(Properties.Resources.IDI_org_DefaultAlarmLeadValue, "", 0, 999999, true); this.FieldList.Add(this.DefaultAlarmLeadValue); }
                }
                else
                { this.DefaultAlarmLeadValue.m_iValue = 0; } //cleanup in case empty
                // On repeat calls this 0 is the value DefaultAlarmLeadUnits keeps, since no
                // default is written for it later.
                if (null == this.DefaultAlarmLeadUnits)
                {
                    if (populateFieldLabels) { this.DefaultAlarmLeadUnits = new MxInteger(Properties.Resources.IDI_org_DefaultAlarmLeadUnits, Properties.Resources.IDS_org_DefaultAlarmLeadUnits, 0, 5, true); this.FieldList.Add(this.DefaultAlarmLeadUnits); }
                    else { this.DefaultAlarmLeadUnits = new MxInteger(Properties.Resources.IDI_org_DefaultAlarmLeadUnits, "", 0, 5, true); this.FieldList.Add(this.DefaultAlarmLeadUnits); }
                }
                else
                { this.DefaultAlarmLeadUnits.m_iValue = 0; } //cleanup in case empty
                // On a repeat call each string field is cleared to an empty string here. The
                // option list id is set later, in the default block, on every call.
                if (null == this.UserModify)
                {
                    if (populateFieldLabels) { this.UserModify = new MxString(Properties.Resources.IDI_org_CalendarUserModify, Properties.Resources.IDS_org_CalendarUserModify, 0, 512, true); this.FieldList.Add(this.UserModify); }
                    else { this.UserModify = new MxString(Properties.Resources.IDI_org_CalendarUserModify, "", 0, 512, true); this.FieldList.Add(this.UserModify); }
                }
                else
                { this.UserModify.m_sValue = ""; } //cleanup in case empty
                if (null == this.UserBusy)
                {
                    if (populateFieldLabels) { this.UserBusy = new MxString(Properties.Resources.IDI_org_CalendarUserBusy, Properties.Resources.IDS_org_CalendarUserBusy, 0, 512, true); this.FieldList.Add(this.UserBusy); }
                    else { this.UserBusy = new MxString(Properties.Resources.IDI_org_CalendarUserBusy, "", 0, 512, true); this.FieldList.Add(this.UserBusy); }
                }
                else
                { this.UserBusy.m_sValue = ""; } //cleanup in case empty
                if (null == this.HotlistUserModify)
                {
                    if (populateFieldLabels) { this.HotlistUserModify = new MxString(Properties.Resources.IDI_org_HotlistUserModify, Properties.Resources.IDS_org_HotlistUserModify, 0, 512, true); this.FieldList.Add(this.HotlistUserModify); }
                    else { this.HotlistUserModify = new MxString(Properties.Resources.IDI_org_HotlistUserModify, "", 0, 512, true); this.FieldList.Add(this.HotlistUserModify); }
                }
                else
                { this.HotlistUserModify.m_sValue = ""; } //cleanup in case empty
                if (null == this.HotlistUserBusy)
                {
                    if (populateFieldLabels) { this.HotlistUserBusy = new MxString(Properties.Resources.IDI_org_HotlistUserBusy, Properties.Resources.IDS_org_HotlistUserBusy, 0, 512, true); this.FieldList.Add(this.HotlistUserBusy); }
                    else { this.HotlistUserBusy = new MxString(Properties.Resources.IDI_org_HotlistUserBusy, "", 0, 512, true); this.FieldList.Add(this.HotlistUserBusy); }
                }
                else
                { this.HotlistUserBusy.m_sValue = ""; } //cleanup in case empty
                // Cleared here on repeat calls. The default block then sets it to 30 on every
                // call.
                if (null == this.IntervalMinutes)
                {
                    if (populateFieldLabels) { this.IntervalMinutes = new MxInteger(Properties.Resources.IDI_org_IntervalMinutes, Properties.Resources.IDS_org_IntervalMinutes, 0, 999999, true); this.FieldList.Add(this.IntervalMinutes); }
                    else { this.IntervalMinutes = new MxInteger(Properties.Resources.IDI_org_IntervalMinutes, "", 0, 999999, true); this.FieldList.Add(this.IntervalMinutes); }
                }
                else
                { this.IntervalMinutes.m_iValue = 0; } //cleanup in case empty
                // Cleared here, then set to 1 by the default block. Load later replaces that with
                // Default_Calendar.
                if (null == this.DefaultCalendarView)
                {
                    if (populateFieldLabels) { this.DefaultCalendarView = new MxInteger(Properties.Resources.IDI_org_DefaultCalendarView, Properties.Resources.IDS_org_DefaultCalendarView, 0, 3, true); this.FieldList.Add(this.DefaultCalendarView); }
                    else { this.DefaultCalendarView = new MxInteger(Properties.Resources.IDI_org_DefaultCalendarView, "", 0, 3, true); this.FieldList.Add(this.DefaultCalendarView); }
                }
                else
                { this.DefaultCalendarView.m_iValue = 0; } //cleanup in case empty
                // ForwardUnfinished, IgnoreHolidays and IgnoreConflictChecking get no explicit
                // default from Reset. On repeat calls they stay at the 0 written in these else
                // branches.
                if (null == this.ForwardUnfinished)
                {
                    if (populateFieldLabels) { this.ForwardUnfinished = new MxInteger(Properties.Resources.IDI_org_ForwardUnfinishedAppointments, Properties.Resources.IDS_org_ForwardUnfinishedAppointments, 0, 1, true); this.FieldList.Add(this.ForwardUnfinished); }
                    else { this.ForwardUnfinished = new MxInteger(Properties.Resources.IDI_org_ForwardUnfinishedAppointments, "", 0, 1, true); this.FieldList.Add(this.ForwardUnfinished); }
                }
                else
                { this.ForwardUnfinished.m_iValue = 0; } //cleanup in case empty
                if (null == this.IgnoreHolidays)
                {
                    if (populateFieldLabels) { this.IgnoreHolidays = new MxInteger(Properties.Resources.IDI_org_IgnoreHolidays, Properties.Resources.IDS_org_IgnoreHolidays, 0, 1, true); this.FieldList.Add(this.IgnoreHolidays); }
                    else { this.IgnoreHolidays = new MxInteger(Properties.Resources.IDI_org_IgnoreHolidays, "", 0, 1, true); this.FieldList.Add(this.IgnoreHolidays); }
                }
                else
                { this.IgnoreHolidays.m_iValue = 0; } //cleanup in case empty
                if (null == this.IgnoreConflictChecking)
                {
                    if (populateFieldLabels) { this.IgnoreConflictChecking = new MxInteger(Properties.Resources.IDI_org_IgnoreConflictChecking, Properties.Resources.IDS_org_IgnoreConflictChecking, 0, 1, true); this.FieldList.Add(this.IgnoreConflictChecking); }
                    else { this.IgnoreConflictChecking = new MxInteger(Properties.Resources.IDI_org_IgnoreConflictChecking, "", 0, 1, true); this.FieldList.Add(this.IgnoreConflictChecking); }
                }
                else
                { this.IgnoreConflictChecking.m_iValue = 0; } //cleanup in case empty
                // DateFormat is the master for UseShortDateFormat. It is reset here and then
                // overwritten whole by Date_Format in Load.
                if (null == this.DateFormat) { this.DateFormat = new MxBitMaster(0); } else { this.DateFormat.m_iValue = 0; }
                // UseShortDateFormat is built over DateFormat rather than over a field named
                // ...Master, but the master-before-boolean rule still holds.
                if (null == this.UseShortDateFormat)
                {
                    if (populateFieldLabels) { this.UseShortDateFormat = new MxBoolean(Properties.Resources.IDI_org_UseShortDateFormat, Properties.Resources.IDS_org_UseShortDateFormat, ref this.DateFormat, 1, false, true); this.FieldList.Add(this.UseShortDateFormat); }
                    else { this.UseShortDateFormat = new MxBoolean(Properties.Resources.IDI_org_UseShortDateFormat, "", ref this.DateFormat, 1, false, true); this.FieldList.Add(this.UseShortDateFormat); }
                }
                else
                { this.UseShortDateFormat.master.m_iValue = 0; } //cleanup in case empty
                // The string is cleared here on a repeat call, and nothing later in Reset writes
                // it.
                if (null == this.AddressFormat)
                {
                    if (populateFieldLabels) { this.AddressFormat = new MxString(Properties.Resources.IDI_org_AddressFormat, Properties.Resources.IDS_org_AddressFormat, 0, 30000, true); this.FieldList.Add(this.AddressFormat); }
                    else { this.AddressFormat = new MxString(Properties.Resources.IDI_org_AddressFormat, "", 0, 30000, true); this.FieldList.Add(this.AddressFormat); }
                }
                else
                { this.AddressFormat.m_sValue = ""; } //cleanup in case empty
                // ShowNonWorkDaysMaster is zeroed or created here and then set to 1 in the default
                // block.
                if (null == this.ShowNonWorkDaysMaster) { this.ShowNonWorkDaysMaster = new MxBitMaster(0); } else { this.ShowNonWorkDaysMaster.m_iValue = 0; }
                if (null == this.ShowNonWorkDays)
                {
                    if (populateFieldLabels) { this.ShowNonWorkDays = new MxBoolean(Properties.Resources.IDI_org_ShowNonWorkDays, Properties.Resources.IDS_org_ShowNonWorkDays, ref this.ShowNonWorkDaysMaster, 1, false, true); this.FieldList.Add(this.ShowNonWorkDays); }
                    else { this.ShowNonWorkDays = new MxBoolean(Properties.Resources.IDI_org_ShowNonWorkDays, "", ref this.ShowNonWorkDaysMaster, 1, false, true); this.FieldList.Add(this.ShowNonWorkDays); }
                }
                else
                { this.ShowNonWorkDays.master.m_iValue = 0; } //cleanup in case empty
                if (null == this.IncABsInEmailRemindersMaster) { this.IncABsInEmailRemindersMaster = new MxBitMaster(0); } else { this.IncABsInEmailRemindersMaster.m_iValue = 0; }
                // Like the other booleans, it depends on IncABsInEmailRemindersMaster having been
                // created on the line above.
                if (null == this.IncludeAbsInEmailReminders)
                {
                    // The 2 here differs from the 1 passed to every other MxBoolean in this class,
                    // and it must match how AppEmail_Flag is stored, which Load copies whole
                    // into this master.
                    if (populateFieldLabels) { this.IncludeAbsInEmailReminders = new MxBoolean(Properties.Resources.IDI_org_IncludeABsInEmailReminders, Properties.Resources.IDS_org_IncludeABsInEmailReminders, ref this.IncABsInEmailRemindersMaster, 2, false, true); this.FieldList.Add(this.IncludeAbsInEmailReminders); }
                    else { this.IncludeAbsInEmailReminders = new MxBoolean(Properties.Resources.IDI_org_IncludeABsInEmailReminders, "", ref this.IncABsInEmailRemindersMaster, 2, false, true); this.FieldList.Add(this.IncludeAbsInEmailReminders); }
                }
                else
                { this.IncludeAbsInEmailReminders.master.m_iValue = 0; } //cleanup in case empty
                // Cleared here, then set to 3 in the default block on every call.
                if (null == this.FirstWeekOfYear)
                {
                    if (populateFieldLabels) { this.FirstWeekOfYear = new MxInteger(Properties.Resources.IDI_org_FirstWeekOfYear, Properties.Resources.IDS_org_FirstWeekOfYear, 0, 4, true); this.FieldList.Add(this.FirstWeekOfYear); }
                    else { this.FirstWeekOfYear = new MxInteger(Properties.Resources.IDI_org_FirstWeekOfYear, "", 0, 4, true); this.FieldList.Add(this.FirstWeekOfYear); }
                }
                else
                { this.FirstWeekOfYear.m_iValue = 0; } //cleanup in case empty
                // Its master is zeroed here and zeroed again in the default block, so Reset always
                // leaves it at 0 until Load copies the stored value.
                if (null == this.IncludeiCalAttachmentMaster) { this.IncludeiCalAttachmentMaster = new MxBitMaster(0); } else { this.IncludeiCalAttachmentMaster.m_iValue = 0; }
                if (null == this.IncludeiCalAttachment)
                {
                    if (populateFieldLabels) { this.IncludeiCalAttachment = new MxBoolean(Properties.Resources.IDI_org_IncludeICalAttachment, Properties.Resources.IDS_org_IncludeICalAttachment, ref this.IncludeiCalAttachmentMaster, 1, false, true); this.FieldList.Add(this.IncludeiCalAttachment); }
                    else { this.IncludeiCalAttachment = new MxBoolean(Properties.Resources.IDI_org_IncludeICalAttachment, "", ref this.IncludeiCalAttachmentMaster, 1, false, true); this.FieldList.Add(this.IncludeiCalAttachment); }
                }
                else
                { this.IncludeiCalAttachment.master.m_iValue = 0; } //cleanup in case empty
                // WorkingHoursFrom and WorkingHoursTo are only created or cleared here. No later
                // line in Reset or Load assigns them.
                if (null == this.WorkingHoursFrom)
                {
                    if (populateFieldLabels) { this.WorkingHoursFrom = new MxInteger(Properties.Resources.IDI_org_WorkingHoursFrom, Properties.Resources.IDS_org_WorkingHoursFrom, 0, 47, true); this.FieldList.Add(this.WorkingHoursFrom); }
                    else { this.WorkingHoursFrom = new MxInteger(Properties.Resources.IDI_org_WorkingHoursFrom, "", 0, 47, true); this.FieldList.Add(this.WorkingHoursFrom); }
                }
                else
                { this.WorkingHoursFrom.m_iValue = 0; } //cleanup in case empty
                if (null == this.WorkingHoursTo)
                {
                    if (populateFieldLabels) { this.WorkingHoursTo = new MxInteger(Properties.Resources.IDI_org_WorkingHoursTo, Properties.Resources.IDS_org_WorkingHoursTo, 0, 47, true); this.FieldList.Add(this.WorkingHoursTo); }
                    else { this.WorkingHoursTo = new MxInteger(Properties.Resources.IDI_org_WorkingHoursTo, "", 0, 47, true); this.FieldList.Add(this.WorkingHoursTo); }
                }
                else
                { this.WorkingHoursTo.m_iValue = 0; } //cleanup in case empty
                // Cleared here on repeat calls, with no default written later. Load sets it from
                // AppointmentEmailNotification.
                if (null == this.EmailAppointmentNotification)
                {
                    if (populateFieldLabels) { this.EmailAppointmentNotification = new MxInteger(Properties.Resources.IDI_org_AppointmentEmailNotification, Properties.Resources.IDS_org_AppointmentEmailNotification, 0, 100, true); this.FieldList.Add(this.EmailAppointmentNotification); }
                    else { this.EmailAppointmentNotification = new MxInteger(Properties.Resources.IDI_org_AppointmentEmailNotification, "", 0, 100, true); this.FieldList.Add(this.EmailAppointmentNotification); }
                }
                else
                { this.EmailAppointmentNotification.m_iValue = 0; } //cleanup in case empty
                // Created or zeroed here. The default block never writes it, so Reset leaves it at
                // the value set in this step.
                if (null == this.IgnoreAllAlarms) { this.IgnoreAllAlarms = new MxBitMaster(0); } else { this.IgnoreAllAlarms.m_iValue = 0; }
                if (null == this.IgnoreAllAlarmsAndNotifications)
                {
                    if (populateFieldLabels) { this.IgnoreAllAlarmsAndNotifications = new MxBoolean(Properties.Resources.IDI_org_IgnoreAllAlarmsAndNotifications, Properties.Resources.IDS_org_IgnoreAllAlarmsAndNotifications, ref this.IgnoreAllAlarms, 1, false, true); this.FieldList.Add(this.IgnoreAllAlarmsAndNotifications); }
                    else { this.IgnoreAllAlarmsAndNotifications = new MxBoolean(Properties.Resources.IDI_org_IgnoreAllAlarmsAndNotifications, "", ref this.IgnoreAllAlarms, 1, false, true); this.FieldList.Add(this.IgnoreAllAlarmsAndNotifications); }
                }
                else
                { this.IgnoreAllAlarmsAndNotifications.master.m_iValue = 0; } //cleanup in case empty
                // Created or zeroed here, then set to 1 in the default block.
                if (null == this.GroupApptRights) { this.GroupApptRights = new MxBitMaster(0); } else { this.GroupApptRights.m_iValue = 0; }
                if (null == this.AddModifyMultiUserAppointments)
                {
                    if (populateFieldLabels) { this.AddModifyMultiUserAppointments = new MxBoolean(Properties.Resources.IDI_org_AddModifyMultiUserAppointments, Properties.Resources.IDS_org_AddModifyMultiUserAppointments, ref this.GroupApptRights, 1, false, true); this.FieldList.Add(this.AddModifyMultiUserAppointments); }
                    else { this.AddModifyMultiUserAppointments = new MxBoolean(Properties.Resources.IDI_org_AddModifyMultiUserAppointments, "", ref this.GroupApptRights, 1, false, true); this.FieldList.Add(this.AddModifyMultiUserAppointments); }
                }
                else
                { this.AddModifyMultiUserAppointments.master.m_iValue = 0; } //cleanup in case empty
                // Created or zeroed here with no later default. Load reaches it only through
                // SuppressFollowUp.ValueNoCheck.
                if (null == this.NoFollowUp) { this.NoFollowUp = new MxBitMaster(0); } else { this.NoFollowUp.m_iValue = 0; }
                if (null == this.SuppressFollowUp)
                {
                    if (populateFieldLabels) { this.SuppressFollowUp = new MxBoolean(Properties.Resources.IDI_org_SuppressFollowUp, Properties.Resources.IDS_org_SuppressFollowUp, ref this.NoFollowUp, 1, false, true); this.FieldList.Add(this.SuppressFollowUp); }
                    else { this.SuppressFollowUp = new MxBoolean(Properties.Resources.IDI_org_SuppressFollowUp, "", ref this.NoFollowUp, 1, false, true); this.FieldList.Add(this.SuppressFollowUp); }
                }
                else
                { this.SuppressFollowUp.master.m_iValue = 0; } //cleanup in case empty
                // The default block runs on every call and needs every field to exist, which the
                // blocks above ensure. This line repeats the 0 for StartOfWeekDay so that a field
                // just constructed on the first call gets it too.
                this.StartOfWeekDay.m_iValue = 0;
                // The default working days come from the same havePreferences routine that
                // Load uses, with fixed arguments in place of a user record. The defaults
                // therefore follow that routine's rules rather than a literal per day.
                this.WorkSundayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWSUNDAY, 0, 6, -1, -1, -1, -1, -1, 1) ? 1 : 0;
                // The arguments are the same fixed ones as for Sunday; only the preference id
                // changes. Each weekday's default therefore depends only on how havePreferences
                // treats that id with these inputs.
                this.WorkMondayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWMONDAY, 0, 6, -1, -1, -1, -1, -1, 1) ? 1 : 0;
                this.WorkTuesdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWTUESDAY, 0, 6, -1, -1, -1, -1, -1, 1) ? 1 : 0;
                this.WorkWednesdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWWEDNESDAY, 0, 6, -1, -1, -1, -1, -1, 1) ? 1 : 0;
                this.WorkThursdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWTHURSDAY, 0, 6, -1, -1, -1, -1, -1, 1) ? 1 : 0;
                this.WorkFridayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWFRIDAY, 0, 6, -1, -1, -1, -1, -1, 1) ? 1 : 0;
                this.WorkSaturdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWSATURDAY, 0, 6, -1, -1, -1, -1, -1, 1) ? 1 : 0;

                // The alarm is on by default, with a lead value of 10. DefaultAlarmLeadUnits gets
                // no value here.
                this.DefaultAlarmOn.m_iValue = 1;
                this.DefaultAlarmLeadValue.m_iValue = 10;
                // This 30 matches the fallback Load uses when the stored interval is 0.
                this.IntervalMinutes.m_iValue = 30;
                // ShowNonWorkDaysMaster defaults to 1. IncABsInEmailRemindersMaster and
                // IncludeiCalAttachmentMaster are forced to 0 on every call.
                this.ShowNonWorkDaysMaster.m_iValue = 1;
                this.IncABsInEmailRemindersMaster.m_iValue = 0;
                // FirstWeekOfYear defaults to 3, within the 0 and 4 it was built with.
                this.FirstWeekOfYear.m_iValue = 3;
                this.IncludeiCalAttachmentMaster.m_iValue = 0;
                // GroupApptRights defaults to 1, so AddModifyMultiUserAppointments starts from a
                // master of 1. IgnoreAllAlarms and NoFollowUp keep the value they got earlier in
                // Reset.
                this.GroupApptRights.m_iValue = 1;
                // DefaultCalendarView defaults to 1.
                this.DefaultCalendarView.m_iValue = 1;
                // All four user strings get the same option list id, converted to int from the
                // OptionListID value. Load never changes it.
                this.UserModify.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CALENDARHOTLISTACCESS);
                this.UserBusy.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CALENDARHOTLISTACCESS);
                this.HotlistUserModify.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CALENDARHOTLISTACCESS);
                this.HotlistUserBusy.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CALENDARHOTLISTACCESS);
            }
            /// <summary>
            /// Reset must have run first. Every field is dereferenced here without a null
            /// check, and the constructor leaves them all null.
            /// </summary>
            internal void Load(BridaTix.IUsers mAUser)
            {
                // v, s1 and s2 are scratch locals. In each of the two string pairs below, s2
                // carries the modify value and s1 the busy value.
                int v;
                string s1;
                string s2;
                // Both arms give v the stored value, so StartOfWeekDay ends up equal to
                // Start_Of_Week_Day: 0 gives 0, and 3 gives 3. A value outside 0–6 passes through
                // unchanged in this code.
                switch (mAUser.Start_Of_Week_Day)
                {
                    case 0:
                        v = 0;
                        break;
                    default:
                        v = mAUser.Start_Of_Week_Day;
                        break;
                }
                this.StartOfWeekDay.m_iValue = v;
                // havePreferences gets one preference id, the seven Non_Work_Days values and
                // New_Preferences, and its bool becomes 1 or 0 in the day's master. Sunday goes
                // through bTestPref; the other days call it inline with the same arguments.
                bool bTestPref = User.havePreferences((ushort)preferences.SHOWSUNDAY, mAUser.Non_Work_Days_1, mAUser.Non_Work_Days_2, mAUser.Non_Work_Days_3, mAUser.Non_Work_Days_4, mAUser.Non_Work_Days_5, mAUser.Non_Work_Days_6, mAUser.Non_Work_Days_7, mAUser.New_Preferences);
                this.WorkSundayMaster.m_iValue = bTestPref ? 1 : 0;
                // The remaining days pass the same seven stored values and New_Preferences. Only
                // the preference id changes from line to line.
                this.WorkMondayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWMONDAY, mAUser.Non_Work_Days_1, mAUser.Non_Work_Days_2, mAUser.Non_Work_Days_3, mAUser.Non_Work_Days_4, mAUser.Non_Work_Days_5, mAUser.Non_Work_Days_6, mAUser.Non_Work_Days_7, mAUser.New_Preferences) ? 1 : 0;
                this.WorkTuesdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWTUESDAY, mAUser.Non_Work_Days_1, mAUser.Non_Work_Days_2, mAUser.Non_Work_Days_3, mAUser.Non_Work_Days_4, mAUser.Non_Work_Days_5, mAUser.Non_Work_Days_6, mAUser.Non_Work_Days_7, mAUser.New_Preferences) ? 1 : 0;
                this.WorkWednesdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWWEDNESDAY, mAUser.Non_Work_Days_1, mAUser.Non_Work_Days_2, mAUser.Non_Work_Days_3, mAUser.Non_Work_Days_4, mAUser.Non_Work_Days_5, mAUser.Non_Work_Days_6, mAUser.Non_Work_Days_7, mAUser.New_Preferences) ? 1 : 0;
                this.WorkThursdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWTHURSDAY, mAUser.Non_Work_Days_1, mAUser.Non_Work_Days_2, mAUser.Non_Work_Days_3, mAUser.Non_Work_Days_4, mAUser.Non_Work_Days_5, mAUser.Non_Work_Days_6, mAUser.Non_Work_Days_7, mAUser.New_Preferences) ? 1 : 0;
                this.WorkFridayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWFRIDAY, mAUser.Non_Work_Days_1, mAUser.Non_Work_Days_2, mAUser.Non_Work_Days_3, mAUser.Non_Work_Days_4, mAUser.Non_Work_Days_5, mAUser.Non_Work_Days_6, mAUser.Non_Work_Days_7, mAUser.New_Preferences) ? 1 : 0;
                this.WorkSaturdayMaster.m_iValue = User.havePreferences((ushort)preferences.SHOWSATURDAY, mAUser.Non_Work_Days_1, mAUser.Non_Work_Days_2, mAUser.Non_Work_Days_3, mAUser.Non_Work_Days_4, mAUser.Non_Work_Days_5, mAUser.Non_Work_Days_6, mAUser.Non_Work_Days_7, mAUser.New_Preferences) ? 1 : 0;

                // The three alarm values are written straight into m_iValue, replacing Reset's 1
                // and 10 and the cleared lead units.
                this.DefaultAlarmOn.m_iValue = mAUser.Alarm_On;
                this.DefaultAlarmLeadValue.m_iValue = mAUser.Alarm_Lead_Time;
                this.DefaultAlarmLeadUnits.m_iValue = mAUser.Alarm_Lead_Units;

                // s2 takes the calendar modify string and s1 the busy string. Both variables are
                // reused for the hotlist pair below.
                s2 = mAUser.CalendarUserModify;
                s1 = mAUser.CalendarUserBusy;

                // This string.Compare overload is culture-sensitive and case-sensitive. A null
                // compares as less than any non-null string, so a null s2 never counts as equal to
                // DEFAULTLOGINID.
                if (!string.IsNullOrEmpty(s2) && 0 != (string.Compare(s2, Properties.Resources.DEFAULTLOGINID)))
                {
                    // Only a non-empty value that differs from DEFAULTLOGINID reaches
                    // TranslateHotlistSymbol, and its result is stored as is.
                    this.UserModify.m_sValue = User.TranslateHotlistSymbol(s2);
                }
                else
                {
                    // This branch is reached for a null or empty value or for DEFAULTLOGINID. An
                    // exact match keeps DEFAULTLOGINID, and anything else becomes the
                    // HOTLISTSELECTUSERSEARCHPLACEHOLDER resource text.
                    this.UserModify.m_sValue = 0 == (string.Compare(s2, Properties.Resources.DEFAULTLOGINID)) ? Properties.Resources.DEFAULTLOGINID : Properties.Resources.HOTLISTSELECTUSERSEARCHPLACEHOLDER;
                }
                // The busy string follows the same three-way rule: translate, keep DEFAULTLOGINID,
                // or use the placeholder.
                if (!string.IsNullOrEmpty(s1) && 0 != (string.Compare(s1, Properties.Resources.DEFAULTLOGINID)))
                {
                    this.UserBusy.m_sValue = User.TranslateHotlistSymbol(s1);
                }
                else
                {
                    this.UserBusy.m_sValue = 0 == (string.Compare(s1, Properties.Resources.DEFAULTLOGINID)) ? Properties.Resources.DEFAULTLOGINID : Properties.Resources.HOTLISTSELECTUSERSEARCHPLACEHOLDER;
                }
                // The hotlist pair overwrites s2 and s1, so the calendar strings above must
                // already be stored before this point.
                s2 = mAUser.HotlistUserModify;
                s1 = mAUser.HotlistUserBusy;
                // The three-way rule is repeated for HotlistUserModify, with the same
                // culture-sensitive comparison.
                if (!string.IsNullOrEmpty(s2) && 0 != (string.Compare(s2, Properties.Resources.DEFAULTLOGINID)))
                {
                    this.HotlistUserModify.m_sValue = User.TranslateHotlistSymbol(s2);
                }
                else
                {
                    this.HotlistUserModify.m_sValue = 0 == (string.Compare(s2, Properties.Resources.DEFAULTLOGINID)) ? Properties.Resources.DEFAULTLOGINID : Properties.Resources.HOTLISTSELECTUSERSEARCHPLACEHOLDER;
                }
                // The three-way rule is repeated for HotlistUserBusy. A null or empty stored value
                // ends as the placeholder text.
                if (!string.IsNullOrEmpty(s1) && 0 != (string.Compare(s1, Properties.Resources.DEFAULTLOGINID)))
                {
                    this.HotlistUserBusy.m_sValue = User.TranslateHotlistSymbol(s1);
                }
                else
                {
                    this.HotlistUserBusy.m_sValue = 0 == (string.Compare(s1, Properties.Resources.DEFAULTLOGINID)) ? Properties.Resources.DEFAULTLOGINID : Properties.Resources.HOTLISTSELECTUSERSEARCHPLACEHOLDER;
                }

                // A stored interval of 0 is replaced by 30, the same value Reset uses. Any
                // other value, including one above the field's 0–999999 range, is copied as is.
                this.IntervalMinutes.m_iValue = 0 == mAUser.Default_Cal_Interval ? 30 : mAUser.Default_Cal_Interval;
                // These four integers are copied as is, each replacing the value Reset left.
                // IgnoreConflictChecking takes Ignore_Alarm_Conflict.
                this.DefaultCalendarView.m_iValue = mAUser.Default_Calendar;
                this.ForwardUnfinished.m_iValue = mAUser.Forward_Unfinished;
                this.IgnoreHolidays.m_iValue = mAUser.Ignore_Holidays;
                this.IgnoreConflictChecking.m_iValue = mAUser.Ignore_Alarm_Conflict;
                // Only the master is set here; UseShortDateFormat itself is not assigned by Load.
                this.DateFormat.m_iValue = mAUser.Date_Format;
                // This stores the raw Show_Non_Work_Days value in the master. It overwrites the
                // default of 1 set by Reset.
                this.ShowNonWorkDaysMaster.m_iValue = mAUser.Show_Non_Work_Days;
                // Replaces Reset's default of 3 with Calendar_FirstWeek.
                this.FirstWeekOfYear.m_iValue = mAUser.Calendar_FirstWeek;
                // This replaces the 0 that Reset forced, so after Load the master holds the stored
                // flag value in full.
                this.IncABsInEmailRemindersMaster.m_iValue = mAUser.AppEmail_Flag;
                // Ignore_All_Alarms and Group_Appt_Rights go straight into the masters, replacing
                // Reset's 0 and 1.
                this.IgnoreAllAlarms.m_iValue = mAUser.Ignore_All_Alarms;
                this.GroupApptRights.m_iValue = mAUser.Group_Appt_Rights;
                // Unlike the other flags, No_Follow_Up is turned into a bool and written through
                // the boolean with ValueNoCheck. A value of 1 gives true, while 0, 2 or any other
                // value gives false.
                this.SuppressFollowUp.ValueNoCheck = 1 == mAUser.No_Follow_Up;
                // WorkingHoursFrom, WorkingHoursTo and AddressFormat are never assigned in Load,
                // so they keep whatever Reset left in them.
                this.EmailAppointmentNotification.m_iValue = mAUser.AppointmentEmailNotification;
            }
        }
    }
}
