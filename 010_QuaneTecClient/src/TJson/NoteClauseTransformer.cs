/*
 * Converts note query clauses to and from JSON and is visible only inside the assembly. Both
 * overrides forward to the inherited routines with the NoteSchema given at construction.
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
  internal class NoteClauseTransformer : MxMultiValueClauseTransformer
  {
    public NoteSchema Schema { get; protected set; }

    public NoteClauseTransformer(NoteSchema schema)
    { Schema = schema; }

    public override bool Serialize(Clause from, ref JToken to)
    { return Serialize(Schema, from, ref to); }

    public override bool Deserialize(JToken from, ref Clause to)
    { return Deserialize(Schema, from, ref to); }
  }
}
