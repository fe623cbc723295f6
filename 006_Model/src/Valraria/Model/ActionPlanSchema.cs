using System;
using Valraria.Data;

namespace Valraria.Model
{
    /// <summary>
    /// Defines action plan object properties.
    /// </summary>
    public class ActionPlanSchema : MxObjectSchema
    {
        /// <summary>
        /// See base.
        /// </summary>
        public override string ValrariaType { get { return "ActionPlan"; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="code"></param>
        public ActionPlanSchema( IAccessContext ctx, FieldCode code ) : base( ctx, code ) { Version = new VersionInfo( 0, 1 ); Internal = true; }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="code"></param>
        /// <param name="address"></param>
        public ActionPlanSchema( IAccessContext ctx, FieldCode code, Valraria.Data.ActionPlan address ) : base( ctx, code ) {}
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="includeLabels"></param>
        protected override void AddProperty( string propertyName, bool includeLabels )
        {
            // The key schema's label comes from the string table and builds ActionPlanKey
            // instances for its values.
            Add( new FieldCode( Code, keyref ), c => new KeySchema( StringTableLoader.GetString( 49925 ), AContext, c, k => new ActionPlanKey( k )), propertyName );
            // The name can be neither assigned nor queried: an empty Queryable array allows no
            // query operators.
            Add( new FieldCode( Code, nameref ), c => { var fsch = new StringSchema( AContext, c ); fsch.Assignable = false; fsch.Queryable = new string[]{}; return fsch; }, propertyName );
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="v"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override bool Validate( IValue v, ref string msg ) 
        {
            // A null value or any value that is not an action plan fails without setting msg;
            // otherwise the per-property validation decides.
            if( v == null ) return false;
            if( !typeof( ActionPlanObject ).IsAssignableFrom( v.GetType() )) return false;
            return DoValidate( v as MxMultiValue, ref msg );
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override T CreateObject<T>()
        {
            if( typeof( T ).IsAssignableFrom( typeof( ActionPlanObject )) ) return new ActionPlanObject( this ) as T;
            return null;
        }
    }
}
