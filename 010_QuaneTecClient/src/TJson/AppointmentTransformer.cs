/*
 * JSON transformers for appointments and their nested parts. AppointmentTransformer picks a child
 * transformer from each field value's runtime type. For enum fields it wraps an item transformer
 * in an MxEnumTransformer, taking both from the enum schema found under the property code.
 * ApptUserTransformer does the same for alarms and reminders within a user entry. The remaining
 * classes handle single nested entities with no special fields. Of the classes here only
 * AppointmentTransformer supports clause building; every other one throws NotSupportedException
 * from CreateClauseTransformer.
 */
using System;
using System.Runtime.CompilerServices;

using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson {
    public class AppointmentTransformer : MxEntityTransformer<AppointmentSchema, Appointment> {
        public AppointmentTransformer(AppointmentSchema schema)
            : base(schema, "Key") {
        }

        public override MxTransformer GetTransformer(string scode, MxObject fld) {
            MxTransformer trans;
            // Tests run in order and the first match wins.
            if(fld is MxEnum<ApptUserSchema, ApptUser>) {
                // The enum schema is looked up by scode in the appointment schema, not taken from
                // fld, and its Item schema builds the per-element transformer.
                MxEnumSchema<ApptUserSchema, ApptUser> sch = this.Schema.Property<MxEnumSchema<ApptUserSchema, ApptUser>>(scode);
                trans = new MxEnumTransformer<ApptUserSchema, ApptUser>(sch, new ApptUserTransformer(sch.Item));
            }
            else if(fld is MxEnum<AbEntrySchema, AbEntry>) {
                MxEnumSchema<AbEntrySchema, AbEntry> sch = this.Schema.Property<MxEnumSchema<AbEntrySchema, AbEntry>>(scode);
                trans = new MxEnumTransformer<AbEntrySchema, AbEntry>(sch, new AbEntryTransformer(sch.Item));
            }
            else if (fld is MxEnum<LeadSchema, Lead>) {
                MxEnumSchema<LeadSchema, Lead> sch = this.Schema.Property<MxEnumSchema<LeadSchema, Lead>>(scode);
                trans = new MxEnumTransformer<LeadSchema, Lead>(sch, new LeadTransformer(sch.Item));
            }
            else if (fld is MxEnum<ResourceSchema, Resource>)
            {
                MxEnumSchema<ResourceSchema, Resource> sch = this.Schema.Property<MxEnumSchema<ResourceSchema, Resource>>(scode);
                trans = new MxEnumTransformer<ResourceSchema, Resource>(sch, new ResourceTransformer(sch.Item));
            }
            else if(fld is ApptLocation) {
                // Location and recurrence fields take their schema from the field object itself.
                trans = new ApptLocationTransformer(((ApptLocation)fld).Schema);
            }
            else if(fld is RecurringPattern) {
                trans = new RecurringPatternTransformer(((RecurringPattern)fld).Schema);
            }
            else trans = base.GetTransformer(scode, fld);
            return trans;
        }

        public override ClauseTransformer CreateClauseTransformer() {
            // Clause building for appointments uses a dedicated clause transformer bound to this
            // schema.
            return new AppointmentClauseTransformer(this.Schema);
        }
    }

    /// <summary>
    /// Transforms one user entry inside an appointment's user enumeration, giving alarm and
    /// reminder fields their own transformers.
    /// </summary>
    public class ApptUserTransformer : MxEntityTransformer<ApptUserSchema, ApptUser> {
        public ApptUserTransformer(ApptUserSchema schema)
            : base(schema, "Key") {
        }

        public override MxTransformer GetTransformer(string scode, MxObject fld) {
            MxTransformer trans;
            if (fld is Alarm) {
                trans = new AlarmTransformer(((Alarm)fld).Schema);
            }
            else if(fld is Reminder) {
                trans = new ReminderTransformer(((Reminder)fld).Schema);
            }
            else trans = base.GetTransformer(scode, fld);
            return trans;
        }

        public override ClauseTransformer CreateClauseTransformer() {
            // A user entry cannot be the root of clause building.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Alarm values are built from the alarm field's own schema by
    /// ApptUserTransformer.GetTransformer.
    /// </summary>
    public class AlarmTransformer : MxEntityTransformer<AlarmSchema, Alarm> {
        public AlarmTransformer(AlarmSchema schema)
            : base(schema, "Key") {
        }

        public override ClauseTransformer CreateClauseTransformer() {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Reminder values are handled the same way as alarms.
    /// </summary>
    public class ReminderTransformer : MxEntityTransformer<ReminderSchema, Reminder> {
        public ReminderTransformer(ReminderSchema schema)
            : base(schema, "Key") {
        }

        public override ClauseTransformer CreateClauseTransformer() {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Built by AppointmentTransformer for ApptLocation fields.
    /// </summary>
    public class ApptLocationTransformer : MxEntityTransformer<ApptLocationSchema, ApptLocation> {
        public ApptLocationTransformer(ApptLocationSchema schema)
            : base(schema, "Key") {
        }

        public override ClauseTransformer CreateClauseTransformer() {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Used as the item transformer for resource enumerations on an appointment.
    /// </summary>
    public class ResourceTransformer : MxEntityTransformer<ResourceSchema, Resource>
    {
        public ResourceTransformer(ResourceSchema schema)
            : base(schema, "Key")
        {
        }

        public override ClauseTransformer CreateClauseTransformer()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Built by AppointmentTransformer for RecurringPattern fields.
    /// </summary>
    public class RecurringPatternTransformer : MxEntityTransformer<RecurringPatternSchema, RecurringPattern> {
        public RecurringPatternTransformer(RecurringPatternSchema schema)
            : base(schema, "Key") {
        }

        public override ClauseTransformer CreateClauseTransformer() {
            throw new NotSupportedException();
        }
    }
}
