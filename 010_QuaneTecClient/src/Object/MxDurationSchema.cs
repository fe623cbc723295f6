/*
 * Declares a numeric duration value and its schema. The schema carries precision, anchor, rounding
 * and format settings, which it reads from the attributes object of a schema entry.
 */
using System;

namespace QuaneTec.Client.Object {
	public class MxDuration : MxNumeric {
		public MxDuration(MxDurationSchema sch) : base(sch) {
		}
	}

	public class MxDurationSchema : MxNumericSchema {
		protected string _calculateMethod;
		protected string _format;
		protected string _calculateFrom;
		protected DurationPrecission _precission;

		public string CalculateMethod {
			get { return _calculateMethod; }
			set { _calculateMethod = value; }
		}

		public string Format {
			get { return _format; }
			set { _format = value; }
		}

		public string CalculateFrom {
			get { return _calculateFrom; }
			set { _calculateFrom = value; }
		}

		public DurationPrecission Precission {
			get { return _precission; }
			set { _precission = value; }
		}

		public MxDurationSchema(MxEnvironment env, FieldCode code) : base(env, code) {
			_calculateMethod = "";
			_format = "";
			_precission = DurationPrecission.Days;
			_calculateFrom = null;
		}

		public MxDurationSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o) {
			// Defaults are set before SetAttribute, so any attribute the entry lacks keeps them:
			// Days precision, empty rounding and format, and a null anchor.
			_calculateMethod = "";
			_format = "";
			_precission = DurationPrecission.Days;
			_calculateFrom = null;

			SetAttribute(o);
		}

		protected override void SetAttribute(SchemaEntry o) {
			MxAttribute ao;
			// Without an attributes object, every setting stays as it was.
			if (o.TryGetProperty<MxAttribute>("attributes", out ao)) {
				// Precision is Days only for the text Days in any case; any other value, such as
				// Hours, gives Seconds. The anchor attribute fills CalculateFrom and rounding
				// fills CalculateMethod.
				ao.GetValue<string>("precission", v => _precission = MX.CaselessSysEqual(v, "Days") ? DurationPrecission.Days : DurationPrecission.Seconds);
				ao.GetValue<string>("anchor", v => _calculateFrom = v);
				ao.GetValue<string>("rounding", v => _calculateMethod = v);
				ao.GetValue<string>("format", v => Format = v);
			}
		}

		public override MxObject CreateObject() {
			return new MxDuration(this);
		}
	}
}
