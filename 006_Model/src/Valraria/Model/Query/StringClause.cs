/*
 * Builds a query condition on a string field. It is a ValueClause over IStringValue that keeps the
 * field schema and passes its Code to the base. Constructors take either ready IStringValue
 * objects or plain strings. Plain strings are wrapped in objects made by the schema when it is a
 * StringSchema, and in StringValue otherwise. ToXml and ParseXml write and read the items as
 * String elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace Valraria.Model.Query {
  public class StringClause : ValueClause<IStringValue> {

    public MxFieldSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema() {
      return Schema;
    }

    /// <summary>
    /// Value and LowerValue both read the lower item. Each of these properties, and UpperValue,
    /// throws NullReferenceException if its item is null.
    /// </summary>
    public string Value {
      get { return LowerItem.Value; }
    }

    public string LowerValue {
      get { return LowerItem.Value; }
    }

    public string UpperValue {
      get { return UpperItem.Value; }
    }


    /// constructor stuff
    public StringClause(string op, MxFieldSchema sch) : base(op, sch.Code) { Schema = sch; }
    public StringClause(string op, MxFieldSchema sch, IStringValue item) : base(op, sch.Code, item) { Schema = sch; }
    public StringClause(string op, MxFieldSchema sch, IStringValue lb, IStringValue ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public StringClause(string op, MxFieldSchema sch, IEnumerable<IStringValue> items) : base(op, sch.Code, items) { Schema = sch; }

    public StringClause(string op, MxFieldSchema sch, string v) : base(op, sch.Code) {
      Schema = sch;
      if (Schema is StringSchema) {
        IStringValue s = Schema.CreateObject<IStringValue>();
        s.Value = v;
        SetValue(s);
      } else {
        IStringValue s = new StringValue(v);
        SetValue(s);
      }
    }

    /// <summary>
    /// The two strings go to SetValues as a two-element array, with the lower bound first.
    /// </summary>
    public StringClause(string op, MxFieldSchema sch, string lb, string ub) : base(op, sch.Code) {
      Schema = sch;
      if (Schema is StringSchema) {
        IStringValue l = Schema.CreateObject<IStringValue>();
        l.Value = lb;
        IStringValue u = Schema.CreateObject<IStringValue>();
        u.Value = ub;
        SetValues(new IStringValue[] { l, u });
      } else {
        IStringValue l = new StringValue(lb);
        IStringValue u = new StringValue(ub);
        SetValues(new IStringValue[] { l, u });
      }
    }

    public StringClause(string op, MxFieldSchema sch, IEnumerable<string> items) : base(op, sch.Code) {
      Schema = sch;
      if (Schema is StringSchema) {
        SetValues(items.Select<string, IStringValue>(c => {
          IStringValue s = Schema.CreateObject<IStringValue>();
          s.Value = c;
          return s;
        }));
      } else {
        // ToList is needed so ConvertAll can be called; each string becomes a StringValue.
        SetValues(items.ToList().ConvertAll(c => new StringValue(c)));
      }
    }

    /// <summary>
    /// Writes a document whose Valraria root holds a Value element with one String element per
    /// item. An item without a value gives an empty &lt;String /&gt;, and a null item list gives an
    /// empty Value element.
    /// </summary>
    public override string ToXml() {
      XElement r = new XElement("Value");
      if (Items != null) {
        foreach (var s in Items) {
          if (s.HasValue) {
            r.Add(new XElement("String", s.Value));
          } else {
            r.Add(new XElement("String"));
          }
        }
      }

      XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                                    new XElement("Valraria", r)
                                    );

      return XmlSchema.XmlToString(doc);
    }

    /// <summary>
    /// Replaces the items field with one StringValue for each String element anywhere in the
    /// document. The objects come from Schema.CreateObject even when the schema is not a
    /// StringSchema. Only a self-closing element counts as IsEmpty and is left without a value;
    /// &lt;String&gt;&lt;/String&gt; sets the value to an empty string.
    /// </summary>
    public override void ParseXml(string xml) {
      var doc = XmlSchema.StringToXml(xml);

      items = doc.Descendants("String").Select<XElement, StringValue>(c => {
        StringValue data = Schema.CreateObject<StringValue>();
        if (!c.IsEmpty) {
          data.Value = c.Value;
        }
        return data;
      }).ToList<IStringValue>();
    }

  }

}
