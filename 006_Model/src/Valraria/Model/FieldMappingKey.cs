/*
 * Integer key for field mapping entities, kept in two forms: the numeric Id and a string Value.
 * Assign builds Value by encoding the marker "FIELDMAPPING", a tab and the id as URL-safe Base64.
 * TryParse reverses this, checking the decoded tokens before it accepts a string.
 */
using Valraria.Data;
using System;

namespace Valraria.Model
{
    public class FieldMappingKey : MxInt32KeyBase
    {
        public FieldMappingKey()
            : base(Model.EntityType.FieldMapping)
        { }

        public FieldMappingKey(KeySchema schema)
            : base(schema, Model.EntityType.FieldMapping)
        { }

        public void Assign(FieldMappingKey key)
        {
            Value = key.Value;
            Id = key.Id;
        }

        public override void Assign(int id)
        {
            // For example, id 42 encodes the text "FIELDMAPPING", a tab, then "42".
            Value = EncodeUrlSafeBase64(@"FIELDMAPPING" + "\t" + id);
            Id = id;
        }

        public override bool TryParse(string skey)
        {
            try
            {
                string[] slist;

                if (TryDecodeTokens(out slist, skey) == false)
                {
                    return false;
                }

                // Exactly two tokens are required: the marker and the id.
                if (slist.Length != 2)
                {
                    return false;
                }

                if (FirstKeyEquals(slist, @"FIELDMAPPING") == false)
                {
                    return false;
                }

                Value = skey;
                // An id token that is not a number throws inside Convert, and the catch below
                // turns that into a false result.
                Id = Convert.ToInt32(slist[1]);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
