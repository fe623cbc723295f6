/*
 * Describes a recurring pattern: it registers the pattern's properties, creates and validates
 * RecurringPatternObject instances, and turns a filled pattern into a sequence of dates.
 * AddProperty picks a date context once and shares it between the start and end date fields.
 * CreateGenerator reads those dates and the frequency fields, then picks a daily or weekly
 * Generator. Each Generator is an IEnumerable<DateTime> that walks lazily from StartDate to
 * EndDate as it is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Valraria.Model
{
    public class RecurringPatternSchema : MxObjectSchema
    {
        /// <summary>Codes of the pattern properties that the appointment access reads from its table.</summary>
        public const string MX_PROPERTY_RECURRINGPATTERNTYPE = "MX_PROPERTY_RECURRINGPATTERNTYPE";
        public const string MX_PROPERTY_INTERVAL = "MX_PROPERTY_INTERVAL";
        public const string MX_PROPERTY_DAYSOFWEEK = "MX_PROPERTY_DAYSOFWEEK";
        public const string MX_PROPERTY_CALCULATIONDAY = "MX_PROPERTY_CALCULATIONDAY";
        public const string MX_PROPERTY_HASENDTIME = "MX_PROPERTY_HASENDTIME";

        public RecurringPatternSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            // Every new schema is stamped with Version_Current, which is 0.3.
            Version = Version_Current;
        }

        public override string ValrariaType
        {
            get { return "bvrp.scode.recurring.pattern"; }
        }

        public override T CreateObject<T>()
        {
            // Returns default(T) when T cannot hold a RecurringPatternObject, so asking for an
            // unrelated type gives no object.
            return typeof(T).IsAssignableFrom(typeof(RecurringPatternObject))
                ? (new RecurringPatternObject(this)) as T
                : default(T);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // Null and any value that is not a RecurringPatternObject fail at once; only pattern
            // objects reach DoValidate.
            return v == null
                ? false
                : typeof(RecurringPatternObject).IsAssignableFrom(v.GetType())
                    ? DoValidate(v as MxObject, ref msg)
                    : false;
        }

        protected override void AddProperty(string propertyName, bool includeLabels = false)
        {
            IDateTimeContext localDateContext;
            // An FID that contains a dot gets a context that delegates to the access context but
            // marks database values as UTC; any other FID uses the access context directly.
            if (this.Code.FID.Contains("."))
            {
                localDateContext = new DelegatingDateTimeContext(this.AContext.DateTimeContext)
                {
                    IsDatabaseUtc = true,
                };
            }
            else
            {
                localDateContext = this.AContext.DateTimeContext;
            }

            // Each Add registers a field code under this schema's code, with a factory that builds
            // its field schema; the key parses into RecurringPatternKey.
            this.Add(new FieldCode(this.Code, "F7068"), code => new MxInt32KeySchema("scode.recurring.pattern.key", this.AContext, code, key => new RecurringPatternKey(key))
            {
                ResourceId = "KeyName",
                Name = "Key",
            }, propertyName);
            // Start and end dates share localDateContext and allow no time components.
            this.Add(new FieldCode(this.Code, "F7077"), code => new DateTimeSchema(localDateContext, this.AContext, code)
            {
                ResourceId = "StartDateName",
                Name = "StartDate",
                AllowTime = DateTimeComponents.None,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F7082"), code => new DateTimeSchema(localDateContext, this.AContext, code)
            {
                ResourceId = "EndDateName",
                Name = "EndDate",
                AllowTime = DateTimeComponents.None,
            }, propertyName);
            this.Add(new FieldCode(this.Code, "F7100"), code => new IntegerSchema(this.AContext, code)
            {
                ResourceId = "FrequencyName",
                Name = "Frequency",
            }, propertyName);

            // Occurence is read by WeeklyGenerator as the number of weeks between steps.
            this.Add(new FieldCode(this.Code, "F7108"), code => new IntegerSchema(this.AContext, code)
            {
                ResourceId = "OccurenceName",
                Name = "Occurence",
            }, propertyName);

            // Every is read by WeeklyGenerator as the weekday number to align each step to.
            this.Add(new FieldCode(this.Code, "F7110"), code => new IntegerSchema(this.AContext, code)
            {
                ResourceId = "EveryName",
                Name = "Every",
            }, propertyName);

            // SkipWeekend is read by DailyGenerator to drop Saturdays and Sundays.
            this.Add(new FieldCode(this.Code, "F7118"), code => new BooleanSchema(this.AContext, code)
            {
                ResourceId = "SkipWeekendName",
                Name = "SkipWeekend",
            }, propertyName);

            this.Add(new FieldCode(this.Code, "F7126"), code => new BooleanSchema(this.AContext, code)
            {
                ResourceId = "PreviousWorkdayName",
                Name = "PreviousWorkday",
            }, propertyName);

            // This string field cannot be assigned and lists no queryable entries.
            this.Add(new FieldCode(this.Code, "F6958"), code =>
            {
                var fieldSchema = new StringSchema(this.AContext, code);
                fieldSchema.Assignable = false;
                fieldSchema.Queryable = new string[] { };
                return fieldSchema;
            }, propertyName);
        }

        internal override ISecStatus CreatePropertySecStatus(SecStatusSchema proto, MxFieldSchema fieldSchema, ISecStatus parentSecStatus)
        {
            // Each property gets a two-level field status that is updated from whether its field
            // is assignable.
            var status = proto.CreateObject<SecStatus2LvlField>();
            status.Update(fieldSchema.Assignable);
            return status;
        }

        public Generator CreateGenerator(RecurringPatternObject o)
        {
            // A missing start or end date is an error, while a missing frequency only means there
            // is nothing to generate, so null is returned.
            if (!o.HasPropertyValue("F7077") ||
                !o.HasPropertyValue("F7082"))
            {
                throw new MxException("scode.recurring.pattern.incomplete");
            }

            if (!o.HasPropertyValue("F7100"))
                return null;

            // The stored integer is cast to RecurringFrequency; any value other than Daily or
            // Weekly falls to the default case and returns null.
            var frequency = (RecurringFrequency)o.Property<IntegerField>("F7100").Value;
            switch (frequency)
            {
                case RecurringFrequency.Daily:
                    return new DailyGenerator(o.Property<DateTimeField>("F7077").Value, o.Property<DateTimeField>("F7082").Value, o.Property<BooleanFieldValue>("F7118").Value);
                case RecurringFrequency.Weekly:
                    // Every is cast straight to DayOfWeek, so 0 means Sunday and 5 means Friday.
                    return new WeeklyGenerator(o.Property<DateTimeField>("F7077").Value, o.Property<DateTimeField>("F7082").Value, o.Property<IntegerField>("F7108").Value, (DayOfWeek)o.Property<IntegerField>("F7110").Value);
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Version 0.3, which the constructor assigns to each new schema.
        /// </summary>
        public static readonly VersionInfo Version_Current = new VersionInfo((short)0, (short)3);

        /// <summary>
        /// Base for the date sequences: subclasses produce the dates in GetEnumerator, and the
        /// non-generic form forwards to it so that foreach and LINQ both work.
        /// </summary>
        public abstract class Generator : IEnumerable<DateTime>
        {
            DateTime _startDate;
            DateTime _endDate;

            internal DateTime StartDate { get => _startDate; set => _startDate = value; }
            internal DateTime EndDate { get => _endDate; set => _endDate = value; }

            public Generator(DateTime startDate, DateTime endDate)
            {
                this.StartDate = startDate;
                this.EndDate = endDate;
            }

            public abstract IEnumerator<DateTime> GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }

        internal class DailyGenerator : Generator
        {
            private bool _skipWeekend;
            internal bool SkipWeekend { get => _skipWeekend; set => _skipWeekend = value; }

            public DailyGenerator(DateTime startDate, DateTime endDate, bool skipWeekend) : base(startDate, endDate)
            {
                this.SkipWeekend = skipWeekend;
            }

            /// <summary>
            /// Steps one day at a time from StartDate to EndDate inclusive, skipping weekends when
            /// asked; e.g. Friday the 1st to Monday the 4th with skipping yields the 1st and 4th.
            /// StartDate's time of day is carried to every result, and EndDate's time bounds the
            /// last one.
            /// </summary>
            public override IEnumerator<DateTime> GetEnumerator()
            {
                var d = this.StartDate;
                while (d <= this.EndDate)
                {
                    if (!(this.SkipWeekend && IsWeekend(d)))
                        yield return d;

                    d = d.AddDays(1);
                }
            }

            protected bool IsWeekend(DateTime d)
            {
                switch (d.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        // fall through
                    case DayOfWeek.Saturday:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Yields one date per step of Occurence weeks, each moved to the Every weekday within the
        /// cursor's week.
        /// </summary>
        internal class WeeklyGenerator : Generator
        {
            private int _occurence;
            internal int Occurence { get => _occurence; set => _occurence = value; }

            private DayOfWeek _every;
            internal DayOfWeek Every { get => _every; set => _every = value; }


            public WeeklyGenerator(DateTime startDate, DateTime endDate, int occurence, DayOfWeek every) : base(startDate, endDate)
            {
                this.Occurence = occurence;
                this.Every = every;
            }

            public override IEnumerator<DateTime> GetEnumerator()
            {
                var d = this.StartDate;
                // An Occurence of zero or less would never move the cursor past EndDate, so
                // such a pattern yields nothing.
                if (this.Occurence <= 0)
                    yield break;
                // The loop tests the unaligned cursor, so an aligned date later in the week can
                // fall after EndDate. Example: end on a Monday, target Friday, drops that Friday.
                while (d <= this.EndDate)
                {
                    var dow = this.AlignToDayOfWeek(d, this.Every);
                    // Alignment can move a date back before StartDate, so the aligned date is
                    // checked against both bounds; e.g. a Wednesday start with a Monday target
                    // drops that first Monday.
                    if (dow >= this.StartDate && dow <= this.EndDate)
                    {
                        yield return dow;
                    }
                    // The step is 7 × Occurence days, so an Occurence of 2 visits every other
                    // week.
                    d = d.AddDays(7 * this.Occurence);
                }
            }

            /// <summary>
            /// The offset is the target weekday number minus the current one, so the result stays
            /// in the same Sunday-to-Saturday week; e.g. Thursday (4) to Monday (1) adds −3 days,
            /// and Sunday (0) to Friday (5) adds 5.
            /// </summary>
            internal DateTime AlignToDayOfWeek(DateTime d, DayOfWeek dow)
            {
                var start = d.DayOfWeek;
                
                if (start == dow)
                    return d;

                return d.AddDays(((int)dow) - (int)start);
            }
        }
    }
}
