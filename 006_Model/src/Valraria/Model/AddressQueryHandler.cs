/*
 * Turns address clauses into query strings and hands every other clause type to the base handler.
 * Do sends an AddressClause to BuildAddressQuery, which first checks that the operator is
 * supported and that the clause carries a value or a list of values to match it. It then builds an
 * OR enumeration, a lower/upper range or a single-object query. The single-object and range
 * builders both reject fields outside a fixed address set and any key value, emit one fragment per
 * filled field, and AND-join two or more fragments. The object-clause overrides add a key clause
 * before delegating, and boolean clauses always fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valraria.Model.Access;
using Valraria.Model.Query;

namespace Valraria.Model
{
    internal class AddressQueryHandler :
        ValrariaDataQueryHandler<IAddressObject>
    {
        public AddressQueryHandler( IAccessContext c, IDateTimeContext d
            ) :
            base( c, d )
        {
        }

        // Public

        public override string Do( Clause o )
        {
            // Only an AddressClause takes the address path; any other clause, including null, goes
            // to base.Do unchanged.
            return (o as AddressClause != null) == true ? this.BuildAddressQuery( (AddressClause)o ) : base.Do( o );
        }

        // Protected

        protected string BuildAddressQuery( AddressClause c )
        {
            // The mapped operator text prefixes every fragment and is also tested below for the
            // range separator, so it decides between range and single output.
            string cl = GetValrariaDataOp( c.OP );

            // Single-value operators need HasValue and list operators need HasValues; any operator
            // not listed here is rejected as QueryInvalidOperator.
            switch (c.OP)
            {
                case QueryOps.EQUALS:
                case QueryOps.NOT_EQUALS:
                case QueryOps.GREATER_THAN:
                case QueryOps.LESS_THAN:
                    if (!c.HasValue)
                    {
                        throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, c );
                    }

                    break;
                case QueryOps.WITHIN:
                case QueryOps.NOT_WITHIN:
                case QueryOps.WITHIN_OR_EQUAL:
                    if (!c.HasValues)
                    {
                        throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, c );
                    }

                    break;
                default:
                    throw new ValrariaDataFieldQueryException( ErrorCode.QueryInvalidOperator, c );
            }

            string ol;

            if (c.OP == QueryOps.WITHIN_OR_EQUAL)
            {
                // Each listed item becomes its own single-object query prefixed with QueryOps.OR,
                // and BuildEnum combines those parts under the mapped operator.
                ol = this.BuildEnum( cl, c.Items, (i) => this.BuildSingleScopeQuery( QueryOps.OR, i, c ) );
            }
            else if (cl.Contains( QueryOps.RANGE_SEPARATOR ))
            {
                // Range output is chosen only when the mapped operator contains RANGE_SEPARATOR,
                // pairing LowerItem and UpperItem field by field.
                ol = this.BuildRangeQuery( cl, c.LowerItem, c.UpperItem, c );
            }
            else
            {
                // Any other operator matches against LowerItem alone.
                ol = this.BuildSingleScopeQuery( cl, c.LowerItem, c );
            }
            return ol;
        }

        /// <summary>
        /// Emits "op + field token + value + CLASS_END" for each filled field, always in the order
        /// NAME, ADDRESS_1, ADDRESS_2, CITY, STATE, POSTAL.
        /// </summary>
        protected string BuildSingleScopeQuery(
            string op, IAddressObject o, AddressClause c
            )
        {
            List<string> cfs = new List<string>();
            // rp holds the scoped property names outside the allowed set. ID passes this check but
            // adds no fragment, so an object scoped only to ID ends in QueryNullValue below.
            IEnumerable<string> rp = o.GetScope().Except(
                new List<string>()
                {
                    QueryableProperties.ID,
                    QueryableProperties.NAME,
                    QueryableProperties.ADDRESS_1,
                    QueryableProperties.ADDRESS_2,
                    QueryableProperties.CITY,
                    QueryableProperties.STATE,
                    QueryableProperties.POSTAL
                }
                );

            // The error lists every offending name, joined with LIST_DELIMITER.
            if (rp.Count() != 0)
            {
                throw new ValrariaDataFieldQueryException(
                    ErrorCode.QueryFieldNotQueryable,
                    c,
                    string.Join( QueryOps.LIST_DELIMITER, rp )
                    );
            }

            // A key cannot be matched as an address field; keys reach the query only through
            // ObjectClauseHandler.
            if (ModelHelpers.HasValue( o.Key ))
            {
                throw new ValrariaDataFieldQueryException(
                    ErrorCode.QueryFieldNotQueryable,
                    c,
                    QueryableValues.KEY
                    );
            }

            if (o.HasPropertyValue( QueryableProperties.NAME ))
            {
                cfs.Add( op + QueryableValues.NAME + o.Property<StringValue>( QueryableProperties.NAME ).Value
                    + QueryableValues.CLASS_END );
            }

            if (o.HasPropertyValue( QueryableProperties.ADDRESS_1 ))
            {
                cfs.Add( op + QueryableValues.ADDRESS_1 + o.Property<StringValue>( QueryableProperties.ADDRESS_1 ).Value
                    + QueryableValues.CLASS_END );
            }

            if (o.HasPropertyValue( QueryableProperties.ADDRESS_2 ))
            {
                cfs.Add( op + QueryableValues.ADDRESS_2 + o.Property<StringValue>( QueryableProperties.ADDRESS_2 ).Value
                    + QueryableValues.CLASS_END );
            }

            if (o.HasPropertyValue( QueryableProperties.CITY ))
            {
                cfs.Add( op + QueryableValues.CITY + o.Property<StringValue>( QueryableProperties.CITY ).Value
                    + QueryableValues.CLASS_END );
            }

            if (o.HasPropertyValue( QueryableProperties.STATE ))
            {
                cfs.Add( op + QueryableValues.STATE + o.Property<StringValue>( QueryableProperties.STATE ).Value
                    + QueryableValues.CLASS_END );
            }

            if (o.HasPropertyValue( QueryableProperties.POSTAL ))
            {
                cfs.Add( op + QueryableValues.POSTAL + o.Property<StringValue>( QueryableProperties.POSTAL ).Value
                    + QueryableValues.CLASS_END );
            }

            // No fragments means nothing to match. One fragment is returned bare. With NAME and
            // CITY both set, the two fragments are joined with the mapped AND operator.
            if (cfs.Count == 0)
            {
                throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, c );
            }
            else if (cfs.Count == 1)
            {
                return cfs[0];
            }
            else
            {
                return this.Concat( GetValrariaDataOp( QueryOps.AND ), cfs );
            }
        }

        /// <summary>
        /// Builds one "op + field + lower + RANGE_SEPARATOR + upper + CLASS_END" fragment per field
        /// that both bounds fill.
        /// </summary>
        protected string BuildRangeQuery(
            string op, IAddressObject l, IAddressObject u, AddressClause c
            )
        {
            List<string> cfs = new List<string>();
            // Scopes are compared in both directions, so the bounds must name exactly the same
            // properties. A mismatch either way is reported as QueryNullValue.
            int rp = l.GetScope().Except( u.GetScope() ).Count();
            
            if (rp != 0)
            {
                throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, c );
            }

            rp = u.GetScope().Except( l.GetScope() ).Count();

            if (rp != 0)
            {
                throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, c );
            }

            // Checking only the lower bound is enough because the two scopes were just shown to be
            // equal.
            IEnumerable<string> iap = l.GetScope().Except(
                new List<string>()
                {
                    QueryableProperties.ID,
                    QueryableProperties.NAME,
                    QueryableProperties.ADDRESS_1,
                    QueryableProperties.ADDRESS_2,
                    QueryableProperties.CITY,
                    QueryableProperties.STATE,
                    QueryableProperties.POSTAL
                }
                );

            if (iap.Count() != 0)
            {
                throw new ValrariaDataFieldQueryException(
                    ErrorCode.QueryFieldNotQueryable,
                    c,
                    string.Join( QueryOps.LIST_DELIMITER, iap )
                    );
            }

            // A key on either bound rejects the whole range.
            if (l.Key.HasValue || u.Key.HasValue)
            {
                throw new ValrariaDataFieldQueryException(
                    ErrorCode.QueryFieldNotQueryable,
                    c,
                    QueryableValues.KEY
                    );
            }

            // A field filled on only one bound is skipped. For example, lower CITY "A" and upper
            // CITY "M" give op + CITY token + "A" + separator + "M" + CLASS_END.
            if (l.HasPropertyValue( QueryableProperties.NAME ) && u.HasPropertyValue( QueryableProperties.NAME ))
            {
                cfs.Add( op + QueryableValues.NAME + l.Property<StringValue>( QueryableProperties.NAME ).Value
                    + QueryableValues.RANGE_SEPARATOR + u.Property<StringValue>( QueryableProperties.NAME ).Value
                    + QueryableValues.CLASS_END );
            }

            if (l.HasPropertyValue( QueryableProperties.ADDRESS_1 ) && u.HasPropertyValue( QueryableProperties.ADDRESS_1 ))
            {
                cfs.Add( op + QueryableValues.ADDRESS_1 + l.Property<StringValue>( QueryableProperties.ADDRESS_1 ).Value
                    + QueryableValues.RANGE_SEPARATOR + u.Property<StringValue>( QueryableProperties.ADDRESS_1 ).Value
                    + QueryableValues.CLASS_END );
            }

            if (l.HasPropertyValue( QueryableProperties.ADDRESS_2 ) && u.HasPropertyValue( QueryableProperties.ADDRESS_2 ))
            {
                cfs.Add( op + QueryableValues.ADDRESS_2 + l.Property<StringValue>( QueryableProperties.ADDRESS_2 ).Value
                    + QueryableValues.RANGE_SEPARATOR + u.Property<StringValue>( QueryableProperties.ADDRESS_2 ).Value
                    + QueryableValues.CLASS_END );
            }

            if (l.HasPropertyValue( QueryableProperties.CITY ) && u.HasPropertyValue( QueryableProperties.CITY ))
            {
                cfs.Add( op + QueryableValues.CITY + l.Property<StringValue>( QueryableProperties.CITY ).Value
                    + QueryableValues.RANGE_SEPARATOR + u.Property<StringValue>( QueryableProperties.CITY ).Value
                    + QueryableValues.CLASS_END );
            }

            if (l.HasPropertyValue( QueryableProperties.STATE ) && u.HasPropertyValue( QueryableProperties.STATE ))
            {
                cfs.Add( op + QueryableValues.STATE + l.Property<StringValue>( QueryableProperties.STATE ).Value
                    + QueryableValues.RANGE_SEPARATOR + u.Property<StringValue>( QueryableProperties.STATE ).Value
                    + QueryableValues.CLASS_END );
            }

            if (l.HasPropertyValue( QueryableProperties.POSTAL ) && u.HasPropertyValue( QueryableProperties.POSTAL ))
            {
                cfs.Add( op + QueryableValues.POSTAL + l.Property<StringValue>( QueryableProperties.POSTAL ).Value
                    + QueryableValues.RANGE_SEPARATOR + u.Property<StringValue>( QueryableProperties.POSTAL ).Value
                    + QueryableValues.CLASS_END );
            }

            // The same counting rule as the single-object case applies: none throws, one is
            // returned bare, and several are AND-joined.
            if (cfs.Count == 0)
            {
                throw new ValrariaDataFieldQueryException( ErrorCode.QueryNullValue, c );
            }
            else if (cfs.Count == 1)
            {
                return cfs[0];
            }
            else
            {
                return this.Concat( GetValrariaDataOp( QueryOps.AND ), cfs );
            }
        }

        /// <summary>
        /// If the object carries a KEY property, a key clause is added ahead of the base handler's
        /// output. Its KeySchema is read from the object's schema, so the object is expected to be
        /// an AddressObject.
        /// </summary>
        protected override void ObjectClauseHandler(
            string op, IObject o, ref List<string> ops
            )
        {
            if (o.Contains( GlobalProperties.KEY ))
            {
                ops.Add( this.Build(
                    new MxEntityKeyClause(
                        op,
                        (o as AddressObject).Schema[GlobalProperties.KEY] as KeySchema,
                        o.Property<AddressKey>( GlobalProperties.KEY )
                        )
                    )
                    );
            }

            base.ObjectClauseHandler( op, o, ref ops );
        }

        protected override void ObjectClauseHandler(
            string op, List<IObject> items, ref List<string> ops
            )
        {
            // Only the first item is checked for KEY, and its schema is used for the whole list.
            // Every item is then converted through its own KEY property, so the list must be
            // non-empty and each item is expected to hold a key.
            if (items[0].Contains( GlobalProperties.KEY ))
            {
                ops.Add( this.Build(
                    new MxEntityKeyClause(
                        op, (items[0] as AddressObject).Schema[GlobalProperties.KEY] as KeySchema,
                        items.ConvertAll( ( c ) => c.Property<AddressKey>( GlobalProperties.KEY ) )
                        )
                    )
                    );
            }

            base.ObjectClauseHandler( op, items, ref ops );
        }

        protected override string Build( BooleanClause o )
        {
            // Address queries accept no boolean clauses, so any BooleanClause reaching this
            // handler fails as QueryInvalidOperator.
            throw new ValrariaDataFieldQueryException( ErrorCode.QueryInvalidOperator, o );
        }

        protected override string Build( StringClause o )
        {
            // String clauses are built exactly as the base handler builds them.
            return base.Build( o );
        }
    }
}
