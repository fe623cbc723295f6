/*
 * Enumeration transformer for string items: the base class receives the enum schema, and each item
 * is converted by an MxStringItemTransformer built from the item schema.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
public class MxStringEnumTransformer : MxEnumTransformer<global::QuaneTec.Client.Object.MxStringItemSchema, global::QuaneTec.Client.Object.MxStringItem>
{
    public MxStringEnumTransformer(global::QuaneTec.Client.Object.MxStringEnumSchema sch) : base(sch)
    {
        T = new MxStringItemTransformer(sch.Item);
    }
}

}//namespace TJson
