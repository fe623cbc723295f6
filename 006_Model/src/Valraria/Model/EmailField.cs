/*
 * Holds an email entry as a multi-value of named properties, such as EmailAddress, Active,
 * AssociatedFaxPort, ReceiveEmailPermission and SmtpRelayRoute, described by an EmailSchema.
 * Property codes are resolved relative to the schema's code, properties are created from its field
 * schemas, and display text comes from the schema. Compact strips values shared with another email
 * field, and ToString renders either the bare address or a brace list of some properties.
 */
using System;

using Valraria.Enums;



namespace Valraria.Model
{
	public class EmailField : MxMultiValue, IEmailField, IMultiValue
	{
		private EmailSchema m_Schema;

		public EmailSchema Schema
		{
			get { return this.m_Schema; }
			protected set { this.m_Schema = value; }
		}

		public EmailField( EmailSchema schema )
		{
			this.Schema = schema;
		}

		public override string DisplayValue
		{
			get { return this.Schema.GetDisplayValue( this ); }
		}

		/// <summary>
		/// Rewrites fcode relative to the schema's code ID, then returns what ParseScode extracts
		/// from it as the property's sub-code.
		/// </summary>
		protected override string ResolvePropertyCode( ref string fcode )
		{
			fcode = FieldCode.ParseRelative( fcode, this.Schema.Code.ID );
			return FieldCode.ParseScode( ref fcode, null );
		}

		/// <summary>
		/// Uses the given field schema if there is one, otherwise looks scode up in the schema, and
		/// returns null when neither yields a schema.
		/// </summary>
		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			if ( fsch == null && (fsch = this.Schema[scode]) == null )
				return null;

			return fsch.CreateObject<IValue>();
		}

		/// <summary>
		/// Compacts against another EmailField, and any other argument is ignored. Its four
		/// properties are captured and the other field is cleared, and only these four are ever
		/// written back. For each property, if this field holds the same value, this field's copy
		/// is cleared and the other stays cleared. Otherwise the other field gets its captured
		/// value back.
		/// </summary>
		public override void Compact(IValue o)
		{
			var val = o as EmailField;

			if ( val == null )
				return;

			var active = val.HasPropertyValue( "Active" );
			bool? a = active ? (bool?)val.Property<BooleanFieldValue>( "Active" ).Value : null;
			string afp = val.HasPropertyValue( "AssociatedFaxPort" ) ? val.Property<StringValue>( "AssociatedFaxPort" ).Value : null;
			string rpa = val.HasPropertyValue( "ReceiveEmailPermission" ) ? val.Property<StringValue>( "ReceiveEmailPermission" ).Value : null;
			string srv = val.HasPropertyValue( "SmtpRelayRoute" ) ? val.Property<StringValue>( "SmtpRelayRoute" ).Value : null;


			val.Clear();

			if ( this.Property<BooleanFieldValue>( "Active" ).HasValue && this.Property<BooleanFieldValue>( "Active" ).Value.Equals( a ) )
			{
				this.Property<BooleanFieldValue>( "Active" ).Clear();
			}
			else
			{
				if ( !a.HasValue )
				{
					val.Property<BooleanFieldValue>( "Active" ).Clear();
				}
				else
				{
					val.Property<BooleanFieldValue>( "Active" ).Value = a.Value;
				}
			}

			if ( this.Property<StringValue>( "AssociatedFaxPort" ).HasValue && this.Property<StringValue>( "AssociatedFaxPort" ).Value.Equals( afp ) )
			{
				this.Property<StringValue>( "AssociatedFaxPort" ).Clear();
			}
			else
			{
				val.Property<StringValue>( "AssociatedFaxPort" ).Value = afp;
			}

			if ( this.Property<StringValue>( "ReceiveEmailPermission" ).HasValue && this.Property<StringValue>( "ReceiveEmailPermission" ).Value.Equals( rpa ) )
			{
				this.Property<StringValue>( "ReceiveEmailPermission" ).Clear();
			}
			else
			{
				val.Property<StringValue>( "ReceiveEmailPermission" ).Value = rpa;
			}

			if ( this.Property<StringValue>( "SmtpRelayRoute" ).HasValue && this.Property<StringValue>( "SmtpRelayRoute" ).Value.Equals( srv ) )
			{
				this.Property<StringValue>( "SmtpRelayRoute" ).Clear();
			}
			else
			{
				val.Property<StringValue>( "SmtpRelayRoute" ).Value = srv;
			}
		}

		public override bool Equals(MxMultiValue o)
		{
			// IsAssignableFrom accepts EmailField and any subclass before the base class compares
			// the properties.
			if ( o == null || !typeof(EmailField).IsAssignableFrom( o.GetType() ) )
				return false;

			return base.Equals( o );
		}

		public override string ToString()
		{
			string s;

			if ( this.HasValue )
			{
				// A value holding only EmailAddress prints as the bare address. Otherwise Active,
				// AssociatedFaxPort and ReceiveEmailPermission are appended in that order when
				// set, and an empty value prints as (=).
				if ( Scope.HasOnly( this, "EmailAddress" ) )
				{
					s = this.Property<IStringValue>( "EmailAddress" ).Value;
				}
				else
				{
					s = "{";
					bool f = false;
					f |= this.ExecuteIfPropertyHasValue<IBooleanValue>( "Active", ( v ) => s += String.Format( @"""Active"":{0}{1}", f ? ", " : "", v.Value ) );
					f |= this.ExecuteIfPropertyHasValue<IStringValue>( "AssociatedFaxPort", ( v ) => s += String.Format( @"""AssociatedFaxPort"":{0}""{1}""", f ? ", " : "", v.Value ) );
					f |= this.ExecuteIfPropertyHasValue<IStringValue>( "ReceiveEmailPermission", ( v ) => s += String.Format( @"""ReceiveEmailPermission"":{0}""{1}""", f ? ", " : "", v.Value ) );
					s += "}";
				}
			}
			else
			{
				s = "(=)";
			}

			return s;
		}
	}
}
