using System;
using System.Linq;
using System.Collections;
using Valraria.Data;
using Valraria.Model;

/// <summary>
/// Provides support for reading territory data.
/// </summary>
class TerritoryAccessBase2 : FieldMapper
{
    /// <summary>
    /// Cached Valraria datalayer object.
    /// </summary>
    protected TerritoryAccess DataAccess;



    public TerritoryAccessBase2(AccessContext c)
        : base(c)
    { }



    // ---------------------------------------------------------
    //   Helper functions
    // ---------------------------------------------------------


    /// <summary>
    /// Converts territory properties in Valraria datalayer object
    /// to ITerritoryObject properties.
    /// </summary>
    /// <param name="t"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    protected ITerritoryObject LoadTerritoryObject(
        Territory t, TerritorySchema i, IScope j)
    {
        var o = i.CreateObject<TerritoryObject>();
        // A key that cannot be parsed stops the load, so no keyless object is returned.
        if (!o.Key.TryParse(t.Key)) throw new InvalidKeyException();
        return FillScopedFields(t, j, o);
    }


    /// <summary>
    /// Writes data from the Territory datalayer object
    /// to the TerritoryObject in-place.
    /// </summary>
    /// <param name="from">Valraria datalayer object to read from.</param>
    /// <param name="fields">Field scope.</param>
    /// <param name="into">Object to write into.</param>
    protected ITerritoryObject FillScopedFields(
        Territory from, 
        IScope fields,
        ITerritoryObject into)
    {
        foreach (var field in fields.GetScope())
        {
            // This field is skipped; the key is set separately by LoadTerritoryObject.
            if (field == StringTableLoader.GetString(16533))
                continue;

            // Every scoped field must exist in the schema, or this indexer is used with an unknown
            // name.
            var fieldC = into.Schema[field];

            // Perform generalized processing first.
            if (fieldC.Code.Any(new string[] {
                StringTableLoader.GetString(16462) }))
            { FillStringValue(from, into.Property<StringValue>(field)); continue; }


            // Now do special-case processing for object reads.
            if (field == StringTableLoader.GetString(11848))
            {
                // Account managers come from a list, not a single field, so they are handled
                // before the type switch.
                FillUidKeys(
                    GetAccountManagers(from),
                    into.Property<UidKeyEnum>(field));
                continue;
            }


            // Field types not listed here are left unfilled without an error.
            switch (fieldC)
            {
                case StringSchema _:    // FieldType.String:
                    CopyStringField(
                        (MxString)from.FieldList
                        [fieldC.Code.MaxID],
                        into.Property<StringValue>(field));
                    break;
                case UidKeySchema _:    // FieldType.UidKey:
                    ParseUidFromString(
                        (MxString)from.FieldList
                        [fieldC.Code.MaxID],
                        true,
                        into.Property<UidKey>(field));
                    break;
                case DateTimeSchema _:  // FieldType.DateTime:
                    CopyFieldToDateTime(
                        (MxDateTime)from.FieldList
                        [fieldC.Code.MaxID],
                        into.Property<DateTimeField>(field));
                    break;
            }
        }
        return into;
    }


    /// <summary>
    /// Writes territory type from a territory minimal object's FieldList
    /// into a String field object's value property.
    /// </summary>
    /// <param name="from">Valraria datalayer object to read from.</param>
    /// <param name="into">A property that receives the writes.</param>
    protected void FillStringValue(Territory from, IStringValue into)
    {
        // The field value is turned into text through object.ToString, so a missing field entry
        // would throw here.
        string s = ((object)from.FieldList[StringTableLoader.GetString(17891)]).ToString();
        if (String.IsNullOrEmpty(s))
            into.Value = String.Empty;
        else into.Value = s;
    }


    /// <summary>
    /// Returns the list of account manager UIDs of a territory.
    /// </summary>
    /// <param name="from">Valraria datalayer object to read from.</param>
    protected virtual ArrayList GetAccountManagers(Territory from)
    {
        // Virtual so that a subclass can source the managers differently.
        return from.AccountManagers;
    }


    /// <summary>
    /// Writes list of UIDs from a territory minimal object's FieldList
    /// into a UidKeyEnum object's UidEnumerator.
    /// </summary>
    /// <param name="from">Valraria datalayer object to read from.</param>
    /// <param name="into">A property that receives the writes.</param>
    protected void FillUidKeys(ArrayList from, UidKeyEnum into)
    {
        // A null or empty list adds nothing; entries are added in list order.
        if (from != null)
        if (from.Count > 0)
            foreach(string f in from)
                into.Add(into.Schema.Item.CreateObject<UidKey>(
                    i => i.TryParse(f)));
    }


    // ---------------------------------------------------------
    //   Disposable object
    // ---------------------------------------------------------

    protected override void Dispose(bool disposing)
    {
        // The data-layer accessor is disposed only on explicit disposal and cleared so the getter
        // can recreate it.
        if (disposing)
        {
            if (DataAccess != null)
            {
                DataAccess.Dispose();
                DataAccess = null;
            }
        }
        base.Dispose(disposing);
    }


    // ---------------------------------------------------------
    //   Internal implementation properties
    // ---------------------------------------------------------

    /// <summary>
    /// Provides access to the Valraria datalayer Territory object.
    /// </summary>
    protected TerritoryAccess DataAccessor
    {
        get
        {
            // Created lazily on first use with the context's login string, then reused until
            // disposal.
            if (DataAccess == null)
                DataAccess =
                accessContext
                    .ValrariaData
                    .CreateTerritoryAccess(accessContext.LoginString);

            return DataAccess;
        }
    }
}
