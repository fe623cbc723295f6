/*
 * Integer key for ColumnSetup records that turns an id into a URL-safe base64 token and back.
 * Assign encodes the token, TryParse decodes it and checks it, and CopyTo copies one key to
 * another by parsing the token again.
 */
using System;

namespace Valraria.Model
{
    public class ColumnSetupKey : MxInt32KeyBase
    {
        public ColumnSetupKey() : base(EntityType.ColumnSetup)
        {
        }

        public ColumnSetupKey(KeySchema schema) : base(schema, EntityType.ColumnSetup)
        {
        }

        public override void Assign(int id)
        {
            // Tokens are prefix, id and suffix joined by the separator, plus a fourth token only
            // when Revision > 1. Concatenating null adds nothing. For example, id 42 at revision 1
            // gives three tokens, and at revision 2 it gives four ending in "2".
            this.Value = MxKey.EncodeUrlSafeBase64(StringTableLoader.GetString(30035)
                    + StringTableLoader.GetString(16626) + Convert.ToString(id)
                    + StringTableLoader.GetString(16626) + StringTableLoader.GetString(30055)
            + (Revision > 1 ? StringTableLoader.GetString(16626) + Convert.ToString(Revision) : null));
            Id = id;
        }

        public override bool TryParse(string skey)
        {
            try
            {
                if (!MxKey.TryDecodeTokens(out var args, skey))
                    return false;

                // Only the two shapes Assign can produce are accepted: three tokens, or four with
                // a revision.
                if (!(args.Length == 3 || args.Length == 4))
                    return false;

                if (!MxKey.FirstKeyEquals(args, StringTableLoader.GetString(30035)))
                    return false;

                // A non-numeric id or revision makes Convert.ToInt32 throw; the catch below turns
                // that into false.
                var id = Convert.ToInt32(args[1]);
                var rev = args.Length == 4
                    ? Convert.ToInt32(args[3])
                    : 1;

                // Id 0 is rejected even when the token is well formed.
                if (id == 0)
                    return false;

                // Only revisions 1 and 2 pass. Value keeps the original string instead of a
                // re-encoding.
                switch (rev)
                {
                    case 1:
                    case 2:
                        Value = skey;
                        break;
                    default:
                        return false;
                }

                // Id and Revision change only after every check has passed, so a false result
                // leaves the key as it was.
                Id = id;
                Revision = rev;
            }

            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public override void CopyTo(IValue o)
        {
            var koy = o as ColumnSetupKey;
            if (koy is null)
                throw new MxInvalidCastException(o,
                    StringTableLoader.GetString(30049), null);

            // The TryParse result is ignored here. An empty source key clears the target instead.
            if (HasValue)
                koy.TryParse(Value);
            else
                koy.Clear();
        }
    }
}
