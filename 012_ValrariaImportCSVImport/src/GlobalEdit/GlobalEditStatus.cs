/*
 * Records a user's global edit progress as a configuration setting whose key pairs that user id
 * with "GlobalEditProgress". The processed count goes in IntValue and the total, as text, in
 * TextValue. The schema is built once in the constructor and reused for every read and save. Init
 * must run first: it checks whether the setting exists, creates or updates it with zero processed,
 * and remembers the total that later Update calls write back. UpdateFinal resets both numbers to
 * zero to mark that no edit is active.
 */
using System;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;

namespace Valraria.Import.CSVImport.GlobalEdit
{
    internal class GlobalEditStatus
    {

        QuaneTecClient m_client;
        ConfigurationSettingSchema m_schema;
        String m_UserId;
        /// <summary>
        /// Total remembered from Init; it stays 0 until Init runs, so an Update called before Init
        /// would write a total of 0.
        /// </summary>
        int m_total;


        public GlobalEditStatus(QuaneTecClient client, string sUserId)
        {
            m_client = client;
            m_schema = ConstructConfigSettingSchema(client.Environment);
            m_UserId = sUserId;
            m_total = 0;
        }

        public void Init(int total)
        {
            // m_total is only set after the write, so Init(200) stores IntValue 0 and TextValue
            // "200" and then keeps 200 for later updates.
            ConfigurationSetting setting = ConstructSetting(0, total, m_schema, m_UserId);
            CreateOrUpdateSetting(setting);
            m_total = total;

        }

        public void Update(int processed)
        {
            // With Init(200) done, Update(50) writes IntValue 50 and TextValue "200", saving over
            // the existing record rather than creating one.
            ConfigurationSetting setting = ConstructSetting(processed, m_total, m_schema, m_UserId);
            UpdateSetting(setting);
        }

        public void UpdateFinal()
        {
            // Will update the setting with no active global edit.
            ConfigurationSetting setting = ConstructSetting(0, 0, m_schema, m_UserId);
            UpdateSetting(setting);
        }


        /// <summary>
        /// Reads the user's setting first, so a missing record is created and an existing one is
        /// overwritten; if the read does not return SC_OK, nothing is written at all.
        /// </summary>
        void CreateOrUpdateSetting(ConfigurationSetting setting)
        {
            // Separate create/ update as not all supported
            ReadEntityOperation<ConfigurationSettingSchema, ConfigurationSetting> read =
                new ReadEntityOperation<ConfigurationSettingSchema, ConfigurationSetting>("ConfigurationSetting",
                    new ConfigurationSettingTransformer(m_schema),
                    m_schema,
                    new Scope().Add("key/{code1,code2,code3,code4}").Add("TextValue").Add("IntValue"),
                    new ConfigurationSettingKeyClause("Key", "$EQ", null, m_UserId, "GlobalEditProgress", null));

            var result = m_client.Execute(m_client.NotificationSetupRead, new Operation[] { read });


            if (result.Code == StatusCode.SC_OK)
            {
                var found = read.GetData().FirstOrDefault();
                if (found == null)
                {
                    CreateSetting(setting);
                }
                else
                {
                    UpdateSetting(setting);
                }

            }
        }

        void CreateSetting(ConfigurationSetting setting)
        {

            SaveEntityOperation<ConfigurationSettingSchema, ConfigurationSetting> create =
                new SaveEntityOperation<ConfigurationSettingSchema, ConfigurationSetting>("ConfigurationSetting",
                    new ConfigurationSettingTransformer(m_schema),
                    setting);

            var result = m_client.Execute(m_client.NotificationSetupCreate, new Operation[] { create });

            var i = result.Code;

        }

        void UpdateSetting(ConfigurationSetting setting)
        {

            SaveEntityOperation<ConfigurationSettingSchema, ConfigurationSetting> create =
                new SaveEntityOperation<ConfigurationSettingSchema, ConfigurationSetting>("ConfigurationSetting",
                    new ConfigurationSettingTransformer(m_schema),
                    setting);

            var result = m_client.Execute(m_client.NotificationSetupUpdate, new Operation[] { create });

            var i = result.Code;

        }

        static ConfigurationSetting ConstructSetting(int processed, int total, ConfigurationSettingSchema schema, string UserId)
        {

            ConfigurationSetting setting = new ConfigurationSetting(schema);
            // The key uses the same user id and "GlobalEditProgress" parts that the read in
            // CreateOrUpdateSetting filters on, so later saves reach that record.
            setting.Key.Assign(null, UserId, "GlobalEditProgress", null);
            setting.Property<MxInteger>("IntValue").Value = processed; // store processed
            setting.Property<MxString>("TextValue").Value = total.ToString();  // store total

            return setting;
        }

        static ConfigurationSettingSchema ConstructConfigSettingSchema(MxEnvironment env)
        {

            // Declares only Key, TextValue and IntValue, the three properties that the read scope
            // and ConstructSetting use.
            var schema = new ConfigurationSettingSchema(env, new FieldCode("/AdmnConfig"));
            schema.AddProperty("Key", code => new MxKeySchema(env, code, () => new ConfigurationSettingKey()));
            schema.AddProperty("TextValue", code => new MxStringSchema(env, code));
            schema.AddProperty("IntValue", code => new MxIntegerSchema(env, code));

            return schema;
        }



    }

}
