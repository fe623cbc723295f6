/*
 * Entity classes for appointments and their parts: users, alarms, reminders, location, resources
 * and recurring pattern. It also holds enum wrappers for the user, address-book, lead and resource
 * collections. Each class is created by its matching schema's CreateObject. Each ToString prints
 * the first useful property for debugging and falls back to the base text when the object has no
 * value.
 */
using System;

namespace QuaneTec.Client.Object
{
    /// <summary>
    /// Appointment entry tied to AppointmentSchema and identified by an AppointmentKey.
    /// </summary>
    public class Appointment : MxEntry<AppointmentSchema, AppointmentKey>
    {
        public Appointment(AppointmentSchema sch) : base(sch)
        {
        }

        #region Debug support

        /// <summary>
        /// The key is tried before the subject, so a loaded appointment with both prints as
        /// "Key=..."; with no value at all the base text is used.
        /// </summary>
        public override String ToString()
        {

            if (HasValue)
            {
                if (HasPropertyValue("key")) return "Key=" + Key.ToString();
                else if (HasPropertyValue("subject")) return "Subject=" + Property("subject").ToString();
            }
            return base.ToString();
        }

        #endregion

        
    }

    /// <summary>
    /// Collection of ApptUser items, built by ApptUserEnumSchema.CreateObject.
    /// </summary>
    public class ApptUserEnum : MxEnum<ApptUserSchema, ApptUser>
    {
        public ApptUserEnum(ApptUserEnumSchema schema) : base(schema) { }
    }

    /// <summary>
    /// Appointment user entry keyed by ApptUserKey; ApptUserSchema gives it a uid key schema by
    /// default.
    /// </summary>
    public class ApptUser : MxEntry<ApptUserSchema, ApptUserKey>
    {
        public ApptUser(ApptUserSchema sch) : base(sch) { }

        #region Debug support

        public override String ToString()
        {

            if (HasValue)
            {
                if (HasPropertyValue("DisplayValue")) return "DisplayValue=" + Key.ToString();
            }
            return base.ToString();
        }

        #endregion
        
    }

    public class Alarm : MxEntity<AlarmSchema>
    { 
        /// <summary>
        /// Unlike the keyed entries, Alarm derives from MxEntity with only a schema type and hands
        /// "DisplayValue" to the base constructor.
        /// </summary>
        public Alarm(AlarmSchema sch) : base(sch, "DisplayValue") { }

        #region Debug support

        public override String ToString()
        {

            if (HasValue)
            {
                // Prints the lead property, which AlarmSchema creates by default as a date-time.
                if (HasPropertyValue("lead")) return "lead=" + Property("lead").ToString();
            }
            return base.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Reminder mirrors Alarm: an unkeyed entity whose schema supplies a default date-time "Lead"
    /// property.
    /// </summary>
    public class Reminder : MxEntity<ReminderSchema>
    {
        public Reminder(ReminderSchema sch) : base(sch, "DisplayValue") { }

        #region Debug support

        public override String ToString()
        {

            if (HasValue)
            {
                if (HasPropertyValue("lead")) return "lead=" + Property("lead").ToString();
            }
            return base.ToString();
        }

        #endregion
    }

    public class AbEntryEnum : MxEnum<AbEntrySchema, AbEntry>
    {
        public AbEntryEnum(AbEntryEnumSchema schema) : base(schema) { }
    }

    public class LeadEnum : MxEnum<LeadSchema, Lead>
    {
        public LeadEnum(LeadEnumSchema schema) : base(schema) { }
    }

    /// <summary>
    /// Location of an appointment, keyed by ApptLocationKey, which holds a single uid.
    /// </summary>
    public class ApptLocation : MxEntry<ApptLocationSchema, ApptLocationKey>
    {
        public ApptLocation(ApptLocationSchema sch) : base(sch) { }

        #region Debug support

        public override String ToString()
        {

            if (HasValue)
            {
                if (HasPropertyValue("DisplayValue")) return "DisplayValue=" + Key.ToString();
            }
            return base.ToString();
        }

        #endregion

    }

    public class ResourceEnum : MxEnum<ResourceSchema, Resource>
    {
        public ResourceEnum(ResourceEnumSchema schema) : base(schema) { }
    }

    /// <summary>
    /// Resource entry keyed by ResourceKey, a single-uid key like the location key.
    /// </summary>
    public class Resource : MxEntry<ResourceSchema, ResourceKey>
    {
        public Resource(ResourceSchema sch) : base(sch) { }

        #region Debug support

        public override String ToString()
        {

            if (HasValue)
            {
                if (HasPropertyValue("DisplayValue")) return "DisplayValue=" + Key.ToString();
            }
            return base.ToString();
        }


        #endregion
    }

    /// <summary>
    /// Recurring pattern entry keyed by RecurringPatternKey, an integer key.
    /// </summary>
    public class RecurringPattern : MxEntry<RecurringPatternSchema, RecurringPatternKey>
    {
        public RecurringPattern(RecurringPatternSchema sch) : base(sch) { }

        #region Debug support

        public override String ToString()
        {

            if (HasValue)
            {
                if (HasPropertyValue("DisplayValue")) return "DisplayValue=" + Key.ToString();
            }
            return base.ToString();
        }

        #endregion

    }
}
