using System;
using System.Collections.Generic;
using Valraria.Model.Security;

namespace Valraria.Model
{
    /// <summary>
    /// Represents a Valraria AbEntry.
    /// </summary>
    public class AbEntryObject : MxObject, IAbEntryObject, ISecDescriptor2LvlEx
    {
        // Internal data.
        private AbEntrySchema AbESch;


        /// <summary>
        /// The object's schema.
        /// </summary>
        public AbEntrySchema Schema { get { return AbESch; } protected set { AbESch = value; } }

        /// <summary>
        /// The AbEntry key.
        /// </summary>
        public AbEntryKey Key { get { return Property<AbEntryKey>( keyref ); } }

        /// <summary>
        /// The record type (the short labelled string that applies to every record kind), the
        /// parent company key and the address, as the schema registers them.
        /// </summary>
        public StringValue RecType { get { return Property<StringValue>( StringTableLoader.GetString( 16571 ) ); } }
        public AbEntryKey Company { get { return Property<AbEntryKey>( StringTableLoader.GetString( 16529 ) ); } }
        public IAddressObject Address { get { return Property<IAddressObject>( StringTableLoader.GetString( 11525 ) ); } }

        /// <summary>
        /// See base.
        /// </summary>
        public override string DisplayValue { get { return Schema.GetDisplayValue( this ); } }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sch"></param>
        public AbEntryObject( AbEntrySchema sch ) { Schema = sch; }
        /// <summary>
        /// See base.
        /// </summary>
        /// <returns></returns>
        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// Use this only to bind a new key value.
        /// </summary>
        /// <param name="key"></param>
        public void ResetKey( AbEntryKey key )
        {
            // The key is copied into the existing key property rather than replacing it, so
            // references to that property stay valid; null clears it.
            if( key != null ) key.CopyTo( Property<AbEntryKey>( keyref )); else Property<AbEntryKey>( keyref ).Clear();
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        protected override string ResolvePropertyCode( ref string fcode ) 
        { 
            // The code is first made relative to this schema's ID and then reduced to its short
            // code, which is the form the property dictionary is keyed by.
            fcode = FieldCode.ParseRelative( fcode, Schema.Code.ID );
            return FieldCode.ParseScode( ref fcode );
        }
        /// <summary>
        /// Marks this object as access denied, keeping only the security properties.
        /// </summary>
        /// <param name="msg"></param>
        public void MarkAccessDenied( string msg ) 
        {
            // Codes are collected first and removed afterwards, because deleting from Properties
            // while enumerating it would break the enumeration.
            List<FieldCode> mark = new List<FieldCode>();
            foreach ( KeyValuePair< string, IValue > v in Properties )
                switch( v.Key.ToLower() )
                {
                    // Inherit is kept unchanged, and FullAccess is kept but overwritten with the
                    // message; every other property is removed.
                    case "inherit": break;
                    // This assumes the fullaccess property holds a StringValue; any other type
                    // makes the cast null and the assignment throws.
                    case "fullaccess": (v.Value as StringValue ).Value = msg; break;
                    default: mark.Add( Schema[v.Key].Code ); break;
                }
            foreach ( FieldCode fc in mark ) DelProperty( fc );
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals( MxObject o ) 
        {
            // Only AbEntryObject or a subclass can be equal; anything else is rejected before the
            // base property comparison runs.
            if( o == null ) return false;
            if( !typeof( AbEntryObject ).IsAssignableFrom( o.GetType() )) return false;
            return base.Equals( o );
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="scode"></param>
        /// <param name="fsch"></param>
        /// <returns></returns>
        protected override IValue CreateProperty( string scode, ref MxFieldSchema fsch )
        {
            // When no schema is passed in, it is looked up by short code, and the resolved schema
            // is returned to the caller through the ref.
            if ( fsch == null ) fsch = Schema[scode];
            // An unknown short code yields no property rather than throwing.
            if( fsch == null ) return null;
            return fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// See base.
        /// </summary>
        public override string ToString() 
        {
            // Order of preference is NAME, then NAMES, then the first property that has a value;
            // an entry with no values reads "Empty AbEntry".
            if ( HasPropertyValue( "NAME" )) return "Name: " + this["NAME"].ToString() + "; "; 
            if ( HasPropertyValue( "NAMES" )) return "Names: " + this["NAMES"].ToString() + "; "; 
            if ( HasValue ) 
                foreach ( string s in Properties.Keys ) 
                    if( Properties[ s ].HasValue ) return "Property '" + s + "': " + this[ s ].ToString() + ";";
            return "Empty AbEntry";
        }
        #region ISecDataDescriptor2Lvl implementation.

        /// <summary>
        /// See base.
        /// </summary>
        public IEnumerable<string> FullAccess { get { return GetFullAccess(); } }
        /// <summary>
        /// See base.
        /// </summary>
        public IEnumerable<string> ReadAccess { get { return GetReadAccess(); } }
        /// <summary>
        /// This method may be overriden by subclass that want to create the FullAccess dynamically.
        /// See base.
        /// </summary>
        protected virtual IEnumerable<string> GetFullAccess() { return null; }
        /// <summary>
        /// This method may be overriden by subclass that want to create the ReadAccess dynamically.
        /// See base.
        /// </summary>
        protected virtual IEnumerable<string> GetReadAccess() { return null; }
        #endregion
    }
}
