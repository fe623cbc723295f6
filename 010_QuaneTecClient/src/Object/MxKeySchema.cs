/*
 * Sealed schema for key fields whose key type is chosen by the caller. Either constructor stores
 * the given factory, and every CreateObject call invokes it, as AuditLogSchema does with
 * AuditLogKey.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
    [JsonConverter(typeof(MxObjectSchemaJsonConverter))]
    public sealed class MxKeySchema : MxSchema
    {
        #region Construstors

        /// <summary>
        /// Invoked with no null check, so a key schema needs a factory before CreateObject is
        /// called.
        /// </summary>
        private Func<MxKey> KeyCreator;
        public MxKeySchema(MxEnvironment env, FieldCode code, Func<MxKey> keyCreator)
            : base(env, code)
        {
            this.KeyCreator = keyCreator;
        }

        public MxKeySchema(MxEnvironment env, FieldCode code, Func<MxKey> keyCreator, SchemaEntry o)
            : base(env, code, o)
        {
            this.KeyCreator = keyCreator;
        }
        #endregion Constructors

        #region Overrides

        public override MxObject CreateObject()
        {
            return this.KeyCreator.Invoke();
        }

        #endregion Overrides
    } // class MxKeySchema
} // namespace QuaneTec.Client.Object
