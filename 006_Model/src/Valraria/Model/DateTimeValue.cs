/*
 * Holds one date-and-time value in one of four states: empty, date only, time only, or both, or
 * else an expression string in place of a fixed value. Each setter (SetDateTime, SetDate, SetTime,
 * ParseIso) writes the nullable DateTime together with the two flags and clears the expression,
 * while SetExpression with a non-null string clears the value. ToIso, Equals and GetHashCode all
 * check the expression first, then the flags. Sort and display text come from the DateTimeSchema
 * passed to the constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Valraria.Model
{
	/// <summary>
	/// A date, a time, or both (HasDate, HasTime), or an expression such as "$TODAY" in place of a
	/// fixed value.
	/// </summary>
	[Serializable(), DataContract(Namespace = "http://uri.w3.org/")]
	public class DateTimeValue : MxValue, IDateTimeValue
	{
		protected DateTime? _value;
		protected bool _hasDate;
		protected bool _hasTime;
		protected string _expression;

		public DateTimeSchema Schema { get; protected set; }

		public DateTimeValue(DateTimeSchema schema)
		{
			Schema = schema;
		}

		public override bool HasValue
		{
			// The flags count only while a DateTime is stored, so a held DateTime with neither
			// flag set is still empty.
			get { return _expression != null || (_value.HasValue && (_hasDate || _hasTime)); }
		}

		public bool HasDate { get { return _value.HasValue && _hasDate; } }

		public bool HasTime { get { return _value.HasValue && _hasTime; } }

		/// <summary>Throws InvalidOperationException when no date or time is set.</summary>
		public DateTime Value
		{
			get { return _value.Value; }
			set { SetDateTime(value); }
		}

		public string Expression
		{
			get { return _expression; }
			set { SetExpression(value); }
		}

		public string SortValue { get { return Schema.GetSortValue(this); } }

		public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

		public void SetDateTime(DateTime dt)
		{
			_value = dt;
			_hasDate = true;
			_hasTime = true;
			_expression = null;
		}

		public void SetDateTime(long ticks, DateTimeKind kind)
		{
			SetDateTime(new DateTime(ticks, kind));
		}

		/// <summary>Keeps the calendar day only; the time part is dropped.</summary>
		public void SetDate(DateTime dt)
		{
			_value = DateTime.SpecifyKind(dt.Date, dt.Kind);
			_hasDate = true;
			_hasTime = false;
			_expression = null;
		}

		/// <summary>Sets the time of day; a date already held is kept.</summary>
		public void SetTime(DateTime v)
		{
			// With a date held, the held day is kept and only v's time of day is used, so day D
			// plus 14:30 gives D 14:30 in the held Kind. Otherwise v is stored whole, and _hasDate
			// stays false, so v's date part is ignored.
			_value = _hasDate && _value.HasValue ? DateTime.SpecifyKind(_value.Value.Date + v.TimeOfDay, _value.Value.Kind) : v;
			_hasTime = true;
			_expression = null;
		}

		public void SetExpression(string expression)
		{
			_expression = expression;
			// A null expression leaves any held date or time unchanged.
			if (expression != null)
			{
				_value = null;
				_hasDate = _hasTime = false;
			}
		}

		public bool ParseIso(string iso, IDateTimeContext opt)
		{
			DateTime dt;
			bool hasDate, hasTime;
			// With no context given, the schema's own context is used; when parsing fails the held
			// state is untouched.
			if (!DateTimeSchema.ParseIso(out dt, out hasDate, out hasTime, iso, opt ?? Schema.DateTimeContext))
				return false;
			_value = dt;
			_hasDate = hasDate;
			_hasTime = hasTime;
			_expression = null;
			return true;
		}

		/// <summary>
		/// "yyyy-MM-dd" for a date, "THH:mm:ss" for a time, and for both the ISO date and time in the
		/// context's zone, with a designator when the context asks for one.
		/// </summary>
		public string ToIso(IDateTimeContext opt)
		{
			if (_expression != null)
				return _expression;
			if (!_value.HasValue)
				return null;
			var dt = _value.Value;
			if (_hasDate && _hasTime)
			{
				// With no context, date-times are written in UTC and carry a zone designator.
				var tzi = opt != null ? opt.TimeZoneInfo : TimeZoneInfo.Utc;
				DateTimeSchema.ConvertTo(ref dt, tzi);
				return DateTimeSchema.FormatWithZone(dt, tzi, opt == null || opt.TimeZoneDesignator);
			}
			if (_hasDate)
				return DateTimeSchema.FormatDate(dt);
			return dt.ToString("'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}

		public override void Clear()
		{
			_value = null;
			_hasDate = _hasTime = false;
			_expression = null;
			base.Clear();
		}

		public override void CopyTo(IValue obj)
		{
			var o2 = obj as DateTimeValue;
			// Any DateTimeValue target is accepted, including DateTimeField. The Schema is not
			// copied.
			if (o2 == null)
				throw new MxInvalidCastException(obj, GetType().Name, null);
			o2._value = _value;
			o2._hasDate = _hasDate;
			o2._hasTime = _hasTime;
			o2._expression = _expression;
			base.CopyTo(obj);
		}

		public override void Compact(IValue o)
		{
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DateTimeValue);
		}

		public bool Equals(DateTimeValue obj)
		{
			if (obj == null)
				return false;
			// When either side holds an expression, only the expression strings are compared.
			if (_expression != null || obj._expression != null)
				return _expression == obj._expression;
			if (HasValue != obj.HasValue)
				return false;
			if (!HasValue)
				return true;
			// Comparison is on universal time, so the same instant stored with different Kinds is
			// equal.
			return _hasDate == obj._hasDate && _hasTime == obj._hasTime && _value.Value.ToUniversalTime() == obj._value.Value.ToUniversalTime();
		}

		public override int GetHashCode()
		{
			if (_expression != null)
				return _expression.GetHashCode();
			// Hashing the universal time matches Equals, which compares the same way.
			return HasValue ? _value.Value.ToUniversalTime().GetHashCode() : 0;
		}

		public override string ToString()
		{
			return HasValue ? ToIso(Schema.DateTimeContext) : StringTable.GetString(17741);
		}

		public override IMetadataObject Metadata
		{
			get
			{
				// Built on first read and then cached in _metadata.
				if (_metadata == null)
					_metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode(StringTable.GetString(16467))));
				return _metadata;
			}
		}
	}

	[Serializable(), DataContract(Namespace = "http://uri.w3.org/")]
	public class DateTimeField : DateTimeValue
	{
		public DateTimeField(DateTimeSchema schema) : base(schema)
		{
		}
	}
}
