/*
 * Base for setters that turn UDF strings read from the database into values, clearing the target
 * whenever the string is null or empty.
 */
using System;
using Valraria.Model;

//base class that converts UDF strings from the database into value objects
internal class ValueSetterBase : MxDisposable
{
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    protected AccessContext accessContext;
    public ValueSetterBase(AccessContext c)
    {
        accessContext = c;
    }

	/// <summary>
	/// Parses with TryParseTrimmed using the context's IsDatabaseUtc flag; a string that fails to
	/// parse clears the value just as an empty one does, so no earlier date is kept.
	/// </summary>
	protected void SetDateTimeValue(string input_UDF_key_string, IDateTimeValue dateTimeKeySchema, IDateTimeContext c)
	{
		if (!string.IsNullOrEmpty(input_UDF_key_string))
		{
			DateTime dt;
            if (DateTimeSchema.TryParseTrimmed(out dt, input_UDF_key_string, c.IsDatabaseUtc))
				dateTimeKeySchema.SetDateTime(dt);
            else
                dateTimeKeySchema.Clear();
		}
		else
			dateTimeKeySchema.Clear();
	}

    protected void AssignUid(string input_UDF_key_string, UidKey uidKeySchema)
    {
        if (!string.IsNullOrEmpty(input_UDF_key_string))
        {
            //the input udf string from the database is a guid style string
            uidKeySchema.Assign(input_UDF_key_string);
        }
        else
            uidKeySchema.Clear();
    }

    /// <summary>
    /// Non-empty strings are stored as they are, with no trimming.
    /// </summary>
    protected void AssignString(string input_UDF_key_string, IStringValue stringKeySchema)
    {
        if (!string.IsNullOrEmpty(input_UDF_key_string))
        {
            stringKeySchema.Value = input_UDF_key_string;
        }

        else
            stringKeySchema.Clear();
    }
}
