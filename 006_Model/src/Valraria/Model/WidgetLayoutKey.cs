using System;

namespace Valraria.Model
{
    public class WidgetLayoutKey : MxInt32KeyBase
    {
        private const string ObjectName = "WidgetLayout";


        public WidgetLayoutKey() : base(EntityType.WidgetLayout)
        {
        }

        public WidgetLayoutKey(KeySchema schema) : base(schema, EntityType.WidgetLayout)
        {
        }

        public void Assign(WidgetLayoutKey Key)
        {
            Value = Key.Value;
            Id = Key.Id;
        }

        /// <summary>
        /// assigns the given identifier to this key
        /// </summary>
        /// <param name="Id">the identifier</param>
        public override void Assign(Int32 Id)
        {
            // The value is the URL-safe Base64 of "WidgetLayout", a tab and the id; TryParse
            // expects this exact two-token form.
            Value = MxKey.EncodeUrlSafeBase64(string.Concat(ObjectName, "\t", Id));
            this.Id = Id;
        }

        /// <summary>
        /// try to parse the given string into a tokenized pair
        /// </summary>
        /// <param name="key">the string to parse</param>
        /// <returns>
        /// true if the parsing was successful. the assembly string must match the type and calling Id
        /// without the calling Id if the key represents an entity
        /// </returns>
        public override bool TryParse(string key)
        {
            try
            {
                String[] tkn;
                if (!MxKey.TryDecodeTokens(out tkn, key) ||
                    tkn.Length != 2 ||
                    !MxKey.FirstKeyEquals(tkn, ObjectName))
                    return false;
                // As in the other Int32 keys, Value is assigned before the id conversion, which
                // can throw and then return false.
                Value = key;
                Id = Convert.ToInt32(tkn[1]);
                return true;
            }
            catch (Exception) { return false; }

        }
    }
}
