using System;
using Valraria.Model;

/// <summary>
/// Nullable boolean value in which null means unset; unset is distinct from false.
/// </summary>
internal class BooleanFieldValue : MxValue, IBooleanValue
{
  public BooleanFieldValue(BooleanSchema schema)
  {
    Schema = schema;
    storedValue = null;
  }

  #region unassoc members
  public override void Clear()
  {
    storedValue = null;
    base.Clear();
  }

  public override void CopyTo(IValue obj)
  {
    BooleanFieldValue to = obj as BooleanFieldValue;
    if(to == null)
      throw new MxInvalidCastException(obj, GetType().Name);
    
    to.storedValue = storedValue;
    base.CopyTo(obj);
  }

  public override void Compact(IValue o)
  {
  }
  #endregion

  #region non value methods
  public override bool Equals(Object obj)
  {
    return IsEqualTo(obj as BooleanFieldValue);
  }

  public override int GetHashCode()
  {
    // An unset value hashes to 0, the same as false.
    if(!storedValue.HasValue)
      return 0;
    return (int)storedValue.GetHashCode();
  }
  #endregion

  #region IValue implementation
  public virtual bool Equals(IValue obj)
  {
    return IsEqualTo(obj as BooleanFieldValue);
  }

  public bool IsEqualTo(BooleanFieldValue val)
  {
    if(val == null)
      return false;

    // Two unset values count as equal; an unset value never equals a set one.
    if(!storedValue.HasValue) {
      if(!val.storedValue.HasValue)
        return true;
      return false;
    }
    
    if(!storedValue.Equals(val.storedValue))
      return false;
    
    return true;
  }
  #endregion

  #region ToString
  public override string ToString()
  {
    return HasValue ? storedValue.ToString() : "n/a";
  }
  #endregion

  #region IBoolean
  /// <summary>
  /// Gets or sets a boolean value for this property.
  /// </summary>
  public bool Value
  {
    // Reading an unset value throws InvalidOperationException, so check HasValue first.
    get { return storedValue.Value; }
    set { storedValue = value; }
  }
  #endregion
  
  #region properties
  /// <summary>
  /// Gets a schema, that defines this field type.
  /// </summary>
  public BooleanSchema Schema {get; protected set;}
  
  /// <summary>
  /// Gets flag, indicating if this value was properly initialized.
  /// </summary>
  /// <value>False if value is uninitialized; True otherwise.</value>
  public override bool HasValue
  {
    get { return storedValue.HasValue; }
  }

  /// <summary>
  /// Gets a user-friendly string, representation of this object.
  /// </summary>
  /// <value>A string, containing the user-friendly description of this value.</value>
  public override string DisplayValue
  {
    get {return Schema.GetDisplayValue(this);}
  }
  
  public string SortValue
  {
    get {return Schema.GetSortValue(this);}
  }

  public override IMetadataObject Metadata
  {
    get
    {
      // Metadata is created on first access and reused afterwards.
      if(_metadata == null)
        _metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode("metadata")));
      return _metadata;
    }

  }
  #endregion

  #region fields
  protected bool? storedValue = default(bool?);
  #endregion
}
