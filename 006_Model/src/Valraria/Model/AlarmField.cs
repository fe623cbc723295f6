/*
 * Alarm data held as a multi-value field. Its properties are created from its AlarmSchema on
 * demand, property codes are resolved relative to that schema's code, and it compares equal only
 * to other AlarmField instances. The hash mixes up to three property values, and the text form
 * prefers the category, then the first property that has a value.
 */
using System;

namespace Valraria.Model
{
    /// <summary>
    /// Alarm field.
    /// </summary>
    public class AlarmField : MxMultiValue
    {
        // Internal data.
        private AlarmSchema AlarSch;
        /// <summary>
        /// The object's schema.
        /// </summary>
        public AlarmSchema Schema { get { return AlarSch; } protected set { AlarSch = value; } }
        /// <summary>
        /// See base.
        /// </summary>
        public override string DisplayValue { get { return null; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="schema"></param>
        public AlarmField( AlarmSchema schema ) { this.Schema = schema; }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="scode"></param>
        /// <param name="fsch"></param>
        /// <returns></returns>
        protected override IValue CreateProperty( string scode, ref MxFieldSchema fsch )
        {
            // When no field schema is passed in, it is looked up by scode on the alarm schema; an
            // unknown code yields null instead of a property.
            if ( fsch == null ) fsch = Schema[scode];
            if( fsch == null ) return null;
            return fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals( MxMultiValue o )
        {
            if( o == null ) return false;
            // Any value that is not an AlarmField or a subclass is rejected before the base
            // comparison, so another multi-value type with the same properties is not equal.
            if( !typeof( AlarmField ).IsAssignableFrom( o.GetType() )) return false;
            return base.Equals( o );
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash starts at 19 and folds in each of three properties only when it has a
            // value, multiplying by 31 at each step. With only the first set to hash h, the result
            // is 19*31+h = 589+h.
            int i = 19;
            if ( Property<IntegerField>( StringTableLoader.GetString( 16448 ) ).HasValue )
                i = i * 31 + Property<IntegerField>( StringTableLoader.GetString( 16448 ) ).GetHashCode();
            if ( Property<DateTimeField>( StringTableLoader.GetString( 16684 ) ).HasValue )
                i = i * 31 + Property<DateTimeField>( StringTableLoader.GetString( 16684 ) ).GetHashCode();
            if ( Property<DateTimeField>( StringTableLoader.GetString( 11612 ) ).HasValue )
                i = i * 31 + Property<DateTimeField>( StringTableLoader.GetString( 11612 ) ).GetHashCode();
            return i;
        }
        /// <summary>
        /// See base.
        /// </summary>
        public override string ToString()
        {
            if ( HasPropertyValue( "CATEGORY" )) return "Category: " + this["CATEGORY"].ToString() + "; ";
            // Falls back to the first property, in the enumeration order of Properties, that has a
            // value.
            if ( HasValue )
                foreach ( string s in Properties.Keys )
                    if( Properties[ s ].HasValue ) return "Property '" + s + "': " + this[ s ].ToString() + ";";
            return "Empty alarm";
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        protected override string ResolvePropertyCode( ref string fcode ) 
        { 
            // The field code is first made relative to this schema's code ID, then split into the
            // scode that is returned; fcode is updated by reference.
            fcode = FieldCode.ParseRelative( fcode, Schema.Code.ID );
            return FieldCode.ParseScode( ref fcode );
        }
    }
}
