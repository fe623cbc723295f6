/*
 * Schema for enumerations of string items, carrying two flags. MultiSelect and YesNo are kept as
 * nullable fields and can only be filled from the "attributes" of a schema entry.
 */
namespace QuaneTec.Client.Object
{
public class MxStringEnumSchema : MxEnumSchema<MxStringItemSchema, MxStringItem>
{
	/// <summary>
	/// The field stays null until it is set, so reading MultiSelect or YesNo before then throws
	/// InvalidOperationException.
	/// </summary>
	protected bool? multiSelect;
	public bool MultiSelect 
	{
        get
        {
            return multiSelect.Value;
        }
        set
        {
            multiSelect = value;
        }
    }

	protected bool? yesno;
	public bool YesNo 
    {
		get
		{
			return yesno.Value;
		}
		set
		{
			yesno = value;
		}
	}

	/// <summary>
	/// This constructor never sets MultiSelect or YesNo.
	/// </summary>
	public MxStringEnumSchema(MxEnvironment env, FieldCode code, MxStringItemSchema itemSchema) : 
			base(env, code, itemSchema)
	{
	}

	public MxStringEnumSchema(MxEnvironment env, FieldCode code, MxStringItemSchema itemSchema, SchemaEntry o) : 
			base(env, code, itemSchema, o)
	{
		MxAttribute mxAttrs;
		// The attributes are read only when the entry has an "attributes" property. Each flag is
		// set through a callback that GetValue invokes for it.
		if (o.TryGetProperty("attributes", out mxAttrs))
		{
			mxAttrs.GetValue<bool>("multiSelect", v => MultiSelect = v);
			mxAttrs.GetValue<bool>("yesno", v => YesNo = v);
		}
	}

   	public override MxObject CreateObject()
    {
        return new MxStringEnum(this);
    }
}
}
