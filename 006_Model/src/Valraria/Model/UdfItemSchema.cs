/*
 * UdfItemSchema describes a user-defined field item as a multi-value schema and registers its
 * sub-fields in AddProperty. It creates UdfItem values and turns stored codes into display text
 * through definition records, which it reads once from the context's UdfDefinitionAccess for its
 * client type and TypeId. UdfItem keeps a reference to its schema, builds property values from
 * that schema's field entries, and hands display-value work back to it.
 */
namespace Valraria.Model
{
  using System.Collections.Generic;
  using System.Linq;

  using Valraria.Model.Access;

  using Newtonsoft.Json.Linq;

  public class UdfItemSchema : MxMultiValueSchema
  {
    /// <summary>Name of the key property.</summary>
    private const string Key = "Key";
    public override string ValrariaType { get { return nameof (UdfItem); } }

    public int                        TypeId { get; protected set; }
    /// <summary>
    /// Definition cache: stays null until the UdfDefinitions getter first reads it.
    /// </summary>
    private List <UdfDefinitionRecord> udfDefinitions;

    public UdfItemSchema (IAccessContext ctx, FieldCode code, ClientType clientType, UdfDefinitionRecord def)
      : base (ctx, nameof (Key), code)
    {
      this.Name       = def.Name;
      this.HasOption  = true;
      Version         = new VersionInfo (0, 1);
      this.ClientType = clientType;
      this.TypeId     = def.TypeId;
      this.Sortable   = false;

      // AppliesTo comes from the definition's client type, while ClientType above comes from the
      // constructor argument.
      AppliesTo           = ClientName.ClientType2ClientName (def.ClientType);
    }

    public override string[] GetDefaultOperators () => new[] { OpCode.OPCODE_EQUALS, OpCode.OPCODE_IN, OpCode.OPCODE_EXISTS, OpCode.OPCODE_ISBLANK };

    protected override void AddProperty (string propertyName, bool includeLabels = false)
    {
      // The key field's factory builds UdfItemKey values and copies this schema's Nullable
      // setting.
      Add (new FieldCode (Code, nameof (Key), typeof (KeySchema).Name), c => new KeySchema (AContext, c, s=> new UdfItemKey(s)) { Name = nameof (Key), Nullable = Nullable }, propertyName);
      Add (new FieldCode (Code, "Name"), c => new StringSchema (AContext, c) {Assignable = false, Name="Name", Sortable = true}, propertyName);
      Add (new FieldCode (Code, typeof (StringSchema).Name), c => new StringSchema (AContext, c) {Internal = true}, propertyName);

      Add (new FieldCode (Code, "a139"), c => new UidSchema (AContext, c) { Internal = true }, propertyName);
      Add (new FieldCode (Code, "a143"), c => new BooleanSchema (AContext, c) { Internal = true }, propertyName);
      Add (new FieldCode (Code, "a147"), c => new UidSchema (AContext, c) { Internal = true }, propertyName);

      Add (new FieldCode (Code, "a151"), c => new DateTimeSchema (AContext.DateTimeContext, AContext, c) { Internal = true }, propertyName);
      Add (new FieldCode (Code, "Log"), c => new MetadataSchema (AContext, c) { Name="Log", ResourceId=null, Nullable=false, Assignable = false, Internal = true }, propertyName);
      // Stored under the code "Text" but named "Value", with no query operators; GetDisplayValue
      // reads it before falling back to the key.
      Add (new FieldCode (Code, "Text"), c =>
      {
        var s = new StringSchema (AContext, c);
        s.Assignable = false;
        s.Name = "Value";
        s.Queryable = new string[0];
        return s;
      }, propertyName);

    }

    public override T CreateObject<T> ()
    => (typeof(T).IsAssignableFrom (typeof (UdfItem)))
      ? new UdfItem (this) as T
      :                     default (T);

    /// <summary>
    /// Example: null item gives null; a set Text gives that string; otherwise key Id 5 gives the
    /// name of the definition with CodeId 5, and a missing key gives "".
    /// </summary>
    public string GetDisplayValue(IUdfItem o) => o == null
      ? null
      : o.HasPropertyValue ("Text")
        ? o.Property<IStringValue>("Text").Value
        : ModelHelpers.HasValue(o.Key)
          ? Value2DisplayValue(o.Key.Id)
          : "";
    /// <summary>
    /// The first record with a matching CodeId wins, and no match gives "".
    /// </summary>
    public string Value2DisplayValue (int value) => UdfDefinitions.Where (c => c.CodeId == value).FirstOrDefault()?.Name ?? "";
    /// <summary>
    /// Returns 0 when no record matches both dbMachId and seqNo.
    /// </summary>
    public int    DbMachIdSeqNo2CodeId (long dbMachId, long seqNo) => UdfDefinitions.Where(c=>c.DbMachId == dbMachId && c.SeqNo == seqNo).FirstOrDefault()?.CodeId??0;

    /// <summary>
    /// Yields lazily, so enumerating it triggers the definition load.
    /// </summary>
    public IEnumerable<int> GetUdfItemIds() { foreach (var i in UdfDefinitions.Select (c => c.CodeId)) { yield return i; } }

    /// <summary>
    /// Null or non-UdfItem values fail at once, without calling DoValidate.
    /// </summary>
    public override bool Validate (IValue v, ref string msg) => (typeof (UdfItem).IsAssignableFrom (v?.GetType ())) ?  DoValidate (v as MxMultiValue, ref msg) : false;
    protected List <UdfDefinitionRecord> UdfDefinitions
    {
      get
      {
        // The definitions load once per schema instance, so later changes are not seen by this
        // instance.
        if (this.udfDefinitions == null)
        {
          this.udfDefinitions = new List <UdfDefinitionRecord> ();
          foreach (var c in AContext.UdfDefinitionAccess.ReadItemsById ((int)ClientType, TypeId))
            this.udfDefinitions.Add (c);
        }
        return this.udfDefinitions;
      }
    }
  }

  public class UdfItem : MxMultiValue, IUdfItem
  {
    public UdfItemKey Key => this.Property <UdfItemKey> ("Key");
    public UdfItemSchema Schema { get; protected set; }

    public UdfItem (UdfItemSchema schema)
    {
      Schema = schema;
    }

    public override string DisplayValue => Schema.GetDisplayValue (this);

    protected override IValue CreateProperty (string scode, ref MxFieldSchema fsch)
    {
      // A caller-supplied schema is kept; otherwise the lookup result is written back through ref,
      // and an unknown code gives null.
      if (fsch == null)
        fsch = Schema[scode];
      return fsch?.CreateObject <IValue> ();
    }

    /// <summary>
    /// Intentionally empty.
    /// </summary>
    public override void Compact (IValue o)
    {
    }

    /// <summary>
    /// Only UdfItem instances can compare equal.
    /// </summary>
    public override bool Equals (MxMultiValue o) => (typeof (UdfItem).IsAssignableFrom (o?.GetType())) ? base.Equals (o) : false;

    protected override string ResolvePropertyCode (ref string fcode)
    {
      // The relative code is resolved against this schema's code ID before its short code is
      // parsed out, and fcode is updated in place.
      fcode = FieldCode.ParseRelative (fcode, this.Schema.Code.ID);
      return FieldCode.ParseScode (ref fcode, null);
    }
  }
}
