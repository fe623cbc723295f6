/*
 * Schema for numeric values with an optional minimum, an optional maximum and a count of decimal
 * places. These come from the entry's "attributes" when the schema is built from a SchemaEntry,
 * and CreateObject returns a new MxNumeric.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class MxNumericSchema : MxSchema
	{
		#region Properties

		protected double? minValue;
		public double? MinValue
		{
			get { return minValue; }
			set { minValue = value; }
		}

		protected double? maxValue;
		public double? MaxValue
		{
			get { return maxValue; }
			set { maxValue = value; }
		}

		protected int decimalPlaces;
		public int DecimalPlaces
		{
			get { return decimalPlaces; }
			set { decimalPlaces = value; }
		}

		#endregion Properties

		#region Constructors

		public MxNumericSchema(MxEnvironment env, FieldCode code)
			: base(env, code)
		{
			minValue = null;
			maxValue = null;
			decimalPlaces = 0;
		}

		public MxNumericSchema(MxEnvironment env, FieldCode code, SchemaEntry o)
			: base(env, code, o)
		{
			minValue = null;
			maxValue = null;
			decimalPlaces = 0;

			// From L2_Patch_12 up, attributes are read as given; lower levels go through
			// SetAttribute_L2P11.
			if (Environment.CompatibilityLevel >= CompatibilityLevel.L2_Patch_12)
			{
				SetAttribute(o);
			}
			else
			{
				SetAttribute_L2P11(o);
			}
		}
		#endregion Constructors

		/// <summary>
		/// Virtual and called from the constructor, so an override runs before the derived class's
		/// constructor body.
		/// </summary>
		protected virtual void SetAttribute(SchemaEntry o)
		{
			MxAttribute attribute;
			if (o.TryGetProperty("attributes", out attribute))
			{
				attribute.GetValue<double?>("minValue", v => { MinValue = v; });
				attribute.GetValue<double?>("maxValue", v => { MaxValue = v; });
				attribute.GetValue<int>("decimalPlaces", v => { DecimalPlaces = v; });
			}
		}

		/// <summary>
		/// Calls the virtual SetAttribute first, so overrides apply here too. For example, minValue
		/// -1 with maxValue 100 ends as null and 100.
		/// </summary>
		protected void SetAttribute_L2P11(SchemaEntry o)
		{
			SetAttribute(o);
			// Some prior releases send a null minValue or maxValue as -1.
			if (minValue == -1)
			{
				minValue = null;
			}
			if (maxValue == -1)
			{
				maxValue = null;
			}
		}

		#region Overrides

		public override MxObject CreateObject()
		{
			return new MxNumeric(this);
		}

		#endregion Overrides
	} // class MxNumericSchema
} // namespace QuaneTec.Client.Object
