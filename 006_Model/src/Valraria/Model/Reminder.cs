/*
 * RsvpSchema turns an integer RSVP value into a display text key. ReminderField is a property bag
 * whose sub-properties are created from ReminderSchema and resolved relative to that schema's
 * code.
 */
using System;

namespace Valraria.Model
{
    public class RsvpSchema : RefIntegerSchema
    {
        public RsvpSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { }
        public override string GetDisplayValue(int t)
        {
            // The integer is cast to Appointment.RSVP; NoAnswer and any value outside the named
            // cases return the no-answer key, so the result is never null.
            switch ((Appointment.RSVP)t)
            {
                case Appointment.RSVP.NotComing:
                    return "apptSchema.rsvp.notComing";
                case Appointment.RSVP.Tenantive:
                    return "apptSchema.rsvp.tenantive";
                case Appointment.RSVP.Coming:
                    return "apptSchema.rsvp.coming";
                case Appointment.RSVP.NoAnswer:
                default:
                    return "apptSchema.rsvp.noAnswer";
            }
        }
    }

    public class ReminderField : MxMultiValue
    {
        public ReminderSchema Schema { get; protected set; }

        public override string DisplayValue
        {
            // Returning null replaces the base class's Name-or-empty-string display value.
            get { return null; }
        }

        public ReminderField(ReminderSchema schema)
        {
            Schema = schema;
        }

        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
            {
                fsch = Schema[scode];
                if (fsch == null) return null;
            }

            return fsch.CreateObject<IValue>();
        }

        public override bool Equals(MxMultiValue o)
        {
            if (o == null) return false;
            if (!typeof(ReminderField).IsAssignableFrom(o.GetType())) return false;
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            // The hash combines only the Next and On properties that hold values, using the same
            // 19 and 31 scheme as GetETag; other properties do not affect it.
            int h = 19;
            if (this.Property<IntegerField>(MxPropertyName.Next).HasValue)
            {
                h = h * 31 + this.Property<IntegerField>(MxPropertyName.Next).GetHashCode();
            }
            if (this.Property<DateTimeField>(MxPropertyName.On).HasValue)
            {
                h = h * 31 + this.Property<DateTimeField>(MxPropertyName.On).GetHashCode();
            }
            return h;
        }

        public override string ToString()
        {
            // Prefers Description, then the first property with a value in dictionary order, else
            // ModelHelpers.NullString.
            if (HasPropertyValue(MxPropertyName.Description))
                return $"<{MxPropertyName.Description}: {this[MxPropertyName.Description].ToString()}>";
            if (HasValue)
            {
                foreach (var pname in Properties.Keys)
                {
                    if (!Properties[pname].HasValue) continue;
                    return $"<{pname}: {this[pname].ToString()}>";
                }
            }
            return ModelHelpers.NullString;
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Makes fcode relative to the schema's code ID before splitting off the leading
            // sub-code.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }
    }
}
