/*
 * Key schema for user-id keys, plus the UidSchema variant, which always builds UidKey through a
 * creator. Display turns a uid into text through the access context. Object creation uses the base
 * key creation whenever a creator was supplied, and otherwise builds a plain UidKey.
 */
using System;

namespace Valraria.Model
{
    public class UidKeySchema : KeySchema
    {
        #region Properties

        public const string MxType = "UidKey";

        #endregion //properties

        public UidKeySchema( IAccessContext ctx, FieldCode code )
            : base( UidKeySchema.MxType, ctx, code )
        { }

        public UidKeySchema( IAccessContext ctx, FieldCode code, Func<KeySchema, MxKey> keyCreator )
            : base( UidKeySchema.MxType, ctx, code, keyCreator )
        { }

        /// <summary>
        /// Lets subclasses register under their own type name instead of UidKey.
        /// </summary>
        public UidKeySchema( string mxtype, IAccessContext ctx, FieldCode code, Func<KeySchema, MxKey> keyCreator )
            : base( mxtype, ctx, code, keyCreator )
        { }

        #region Methods

        public virtual string GetDisplayValue( UidKey o )
        {
            string uid;

            if( ModelHelpers.HasValue( o ) )
            {
                // One specific uid from the string table is shown as a fixed string-table text.
                // Other uids go through the context when there is one and are shown raw when there
                // is not. A key with no value shows as an empty string.
                if( o.Uid == StringTableLoader.GetString( 61837 ) )
                    uid = StringTableLoader.GetString( 61839 );
                else if( AContext != null )
                    uid = AContext.Uid2DisplayValue( o.Uid );
                else
                    uid = o.Uid;
            }
            else
                uid = string.Empty;

            return uid;
        }

        public override T CreateObject<T>()
        {
            // Either creator makes the base class build the key; only when neither is set does
            // this method create a UidKey directly.
            if( this.KeyCreator != null || KeyCreator2 != null )
                return base.CreateObject<T>();
            else
                return new UidKey( this ) as T;
        }

        public override bool Equals( object obj )
        {
            if( this == obj )
                return true;

            // Reference identity is a quick exit; otherwise equality and the hash both come from
            // the base, which keeps them consistent.
            return base.Equals( obj );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Validate( IValue v, ref string msg )
        {
            if( !( typeof( UidKey ).IsAssignableFrom( v.GetType() ) ) )
                return false;

            return true;
        }

        #endregion //methods
    }

    public sealed class UidSchema : UidKeySchema
    {
        /// <summary>The user-id field that restricts a sales-team read to the caller's teams (the team's
        /// member field "5025" of SalesTeamSchema).</summary>
        public static class UserIdField { public const string Name = "5025"; }

        public UidSchema( IAccessContext ctx, FieldCode code )
            : base( ctx, code, s => new UidKey( s ) )
            { }
    }
}
