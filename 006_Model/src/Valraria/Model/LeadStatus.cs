namespace Valraria.Model
{
	/// <summary>
	/// A status value whose labels and fields come from the schema given at construction; Schema is
	/// assumed non-null by every member.
	/// </summary>
	public class LeadStatus : MxMultiValue
	{
		public LeadStatusSchema Schema
		{
			get;
			protected set;
		}

		public override string DisplayValue
		{
			get
			{
				return Schema.GetDisplayValue(this);
			}
		}

		public LeadStatus(LeadStatusSchema schema)
		{
			Schema = schema;
		}

		/// <summary>
		/// A status option for the given read scope; the option reader fills it by the members below.
		/// </summary>
		public LeadStatus(LeadStatusSchema schema, IScope scope) : this(schema)
		{
		}

		/// <summary>The status, held in the schema's "Status" integer field.</summary>
		public LeadStatusSchema.Status Status
		{
			get { return LeadStatusSchema.Data2Status(Property<IntegerField>(@"Status").Value); }
			set { Property<IntegerField>(@"Status").Value = (int)value; }
		}

		/// <summary>The option's id, step number and description, as the option reader sets them.</summary>
		public string Id { get; set; }
		public int Step { get; set; }
		public string Description { get; set; }

		public override bool Equals(MxMultiValue o)
		{
			// Only another LeadStatus can compare equal, even if a different multi-value holds the
			// same fields.
			if (o is LeadStatus)
			{
				return base.Equals(o);
			}

			return false;
		}

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			// A caller-supplied field schema wins; otherwise it is looked up by code, and a
			// missing code is not guarded here.
			fsch = fsch ?? Schema[scode];
			return fsch.CreateObject<IValue>();
		}

		protected override string ResolvePropertyCode(ref string fcode)
		{
			fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
			return FieldCode.ParseScode(ref fcode, null);
		}

		public override string ToString()
		{
			if (HasValue)
			{
				// Falls back to the stage key's text only when that key has a value; an empty
				// result drops the formatted variant.
				string text = this.GetValueOrDefault<ProcessStageSetupKey, string>(StringTableLoader.GetString(16879), (ProcessStageSetupKey c) => ((!ModelHelpers.HasValue(c)) ? null : c.ToString()));
				if (!string.IsNullOrEmpty(text))
				{
					return string.Format(StringTableLoader.GetString(31491), Property2(StringTableLoader.GetString(31508)).ToString(), text);
				}
				return Property2(StringTableLoader.GetString(31508)).ToString();
			}
			return StringTableLoader.GetString(31506);
		}
	}
}
