/*
 * Turns query clauses into filter values on the email profile table passed to the constructor.
 * Apply sends EmailProfileClause to ApplyEmailProfileClause and every other clause to the base
 * handler. ApplyEmailProfileClause splits the clause's composite value into one field clause per
 * member and applies them again, joined with "and" when there is more than one. The overrides
 * write equality values, key values and ranges into the table. They also wrap logical groups in
 * table sub-filters.
 */
using System;
using BridaTix;
using Valraria.Model;
using Valraria.Model.Query;

internal class EmailProfileQuery :
	FieldClauseHandlerBase
{
	/// <summary>
	/// Receives every filter value set through this instance.
	/// </summary>
	protected IEmailProfileTbl EmailProfileTable;

	public EmailProfileQuery(IAccessContext c,
		IDateTimeContext d,
		IEmailProfileTbl e) : base(c, d)
	{
		this.EmailProfileTable = e;
	}

    public override void Apply(Clause clause)
    {
        // This is an exact type test, so a subclass of EmailProfileClause goes to base.Apply
        // instead.
        if (clause.GetType() == typeof(EmailProfileClause))
        {
            ApplyEmailProfileClause((EmailProfileClause)clause);
            return;
        }
        base.Apply(clause);
	}

    protected void ApplyEmailProfileClause(EmailProfileClause c)
	{
		if (!c.HasValue)
		{
			throw new MaAccessFieldQueryException(ErrorCode.QueryNullValue, c);
		}

		var flter = new System.Collections.Generic.List<FieldClause>();
		// HasValues selects the range form, with a lower and an upper value per field, over the
		// single-value form.
		if (c.HasValues)
		{
			FilterBetween();
		}
		else
		{
			FilterValue();
		}

		// When no scope member is one of the four handled kinds, the list stays empty and the
		// clause is rejected as null.
		if (flter.Count == 0)
		{
			throw new MaAccessFieldQueryException(ErrorCode.QueryNullValue, c);
		}

		if (flter.Count == 1)
		{
			// One filter is applied directly. Several are wrapped in an "and" logical clause, so
			// every member condition must hold.
			Apply(flter[0]);
		}
		else
		{
			Apply(new LogicalClause("and", flter));
		}

        void FilterValue()
        {
            foreach (var k in c.LowerItem.GetScope())
            {
                IValue val = c.LowerItem[k];
                // Members of other types are skipped. A value that matches several cases takes the
                // first one.
                switch (val)
                {
                    case EmailProfileKey ek:
                        flter.Add(new MxEntityKeyClause(
                            c.OP,
                            new MxEntityKeySchema(
                                accessContext,
                                new FieldCode(StringTableLoader.GetString(48893)),
                                null),
                            ek));
                        break;

                    case IStringValue sv:
                        flter.Add(new StringClause(
                            c.OP,
                            sv.Schema,
                            sv));
                        break;

                    case DateTimeField dt:
                        flter.Add(new DateTimeClause(
                            c.OP,
                            dt.Schema,
                            dt));
                        break;

                    case UidKey ui:
                        flter.Add(new UidKeyClause(
                            c.OP,
                            ui.Schema,
                            ui));
                        break;
                }
                
            }
        }

		void FilterBetween()
        {
            foreach (var k in c.LowerItem.GetScope())
            {
                IValue val = c.LowerItem[k];
                // The upper value is read by the same field name. The casts below throw if its
                // type differs from the lower value's type.
                IValue upper = c.UpperItem[k];
                switch (val)
                {
                    case EmailProfileKey ek:
                        flter.Add(new MxEntityKeyClause(
                            c.OP,
                            new MxEntityKeySchema(
                                accessContext,
                                new FieldCode(StringTableLoader.GetString(48893)),
                                null),
                            ek,
                            (EmailProfileKey)upper));
                        break;

                    case IStringValue sv:
                        flter.Add(new StringClause(
                            c.OP,
                            sv.Schema,
                            sv,
                            (IStringValue)upper));
                        break;

                    case DateTimeField dt:
                        flter.Add(new DateTimeClause(
                            c.OP,
                            dt.Schema,
                            dt,
                            (DateTimeField)upper));
                        break;

                    case UidKey ui:
                        flter.Add(new UidKeyClause(
                            c.OP,
                            ui.Schema,
                            ui,
                            (UidKey)upper));
                        break;
                }
            }
        }
    }

    protected override void HandleClause(MxEntityKeyClause c)
	{
		// Sets address and type from the key's Id and Number only when both the clause and its
		// lower key have values; otherwise it does nothing.
		if (c.HasValue && c.LowerItem.HasValue)
		{
			EmailProfileTable.Email_Address = c.LowerItem.Id;
			EmailProfileTable.Email_Type = c.LowerItem.Number;
		}
	}

	protected override string ResolveFieldNameOrReference(string extFieldName)
	{
		// Maps three external field names to table field names, and returns null for all others.
		if (extFieldName == StringTableLoader.GetString(57074))
		{
			return StringTableLoader.GetString(48783);
		}
		if (extFieldName == StringTableLoader.GetString(56967))
		{
			return StringTableLoader.GetString(48797);
		}
		if (extFieldName == StringTableLoader.GetString(17609))
		{
			return StringTableLoader.GetString(33634);
		}
		return null;
	}

	protected override bool AddEqualsCondition(string extFieldName,
		object value)
    {
        // The value is cast to string, and a non-numeric type throws. Unmapped names return false,
        // which reports the condition as not applied.
        bool apply = true;
        if (extFieldName == StringTableLoader.GetString(48783))
        {
            EmailProfileTable.Email_Address = (string)value;
        }
        else if (extFieldName == StringTableLoader.GetString(48797))
        {
            if (int.TryParse((string)value, out int emT))
            {
                EmailProfileTable.Email_Type = emT;
            }
            else
            {
                throw new MxInvalidCastException(
                    (string)value,
                    StringTableLoader.GetString(48800),
                    null);
            }
        }
        else if (extFieldName == StringTableLoader.GetString(33634))
        {
            EmailProfileTable.Last_Modify_Date = (string)value;
        }
        else
        {
            apply = false;
        }
		
        return apply;
    }

	/// <summary>
	/// To add clause to the filter
	/// </summary>
	protected override bool NewFieldQueryInRange(
		string fName,
		object valueLow,
        object valueHigh)
	{
        // The range is handled entirely by the table's SetRange, whose result is returned as is.
        return EmailProfileTable.SetRange(fName, valueLow, valueHigh);
    }

	protected override void HandleClause(LogicalClause c)
	{
        // The first flag is true when OP ends with "Not", and the second when it starts with "Or".
        // For example, "OrNot" gives true and true, and "and" gives false and false. SubFilterEnd
        // closes the group after the children are applied.
        EmailProfileTable.SubFilterStart(
            c.OP.EndsWith("Not"),
            c.OP.StartsWith("Or"));
        foreach (var cl in c.Clauses)
        {
            Apply(cl);
        }
        EmailProfileTable.SubFilterEnd();
	}
}
