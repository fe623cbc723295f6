/*
 * Two internal value types describe one option of a string enumeration: a key with its display
 * text, and a UDF variant that adds an inactive flag, a sort value, a requester and a creator.
 * Equality treats null keys and UID keys carefully: two nulls match, and a null never matches a
 * non-null. Clear, CopyTo and GetETag throw NotSupportedException, and Compact does nothing. These
 * objects are therefore filled through their properties and then compared, not copied or reset.
 */
using System;
using Valraria.Model;

internal class StringEnumOption : IStringEnumOption, IValue
{
    private StringItemKey _key;
    private String _text;

    public StringItemKey Key
    {
        get
        {
            return _key;
        }
        set
        {
            _key = value;
        }
    }

    public String DisplayValue
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
        }
    }

    /// <summary>
    /// An option counts as having a value if either the key or the display text is set; one with
    /// both null reports no value.
    /// </summary>
    public virtual bool HasValue { get { return (Key != null || DisplayValue != null); } }

    public bool HasMetadata { get { return false; } }

    public IMetadataObject Metadata { get { return null; } }

    public StringEnumOption()
    {
        Key = null;
        DisplayValue = null;
    }

    /// <summary>
    /// Clear, CopyTo and GetETag are not supported on options, and derived classes keep that
    /// behaviour through their overrides.
    /// </summary>
    public virtual void Clear()
    {
        throw new NotSupportedException();
    }

    public virtual void CopyTo(IValue v)
    {
        throw new NotSupportedException();
    }

    public virtual void Compact(IValue o)
    {
    }

    /// <summary>
    /// The `as` cast turns any argument that is not a StringEnumOption, including null, into null,
    /// so the result is false; a UdfStringEnumOption passed here is compared only on key and
    /// display text.
    /// </summary>
    public virtual bool Equals(IValue obj) { return IsSameOption(obj as StringEnumOption); }

    /// <summary>
    /// Keys are compared null-aware: two null keys match, a null key never matches a set one, and
    /// two set keys use StringItemKey.Equals.
    /// </summary>
    public bool IsSameOption(StringEnumOption c)
    {
        if (c == null) return false;
        if ((Key != null) && (Key.Equals(c.Key) == false)) return false;
        if ((Key == null) && (c.Key != null)) return false;
        // String inequality compares content, so two separately built but identical display texts
        // still match.
        if (DisplayValue != c.DisplayValue) return false;
        return true;
    }

    public virtual int GetETag()
    {
        throw new NotSupportedException();
    }
}

internal class UdfStringEnumOption : StringEnumOption, IUdfOption, IStringEnumOption, IValue
{
    private Boolean _inactive;
    private string _sortValue;
    private UidKey _requestedBy;
    private UidKey _creator;

    public Boolean Inactive
    {
        get
        {
            return _inactive;
        }
        set
        {
            _inactive = value;
        }
    }

    public String SortValue
    {
        get
        {
            return _sortValue;
        }
        set
        {
            _sortValue = value;
        }
    }

    public UidKey RequestedBy
    {
        get
        {
            return _requestedBy;
        }
        set
        {
            _requestedBy = value;
        }
    }

    public UidKey Creator
    {
        get
        {
            return _creator;
        }
        set
        {
            _creator = value;
        }
    }

    public UdfStringEnumOption()
    {
        Inactive = false;
        SortValue = null;
        RequestedBy = null;
        Creator = null;
    }

    /// <summary>
    /// Only SortValue and RequestedBy are added to the base test; an option with just Creator set
    /// or Inactive true still reports no value.
    /// </summary>
    public override bool HasValue { get { return (SortValue != null || RequestedBy != null || base.HasValue); } }

    public override void Clear()
    {
        throw new NotSupportedException();
    }

    public override void CopyTo(IValue v)
    {
        throw new NotSupportedException();
    }

    public override void Compact(IValue o)
    {
    }

    /// <summary>
    /// A plain StringEnumOption argument casts to null here and so never equals a UDF option.
    /// </summary>
    public override bool Equals(IValue obj) { return IsSameUdfOption(obj as UdfStringEnumOption); }

    /// <summary>
    /// UDF-specific fields are checked first with the same null-aware rule for the UID keys, then
    /// IsSameOption checks key and display text, so every field must match.
    /// </summary>
    public bool IsSameUdfOption(UdfStringEnumOption c)
    {
        if (c == null) return false;
        if (Inactive.Equals(c.Inactive) == false) return false;
        if (SortValue != c.SortValue) return false;
        if ((RequestedBy != null) && (RequestedBy.Equals(c.RequestedBy) == false)) return false;
        if  ((RequestedBy == null) && (c.RequestedBy != null)) return false;
        if ((Creator != null) && (Creator.Equals(c.Creator) == false)) return false;
        if ((Creator == null) && (c.Creator != null)) return false;
        return IsSameOption(c);
    }

    public override int GetETag()
    {
        throw new NotSupportedException();
    }
}
