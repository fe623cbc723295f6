/*
 * Converts email objects to and from JSON, using "address" rather than "Key" as the default
 * property.
 */
using Newtonsoft.Json.Linq;
using System;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson
{
 public class EmailTransformer : MxEntityTransformer<EmailSchema, Email>
 {
  public EmailTransformer(EmailSchema sch) : base(sch, "address")
  {
  }

  public override ClauseTransformer CreateClauseTransformer()
  {
   throw new NotImplementedException();
  }
 }
}
