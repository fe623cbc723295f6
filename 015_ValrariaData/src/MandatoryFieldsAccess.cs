using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using BridaTix;
#if MXVER12
using Valraria.DataAccess;
#endif
using Valraria.Multilinguality_Documents;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
    public class MandatoryFieldsAccess : MxAbAccess
    {
        IConfig config;

        public MandatoryFieldsAccess(IMaHost maHost, string loginString)
        {
            bool initialized = false;
            try
            {
                InitAbFields(ref maHost, loginString);

                this.config = maHost.CreateObject(MaTableConstants.ConfigTable, loginString) as IConfig;

                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        void ClearConfig_2014()
        {
            this.config.Clear();
            MxAccess.ReleaseComObject(this.config);
        }

        public List<MandatoryFields> ReadList()
        {
            IDetailDefs details = base.m_pMaHost.CreateObject(MaTableConstants.DetailDefTable, base.m_sLoginString) as IDetailDefs;
            IDetailDefs cached = details;
            cached.Clear();
            cached.SetEnumValue("GROUP", "MANDATORY");
            cached.Type_Id = 59900;
            bool mandatoryAllowed = cached.Select(0);

            List<MandatoryFields> list = new List<MandatoryFields>();

            MandatoryFields company = Read(MandatoryFieldsOwner.Company);
            list.Add(company);
            if (!mandatoryAllowed)
            {
                company.m_FieldCol.Remove(43); // mfNAME
            }

            MandatoryFields individual = Read(MandatoryFieldsOwner.Individual);
            list.Add(individual);
            if (!mandatoryAllowed)
            {
                individual.m_FieldCol.Remove(43); // mfNAME
            }

            list.Add(Read(MandatoryFieldsOwner.Contact));
            list.Add(Read(MandatoryFieldsOwner.CS));
            list.Add(Read(MandatoryFieldsOwner.Opportunity));
            list.Add(Read(MandatoryFieldsOwner.CampaignAuto));
            list.Add(Read(MandatoryFieldsOwner.CampaignTradition));

            cached.Clear();
            MxAccess.ReleaseComObject(cached);
            return list;
        }

        public MandatoryFields Read(MandatoryFieldsOwner ownerType)
        {
            MandatoryFields mandatory = new MandatoryFields(ownerType, MxAbObject.GetAddressBookKeyFromConnectionId(base.m_pMaHost, base.m_sLoginString), base.GetLoggedInUserId(), this.fieldNamesResource);
            try
            {
                string key = ownerType.ToString();
                {
                    IConfig cached = this.config;
                    cached.Clear();
                    this.config.AppCode = "";
                    this.config.TaskCode = "";
                    this.config.KeyCode = "EXACTORG MANDMIN";
                    this.config.SubKeyCode = key;
                    if (this.config.Select(1))
                    {
                        mandatory.ParseMandatoryToString(this.config.CharValue);
                        this.config.EndSelect();
                    }
                }
                return mandatory;
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        public void Update(MandatoryFields mandatoryFields)
        {
            try
            {
                string key = mandatoryFields.Owner.ToString();
                string fieldCollString = mandatoryFields.ParseMandatoryToString();
                {
                    IConfig cached = this.config;
                    cached.Clear();
                    this.config.AppCode = "";
                    this.config.TaskCode = "";
                    this.config.KeyCode = "EXACTORG MANDMIN";
                    this.config.SubKeyCode = key;
                    if (this.config.Select(1))
                    {
                        this.config.CharValue = fieldCollString;
                        this.config.Update();
                        this.config.EndSelect();
                    }
                    else
                    {
                        this.config.Clear();
                        this.config.Record_Id = 0;
                        this.config.AppCode = "";
                        this.config.TaskCode = "";
                        this.config.KeyCode = "EXACTORG MANDMIN";
                        this.config.SubKeyCode = key;
                        this.config.CharValue = fieldCollString;
                        this.config.IntValue = 3;
                        this.config.Insert();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ClearConfig_2014();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
