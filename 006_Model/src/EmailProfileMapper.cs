/*
 * Copies values between an email profile table record and a model object field by field. The field
 * name, matched against string-table entries, selects the conversion for each field.
 * CopyTableToObject fills the object for every field in scope. CopyObjectToTable writes back only
 * type, method, address, enroll date and expiry date. ValidateDates works on the table's date
 * strings, so it only reflects object values once they have been copied in. BuildEmailKey keeps
 * the object key consistent with its address and type properties.
 */
using System;
using System.Linq;
using BridaTix;
using Valraria.Model;

internal class EmailProfileMapper : ValueSetterBase
{
	public EmailProfileMapper(AccessContext c) : base(c)
	{
	}

	protected void CopyTableToObject(IEmailProfileTbl e, IScope s, IEmailProfileObject o)
	{
		foreach (string fn in s.GetScope())
		{
			// The key field is assigned from address and type. The continue then skips the other
			// branches and the code check below.
			if (fn == StringTableLoader.GetString(16533))
			{
				o.Key.Assign(e.Email_Address, e.Email_Type);
				continue;
			}

			// The schema is looked up before the branches because the code check at the end of the
			// loop needs it.
			MxFieldSchema m = o.Schema[fn];
			if (fn == StringTableLoader.GetString(56967))
			{
				// The numeric email type is held as a string in the object; CopyObjectToTable
				// parses it back.
				o.Property<IStringValue>(fn).Value = e.Email_Type.ToString();
			}
			else if (fn == StringTableLoader.GetString(28536))
			{
				o.Property<RefIntegerField>(fn).Value = e.Method;
			}
			else if (fn == StringTableLoader.GetString(17713))
			{
				SetDateTimeValue(e.Create_Date, o.Property<DateTimeField>(fn), ((DateTimeSchema)o.Schema[fn]).DateTimeContext);
			}
			else if (fn == StringTableLoader.GetString(17705))
			{
				AssignUid(e.Creator_Id, o.Property<UidKey>(fn));
			}
			else if (fn == StringTableLoader.GetString(57074))
			{
				AssignString(e.Email_Address, o.Property<Valraria.Model.StringValue>(fn));
			}
			else if (fn == StringTableLoader.GetString(56969))
			{
				SetDateTimeValue(e.Enroll_Date, o.Property<DateTimeField>(fn), ((DateTimeSchema)o.Schema[fn]).DateTimeContext);
			}
			else if (fn == StringTableLoader.GetString(56988))
			{
				SetDateTimeValue(e.Expiry_Date, o.Property<DateTimeField>(fn), ((DateTimeSchema)o.Schema[fn]).DateTimeContext);
			}
			else if (fn == StringTableLoader.GetString(17609))
			{
				SetDateTimeValue(e.Last_Modify_Date, o.Property<DateTimeField>(fn), ((DateTimeSchema)o.Schema[fn]).DateTimeContext);
			}
			else if (fn == StringTableLoader.GetString(17606))
			{
				AssignUid(e.Modified_By_Id, o.Property<UidKey>(fn));
			}
			// This check runs independently of the branches above. Any field whose schema code
			// matches this entry also receives the email address, which overwrites what a branch
			// set.
			if (m.Code.Any(StringTableLoader.GetString(16875)))
			{
				SetEmailAddressValue(e, o.Property<Valraria.Model.StringValue>(fn));
			}
		}
	}

	/// <summary>
	/// Null and empty addresses both become string.Empty, so the object never receives null.
	/// </summary>
	protected void SetEmailAddressValue(IEmailProfileTbl e, IStringValue v)
	{
		string eval = e.Email_Address;
		if (string.IsNullOrEmpty(eval))
		{
			v.Value = string.Empty;
		}
		else
		{
			v.Value = eval;
		}
	}

	protected void CopyObjectToTable(IEmailProfileObject o, IScope newScope, IEmailProfileTbl e)
	{
		#region update entity with current values in the object
		foreach (string fn in newScope.GetScope())
		{
			// The key is not written to the table here.
			if (fn == StringTableLoader.GetString(16533))
				continue;

			MxFieldSchema m = o.Schema[fn];
			if (fn == StringTableLoader.GetString(56967))
			{
				int v;
				// A non-numeric type throws MxInvalidCastException. For example, "3" is stored as
				// 3.
				if (int.TryParse(o.Property<IStringValue>(fn).Value, out v))
				{
					e.Email_Type = v;
				}
				else
				{
					throw new MxInvalidCastException(o.Property<IStringValue>(fn).Value, StringTableLoader.GetString(48800), null);
				}
			}
			else if (fn == StringTableLoader.GetString(28536))
			{
				e.Method = o.Property<RefIntegerField>(fn).Value;
			}
			else if (fn == StringTableLoader.GetString(57074))
			{
				e.Email_Address = o.Property<Valraria.Model.StringValue>(fn).Value;
			}
			else if (fn == StringTableLoader.GetString(56969))
			{
				// A value with both date and time uses the full format, and a date alone uses the
				// date-only format. A value with neither throws NotSupportedException, and no
				// value at all gives an empty string.
				if (o.Property<DateTimeField>(fn).HasValue)
				{
					if (o.Property<DateTimeField>(fn).HasDate &&
						o.Property<DateTimeField>(fn).HasTime)
					{
						e.Enroll_Date = o.Property<DateTimeField>(fn).Value.ToString(StringTableLoader.GetString(57612));
					}
					else if (o.Property<DateTimeField>(fn).HasDate)
					{
						e.Enroll_Date = o.Property<DateTimeField>(fn).Value.ToString(StringTableLoader.GetString(48814));
					}
					else
					{
						throw new NotSupportedException();
					}
				}
				else
				{
					e.Enroll_Date = string.Empty;
				}
			}
			else if (fn == StringTableLoader.GetString(56988))
			{
				if (o.Property<DateTimeField>(fn).HasValue)
				{
					if (o.Property<DateTimeField>(fn).HasDate &&
						o.Property<DateTimeField>(fn).HasTime)
					{
						e.Expiry_Date = o.Property<DateTimeField>(fn).Value.ToString(StringTableLoader.GetString(57612));
					}
					else if (o.Property<DateTimeField>(fn).HasDate)
					{
						e.Expiry_Date = o.Property<DateTimeField>(fn).Value.ToString(StringTableLoader.GetString(48814));
					}
					else
					{
						throw new NotSupportedException();
					}
				}
				else
				{
					e.Expiry_Date = string.Empty;
				}
			}
		}
		#endregion update entity with current values in the object
	}

	/// <summary>
	/// When both dates exist, both are parsed with the enroll field's DateTimeContext, and the
	/// check fails only if enroll is later than expiry, so equal dates pass. An expiry without an
	/// enroll date fails. Enroll alone, or neither date, passes. errMessage is set only on failure.
	/// </summary>
	protected bool ValidateDates(IEmailProfileObject o, IEmailProfileTbl e, ref string errMessage)
	{
		bool rslt = true;

		///check date validity
		if (!string.IsNullOrEmpty(e.Enroll_Date) && !string.IsNullOrEmpty(e.Expiry_Date))
		{
			DateTimeField dtE = new DateTimeField(new DateTimeSchema(((DateTimeSchema)o.Schema[StringTableLoader.GetString(56969)]).DateTimeContext, accessContext, new FieldCode(StringTableLoader.GetString(48826))));
			DateTimeField dtX = new DateTimeField(new DateTimeSchema(((DateTimeSchema)o.Schema[StringTableLoader.GetString(56969)]).DateTimeContext, accessContext, new FieldCode(StringTableLoader.GetString(48723))));
			SetDateTimeValue(e.Enroll_Date, dtE, dtE.Schema.DateTimeContext);
			SetDateTimeValue(e.Expiry_Date, dtX, dtX.Schema.DateTimeContext);
			if (dtE.Value > dtX.Value)
			{
				errMessage = string.Format("The expiry date [{0}] is before its enroll date [{1}].", dtX.DisplayValue, dtE.DisplayValue);
				rslt = false;
			}
		}
		else if (string.IsNullOrEmpty(e.Enroll_Date) && !string.IsNullOrEmpty(e.Expiry_Date))
		{
			errMessage = string.Format("An enroll date is missing.");
			rslt = false;
		}
		return rslt;
	}

	/// <summary>
	/// When address and type are present and there is no key, a key is built from them; for
	/// example, type "2" gives key (address, 2). When the key exists but that pair does not,
	/// address and type are decoded from the key. When neither exists, MxEmailProfileException is
	/// thrown. When both exist, nothing changes.
	/// </summary>
	protected void BuildEmailKey(IEmailProfileObject o)
	{
		#region assign key value

		if (o.HasPropertyValue(StringTableLoader.GetString(57074)) &&
			o.HasPropertyValue(StringTableLoader.GetString(56967)))
		{
			if (!o.Key.HasValue)
			{
				int k;
				if (int.TryParse(o.Property<IStringValue>(StringTableLoader.GetString(56967)).Value, out k))
				{
					EmailProfileKey xk = o.Schema[StringTableLoader.GetString(16533)].CreateObject<EmailProfileKey>();
					xk.Assign(o.Property<IStringValue>(StringTableLoader.GetString(57074)).Value, k);
					o.ResetKey(xk);
				}
				else
				{
					throw new MxInvalidCastException(o.Property<IStringValue>(StringTableLoader.GetString(56967)).Value, StringTableLoader.GetString(48800), null);
				}
			}
		}
		else if (o.Key.HasValue)
		{
			int type = 0;
			o.Property<IStringValue>(StringTableLoader.GetString(57074)).Value = Valraria.Data.EmailProfile.GetEmailAddressFromKey(o.Key.Value, ref type);
			o.Property<IStringValue>(StringTableLoader.GetString(56967)).Value = type.ToString();
		}
		else
		{
			throw new MxEmailProfileException(null);
		}
		#endregion
	}
}
