/*
 * Builds a query condition on a phone-number field. It is a ValueClause over IPhone values that
 * keeps the PhoneSchema it was built from and passes only that schema's Code to the base class.
 * GetSchema returns the stored schema, and ToString writes the operator, the field code and the
 * phone value or values as text. Each constructor reads sch.Code before it stores the schema, so a
 * null schema throws NullReferenceException.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;


namespace Valraria.Model.Query {
  public class PhoneClause : ValueClause<IPhone> {

    public PhoneSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema() {
      return Schema;
    }


    // constructor stuff
    public PhoneClause(string op, PhoneSchema sch) : base(op, sch.Code) { Schema = sch; }
    public PhoneClause(string op, PhoneSchema sch, IPhone item) : base(op, sch.Code, item) { Schema = sch; }
    public PhoneClause(string op, PhoneSchema sch, IPhone lb, IPhone ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public PhoneClause(string op, PhoneSchema sch, IEnumerable<IPhone> items) : base(op, sch.Code, items) { Schema = sch; }

    /// <summary>
    /// There are three output shapes: a clause without a value gives "op code ()", a clause whose
    /// base reports HasValues gives "op code (lower : upper)", and any other clause prints only the
    /// lower item. Each phone prints as Type;CountryCode;AreaCode;Number.
    /// </summary>
    public override string ToString() {
      if (!HasValue) {
        return string.Format("{0} {1} ()", OP, Schema.Code.ToString());
      } else {
        if (HasValues) {
          // A property without a value prints as empty text but keeps its semicolon, so each part
          // stays in its place. For example, a phone with no Type, country 1, area 555 and number
          // 1234 gives ";1;555;1234". A null or valueless item leaves its side of the colon empty.
          var s = (LowerItem != null && LowerItem.HasValue) ? string.Format("{0};{1};{2};{3}", (LowerItem.Property<BooleanFieldValue>("Type").HasValue ? LowerItem.Property<BooleanFieldValue>("Type").Value.ToString() : ""),
                                                                                               (LowerItem.Property<StringValue>("CountryCode").HasValue ? LowerItem.Property<StringValue>("CountryCode").Value.ToString() : ""),
                                                                                               (LowerItem.Property<StringValue>("AreaCode").HasValue ? LowerItem.Property<StringValue>("AreaCode").Value.ToString() : ""),
                                                                                               (LowerItem.Property<StringValue>("Number").HasValue ? LowerItem.Property<StringValue>("Number").Value.ToString() : "")) : "";
          var e = (UpperItem != null && UpperItem.HasValue) ? string.Format("{0};{1};{2};{3}", (UpperItem.Property<BooleanFieldValue>("Type").HasValue ? UpperItem.Property<BooleanFieldValue>("Type").Value.ToString() : ""),
                                                                                               (UpperItem.Property<StringValue>("CountryCode").HasValue ? UpperItem.Property<StringValue>("CountryCode").Value.ToString() : ""),
                                                                                               (UpperItem.Property<StringValue>("AreaCode").HasValue ? UpperItem.Property<StringValue>("AreaCode").Value.ToString() : ""),
                                                                                               (UpperItem.Property<StringValue>("Number").HasValue ? UpperItem.Property<StringValue>("Number").Value.ToString() : "")) : "";

          return string.Format("{0} {1} ({2} : {3})", OP, Schema.Code.ToString(), s, e);
        } else {
          // Builds the same four-part text with concatenation, so a single value prints exactly as
          // one side of the range form would.
          var v = (LowerItem != null && LowerItem.HasValue) ? (LowerItem.Property<BooleanFieldValue>("Type").HasValue ? LowerItem.Property<BooleanFieldValue>("Type").Value.ToString() : "") + ";" +
                                       (LowerItem.Property<StringValue>("CountryCode").HasValue ? LowerItem.Property<StringValue>("CountryCode").Value.ToString() : "") + ";" +
                                       (LowerItem.Property<StringValue>("AreaCode").HasValue ? LowerItem.Property<StringValue>("AreaCode").Value.ToString() : "") + ";" +
                                       (LowerItem.Property<StringValue>("Number").HasValue ? LowerItem.Property<StringValue>("Number").Value.ToString() : "") : "";

          return string.Format("{0} {1} ({2})", OP, Schema.Code.ToString(), v);
        }
      }
    }
  }

}
