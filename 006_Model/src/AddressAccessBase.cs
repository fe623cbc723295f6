/*
 * Maps address records from the Valraria data layer onto address model objects and reads the
 * addresses a query matches. AddressAccessBase holds the data-layer accessors, which are created
 * lazily and shared with subclasses, along with security handlers that SetSecurity sets.
 * AddressSearcher first checks read permission. It then runs one query string against address book
 * entries and against addresses, and keeps the first entry. As the caller enumerates, it yields
 * one populated model object per address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;
using Valraria.Model.Query;

/// <summary>
/// Holds the security handlers and the accessor caches that its copy helpers and subclasses share;
/// Dispose releases the caches.
/// </summary>
internal class AddressAccessBase : FieldMapper
{
    #region [ Predefined declaration ]
    /// <summary>
    /// Stays null until SetSecurity receives a non-null context; AddressSearcher.Read calls CanRead
    /// on it directly, so SetSecurity must come first.
    /// </summary>
    protected AddressSecHandler AddressSecurityHandler;
    protected AbEntrySecHandler AbEntrySecurityHandler;
    protected Valraria.Data.AddressAccess AddressAccessCache;
    protected Valraria.Data.AbEntryAccess AbEntryAccessCache;
    #endregion

    // Codes of the address schema's own key, owning-entry key, default flag and description.
    protected const string AddressFieldName = "Id";
    protected const string AbEntryFieldName = "Rf";
    protected const string IsDefaultAddressFieldName = "Cu";
    protected const string AddressDescriptionFieldName = "Description";

    #region [ Manual clone code ]

    /// <summary>
    /// Parses the record key only when the object's key field is in scope, and the entry key only
    /// when the parent-key field is in scope; a failed parse throws InvalidKeyException. Keys are
    /// set before CopyScopedFields because its main-location check compares against
    /// aaddrx.GetKey().
    /// </summary>
    protected IAddressObject PopulateAddress(Valraria.Data.Address addr,
        IAddressObject aaddrx,
        IScope aix,
        Valraria.Data.AbEntry apar = null)
    {
        if (aix.Contains(aaddrx.Schema.Code.ID))
        {
            if (!aaddrx.Key.TryParse(addr.Key))
            {
                throw new InvalidKeyException(aaddrx.Schema, null);
            }
        }
        if (aix.Contains(AddressSchema.ParentKeySchema.ID))
        {
            if (!aaddrx.Property<AbEntryKey>(AddressSchema.ParentKeySchema.ID).TryParse(apar.Key))
            {
                throw new InvalidKeyException(aaddrx.Schema, null);
            }
        }
        return CopyScopedFields(aaddrx, aix, addr, apar);
    }

    /// <summary>
    /// Copies each in-scope field from the record into aaddrx, choosing the copy by the field's
    /// schema type; fields of other types are left untouched. The key field is skipped because
    /// PopulateAddress sets it.
    /// </summary>
    protected IAddressObject CopyScopedFields(IAddressObject aaddrx,
        IScope aix,
        Valraria.Data.Address addr,
        Valraria.Data.AbEntry apar = null)
    {
        foreach (var v in aix.GetScope())
        {
            if (ModelHelpers.CaselessSysEqual(aaddrx.Schema.Code.ID, v))
            {
                continue;
            }

            MxFieldSchema fs = aaddrx.Schema[v];
            // The flag is derived rather than read: an entry whose current address key is 42 gives
            // true for object key 42 and false for 43. With no entry, the flag is left as it is.
            if (ModelHelpers.CaselessSysEqual(AddressSchema.IsMainLocationSchema.ID, v))
            {
                if (apar == null)
                {
                    continue;
                }

                if (apar.CurrentAddress.Key == aaddrx.GetKey().Value)
                {
                    aaddrx.Property<BooleanFieldValue>(AddressSchema.IsMainLocationSchema.ID).Value = true;
                }
                else
                {
                    aaddrx.Property<BooleanFieldValue>(AddressSchema.IsMainLocationSchema.ID).Value = false;
                }

                continue;
            }

            // The old address ID is read from the fixed AA_INT_KEY field, not from the schema's
            // MaxID.
            if (ModelHelpers.CaselessSysEqual(AddressSchema.OldAddressIDSchema.ID, v))
            {
                Valraria.Data.MxString oSrc = (Valraria.Data.MxString)addr.FieldList[ConstField.AA_INT_KEY];
                StringValue oDst = aaddrx.Property<StringValue>(v);
                CopyStringField(oSrc, oDst);
                continue;
            }

            if (fs is StringSchema)
            {
                Valraria.Data.MxString src = (Valraria.Data.MxString)addr.FieldList[fs.Code.MaxID];
                StringValue dst = aaddrx.Property<StringValue>(v);
                CopyStringField(src, dst);
                continue;
            }
            else if (fs is GeoLocationSchema)
            {
                // Any in-scope geo-location field fills the FullAddressSchema property, whichever
                // field v names.
                CopyAddressLocation(addr, aaddrx.Property<IGeoLocation>(DestinationSchema.FullAddressSchema.ID));
                continue;
            }
        }

        return aaddrx;
    }

    /// <summary>
    /// Walks the same scope as CopyScopedFields but handles only string and geo-location fields,
    /// then returns the same addr instance. Its key check uses case-sensitive equality, unlike the
    /// caseless check in CopyScopedFields.
    /// </summary>
    protected Valraria.Data.Address CopyAddressFields(Valraria.Data.Address addr, IAddressObject aaddrx, IScope aix)
    {
        foreach (var v in aix.GetScope())
        {
            if (v == aaddrx.Schema.Code.ID)
            {
                continue;
            }

            MxFieldSchema fs = aaddrx.Schema[v];
            if (fs is StringSchema)
            {
                Valraria.Data.MxString src = (Valraria.Data.MxString)addr.FieldList[fs.Code.MaxID];
                StringValue dst = aaddrx.Property<StringValue>(v);
                CopyStringValue(dst, src);
                continue;
            }

            if (fs is GeoLocationSchema)
            {
                CopyLocationToAddress(aaddrx.Property<IGeoLocation>(DestinationSchema.FullAddressSchema.ID), addr);
                continue;
            }
        }

        return addr;
    }

    /// <summary>
    /// A null context clears both handlers, so SetSecurity must be called again with a real context
    /// before Read.
    /// </summary>
    public void SetSecurity(ISecContext ctx)
    {
        if (ctx != null)
        {
            AddressSecurityHandler = new AddressSecHandler(ctx);
            AbEntrySecurityHandler = new AbEntrySecHandler(ctx);
        }
        else
        {
            AddressSecurityHandler = null;
            AbEntrySecurityHandler = null;
        }
    }

    /// <summary>
    /// Disposes and nulls both caches, so a later property access would create new accessors; base
    /// disposal runs last.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (AddressAccessCache != null)
            {
                AddressAccessCache.Dispose();
                AddressAccessCache = null;
            }

            if (AbEntryAccessCache != null)
            {
                AbEntryAccessCache.Dispose();
                AbEntryAccessCache = null;
            }
        }

        base.Dispose(disposing);
    }

    #endregion

    #region [ Predefined reference source ]
    #region [MxData COM reference to valraria.data.addressaccess]

    /// <summary>
    /// Created from the context's login string on first access, then reused until Dispose.
    /// </summary>
    protected Valraria.Data.AddressAccess AddressAccess
    {
        get
        {
            if (AddressAccessCache == null)
            {
                AddressAccessCache = accessContext.ValrariaData.CreateAddressAccess(accessContext.LoginString);                        
            }
            return AddressAccessCache;
        }
    }

    #endregion
    #endregion

    public AddressAccessBase(AccessContext context) : base(context)
    {
    }

    protected Valraria.Data.AbEntryAccess AbAccess
    {
        get
        {
            if (AbEntryAccessCache == null)
            {
                AbEntryAccessCache = accessContext.ValrariaData.CreateAbEntryAccess(accessContext.LoginString);
            }
            return AbEntryAccessCache;
        }
    }
}

/// <summary>
/// Read must succeed before enumeration yields anything; LastErrorCode explains a false result.
/// </summary>
internal class AddressSearcher : AddressAccessBase, IAddressSearcher
{

    /// <summary>
    /// Unknown2 after construction and Unknown at the start of each Read; it stays Unknown if Read
    /// throws.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    #region [ Predefined declaration ]
    protected Valraria.Data.AbEntry CurrentAbEntry;
    protected Valraria.Data.AddressList AddressResults;
    protected AddressSchema CurrentSchema;
    protected IScope CurrentScope;
    #endregion

    #region [ Manual clone code ]
    /// <summary>
    /// The optional callback runs after base construction, so the caller can configure the
    /// instance, such as its security, before use.
    /// </summary>
    public AddressSearcher(AccessContext context, Action<AddressSearcher> setup = null)
        : base(context)
    {
        LastErrorCode = ErrorCode.Unknown2;
        if (setup != null)
        {
            setup(this);
        }
    }

    public bool Read(AddressSchema sch, IScope scope, Clause q, int top)
    {
        return Read(sch, scope, q, new ReadOption(top));
    }
            
    /// <summary>
    /// Returns false with ObjectNotFound when no entry matches, and false with Ok when an entry
    /// matches but no address does. It returns true only when there is at least one address.
    /// Data-layer failures are rethrown as DataLayerException.
    /// </summary>
    public bool Read(AddressSchema sch, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        bool b;

        b = AddressSecurityHandler.CanRead();
        if (b == true)
        {                    
            string qStr = new AddressQueryHandler(accessContext, dateTimeContext).Do(q);
            Valraria.Data.AbEntryList abList = null;
            try
            {
                abList = AbAccess.ReadList(qStr);
            }
            catch (Exception DX)
            {
                throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, "Reading the address book entry failed.", DX);
            }
            if (abList == null || abList.Count == 0)
            {
                LastErrorCode = ErrorCode.ObjectNotFound;
                return false;
            }
            // Only the first entry is kept, so every address's main-location flag is judged
            // against that entry's current address.
            CurrentAbEntry = abList[0];
            try
            {
                AddressResults = AddressAccess.ReadList(qStr, options.Top);
            }
            catch (Exception DX)
            {
                throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, DX);
            }
            
            CurrentSchema = sch;
            CurrentScope = scope;
            LastErrorCode = ErrorCode.Ok;
            return AddressResults.Count > 0;
        }
        else
        {
            LastErrorCode = ErrorCode.NoReadPermission;
            return false;
        }                
    }

    /// <summary>
    /// Lazy: each step builds a new AddressObject from the stored schema, scope and entry; before
    /// any successful Read it yields nothing.
    /// </summary>
    public IEnumerator<IAddressObject> GetEnumerator()
    {
        if (AddressResults != null)
            foreach (Valraria.Data.Address addr in AddressResults)
            {
                var aData = PopulateAddress(addr, CurrentSchema.CreateObject<AddressObject>(), CurrentScope, CurrentAbEntry);
                yield return (IAddressObject)aData;
            }
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
    #endregion

    #region [ [T4]Result Pagination ]
    /// <summary>
    /// Paging is not offered, and GetNextPageKey always returns null.
    /// </summary>
    public bool IsPagingSupported()
    {
        return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }
    #endregion
}
