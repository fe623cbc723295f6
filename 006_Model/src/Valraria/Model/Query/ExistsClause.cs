/*
 * Describes a filter that links a field of the queried record, given by Schema, to the field
 * SchemaR on objects of the type named by ObjectType, optionally narrowed by a nested Query
 * clause. It holds no value items, so XML serialization is refused both ways, and ToString only
 * summarizes the link and the nested query.
 */
using System;
using Valraria.Model.Metadata;
using Valraria.Data.Schema.Extensions;
using Valraria.Authentication;

namespace Valraria.Model.Query
{
	/// <summary>
	/// Represent a filter on any field (numeric, string, date ...).
	/// Compare value of this field (Schema/Code) and range or unique value.
	/// Possible operations: Equal, Between,...
	/// </summary>
	public class ExistsClause : FieldClause
	{
		public string ObjectType;
		public MxFieldSchema Schema;
		public MxFieldSchema SchemaR;
        public Clause Query;
        public bool OrRelated;

        /// <summary>
        /// Code passed to the base comes from fsch, so Code and Schema name the same field once
        /// constructed; Query may be null, which ToString shows as Empty.
        /// </summary>
        public ExistsClause(string op, MxFieldSchema fsch, string etype, MxFieldSchema fschr, Clause query = null)
			: base(op, fsch.Code)	
		{
			Schema = fsch;
			ObjectType = etype;
			SchemaR = fschr;
            this.Query = query;
            OrRelated = false;
        }// ExistsClause

        public override string ToXml()
        {
            throw new NotSupportedException();
        }

        public override void ParseXml(string xml)
        {
            throw new NotSupportedException();
        }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public override string ToString()
        {
            string q;
            if (this.Query != null)
            {
                q = this.Query.ToString();
                // A nested query rendered as 20 characters is cut to its first 17 plus "...",
                // again 20 characters; one of 17 or fewer is shown whole.
                if (q.Length > 17)
                {
                    q = q.Substring(0, 17) + "...";
                }
                return $"{Code.ID}{OP}({ObjectType}.{SchemaR.Code.ID} with {q})";
            }
            else
            {
                return $"{Code.ID}{OP}({ObjectType}.{SchemaR.Code.ID} with Empty)"; 
            }
        }
    }// ExistsClause
}
