/*
 * Maps data-layer CustomChild records onto model objects for the fields a scope asks for, choosing
 * a copy helper by each field's schema type, and has a second routine that pairs the same fields
 * in the opposite argument order. Data access is opened lazily through the Access property on
 * first use and released in Dispose. SetSecurity has to run before any fill that meets a
 * SecStatus2LvlAppl field, because that is the only place the child security handler is created.
 * Subclasses such as the searcher read records through Access and then call FillFromChild on each
 * one.
 */
using System;
using System.Linq;
using System.Text;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

class CustomChildAccessHandler : UdfFieldWriter
{
    /// <summary>
    /// Stays null until the Access getter first runs; Dispose releases it and clears it, so a later
    /// Access call would open a new one.
    /// </summary>
    protected CustomAccess customAccess = null;
    protected string applicationId;
    /// <summary>
    /// Null until SetSecurity runs, and FillFromChild hands it to SecStatus2LvlAppl fields.
    /// </summary>
    protected CustomChildSecHandler childSecHandler;

    public CustomChildAccessHandler(AccessContext ctx) : base(ctx)
    { }

    /// <summary>
    /// Takes the application id and builds both security handlers from the same context, so child
    /// status fields and UDF fields are checked against one login.
    /// </summary>
    public void SetSecurity(ISecContext sctx)
    {
        applicationId = sctx.ApplicationId;

        childSecHandler = new CustomChildSecHandler(sctx);

        this.UdfSecHandler = new UdfSecHandler(sctx);
    }

    protected void FillFromChild(CustomChild dbEntry, IScope scope, ICustomChildObject target)
    {
        foreach (string e in scope.GetScope())
        {
            // The key is skipped here because the searcher already copies it into the object when
            // it builds the entry.
            var isKey = e == "_CustomChildKey";
            if (isKey) { continue; }
            var def = target.Schema[e];
            {
                // A field whose code matches this string-table entry gets the record's ID text
                // through CopyFieldText, and the continue skips the type switch for it.
                if (def.Code.Any(new[] { StringTableLoader.GetString(16875) })) { CopyFieldText(dbEntry, target.Property<StringValue>(e)); continue; }
                switch (def)
                {
                    // Every other field is read from the record column named by its code's MaxID,
                    // cast to the data type that goes with the schema.
                    case StringSchema s1: CopyStringField((MxString)dbEntry.FieldList[def.Code.MaxID], target.Property<StringValue>(e)); break;
                    case UidKeySchema s2: ParseUidFromString((MxString)dbEntry.FieldList[def.Code.MaxID], true, target.Property<UidKey>(e)); break;
                    case DateTimeSchema s4: CopyFieldToDateTime((MxDateTime)dbEntry.FieldList[def.Code.MaxID], target.Property<DateTimeField>(e)); break;
                    // The access field is built from the record's Owner and ReadAccess columns
                    // rather than from a column taken from the field's code.
                    case SecAccess2LvlSchema s5: ApplySecAccess2Lvl(dbEntry.Owner, dbEntry.ReadAccess, target.Property<ISecAccess2Lvl>(e)); break;
                    case IntegerSchema s6: CopyIntegerField((MxInteger)dbEntry.FieldList[def.Code.MaxID], target.Property<IIntegerValue>(e), scope.GetPropertyScope(e)); break;
                    case CurrencySchema s7: CopyDoubleToCurrency((MxDouble)dbEntry.FieldList[def.Code.MaxID], target.Property<ICurrency>(e), scope.GetPropertyScope(e)); break;
                    case NumericSchema s8: CopyDoubleToNumeric((MxDouble)dbEntry.FieldList[def.Code.MaxID], (Numeric)target.Property<NumericField>(e), scope.GetPropertyScope(e)); break;
                    // Mutable fields always read the fixed "Mutable" column, whatever the field's
                    // code says.
                    case MutableSchema s9: AssignStringToMutable((MxString)dbEntry.FieldList["Mutable"], target.Property<Mutable>(e)); break;
                    case BooleanSchema s11: CopyFieldToBoolean((MxBoolean)dbEntry.FieldList[def.Code.MaxID], target.Property<BooleanFieldValue>(e), scope.GetPropertyScope(e)); break;
                    case StringEnumSchema s12: CopyTableToEnumField((MxTable)dbEntry.FieldList[def.Code.MaxID], target.Property<StringEnumField>(e)); break;
                    // The record is turned into an application security descriptor so the status
                    // can be worked out through childSecHandler.
                    case SecStatus2LvlApplSchema s13: target.Property<SecStatus2LvlApplField>(e).Update(childSecHandler, dbEntry.Cast<ISecDescriptor2LvlAppl>(), scope.GetPropertyScope(e)); break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Writes the record's ID column as text, and an ID that comes out null or empty is stored as
    /// an empty string.
    /// </summary>
    protected void CopyFieldText(CustomChild dbEntry, IStringValue targetStr)
    {
        var idStr = dbEntry.FieldList["ID"].ToString();
        if (string.IsNullOrEmpty(idStr))
        {
            targetStr.Value = string.Empty;

            return;
        }
        targetStr.Value = idStr;
    }

    /// <summary>
    /// Covers the same schema types as FillFromChild except Mutable and SecStatus2LvlAppl, and
    /// passes the object property first and the record field second.
    /// </summary>
    protected void PopulateHelper3(ICustomChildObject targetStr, IScope scope, CustomChild dbEntry)
    {
        foreach (string e in scope.GetScope())
        {
            var isKey = e == "_CustomChildKey";
            if (isKey) { continue; }
            var t = targetStr.Schema[e];
            switch (t)
            {
                // A field named "ID" is matched here before the StringSchema case, since switch
                // patterns are tested from the top down.
                case MxFieldSchema s when e == "ID":
                    CopyStringValue(targetStr.Property<StringValue>(e), (MxString)dbEntry.FieldList[t.Code.MaxID]);
                    break;
                case StringSchema s1: CopyStringValue(targetStr.Property<StringValue>(e), (MxString)dbEntry.FieldList[t.Code.MaxID]); break;
                case DateTimeSchema s3: CopyDateTimeToField(targetStr.Property<DateTimeField>(e), (MxDateTime)dbEntry.FieldList[t.Code.MaxID]); break;
                case UidKeySchema s4: CopyUidToString(targetStr.Property<UidKey>(e), (MxString)dbEntry.FieldList[t.Code.MaxID], true); break;
                // Pairs the access property with the fixed ReadAccess and Owner columns.
                case SecAccess2LvlSchema s5: CopySecAccessKeys(targetStr.Property<SecAccess2LvlObject>(e), (MxString)dbEntry.FieldList["ReadAccess"], (MxString)dbEntry.FieldList["Owner"]); break;
                case IntegerSchema s6: CopyIntegerValue(targetStr.Property<IntegerField>(e), (MxInteger)dbEntry.FieldList[t.Code.MaxID]); break;
                case CurrencySchema s7: CopyCurrencyToDouble(targetStr.Property<ICurrency>(e), (MxDouble)dbEntry.FieldList[t.Code.MaxID]); break;
                case NumericSchema s8: CopyNumericToDouble((Numeric)targetStr.Property<NumericField>(e), (MxDouble)dbEntry.FieldList[t.Code.MaxID]); break;
                case BooleanSchema s9: CopyBooleanToField(targetStr.Property<BooleanFieldValue>(e), (MxBoolean)dbEntry.FieldList[t.Code.MaxID]); break;
                case StringEnumSchema s13: CopyEnumFieldToTable(targetStr.Property<StringEnumField>(e), (MxTable)dbEntry.FieldList[t.Code.MaxID]); break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// The access object is released only on an explicit dispose, and the base dispose always runs
    /// afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (customAccess != null)
            {
                customAccess.Dispose();

                customAccess = null;
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the data access from the context's login string the first time it is read, then
    /// returns that same instance until Dispose.
    /// </summary>
    protected CustomAccess Access
    {
        get
        {
            if (customAccess == null)
            {
                customAccess = accessContext.ValrariaData.CreateCustomAccess(accessContext.LoginString);
            }
            return customAccess;
        }
    }
}
