/*
 * Builds, in code, the schema for ConfigurationSetting records rooted at the /ConfigurationSetting
 * field code, with a key, an integer value and a text value, and then a transformer over that
 * schema.
 */
using System;
using Newtonsoft.Json;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;

namespace QuaneTec.Client
{
    public class ConfigurationSettingAccess : Access
    {
        /// <summary>
        /// Current ConfigurationSetting object schema
        /// </summary>
        public ConfigurationSettingSchema Schema { get; protected set; }
        public MxEntityTransformer<ConfigurationSettingSchema, ConfigurationSetting> Transformer { get; protected set; }

        #region Constructors
        public ConfigurationSettingAccess(QuaneTecClient client)
            : base(client)
        {
            // Unlike the other access classes, this one is not given a schema; it makes one here
            // from the client's environment, which works because the base constructor has already
            // set the client.
            Schema = new ConfigurationSettingSchema(this.client.Environment, new FieldCode(@"/ConfigurationSetting"));
            // Each property is added with a factory that receives its field code; the key factory
            // also gives a way to make new empty ConfigurationSettingKey instances.
            Schema.AddProperty("Key", (FieldCode code) => { return new MxKeySchema(this.client.Environment, code, () => { return new ConfigurationSettingKey(); }); });
            Schema.AddProperty("IntValue", (FieldCode code) => { return new MxIntegerSchema(this.client.Environment, code); });
            Schema.AddProperty("TextValue", (FieldCode code) => { return new MxStringSchema(this.client.Environment, code); });
            Transformer = new ConfigurationSettingTransformer(Schema);
        }
        #endregion

        #region Service Call Methods
        public bool Exists(ConfigurationSettingKey key)
        {
            return false;
        }
        public bool Get(ConfigurationSettingKey key, out int IntValue, out string TextValue)
        {
            IntValue = 0;
            TextValue = null;
            return false;
        }
        public bool Set(ConfigurationSettingKey key, int IntValue, string TextValue)
        {
            return false;
        }
        public bool Clear(ConfigurationSettingKey key)
        {
            return false;
        }
        #endregion
    }
}
