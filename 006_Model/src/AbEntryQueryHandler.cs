/*
 * Turns address-book entry query clauses into query strings for the Valraria data layer, and hands
 * anything it does not recognise to the base handler. Do sends address, phone, phone-list, email
 * and email-list clauses to their own builders. ObjectClauseHandler walks the scope of one object,
 * or of the first of several objects, and wraps each recognised member in the matching clause
 * before calling those same builders. The Build overrides add handling for one string field and
 * for two entity-key fields. Some key ids are also recorded in defaultEntryUserKeys, which keeps
 * growing for as long as the same handler instance is used. Every fragment comes from
 * StringTableLoader format strings, and results with several parts are joined through Concat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

class AbEntryQueryHandler : ValrariaDataQueryHandler<IAbEntryObject>
{
  /// <summary>
  /// Backing list that stays null until defaultEntryUserKeys is first read. Nothing here ever
  /// clears it, so keys collected by every Build(MxEntityKeyClause) call on this instance pile up
  /// in it.
  /// </summary>
  protected List<string> entryUserKeys = null;

  /// <summary>
  /// Creates the list on first access so that Build(MxEntityKeyClause) can append without a null
  /// check. The same list instance comes back on every read, so changes a caller makes to it are
  /// seen here too.
  /// </summary>
  public List<string> defaultEntryUserKeys
  {
    get
    {
      if (entryUserKeys == null)
      {
        entryUserKeys = new List<string>();
      }
      return entryUserKeys;
    }
  }

  /// <summary>
  /// The base keeps both contexts; BuildAddress reads them back through Context and DateTimeContext
  /// to set up a nested AddressQueryHandler.
  /// </summary>
  public AbEntryQueryHandler(IAccessContext c, IDateTimeContext d) : base(c, d)
  {
  }

  /// <summary>
  /// The type tests run in order and the first match wins. Any other clause type, including
  /// StringClause and MxEntityKeyClause, goes to base.Do.
  /// </summary>
  override public string Do(Clause o)
  {
    if (o is AddressClause)
    {
      return BuildAddress((AddressClause)o);
    }
    else if (o is PhoneClause)
    {
      return BuildPhone((PhoneClause)o);
    }
    else if (o is PhoneEnumClause)
    {
      return BuildPhoneEnum((PhoneEnumClause)o);
    }
    else if (o is EmailClause)
    {
      return BuildEmail((EmailClause)o);
    }
    else if (o is EmailEnumClause)
    {
      return BuildEmailEnum((EmailEnumClause)o);
    }

    return base.Do(o);
  }

  /// <summary>
  /// Only the string field whose schema code id equals entry 16571 is handled here; every other
  /// string field goes straight to base.Build. For this field, an operator missing from the
  /// schema's Queryable list, or other than entries 18245, 18241 and 18253, throws
  /// DefaultQueryOperatorException before any text is built.
  /// </summary>
  override protected string Build(StringClause o)
  {
    if (o.Schema.Code.ID == StringTableLoader.GetString(16571))
    {
      if (o.Schema.Queryable.Contains(o.OP))
      {
        string op;
        if (o.OP == StringTableLoader.GetString(18245) || o.OP == StringTableLoader.GetString(18241) || o.OP == StringTableLoader.GetString(18253))
        {
          op = this.GetValrariaDataOp(o);
        }
        else
        {
          throw new DefaultQueryOperatorException(o);
        }

        // With no value, only operators 18245 and 18241 are allowed, and they yield a fragment
        // from format 47868 that holds just the mapped op. Operator 18253 with no value throws.
        if (!o.HasValue || !o.LowerItem.HasValue)
        {
          if (o.OP == StringTableLoader.GetString(18245) || o.OP == StringTableLoader.GetString(18241))
          {
            return String.Format(StringTableLoader.GetString(47868), op);
          }
          throw new DefaultQueryOperatorException(o);
        }
        else if (o.OP == StringTableLoader.GetString(18253))
        {
          // Operator 18253 with values builds one fragment per item: each item's Value goes
          // through format 49146, and BuildEnum combines the fragments under the mapped op.
          return this.BuildEnum(GetValrariaDataOp(o), o.Items, item => string.Format(StringTableLoader.GetString(49146), item.Value));
        }
        else
        {
          // The remaining allowed operators with a value give a single fragment from format 47789,
          // holding the mapped op and o.Value.
          return String.Format(StringTableLoader.GetString(47789), op, o.Value);
        }
      }
      else
      {
        throw new DefaultQueryOperatorException(o);
      }
    }

    return base.Build(o);
  }

  /// <summary>
  /// For one object, each scope key that equals one of six entries is cast to its concrete field
  /// type and built as its own clause with the same op. A value of a different type at that key
  /// makes the explicit cast throw InvalidCastException. Keys that match none of the six are
  /// skipped here. base.ObjectClauseHandler then runs over the same object, so ops ends up with
  /// these fragments first, in scope order, followed by whatever the base adds.
  /// </summary>
  override protected void ObjectClauseHandler(string op, IObject o, ref List<string> ops)
  {
    foreach (string k in o.GetScope())
    {
      IValue e = o[k];

      if (k == StringTableLoader.GetString(8980))
      {
        ops.Add(BuildPhone(new PhoneClause(op, ((PhoneField)e).Schema, (IPhone)e)));
      }
      else if (k == StringTableLoader.GetString(11525))
      {
        ops.Add(BuildAddress(new AddressClause(op, ((AddressObject)e).Schema, (IAddressObject)e)));
      }
      else if (k == StringTableLoader.GetString(54779))
      {
        ops.Add(BuildPhoneEnum(new PhoneEnumClause(op, ((PhoneEnumArray)e).Schema, (IPhoneEnumField)e)));
      }
      else if (k == StringTableLoader.GetString(11533))
      {
        ops.Add(BuildEmail(new EmailClause(op, ((EmailField)e).Schema, (IEmailField)e)));
      }
      else if (k == StringTableLoader.GetString(54658))
      {
        ops.Add(BuildEmailEnum(new EmailEnumClause(op, ((EmailEnumField)e).Schema, (IEmailEnumField)e)));
      }
      else if (k == StringTableLoader.GetString(16529))
      {
        // The key schema is fetched from the entry object's schema with 'as', so a schema entry
        // that is not a KeySchema reaches the clause as null.
        ops.Add(Build(new MxEntityKeyClause(op, ((AbEntryObject)o).Schema[k] as KeySchema, (AbEntryKey)e)));
      }
    }

    base.ObjectClauseHandler(op, o, ref ops);
  }

  /// <summary>
  /// Multi-object form. The scope and every schema come from items[0] alone, so items must be
  /// non-empty. ConvertAll casts each item's value at the same key, which expects every item to
  /// hold that key with the same field type, and one clause covering all items is built per key.
  /// </summary>
  override protected void ObjectClauseHandler(string op, List<IObject> items, ref List<string> ops)
  {
    foreach (string k in items[0].GetScope())
    {
      IValue e = items[0][k];

      if (k == StringTableLoader.GetString(8980))
      {
        ops.Add(BuildPhone(new PhoneClause(op, ((PhoneField)e).Schema, items.ConvertAll<IPhoneField>(i => (IPhoneField)i[k]))));
      }
      else if (k == StringTableLoader.GetString(11525))
      {
        ops.Add(BuildAddress(new AddressClause(op, ((AddressObject)e).Schema, items.ConvertAll<AddressObject>(i => (AddressObject)i[k]))));
      }
      else if (k == StringTableLoader.GetString(54779))
      {
        ops.Add(BuildPhoneEnum(new PhoneEnumClause(op, ((PhoneEnumArray)e).Schema, items.ConvertAll<PhoneEnumArray>(i => (PhoneEnumArray)i[k]))));
      }
      else if (k == StringTableLoader.GetString(11533))
      {
        ops.Add(BuildEmail(new EmailClause(op, ((EmailField)e).Schema, items.ConvertAll<EmailField>(i => (EmailField)i[k]))));
      }
      else if (k == StringTableLoader.GetString(54658))
      {
        ops.Add(BuildEmailEnum(new EmailEnumClause(op, ((EmailEnumField)e).Schema, items.ConvertAll<EmailEnumField>(i => (EmailEnumField)i[k]))));
      }
      else if (k == StringTableLoader.GetString(16529))
      {
        ops.Add(Build(new MxEntityKeyClause(op, ((AbEntryObject)items[0]).Schema[k] as KeySchema, items.ConvertAll<AbEntryKey>(i => (AbEntryKey)i[k]))));
      }
    }

    base.ObjectClauseHandler(op, items, ref ops);
  }

  /// <summary>
  /// Checks run in this order: the operator must be in the schema's Queryable list, the clause must
  /// have a value, and the operator must be entry 18245, 18241 or 18253. Each failed check throws
  /// before any text is built.
  /// </summary>
  override protected string Build(MxEntityKeyClause o)
  {
    if (!o.Schema.Queryable.Contains(o.OP))
    {
      throw new DefaultQueryOperatorException(o);
    }

    if (!o.HasValue)
    {
      throw new DefaultNullValueException(o);
    }

    string op = o.OP;
    if (op != StringTableLoader.GetString(18245) && op != StringTableLoader.GetString(18241) && op != StringTableLoader.GetString(18253))
    {
      throw new DefaultQueryOperatorException(o);
    }

    // Single-item case. For schema 16529, a key without an id gives format 47684 with only the
    // mapped op; a key with an id gives format 47732 with the op and the id.
    if (o.Count == 1)
    {
      if (o.Schema.Code.ID == StringTableLoader.GetString(16529))
      {
        if (!o.LowerItem.HasId)
        {
          return String.Format(StringTableLoader.GetString(47684), this.GetValrariaDataOp(o));
        }
        return String.Format(StringTableLoader.GetString(47732), this.GetValrariaDataOp(o), o.LowerItem.Id);
      }

      // For schema 16533, an id that starts with entry 30486 has its first character dropped; the
      // rest is wrapped in a UidKey and its Value is recorded in defaultEntryUserKeys. The clause
      // still falls through to base.Build afterwards.
      if (o.Schema.Code.ID == StringTableLoader.GetString(16533))
      {
        if (o.LowerItem.HasId && o.LowerItem.Id.StartsWith(StringTableLoader.GetString(30486)))
        {
          defaultEntryUserKeys.Add(new UidKey(o.LowerItem.Id.Substring(1), false).Value);
        }
        else if (o.OrRelated || o.LowerItem.HasId && !o.LowerItem.HasNumber)
        {
          return String.Format(StringTableLoader.GetString(32961), o.LowerItem.Id);
        }
      }

      return base.Build(o);
    }

    // Several items for schema 16529 are combined by BuildEnum under the op from entry 32897. A
    // key without an id uses format 47684 with the mapped op, and a key with an id uses 49040 with
    // that id.
    if (o.Schema.Code.ID == StringTableLoader.GetString(16529))
    {
      return this.BuildEnum(StringTableLoader.GetString(32897), o.Items, key =>
      {
        if (!key.HasId)
        {
          return String.Format(StringTableLoader.GetString(47684), this.GetValrariaDataOp(o));
        }
        return String.Format(StringTableLoader.GetString(49040), key.Id);
      });
    }

    // For schema 16533, if any item has a prefixed id, every prefixed item is recorded and the
    // whole clause then goes to base.Build, whatever OrRelated is. For example, with three items
    // of which two are prefixed, two UidKey values are appended and base.Build receives all three
    // items. Only when no item is prefixed does OrRelated choose a BuildEnum over format 32961.
    if (o.Schema.Code.ID == StringTableLoader.GetString(16533))
    {
      if (o.Items.Exists(key => key.HasId && key.Id.StartsWith(StringTableLoader.GetString(30486))))
      {
        defaultEntryUserKeys.AddRange(o.Items.FindAll(key => key.HasId && key.Id.StartsWith(StringTableLoader.GetString(30486))).ConvertAll<string>(key => new UidKey(key.Id.Substring(1), false).Value));
      }
      else if (o.OrRelated)
      {
        return this.BuildEnum(StringTableLoader.GetString(32897), o.Items, key => String.Format(StringTableLoader.GetString(32961), key.Id));
      }
    }

    return base.Build(o);
  }

  protected string BuildAddress(AddressClause c)
  {
    // A new AddressQueryHandler is built on every call, sharing this handler's access and
    // date-time contexts, and the clause is passed to its Do.
    return new AddressQueryHandler(this.Context, this.DateTimeContext).Do(c);
  }

  /// <summary>
  /// Six operators are accepted. The clause and its lower item must both have values, and a lower
  /// item that carries property 17697 is rejected as not queryable.
  /// </summary>
  protected string BuildPhone(PhoneClause c)
  {
    string op = c.OP;
    if (op != StringTableLoader.GetString(18245)
      && op != StringTableLoader.GetString(17649)
      && op != StringTableLoader.GetString(18241)
      && op != StringTableLoader.GetString(11552)
      && op != StringTableLoader.GetString(31543)
      && op != StringTableLoader.GetString(31550))
    {
      throw new DefaultQueryOperatorException(c);
    }

    if (!c.HasValue || !c.LowerItem.HasValue)
    {
      throw new DefaultNullValueException(c);
    }

    if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(17697)))
    {
      throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
    }

    List<string> ret = new List<string>();
    // k is the slot number handed to every phone format: schema code 8985 gives 2, 8992 gives 3,
    // 9007 gives 4, and any other code gives 1. The comparison uses FieldCode.Equals rather than
    // ==.
    int k;
    if (FieldCode.Equals(c.Schema.Code.ID, StringTableLoader.GetString(8985)))
    {
      k = 2;
    }
    else if (FieldCode.Equals(c.Schema.Code.ID, StringTableLoader.GetString(8992)))
    {
      k = 3;
    }
    else if (FieldCode.Equals(c.Schema.Code.ID, StringTableLoader.GetString(9007)))
    {
      k = 4;
    }
    else
    {
      k = 1;
    }

    // When op contains entry 39399, the clause needs exactly two items, and the upper item must be
    // valued and must not carry 17697. Each of the properties 18395, 9014 and 28560 that is set on
    // both bounds adds one fragment holding the lower and upper values; an empty string on either
    // bound throws with that property's name.
    if (op.Contains(StringTableLoader.GetString(39399)))
    {
      if (c.Count != 2)
      {
        throw new DefaultNullValueException(c);
      }
      else if (!c.UpperItem.HasValue)
      {
        throw new DefaultNullValueException(c);
      }
      else if (c.UpperItem.HasPropertyValue(StringTableLoader.GetString(17697)))
      {
        throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
      }

      // A property that is set on only one of the two bounds is skipped silently rather than
      // treated as an error.
      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(18395)) && c.UpperItem.HasPropertyValue(StringTableLoader.GetString(18395)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value == "" || c.UpperItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
        {
          throw new DefaultNullValueException(StringTableLoader.GetString(18395), c);
        }

        ret.Add(String.Format(StringTableLoader.GetString(47653)
          , this.GetValrariaDataOp(c)
          , k
          , c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value
          , c.UpperItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value
        ));
      }

      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(9014)) && c.UpperItem.HasPropertyValue(StringTableLoader.GetString(9014)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(9014)).Value == "" || c.UpperItem.Property<StringValue>(StringTableLoader.GetString(9014)).Value == "")
        {
          throw new DefaultNullValueException(StringTableLoader.GetString(9014), c);
        }

        ret.Add(String.Format(StringTableLoader.GetString(47554)
          , this.GetValrariaDataOp(c)
          , k
          , c.LowerItem.Property<StringValue>(StringTableLoader.GetString(9014)).Value
          , c.UpperItem.Property<StringValue>(StringTableLoader.GetString(9014)).Value
        ));
      }

      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(28560)) && c.UpperItem.HasPropertyValue(StringTableLoader.GetString(28560)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(28560)).Value == "" || c.UpperItem.Property<StringValue>(StringTableLoader.GetString(28560)).Value == "")
        {
          throw new DefaultNullValueException(StringTableLoader.GetString(28560), c);
        }

        ret.Add(String.Format(StringTableLoader.GetString(47597)
          , this.GetValrariaDataOp(c)
          , k
          , c.LowerItem.Property<StringValue>(StringTableLoader.GetString(28560)).Value
          , c.UpperItem.Property<StringValue>(StringTableLoader.GetString(28560)).Value
        ));
      }
    }
    else
    {
      // Single-value form. Each property that is set adds one fragment: an empty string picks the
      // value-less format (47495, 47449 or 47415), and any other value picks the valued one
      // (47546, 47378 or 47335). For example, schema 8992 with property 9014 set to "" yields
      // String.Format(entry 47449, op, 3).
      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(18395)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
        {
          ret.Add(String.Format(StringTableLoader.GetString(47495), this.GetValrariaDataOp(c), k));
        }
        else
        {
          ret.Add(String.Format(StringTableLoader.GetString(47546), this.GetValrariaDataOp(c), k, c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value));
        }
      }
      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(9014)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(9014)).Value == "")
        {
          ret.Add(String.Format(StringTableLoader.GetString(47449), this.GetValrariaDataOp(c), k));
        }
        else
        {
          ret.Add(String.Format(StringTableLoader.GetString(47378), this.GetValrariaDataOp(c), k, c.LowerItem.Property<StringValue>(StringTableLoader.GetString(9014)).Value));
        }
      }
      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(28560)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(28560)).Value == "")
        {
          ret.Add(String.Format(StringTableLoader.GetString(47415), this.GetValrariaDataOp(c), k));
        }
        else
        {
          ret.Add(String.Format(StringTableLoader.GetString(47335), this.GetValrariaDataOp(c), k, c.LowerItem.Property<StringValue>(StringTableLoader.GetString(28560)).Value));
        }
      }
    }
    // No fragment means none of the three properties was set, which is reported as a null value. A
    // single fragment is returned unchanged, and two or more are joined by Concat under the op
    // mapped from entry 39371.
    if (ret.Count == 0)
    {
      throw new DefaultNullValueException(c);
    }
    else if (ret.Count == 1)
    {
      return ret[0];
    }
    return this.Concat(this.GetValrariaDataOp(StringTableLoader.GetString(39371)), ret);
  }

  /// <summary>
  /// Uses the same operator set and the same phone formats as BuildPhone, but applies them to each
  /// slot 0 to 3 of the lower item, passing ii + 1 where BuildPhone passes k. Slot 0 therefore
  /// formats as 1 and slot 3 as 4, the same numbers BuildPhone derives from the schema code.
  /// </summary>
  protected string BuildPhoneEnum(PhoneEnumClause c)
  {
    string op = c.OP;
    if (op != StringTableLoader.GetString(18245)
      && op != StringTableLoader.GetString(17649)
      && op != StringTableLoader.GetString(18241)
      && op != StringTableLoader.GetString(11552)
      && op != StringTableLoader.GetString(31543)
      && op != StringTableLoader.GetString(31550))
    {
      throw new DefaultQueryOperatorException(c);
    }

    if (!c.HasValue)
    {
      throw new DefaultNullValueException(c);
    }

    List<string> ret = new List<string>();
    // Slots that are absent are skipped. A slot that is present but has no value, or that contains
    // 17697, throws.
    for (int ii = 0; ii < 4; ii++)
    {
      if (!(c.LowerItem.HasItem(ii)))
      {
        continue;
      }
      else if (!c.LowerItem.HasItemValue(ii))
      {
        throw new DefaultNullValueException(c);
      }
      else if (c.LowerItem[ii].Contains(StringTableLoader.GetString(17697)))
      {
        throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
      }


      // Fragments for one slot are collected in l. One fragment goes into ret unchanged, and
      // several are first joined by Concat, so the result nests per-slot groups inside the final
      // Concat. A slot where no property is set adds nothing.
      List<string> l = new List<string>(8);
      if (op.Contains(StringTableLoader.GetString(39399)))
      {
        // The two-bound form is checked per slot: the upper item must have a value at the same
        // index, and that value must not contain 17697.
        if (c.Count != 2)
        {
          throw new DefaultNullValueException(c);
        }
        else if (!c.UpperItem.HasItemValue(ii))
        {
          throw new DefaultNullValueException(c);
        }
        else if (c.UpperItem[ii].Contains(StringTableLoader.GetString(17697)))
        {
          throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
        }

        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(18395)) && c.UpperItem[ii].HasPropertyValue(StringTableLoader.GetString(18395)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value == "" || c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
          {
            throw new DefaultNullValueException(StringTableLoader.GetString(18395), c);
          }

          l.Add(String.Format(StringTableLoader.GetString(47653)
            , this.GetValrariaDataOp(c)
            , (ii + 1)
            , c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value
            , c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value
          ));
        }

        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(9014)) && c.UpperItem[ii].HasPropertyValue(StringTableLoader.GetString(9014)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(9014)).Value == "" || c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(9014)).Value == "")
          {
            throw new DefaultNullValueException(StringTableLoader.GetString(9014), c);
          }

          l.Add(String.Format(StringTableLoader.GetString(47554)
            , this.GetValrariaDataOp(c)
            , (ii + 1)
            , c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(9014)).Value
            , c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(9014)).Value
          ));
        }

        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(28560)) && c.UpperItem[ii].HasPropertyValue(StringTableLoader.GetString(28560)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(28560)).Value == "" || c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(28560)).Value == "")
          {
            throw new DefaultNullValueException(StringTableLoader.GetString(28560), c);
          }

          l.Add(String.Format(StringTableLoader.GetString(47597)
            , this.GetValrariaDataOp(c)
            , (ii + 1)
            , c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(28560)).Value
            , c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(28560)).Value
          ));
        }
      }
      else
      {
        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(18395)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
          {
            l.Add(String.Format(StringTableLoader.GetString(47495), this.GetValrariaDataOp(c), (ii + 1)));
          }
          else
          {
            l.Add(String.Format(StringTableLoader.GetString(47546), this.GetValrariaDataOp(c), (ii + 1), c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value));
          }
        }
        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(9014)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(9014)).Value == "")
          {
            l.Add(String.Format(StringTableLoader.GetString(47449), this.GetValrariaDataOp(c), (ii + 1)));
          }
          else
          {
            l.Add(String.Format(StringTableLoader.GetString(47378), this.GetValrariaDataOp(c), (ii + 1), c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(9014)).Value));
          }
        }
        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(28560)))
        {
          if ((c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(28560)).Value == ""))
          {
            l.Add(String.Format(StringTableLoader.GetString(47415), this.GetValrariaDataOp(c), (ii + 1)));
          }
          else
          {
            l.Add(String.Format(StringTableLoader.GetString(47335), this.GetValrariaDataOp(c), (ii + 1), c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(28560)).Value));
          }
        }
      }
      if (l.Count == 1)
      {
        ret.Add(l[0]);
      }
      else if (l.Count > 1)
      {
        ret.Add(this.Concat(this.GetValrariaDataOp(StringTableLoader.GetString(39371)), l));
      }
    }
    // All slots together yielding nothing throws; otherwise the join is the same as in BuildPhone.
    if (ret.Count == 0)
    {
      throw new DefaultNullValueException(c);
    }
    else if (ret.Count == 1)
    {
      return ret[0];
    }
    return this.Concat(this.GetValrariaDataOp(StringTableLoader.GetString(39371)), ret);
  }

  /// <summary>
  /// Mirrors BuildPhoneEnum but walks only slots 0 to 2 and looks only at properties 18395 and
  /// 11525. It uses the email formats: 47347 and 47271 for the two-bound form, 47168 and 47106 for
  /// property 18395, and 47144 and 49127 for property 11525.
  /// </summary>
  protected string BuildEmailEnum(EmailEnumClause c)
  {
    string op = c.OP;
    if (op != StringTableLoader.GetString(18245)
      && op != StringTableLoader.GetString(17649)
      && op != StringTableLoader.GetString(18241)
      && op != StringTableLoader.GetString(11552)
      && op != StringTableLoader.GetString(31543)
      && op != StringTableLoader.GetString(31550))
    {
      throw new DefaultQueryOperatorException(c);
    }

    if (!c.HasValue)
    {
      throw new DefaultNullValueException(c);
    }

    List<string> ret = new List<string>();
    for (int ii = 0; ii < 3; ii++)
    {
      if (!(c.LowerItem.HasItem(ii)))
      {
        continue;
      }
      else if (!c.LowerItem.HasItemValue(ii))
      {
        throw new DefaultNullValueException(c);
      }
      else if (c.LowerItem[ii].Contains(StringTableLoader.GetString(17697)))
      {
        throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
      }


      List<string> l = new List<string>(8);
      // The two-bound form needs two items and a valued upper slot at the same index; each
      // property set on both bounds adds one fragment, and an empty value on either bound throws.
      if (op.Contains(StringTableLoader.GetString(39399)))
      {
        if (c.Count != 2)
        {
          throw new DefaultNullValueException(c);
        }
        else if (!c.UpperItem.HasItemValue(ii))
        {
          throw new DefaultNullValueException(c);
        }
        else if (c.UpperItem[ii].Contains(StringTableLoader.GetString(17697)))
        {
          throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
        }

        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(18395)) && c.UpperItem[ii].HasPropertyValue(StringTableLoader.GetString(18395)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value == "" || c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
          {
            throw new DefaultNullValueException(StringTableLoader.GetString(18395), c);
          }

          l.Add(String.Format(StringTableLoader.GetString(47347)
            , this.GetValrariaDataOp(c)
            , (ii + 1)
            , c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value
            , c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value
          ));
        }

        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(11525)) && c.UpperItem[ii].HasPropertyValue(StringTableLoader.GetString(11525)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(11525)).Value == "" || c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(11525)).Value == "")
          {
            throw new DefaultNullValueException(StringTableLoader.GetString(11525), c);
          }

          l.Add(String.Format(StringTableLoader.GetString(47271)
            , this.GetValrariaDataOp(c)
            , (ii + 1)
            , c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(11525)).Value
            , c.UpperItem[ii].Property<StringValue>(StringTableLoader.GetString(11525)).Value
          ));
        }
      }
      else
      {
        // In the single-value form, an empty string picks the value-less email format and any
        // other value picks the valued one, with the slot number ii + 1.
        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(18395)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
          {
            l.Add(String.Format(StringTableLoader.GetString(47168), this.GetValrariaDataOp(c), (ii + 1)));
          }
          else
          {
            l.Add(String.Format(StringTableLoader.GetString(47106), this.GetValrariaDataOp(c), (ii + 1), c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(18395)).Value));
          }
        }
        if (c.LowerItem[ii].HasPropertyValue(StringTableLoader.GetString(11525)))
        {
          if (c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(11525)).Value == "")
          {
            l.Add(String.Format(StringTableLoader.GetString(47144), this.GetValrariaDataOp(c), (ii + 1)));
          }
          else
          {
            l.Add(String.Format(StringTableLoader.GetString(49127), this.GetValrariaDataOp(c), (ii + 1), c.LowerItem[ii].Property<StringValue>(StringTableLoader.GetString(11525)).Value));
          }
        }
      }
      if (l.Count == 1)
      {
        ret.Add(l[0]);
      }
      else if (l.Count > 1)
      {
        ret.Add(this.Concat(this.GetValrariaDataOp(StringTableLoader.GetString(39371)), l));
      }
    }
    if (ret.Count == 0)
    {
      throw new DefaultNullValueException(c);
    }
    else if (ret.Count == 1)
    {
      return ret[0];
    }
    return this.Concat(this.GetValrariaDataOp(StringTableLoader.GetString(39371)), ret);
  }

  /// <summary>
  /// Runs the same operator, value and 17697 checks as BuildPhone. k is 2 for schema code 11538, 3
  /// for 11545 and 1 otherwise, and it feeds the same formats that BuildEmailEnum fills with ii +
  /// 1.
  /// </summary>
  protected string BuildEmail(EmailClause c)
  {
    string op = c.OP;
    if (op != StringTableLoader.GetString(18245)
      && op != StringTableLoader.GetString(17649)
      && op != StringTableLoader.GetString(18241)
      && op != StringTableLoader.GetString(11552)
      && op != StringTableLoader.GetString(31543)
      && op != StringTableLoader.GetString(31550))
    {
      throw new DefaultQueryOperatorException(c);
    }

    if (!c.HasValue || !c.LowerItem.HasValue)
    {
      throw new DefaultNullValueException(c);
    }
    else if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(17697)))
    {
      throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
    }

    List<string> ret = new List<string>();
    int k;
    if (FieldCode.Equals(c.Schema.Code.ID, StringTableLoader.GetString(11538)))
    {
      k = 2;
    }
    else if (FieldCode.Equals(c.Schema.Code.ID, StringTableLoader.GetString(11545)))
    {
      k = 3;
    }
    else
    {
      k = 1;
    }

    // Two-bound form, as in BuildPhone but limited to properties 18395 and 11525: exactly two
    // items, a valued upper item without 17697, and one fragment for each property set on both
    // bounds.
    if (op.Contains(StringTableLoader.GetString(39399)))
    {
      if (c.Count != 2)
      {
        throw new DefaultNullValueException(c);
      }
      else if (!c.UpperItem.HasValue)
      {
        throw new DefaultNullValueException(c);
      }
      else if (c.UpperItem.HasPropertyValue(StringTableLoader.GetString(17697)))
      {
        throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, StringTableLoader.GetString(17697), c);
      }

      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(18395)) && c.UpperItem.HasPropertyValue(StringTableLoader.GetString(18395)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value == "" || c.UpperItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
        {
          throw new DefaultNullValueException(StringTableLoader.GetString(18395), c);
        }

        ret.Add(String.Format(StringTableLoader.GetString(47347)
          , this.GetValrariaDataOp(c)
          , k
          , c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value
          , c.UpperItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value
        ));
      }

      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(11525)) && c.UpperItem.HasPropertyValue(StringTableLoader.GetString(11525)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(11525)).Value == "" || c.UpperItem.Property<StringValue>(StringTableLoader.GetString(11525)).Value == "")
        {
          throw new DefaultNullValueException(StringTableLoader.GetString(11525), c);
        }

        ret.Add(String.Format(StringTableLoader.GetString(47271)
          , this.GetValrariaDataOp(c)
          , k
          , c.LowerItem.Property<StringValue>(StringTableLoader.GetString(11525)).Value
          , c.UpperItem.Property<StringValue>(StringTableLoader.GetString(11525)).Value
        ));
      }
    }
    else
    {
      // For example, schema 11545 with property 11525 set to "a" yields String.Format(entry 49127,
      // op, 3, "a"), while an empty string would pick entry 47144 with no value.
      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(18395)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value == "")
        {
          ret.Add(String.Format(StringTableLoader.GetString(47168), this.GetValrariaDataOp(c), k));
        }
        else
        {
          ret.Add(String.Format(StringTableLoader.GetString(47106), this.GetValrariaDataOp(c), k, c.LowerItem.Property<StringValue>(StringTableLoader.GetString(18395)).Value));
        }
      }
      if (c.LowerItem.HasPropertyValue(StringTableLoader.GetString(11525)))
      {
        if (c.LowerItem.Property<StringValue>(StringTableLoader.GetString(11525)).Value == "")
        {
          ret.Add(String.Format(StringTableLoader.GetString(47144), this.GetValrariaDataOp(c), k));
        }
        else
        {
          ret.Add(String.Format(StringTableLoader.GetString(49127), this.GetValrariaDataOp(c), k, c.LowerItem.Property<StringValue>(StringTableLoader.GetString(11525)).Value));
        }
      }
    }
    // Neither property being set is reported as a null value; a single fragment is returned
    // unchanged, and two are joined by Concat under the op mapped from entry 39371.
    if (ret.Count == 0)
    {
      throw new DefaultNullValueException(c);
    }
    else if (ret.Count == 1)
    {
      return ret[0];
    }
    return this.Concat(this.GetValrariaDataOp(StringTableLoader.GetString(39371)), ret);
  }
}
