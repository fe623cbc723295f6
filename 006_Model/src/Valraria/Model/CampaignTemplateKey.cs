/*
 * Encodes a campaign template's numeric id into a URL-safe Base64 key and parses such keys back
 * into Value and Id.
 */
using System;

namespace Valraria.Model
{
   /// <summary>
   /// The key of a campaign template.
   /// </summary>
   public class CampaignTemplateKey : MxInt64KeyBase
   {
      protected const string ObjectType = "MarketingPlan";

      public CampaignTemplateKey(KeySchema schema) : base(schema, EntityType.CampaignTemplate)
      {
      }

      internal CampaignTemplateKey() : base(EntityType.CampaignTemplate)
      {
      }

      public override void Assign(long Id)
      {
         // The plain text is two string-table entries followed by the id's decimal text, all
         // Base64 encoded into Value.
         Value = MxKey.EncodeUrlSafeBase64(string.Concat(StringTable.GetString(16620), StringTable.GetString(16626), Id));
         this.Id = Id;
      }

      public override bool TryParse(string key)
      {
         try
         {
            string[] tokens;
            // A key is accepted only if it decodes into exactly two tokens whose first matches the
            // first string-table entry used by Assign. Any exception, such as a non-numeric second
            // token, returns false.
            if (!MxKey.TryDecodeTokens(out tokens, key))
               return false;
            if (tokens.Length != 2)
               return false;
            if (!MxKey.FirstKeyEquals(tokens, StringTable.GetString(16620)))
               return false;

            Value = key;
            Id = Convert.ToInt64(tokens[1]);
         }
         catch (Exception)
         {
            return false;
         }
         return true;
      }
   }
}
