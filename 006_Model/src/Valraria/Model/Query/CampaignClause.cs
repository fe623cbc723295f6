/*
 * Three query-condition classes of one shape, for campaign, phone-log and SAML2 configuration
 * fields. Each keeps its typed schema in Schema, hands the operator, the schema's Code and zero,
 * one, two or many values to the generic ValueClause base, and returns Schema from GetSchema.
 * Their ToString prints only the operator and field code.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class CampaignClause : ValueClause<ICampaignObject>
    {
        public CampaignSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Operator-only form with no values; sch must be non-null, since sch.Code is read while
        /// the base call's arguments are evaluated.
        /// </summary>
        public CampaignClause(string op, CampaignSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public CampaignClause(string op, CampaignSchema sch, ICampaignObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        /// <summary>
        /// lb and ub are passed to the base as the lower and upper bound.
        /// </summary>
        public CampaignClause(string op, CampaignSchema sch, ICampaignObject lb, ICampaignObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public CampaignClause(string op, CampaignSchema sch, IEnumerable<ICampaignObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        public override string ToString()
        {
            return string.Format("{0} on campaign.{1}", this.OP, this.Schema.Code.ToString());
        }
    }

    public class PhoneLogClause : ValueClause<IPhoneLogObject>
    {
        /// <summary>
        /// Returned by GetSchema; the setter is protected, so only this class or a subclass can
        /// replace it.
        /// </summary>
        public PhoneLogSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public PhoneLogClause(string op, PhoneLogSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public PhoneLogClause(string op, PhoneLogSchema sch, IPhoneLogObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public PhoneLogClause(string op, PhoneLogSchema sch, IPhoneLogObject lb, IPhoneLogObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public PhoneLogClause(string op, PhoneLogSchema sch, IEnumerable<IPhoneLogObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        public override string ToString()
        {
            // The prefix is "phonelog." in lower case; OP "<>" prints "<> on phonelog." followed
            // by the code's text.
            return string.Format("{0} on phonelog.{1}", this.OP, this.Schema.Code.ToString());
        }
    }

    public class SAML2ConfigClause : ValueClause<ISAML2Config>
    {
        public SAML2ConfigSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public SAML2ConfigClause(string op, SAML2ConfigSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public SAML2ConfigClause(string op, SAML2ConfigSchema sch, ISAML2Config obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public SAML2ConfigClause(string op, SAML2ConfigSchema sch, ISAML2Config lb, ISAML2Config ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public SAML2ConfigClause(string op, SAML2ConfigSchema sch, IEnumerable<ISAML2Config> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        public override string ToString()
        {
            // Uses the "samlconfig." prefix, which differs from the class name.
            return string.Format("{0} on samlconfig.{1}", this.OP, this.Schema.Code.ToString());
        }
    }
}
