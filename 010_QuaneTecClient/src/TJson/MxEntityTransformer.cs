/*
 * Generic base for entity transformers, where S is the entity schema and T the entity type, which
 * must also be usable as an MxMultiValue. Deserialize and Serialize check that the object is a T,
 * creating one from the schema when none is given. They then hand it to the inherited multi-value
 * routines.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
 public abstract class MxEntityTransformer<S,T> : MxMultiValueTransformer where S : MxEntitySchema where T: MxEntity<S>
 {
  public S Schema { get; protected set; }

  public MxEntityTransformer(S schema, string defaultProperty = "Key") : base(defaultProperty)
  { Schema = schema; }

  public override bool Deserialize(string code, JToken from, ref MxObject to)
  {
   MxMultiValue obj;
   if (to != null)
   {
    if ((obj = to as T) == null)
     throw new MxException("ERROR: invalid cast MxEntityTransformer::Deserialize");
   }
   else
    to = obj = (MxMultiValue) (Schema.CreateObject() as T);
   return TransformJson(code, from, ref obj);
  }

  public override bool Serialize(Scope scope, MxObject from, ref JToken to)
  {
   MxMultiValue obj;
   if ((obj = from as T) == null)
    throw new MxException("ERROR: invalid cast MxEntityTransformer::Serialize");
   return TransformObject(scope, obj, ref to);
  }

  /// <summary>
  /// Passes the schema code's ID to MX.ParseScode, which can change fcode through the ref.
  /// </summary>
  protected override string ParseScode(ref string fcode)
  {
   return MX.ParseScode(ref fcode, Schema.Code.ID);
  }
 }
}
