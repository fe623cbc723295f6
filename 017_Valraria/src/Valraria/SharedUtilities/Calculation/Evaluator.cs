/*
 * Recalculates a stored calculated user-defined field for database records, either for one record
 * or for every record of the kind the field belongs to. An Evaluator pairs a PostfixFormula with
 * the target field's metadata: the record kind, the detail type id under which results are stored,
 * and a style mask that selects string, date or numeric output. RecalculateForAll pages through
 * client, case, opportunity or campaign records and fills one Client per record with basic fields,
 * looked-up names and detail values. It then evaluates the formula and inserts, updates or deletes
 * the stored detail row. The static LookUpExtended methods batch the name lookups for a whole
 * page, while getObjectFromMaDetail and copyObjectToMaDetail convert between detail columns and
 * formula values.
 */
namespace Valraria.SharedUtilities.Calculation
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Runtime.InteropServices;

    using BridaTix;

    /// <summary>
    /// Holds one formula and the target field's metadata. Either constructor must complete before
    /// any Recalculate call, because both recalculation paths read m_type_id, m_returnType and
    /// m_style_id, and the bulk path also reads m_client_type.
    /// </summary>
    internal class Evaluator
    {
        #region Members

        /// <summary>
        /// Basic fields the formula reads, as reported by the formula; when this list is empty,
        /// every FieldConversion copy step below is skipped.
        /// </summary>
        private List<PostfixFormula.FieldItem> m_indexedBasicFields;
        /// <summary>
        /// Detail-stored fields the formula reads. Its Count is the number of slots in each
        /// Client.udfValues, and the field type of slot i decides the defaults FinishClient
        /// supplies.
        /// </summary>
        private List<PostfixFormula.FieldItem> m_indexedUDFs;
        private PostfixFormula m_formula;
        /// <summary>
        /// Record kind of the target field. Values up to 7 are bit sets over client record types
        /// (bits 1, 2 and 4), while 32, 256 and 32768 select the case, campaign and opportunity
        /// sources in RecalculateForAll; any other value makes RecalculateForAll return at once.
        /// </summary>
        private int m_client_type;
        /// <summary>
        /// Detail type id under which each calculated result is looked up, inserted, updated or
        /// deleted.
        /// </summary>
        private int m_type_id;
        /// <summary>
        /// Style mask of the target field; its low byte is the number of decimals used when numeric
        /// results are rounded.
        /// </summary>
        private int m_style_id;
        /// <summary>
        /// Output kind, taken from the style mask or the Field. It decides rounding, how empty
        /// strings are handled and which detail column copyObjectToMaDetail writes.
        /// </summary>
        private ReturnType m_returnType;

        #endregion // Members

        #region Initialization

        /// <summary>
        /// Reads the target field's definition from the database by the formula's data machine id
        /// and sequence number. When no definition row is selected, m_client_type stays 0 and the
        /// other metadata fields keep their defaults.
        /// </summary>
        public Evaluator(PostfixFormula formula, string loginString, MaHost MaHost)
        {
            m_formula = formula;
            // GetIndexedFields fills both field lists through out parameters, so they exist before
            // any recalculation.
            m_formula.GetIndexedFields(out m_indexedBasicFields, out m_indexedUDFs);

            DetailDefs maDetailDefs = (DetailDefs)MaHost.CreateObject("DetailDefs", loginString);
            // Clear empties the definition object first, so only the two key fields set next act
            // as the filter for Select(1).
            maDetailDefs.Clear();
            maDetailDefs.Data_Machine_Id = (int)formula.m_calcUdfDataMachineID;
            maDetailDefs.Sequence_Number = (int)formula.m_calcUdfSequenceNumber;

            m_client_type = 0;
            if (maDetailDefs.Select(1))
            {
                m_client_type = maDetailDefs.Client_Type;
                m_type_id = maDetailDefs.Type_Id;
                int style_Id = maDetailDefs.Style_Id;
                m_returnType = ReturnType.TYPE_UNKNOWN;
                // Bit value 768 contains both the 256 and the 512 bits, so it must be tested
                // first; otherwise a style of 770 would match 256 and be taken for a date.
                // Examples: 770 gives string; 514 gives numeric, because 514 & 768 is 512 and 514
                // & 256 is 0; a style with neither bit, such as 2, stays unknown.
                if ((style_Id & 768) == 768)
                {
                    m_returnType = ReturnType.TYPE_STRING;
                }
                else if ((style_Id & 256) == 256)
                {
                    m_returnType = ReturnType.TYPE_DATE;
                }
                else if ((style_Id & 512) == 512)
                {
                    m_returnType = ReturnType.TYPE_NUMERIC;
                }
                m_style_id = style_Id;
            }
            // EndSelect closes the definition selection whether or not a row was found.
            maDetailDefs.EndSelect();
        }

        /// <summary>
        /// Builds the same metadata from an already loaded Field instead of querying the definition
        /// table.
        /// </summary>
        public Evaluator(PostfixFormula formula, string loginString, MaHost MaHost, Field f)
        {
            m_formula = formula;
            m_formula.GetIndexedFields(out m_indexedBasicFields, out m_indexedUDFs);

            m_client_type = f.client_type;
            m_type_id = f.typeID;
            // styleID is cast to int so that FixCalculatedValue applies the same low-byte rounding
            // rule for both constructors.
            m_style_id = (int)f.styleID;
            // Here the return type comes from the field's token type, not from the style bits. Any
            // token type other than the three field kinds leaves it unknown, which disables
            // rounding and makes copyObjectToMaDetail write nothing.
            m_returnType = ReturnType.TYPE_UNKNOWN;
            if (f.fieldReturnType == TokenType.FIELD_DATE)
            {
                m_returnType = ReturnType.TYPE_DATE;
            }
            else if (f.fieldReturnType == TokenType.FIELD_NUM)
            {
                m_returnType = ReturnType.TYPE_NUMERIC;
            }
            else if (f.fieldReturnType == TokenType.FIELD_STR)
            {
                m_returnType = ReturnType.TYPE_STRING;
            }
        }

        #endregion // Initialization

        #region Evaluation

        // Fix errors in and adapt the calculated value for the database
        private void FixCalculatedValue(ref object o)
        {
            // Numeric results must arrive as boxed doubles, since the cast below throws for any
            // other boxed type. Example: style 514 keeps 2 decimals, so 3.14159 becomes 3.14.
            // Math.Round accepts only 0 to 15 digits and rounds midpoints to even, so with 0
            // decimals 2.5 becomes 2.
            if ((m_returnType == ReturnType.TYPE_NUMERIC) && (o != null))
            {
                // We round the result before we save it to the database. The number of the
                // decimals is derived from the style mask in the udf setup.

                int Decimals = m_style_id & 0xff;
                o = (double)Math.Round((double)o, Decimals);
            }
            // An empty string result becomes null, so the caller deletes the stored value instead
            // of saving an empty one.
            if ((m_returnType == ReturnType.TYPE_STRING) && (o != null) && (((string)o).Length == 0))
            {
                o = null;
            }
        }

        /// <summary>
        /// Recalculates the value for one record and returns true when a detail row was deleted,
        /// updated or inserted. It returns false when the stored value already matched, or when
        /// there was nothing stored and nothing to save. The formula reads c, which the caller must
        /// have filled with values, but the stored row is keyed by T.m_ClientID, T.m_ContactNumber
        /// and m_type_id.
        /// </summary>
        public bool RecalculateForSingleRecord(Client c, ref TableSet T, string loginString, MaHost MaHost, string uniqueDatabaseId)
        {
            bool res = false;
            // Clearing and then setting client, contact and type id gives the filter the Select(1)
            // below uses to find an existing result.
            T.maDetail.Clear();
            T.maDetail.Client_Id = T.m_ClientID;
            T.maDetail.Contact_Number = T.m_ContactNumber;
            T.maDetail.Type_Id = m_type_id;

            bool saveAsNull = false;
            object o = null;
            // Completeness is measured here by the number of entries in udfValues compared with
            // the number of formula detail fields.
            if (c.udfValues.Count < m_indexedUDFs.Count)
            {
                // Not all of the needed values were found (e.g. parent/alternate address records).
                // We need to remember to delete any existing record, if that was the case.
                saveAsNull = true;
            }
            else
            {
                // Evaluate may return null; after FixCalculatedValue, a null or emptied result
                // marks the stored value for deletion.
                o = m_formula.Evaluate(c);
                FixCalculatedValue(ref o);
                if (o == null)
                {
                    saveAsNull = true;
                }
            }

            // An existing row is deleted when the new value is null or incomplete, rewritten only
            // when the stored value differs, and otherwise left alone, so unchanged records cause
            // no write.
            if (T.maDetail.Select(1))
            {
                if (saveAsNull)
                {
                    T.maDetail.Delete();
                    res = true;
                }
                else
                {
                    object saved = getObjectFromMaDetail(T.maDetail);
                    // The comparison uses the stored boxed value's Equals. A stored 3.0 and a new
                    // 3.0 compare equal, so no update happens, while a double compared with a
                    // string is never equal.
                    if (!saved.Equals(o))
                    {
                        this.copyObjectToMaDetail(T.maDetail, o);
                        T.maDetail.Update();
                        res = true;
                    }
                }
                T.maDetail.EndSelect();
            }
            else
            {
                // Only a non-null result creates a new row; a null result with no stored row needs
                // no action, and res stays false.
                if (!saveAsNull)
                {
                    T.maDetail.Clear();
                    T.maDetail.Client_Id = T.m_ClientID;
                    T.maDetail.Contact_Number = T.m_ContactNumber;
                    T.maDetail.Type_Id = m_type_id;
                    this.copyObjectToMaDetail(T.maDetail, o);
                    T.maDetail.Insert();
                    res = true;
                }
            }
            return res;
        }

        // Look up basic fields from related company/contact records for all (Alt_Address_Id > 0) contact records.
        public static bool LookUpExtendedAbFields(Client client, string loginString, MaHost MaHost, Clients maClients)
        {
            // Wraps the single client in a one-entry dictionary keyed "clientId|contact" so the
            // batch overload does the work; the client's name fields are filled in place.
            Dictionary<string, Client> clientList = new Dictionary<string, Client>();
            string key = client.m_clientID + "|" + client.m_contactNumber.ToString();
            clientList.Add(key, client);
            return LookUpExtendedAbFields(clientList, loginString, MaHost, maClients);
        }

        /// <summary>
        /// Fills reportsToName and territoryName on the clients in the list with two batched
        /// queries: one on the supplied client object and one on a newly created territory object.
        /// Returns true when any client carries a reports-to or territory id, whether or not a name
        /// was found. Clients without a match keep their empty default names. The supplied
        /// maClients is cleared and its filter replaced, so the caller must have finished any
        /// selection on it first.
        /// </summary>
        public static bool LookUpExtendedAbFields(Dictionary<string, Client> clientList, string loginString, MaHost MaHost, Clients maClients)
        {
            bool extendedLookUp = false;
            maClients.Clear();
            // The outer sub-filter receives one inner group per client with a reports-to id. Each
            // group pins both Client_Id and Contact_Number, so the reports-to contact is looked up
            // under the same client id.
            maClients.SubFilterStart(false, false);
            bool existingLookUp = false;
            foreach (Client c in clientList.Values)
            {
                if (c.reportsToId > 0)
                {
                    extendedLookUp = true;
                    existingLookUp = true;
                    maClients.SubFilterStart(true, false);
                    maClients.Client_Id = c.m_clientID;
                    maClients.Contact_Number = c.reportsToId;
                    maClients.SubFilterEnd();
                }
            }
            maClients.SubFilterEnd();
            // The query runs only when at least one client added a condition to the filter.
            if (existingLookUp)
            {
                Dictionary<string, string> contactNameList = new Dictionary<string, string>();
                if (maClients.Select(0))
                {
                    do
                    {
                        // Names are keyed "clientId|contact", the same shape as the clients' own
                        // keys. A non-empty first name goes before the name, so First_Name "A" and
                        // Name "B" give "A B". Dictionary.Add throws on a repeated key, so the
                        // query must not return the same contact twice.
                        string key = maClients.Client_Id + "|" + maClients.Contact_Number.ToString();
                        string value = maClients.Name;
                        if (maClients.First_Name.Length > 0) value = maClients.First_Name + " " + value;
                        contactNameList.Add(key, value);
                    } while (maClients.GetNext());
                }
                maClients.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if (c.reportsToId > 0)
                    {
                        // The lookup key uses reportsToId in place of the client's own contact
                        // number.
                        string key = c.m_clientID + "|" + c.reportsToId.ToString();
                        if (contactNameList.ContainsKey(key))
                        {
                            c.reportsToName = contactNameList[key];
                        }
                    }
                }
            }

            existingLookUp = false;
            // Each client with a territory id sets Territory_Id inside one sub-filter group. The
            // names come back keyed by territory id, so clients sharing a territory read the same
            // entry.
            Territory maTerritory = (Territory)MaHost.CreateObject("Territory", loginString);
            maTerritory.Clear();
            maTerritory.SubFilterStart(false, false);
            foreach (Client c in clientList.Values)
            {
                if (c.territoryId > 0)
                {
                    extendedLookUp = true;
                    existingLookUp = true;
                    maTerritory.Territory_Id = c.territoryId;
                }
            }
            maTerritory.SubFilterEnd();
            if (existingLookUp)
            {
                Dictionary<int, string> territoryNameList = new Dictionary<int, string>();
                if (maTerritory.Select(0))
                {
                    do
                    {
                        int territory_id = maTerritory.Territory_Id;
                        string value = maTerritory.Name;
                        territoryNameList.Add(territory_id, value);
                    } while (maTerritory.GetNext());
                }
                maTerritory.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if ((c.territoryId > 0) && territoryNameList.ContainsKey(c.territoryId))
                    {
                        c.territoryName = territoryNameList[c.territoryId];
                    }
                }
            }

            // True means at least one client had an id worth copying, which tells the caller to
            // run the extended field copy.
            return extendedLookUp;
        }

        // Look up basic fields from offer code, sales team, strategy, and contact records for all opportunity records.
        public static bool LookUpExtendedOppFields(Client client, string loginString, MaHost MaHost, Opportunity maOpportunity)
        {
            Dictionary<string, Client> clientList = new Dictionary<string, Client>();
            // The client is keyed with contact number 0, matching how RecalculateForAll keys
            // opportunity records.
            string key = client.m_clientID + "|0";
            clientList.Add(key, client);
            return LookUpExtendedOppFields(clientList, loginString, MaHost, maOpportunity);
        }

        /// <summary>
        /// Fills reasonName, teamName, strategyName and contactName for the clients in the list
        /// with four batched queries, each run only when some client supplied an id for it. Returns
        /// true when any client had a reason, team, strategy or contact id. A team id of 65535 also
        /// counts toward that result but is never queried, so such a client keeps an empty team
        /// name.
        /// </summary>
        public static bool LookUpExtendedOppFields(Dictionary<string, Client> clientList, string loginString, MaHost MaHost, Opportunity maOpportunity)
        {
            bool extendedLookUp = false;
            bool existingLookUp = false;
            Clients maClients;
            OMSObject maReactAction;
            maReactAction = (OMSObject)MaHost.CreateObject("OMSObject", loginString);
            maReactAction.Clear();

            // The action query nests two groups inside one outer group: the first holds the Type
            // values 10, 11, 12 and 16, and the second holds the clients' reason ids.
            maReactAction.SubFilterStart(true, false);
            maReactAction.SubFilterStart(false, false);
            maReactAction.Type = 10;
            maReactAction.Type = 11;
            maReactAction.Type = 12;
            maReactAction.Type = 16;
            maReactAction.SubFilterEnd();

            maReactAction.SubFilterStart(false, false);

            foreach (Client c in clientList.Values)
            {
                if (c.reasonId > 0)
                {
                    extendedLookUp = true;
                    existingLookUp = true;
                    maReactAction.Step_Id = c.reasonId;
                }
            }

            maReactAction.SubFilterEnd();
            maReactAction.SubFilterEnd();
            if (existingLookUp)
            {
                // Reason names are keyed by Step_Id; a reason id that no returned row carries
                // leaves reasonName empty.
                Dictionary<int, string> reasonNameList = new Dictionary<int, string>();
                if (maReactAction.Select(0))
                {
                    do
                    {
                        int step_Id = maReactAction.Step_Id;
                        string value = maReactAction.Name;
                        reasonNameList.Add(step_Id, value);
                    } while (maReactAction.GetNext());
                }
                maReactAction.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if ((c.reasonId > 0) && reasonNameList.ContainsKey(c.reasonId))
                    {
                        c.reasonName = reasonNameList[c.reasonId];
                    }
                }
            }

            existingLookUp = false;
            // Team_Type 0 and Rec_Id 1 are fixed conditions set outside the id group; the campaign
            // overload uses Team_Type 1 instead.
            Team maTeam = (Team)MaHost.CreateObject("Team", loginString);
            maTeam.Clear();
            maTeam.Team_Type = 0;
            maTeam.Rec_Id = 1;
            maTeam.SubFilterStart(false, false);
            foreach (Client c in clientList.Values)
            {
                if (c.teamId > 0)
                {
                    extendedLookUp = true;
                    // A team id of 65535 still marks the client as needing extended fields, but it
                    // is kept out of both the query and the name assignment below.
                    if (c.teamId != 65535)
                    {
                        existingLookUp = true;
                        maTeam.Team_Id = c.teamId;
                    }
                }
            }
            maTeam.SubFilterEnd();
            if (existingLookUp)
            {
                Dictionary<int, string> teamNameList = new Dictionary<int, string>();
                if (maTeam.Select(0))
                {
                    do
                    {
                        int team_Id = maTeam.Team_Id;
                        string value = maTeam.Name;
                        teamNameList.Add(team_Id, value);
                    } while (maTeam.GetNext());
                }
                maTeam.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if ((c.teamId > 0) && (c.teamId != 65535) && teamNameList.ContainsKey(c.teamId))
                    {
                        c.teamName = teamNameList[c.teamId];
                    }
                }
            }

            existingLookUp = false;
            Strategy maStrategy = (Strategy)MaHost.CreateObject("Strategy", loginString);
            maStrategy.Clear();
            maStrategy.SubFilterStart(false, false);
            foreach (Client c in clientList.Values)
            {
                if (c.strategyId > 0)
                {
                    extendedLookUp = true;
                    existingLookUp = true;
                    maStrategy.Strategy_Id = c.strategyId;
                }
            }
            maStrategy.SubFilterEnd();
            if (existingLookUp)
            {
                Dictionary<int, string> strategyNameList = new Dictionary<int, string>();
                if (maStrategy.Select(0))
                {
                    do
                    {
                        int strategy_Id = maStrategy.Strategy_Id;
                        string value = maStrategy.Name;
                        strategyNameList.Add(strategy_Id, value);
                    } while (maStrategy.GetNext());
                }
                maStrategy.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if ((c.strategyId > 0) && strategyNameList.ContainsKey(c.strategyId))
                    {
                        c.strategyName = strategyNameList[c.strategyId];
                    }
                }
            }

            existingLookUp = false;
            // The contact lookup uses a newly created client object, keyed by the opportunity's
            // contactClientId and contactContactNumber; an empty contactClientId means no contact
            // is linked.
            maClients = (Clients)MaHost.CreateObject("Clients", loginString);
            maClients.Clear();
            maClients.SubFilterStart(false, false);
            foreach (Client c in clientList.Values)
            {
                if (c.contactClientId.Length > 0)
                {
                    extendedLookUp = true;
                    existingLookUp = true;
                    maClients.SubFilterStart(true, false);
                    maClients.Client_Id = c.contactClientId;
                    maClients.Contact_Number = c.contactContactNumber;
                    maClients.SubFilterEnd();
                }
            }
            maClients.SubFilterEnd();
            if (existingLookUp)
            {
                Dictionary<string, string> contactNameList = new Dictionary<string, string>();
                if (maClients.Select(0))
                {
                    do
                    {
                        string key = maClients.Client_Id + "|" + maClients.Contact_Number.ToString();
                        string value = maClients.Name;
                        if (maClients.First_Name.Length > 0) value = maClients.First_Name + " " + value;
                        contactNameList.Add(key, value);
                    } while (maClients.GetNext());
                }
                maClients.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if (c.contactClientId.Length > 0)
                    {
                        string key = c.contactClientId + "|" + c.contactContactNumber.ToString();
                        if (contactNameList.ContainsKey(key))
                        {
                            c.contactName = contactNameList[key];
                        }
                    }
                }
            }

            return extendedLookUp;
        }

        // Look up basic fields from campaign, sales team, and reaction records for all campaign records.
        public static bool LookUpExtendedCampaignFields(Client client, string loginString, MaHost MaHost, CampaignData maCampaign)
        {
            Dictionary<string, Client> clientList = new Dictionary<string, Client>();
            // Same single-client wrapper as the opportunity overload, keyed with contact 0.
            string key = client.m_clientID + "|0";
            clientList.Add(key, client);
            return LookUpExtendedCampaignFields(clientList, loginString, MaHost, maCampaign);
        }

        /// <summary>
        /// Fills reasonName and teamName for campaign clients. It follows the opportunity
        /// overload's reason and team steps, but with Type values 17, 18 and 19 and Team_Type 1,
        /// and it has no strategy or contact step.
        /// </summary>
        public static bool LookUpExtendedCampaignFields(Dictionary<string, Client> clientList, string loginString, MaHost MaHost, CampaignData maCampaign)
        {
            bool extendedLookUp = false;
            bool existingLookUp = false;
            OMSObject maReaction;

            maReaction = (OMSObject)MaHost.CreateObject("OMSObject", loginString);
            maReaction.Clear();
            maReaction.SubFilterStart(true, false);
            maReaction.SubFilterStart(false, false);
            maReaction.Type = 17;
            maReaction.Type = 18;
            maReaction.Type = 19;
            maReaction.SubFilterEnd();
            maReaction.SubFilterStart(false, false);
            foreach (Client c in clientList.Values)
            {
                if (c.reasonId > 0)
                {
                    extendedLookUp = true;
                    existingLookUp = true;
                    maReaction.Step_Id = c.reasonId;
                }
            }
            maReaction.SubFilterEnd();
            maReaction.SubFilterEnd();
            if (existingLookUp)
            {
                Dictionary<int, string> reactionNameList = new Dictionary<int, string>();
                if (maReaction.Select(0))
                {
                    do
                    {
                        int step_id = maReaction.Step_Id;
                        string value = maReaction.Name;
                        reactionNameList.Add(step_id, value);
                    } while (maReaction.GetNext());
                }
                maReaction.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if ((c.reasonId > 0) && reactionNameList.ContainsKey(c.reasonId))
                    {
                        c.reasonName = reactionNameList[c.reasonId];
                    }
                }
            }

            existingLookUp = false;
            Team maTeam = (Team)MaHost.CreateObject("Team", loginString);
            maTeam.Clear();
            maTeam.Team_Type = 1;
            maTeam.Rec_Id = 1;
            maTeam.SubFilterStart(false, false);
            foreach (Client c in clientList.Values)
            {
                if (c.teamId > 0)
                {
                    extendedLookUp = true;
                    if (c.teamId != 65535)
                    {
                        existingLookUp = true;
                        maTeam.Team_Id = c.teamId;
                    }
                }
            }
            maTeam.SubFilterEnd();
            if (existingLookUp)
            {
                Dictionary<int, string> teamNameList = new Dictionary<int, string>();
                if (maTeam.Select(0))
                {
                    do
                    {
                        int team_Id = maTeam.Team_Id;
                        string value = maTeam.Name;
                        teamNameList.Add(team_Id, value);
                    } while (maTeam.GetNext());
                }
                maTeam.EndSelect();
                foreach (Client c in clientList.Values)
                {
                    if ((c.teamId > 0) && (c.teamId != 65535) && teamNameList.ContainsKey(c.teamId))
                    {
                        c.teamName = teamNameList[c.teamId];
                    }
                }
            }

            return extendedLookUp;
        }

        // Perform any final preparation before putting a Client class back into the database
        private void FinishClient(Client current, Type listType)
        {
            // Slot i corresponds to m_indexedUDFs[i], so udfValues must not hold more entries than
            // there are formula detail fields.
            for (int i = 0; i < current.udfValues.Count; i++)
            {
                // A List<string> slot collected several string rows for one field. They are sorted
                // with the default string comparer and joined with ", ", so ["b", "a"] becomes "a,
                // b". The slot was already counted in udfCount when its first string arrived.
                if ((current.udfValues[i] != null) && (current.udfValues[i].GetType().Equals(listType)))
                {
                    List<string> temp = (List<string>)current.udfValues[i];
                    StringBuilder temp2 = new StringBuilder(0);
                    temp.Sort();
                    foreach (string s in temp)
                    {
                        if (temp2.Length > 0) temp2.Append(", ");
                        temp2.Append(s);
                    }
                    current.udfValues[i] = temp2.ToString();
                }
                else if (current.udfValues[i] == null)
                {
                    // An empty alpha slot becomes "" and an empty numeric slot becomes 0.0, and
                    // each is counted so the client can still be evaluated. A null slot of any
                    // other field type stays null and uncounted, which makes the caller delete the
                    // stored result instead of evaluating.
                    if (m_indexedUDFs[i].fieldType == PostfixFormula.FieldType.UDF_ALPHA)
                    {
                        current.udfValues[i] = "";
                        current.udfCount += 1;
                    }
                    else if (m_indexedUDFs[i].fieldType == PostfixFormula.FieldType.UDF_NUMERIC)
                    {
                        current.udfValues[i] = 0.0;
                        current.udfCount += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Recalculates the target field for every record of m_client_type, one page at a time.
        /// Each pass loads up to chunkSize source records into clientList and adds looked-up names.
        /// It then reads the detail rows of the formula's fields for the page's id range, and
        /// evaluates and writes each client's result. Between pages it sleeps sleepMilliseconds,
        /// and when callbackDelegate_int is non-zero it reports the running count after each page.
        /// </summary>
        public void RecalculateForAll(string loginString, MaHost MaHost, uint chunkSize, uint sleepMilliseconds, IntPtr callbackDelegate_int)
        {
            Clients maClients = null;
            CSCase maCSCase = null;
            Opportunity maOpp = null;
            CampaignData maCampaign = null;
            Detail maDetail;
            Dictionary<string, Client> clientList = new Dictionary<string, Client>();

            // The source object is chosen once from the record kind; an unsupported kind returns
            // before any object or detail query is made.
            if (m_client_type <= 7)
            {
                maClients = (Clients)MaHost.CreateObject("Clients", loginString);
            }
            else if (m_client_type == 32768)
            {
                maOpp = (Opportunity)MaHost.CreateObject("Opportunity", loginString);
            }
            else if (m_client_type == 32)
            {
                maCSCase = (CSCase)MaHost.CreateObject("CSCase", loginString);
            }
            else if (m_client_type == 256)
            {
                maCampaign = (CampaignData)MaHost.CreateObject("CampaignData", loginString);
            }
            else
            {
                return;
            }

            maDetail = (Detail)MaHost.CreateObject("Detail", loginString);

            string uniqueDatabaseId = FieldConversion.getUniqueDatabaseId(loginString, MaHost);
            // Exact-type checks against List<string> distinguish a multi-value string slot from a
            // single value.
            Type listType = new List<string>().GetType();

            // Maps a detail type id to its slot index in udfValues, so detail rows can be stored
            // by position.
            Dictionary<int, int> indexBackward = m_formula.GetFieldIndexTable(uniqueDatabaseId);
            // Paging state that survives between pages: nextClient is the last id loaded and
            // becomes the next page's start; currentContact is the last contact number; parent is
            // the most recent contact-0 client; childList holds alternate-address records still
            // waiting for their client id to end.
            string currentClient = "";
            string nextClient = "";
            uint currentContact = 0;
            Client parent = null;
            List<Client> childList = new List<Client>();
            // Counts every client processed so far, whether written or not; this is the value the
            // progress callback reports.
            int num_updates = 0;

            bool bContinue = true;
            while (bContinue)
            {
                // Each pass starts with an empty list, so only the current page's clients are
                // evaluated and written.
                clientList.Clear();

                Client current = null;
                currentClient = nextClient;
                bContinue = false;
                uint loadedSubRecords = 0;
                uint loadedRecords = 0;
                // chunkSize can grow during the page, so the requested size is kept to decide
                // afterwards whether this was the last page.
                uint originalChunk = chunkSize;

                if (m_client_type <= 7)
                // Companies, contacts and prospects
                {
                    maClients.Clear();
                    maClients.SubFilterStart(false, false);
                    // Record types are added to one filter group from the bits of m_client_type.
                    // "41" is always included, because those records become parents of pending
                    // records with a matching altAddressId.
                    if ((m_client_type & 4) == 4)
                    {
                        maClients.Record_Type = "31";
                        maClients.Record_Type = "32";
                    }
                    if ((m_client_type & 1) == 1)
                    {
                        maClients.Record_Type = "1";
                    }
                    if ((m_client_type & 2) == 2)
                    {
                        maClients.Record_Type = "2";
                    }
                    maClients.Record_Type = "41";
                    maClients.SubFilterEnd();
                    maClients.SetSortOrder("Client_Id");
                    maClients.SetSortOrder("ContactNumber");
                    // The page restarts inclusively at the previous page's last client id, so that
                    // client's records are read again and must be skipped below.
                    maClients.SetMinValue("Client_Id", currentClient, true);

                    if (maClients.Select((int)chunkSize))
                    {
                        bContinue = true;
                        do
                        {
                            // Records of the restart client up to currentContact were handled on
                            // the previous page and are skipped; continue jumps to GetNext. When
                            // half a page has been skipped, chunkSize grows tenfold for later
                            // pages (100 becomes 1000 on the 50th skipped record), and the grown
                            // size is kept for the rest of the run. With chunkSize 1, half is 0
                            // and the growth never triggers.
                            if (maClients.Client_Id.Equals(currentClient) && (maClients.Contact_Number <= currentContact))
                            {
                                loadedSubRecords++;
                                if (loadedSubRecords == (chunkSize / 2))
                                {
                                    chunkSize = chunkSize * 10;
                                }
                                continue;
                            }
                            // When the client id changes, the previous client's pending child
                            // records are moved into clientList.
                            if ((current != null) && current.m_clientID != maClients.Client_Id)
                            {
                                foreach (Client c in childList)
                                {
                                    clientList.Add(c.m_clientID + "|" + c.m_contactNumber.ToString(), c);
                                }
                                childList.Clear();
                            }
                            Client newclient = new Client(maClients.Client_Id, (uint)maClients.Contact_Number);
                            // A "41" record is not added to clientList and gets no calculated
                            // value. It only becomes the parent of pending records whose
                            // altAddressId equals its contact number, and
                            // ReCopyClientAddressFields then runs for each of them.
                            if (maClients.Record_Type == "41")
                            {
                                if (m_indexedBasicFields.Count > 0)
                                {
                                    FieldConversion.CopyClientBasicFields(newclient, maClients, m_indexedBasicFields, uniqueDatabaseId);
                                }
                                foreach (Client c in childList)
                                {
                                    if (c.altAddressId == maClients.Contact_Number)
                                    {
                                        c.parent = newclient;
                                        if (m_indexedBasicFields.Count > 0)
                                        {
                                            FieldConversion.ReCopyClientAddressFields(c, m_indexedBasicFields);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A contact record (contact number above 0) without an alternate
                                // address is linked to the latest contact-0 record, which the
                                // Client_Id then ContactNumber sort places before its contacts.
                                if ((maClients.Contact_Number > 0) && (maClients.Address_Id == 0))
                                {
                                    newclient.parent = parent;
                                }
                                if (m_indexedBasicFields.Count > 0)
                                {
                                    FieldConversion.CopyClientBasicFields(newclient, maClients, m_indexedBasicFields, uniqueDatabaseId);
                                }

                                // Records with an alternate address id wait in childList until
                                // their client id ends or the last page is reached; all others go
                                // into clientList at once, keyed "clientId|contact".
                                if (maClients.Address_Id > 0)
                                {
                                    newclient.altAddressId = maClients.Address_Id;
                                    childList.Add(newclient);
                                }
                                else
                                {
                                    clientList.Add(newclient.m_clientID + "|" + newclient.m_contactNumber.ToString(), newclient);
                                }

                                if (newclient.m_contactNumber == 0)
                                {
                                    parent = newclient;
                                }
                            }
                            loadedRecords++;

                            current = newclient;

                        } while (maClients.GetNext());

                        // Fewer rows than originally requested means the source has no more
                        // records, so this is the last page.
                        if ((loadedRecords + loadedSubRecords) < originalChunk)
                        {
                            bContinue = false;
                        }
                    }
                    maClients.EndSelect();

                    // Records where this page ended; the id becomes the start of the next page and
                    // the upper bound of the detail range below.
                    if (current != null)
                    {
                        nextClient = current.m_clientID;
                        currentContact = current.m_contactNumber;
                    }

                    if (!bContinue)
                    {
                        // Include any remainder (child records) at the end.
                        foreach (Client c in childList)
                        {
                            clientList.Add(c.m_clientID + "|" + c.m_contactNumber.ToString(), c);
                        }
                        childList.Clear();
                    }

                    // maClients has finished its selection here, so the lookup may reuse and reset
                    // it; the next page sets its filter again after Clear.
                    if (LookUpExtendedAbFields(clientList, loginString, MaHost, maClients))
                    {
                        foreach (Client c in clientList.Values)
                        {
                            FieldConversion.CopyClientExtendedFieldsAb(c, m_indexedBasicFields);
                        }
                    }
                }

                // Case records
                if (m_client_type == 32)
                {
                    maCSCase.Clear();
                    // Cases, opportunities and campaigns are keyed by their own id with contact
                    // number 0, and each page starts from the previous page's last id.
                    // Dictionary.Add throws if a page returns the same id twice.
                    maCSCase.SetMinValue("Case_Id", currentClient, false);
                    maCSCase.SetSortOrder("Case_Id");

                    if (maCSCase.Select((int)chunkSize))
                    {
                        bContinue = true;
                        do
                        {
                            Client newclient = new Client(maCSCase.Case_Id, 0);
                            if (m_indexedBasicFields.Count > 0)
                            {
                                FieldConversion.CopyCSBasicFields(newclient, maCSCase, m_indexedBasicFields, uniqueDatabaseId);
                            }
                            clientList.Add(newclient.m_clientID + "|" + newclient.m_contactNumber.ToString(), newclient);

                            current = newclient;
                            loadedRecords++;

                        } while (maCSCase.GetNext());
                        // A page shorter than chunkSize ends the run; the growth rule of the
                        // client branch never runs here, so chunkSize stays as passed.
                        if (loadedRecords < chunkSize)
                        {
                            bContinue = false;
                        }
                    }
                    maCSCase.EndSelect();

                    // current is the last record loaded; the count check leaves nextClient
                    // unchanged on an empty page.
                    if (clientList.Count > 0)
                    {
                        nextClient = current.m_clientID;
                    }
                }

                // Opportunity records
                if (m_client_type == 32768)
                {
                    maOpp.Clear();
                    maOpp.SetMinValue("Opp_Id", currentClient, false);
                    maOpp.SetSortOrder("Opp_Id");

                    if (maOpp.Select((int)chunkSize))
                    {
                        bContinue = true;
                        do
                        {
                            Client newclient = new Client(maOpp.Opp_Id, 0);
                            if (m_indexedBasicFields.Count > 0)
                            {
                                FieldConversion.CopyOppBasicFields(newclient, maOpp, m_indexedBasicFields, uniqueDatabaseId);
                            }
                            clientList.Add(newclient.m_clientID + "|" + newclient.m_contactNumber.ToString(), newclient);

                            current = newclient;
                            loadedRecords++;

                        } while (maOpp.GetNext());
                        if (loadedRecords < chunkSize)
                        {
                            bContinue = false;
                        }
                    }
                    maOpp.EndSelect();

                    if (clientList.Count > 0)
                    {
                        nextClient = current.m_clientID;
                    }

                    // Opportunity pages get reason, team, strategy and contact names before the
                    // detail rows are read.
                    if (LookUpExtendedOppFields(clientList, loginString, MaHost, maOpp))
                    {
                        foreach (Client c in clientList.Values)
                        {
                            FieldConversion.CopyClientExtendedFieldsOpp(c, m_indexedBasicFields);
                        }
                    }
                }

                // Campaign records
                if (m_client_type == 256)
                {
                    maCampaign.Clear();
                    maCampaign.SetMinValue("CampID", currentClient, false);
                    maCampaign.SetSortOrder("CampID");

                    if (maCampaign.Select((int)chunkSize))
                    {
                        bContinue = true;
                        do
                        {
                            Client newclient = new Client(maCampaign.CampID, 0);
                            if (m_indexedBasicFields.Count > 0)
                            {
                                FieldConversion.CopyCampaignBasicFields(newclient, maCampaign, m_indexedBasicFields, uniqueDatabaseId);
                            }
                            clientList.Add(newclient.m_clientID + "|" + newclient.m_contactNumber.ToString(), newclient);

                            current = newclient;
                            loadedRecords++;

                        } while (maCampaign.GetNext());
                        if (loadedRecords < chunkSize)
                        {
                            bContinue = false;
                        }
                    }
                    maCampaign.EndSelect();

                    if (clientList.Count > 0)
                    {
                        nextClient = current.m_clientID;
                    }

                    if (LookUpExtendedCampaignFields(clientList, loginString, MaHost, maCampaign))
                    {
                        foreach (Client c in clientList.Values)
                        {
                            FieldConversion.CopyClientExtendedFieldsCampaign(c, m_indexedBasicFields);
                        }
                    }
                }

                // Detail values are read only when the formula uses any; otherwise every client
                // goes straight to evaluation with defaulted slots.
                if (0 < m_indexedUDFs.Count)
                // Assuming udfs found, look them up.
                {
                    maDetail.Clear();
                    maDetail.SubFilterStart(false, false);
                    // Each formula field adds its own Type_Id group. The type id is found by
                    // joining the field's two ids with a space, the text form
                    // FieldConversion.FieldNumericToField takes.
                    foreach (PostfixFormula.FieldItem f in m_indexedUDFs)
                    {
                        maDetail.SubFilterStart(true, false);
                        string temp = f.dataMachineOrTableId.ToString() + " " + f.sequenceOrFieldId.ToString();
                        Field item = FieldConversion.FieldNumericToField(temp, uniqueDatabaseId);
                        maDetail.Type_Id = (int)item.typeID;
                        maDetail.SubFilterEnd();
                    }
                    maDetail.SubFilterEnd();
                    // Rows are limited to this page's client ids, from currentClient to
                    // nextClient, and sorted so that all rows of one record arrive together, which
                    // the grouping loop below relies on.
                    maDetail.SetRange("Client_Id", currentClient, nextClient);
                    maDetail.SetSortOrder("Client_Id");
                    maDetail.SetSortOrder("Contact_Number");

                    // Among client kinds, kind 4 asks for contact numbers from 0 upward, kinds
                    // below 4 read only contact-0 rows, and kinds 5 to 7 set no contact condition.
                    if (m_client_type <= 7)
                    {
                        if (m_client_type == 4)
                        {
                            maDetail.SetMinValue("Contact_Number", 0, false);
                        }
                        else if (m_client_type < 4)
                        {
                            maDetail.Contact_Number = 0;
                        }
                    }

                    if (maDetail.Select(0))
                    {
                        current = null;
                        do
                        {
                            // A new client/contact pair finishes the previous client with
                            // FinishClient. If the new pair is on this page, it opens that client
                            // with one null slot per formula field; otherwise current becomes null
                            // and the rows are ignored until the pair changes.
                            if (current == null || !current.m_clientID.Equals(maDetail.Client_Id)
                                || ((long)current.m_contactNumber != maDetail.Contact_Number))
                            {
                                if (current != null)
                                {
                                    FinishClient(current, listType);
                                }

                                string key = maDetail.Client_Id + "|" + maDetail.Contact_Number.ToString();

                                if (clientList.ContainsKey(key))
                                {
                                    current = clientList[key];
                                    current.udfValues = new List<object>(m_indexedUDFs.Count);
                                    for (int i = 0; i < m_indexedUDFs.Count; i++)
                                    {
                                        current.udfValues.Add(null);
                                    }
                                }
                                else
                                {
                                    current = null;
                                }
                            }

                            // Only the low 16 bits of the row's Type_Id select the slot. Rows of
                            // types the formula does not use, and rows whose value reads as null,
                            // are ignored.
                            if ((current != null) && indexBackward.ContainsKey((int)(ushort)maDetail.Type_Id))
                            {
                                object o = getObjectFromMaDetail(maDetail);
                                if (o != null)
                                {
                                    try
                                    {
                                        int i = indexBackward[(int)(ushort)maDetail.Type_Id];
                                        // A second string for an already filled slot turns the
                                        // slot into a list of strings, which FinishClient later
                                        // sorts and joins; the slot is counted only once in
                                        // udfCount.
                                        if ((current.udfValues[i] != null) && (o is string))
                                        {
                                            // We need to build a sorted list of these values after all the data records
                                            // have been read. For now, we save the string we found...
                                            // or a list of strings..
                                            
                                            if (current.udfValues[i].GetType().Equals(listType))
                                            {
                                                List<string> found = (List<string>)current.udfValues[i];
                                                found.Add((string)o);
                                            }
                                            else
                                            {
                                                List<string> found = new List<string>();
                                                found.Add((string)current.udfValues[i]);
                                                found.Add((string)o);
                                                current.udfValues[i] = found;
                                            }
                                        }
                                        else
                                        {
                                            // A first value, or any non-string value, is stored
                                            // directly; a later non-string value for the same slot
                                            // replaces the earlier one.
                                            current.udfValues[i] = o;
                                            current.udfCount += 1;
                                        }
                                    }
                                    catch
                                    {
                                        // An exception while storing a row, such as a failed cast,
                                        // drops only that row; continue resumes at GetNext.
                                        continue;
                                    }
                                }
                            }
                        } while (maDetail.GetNext());
                        // The last record is finished here, because the loop only finishes a
                        // client when the next pair begins.
                        if (current != null)
                        {
                            FinishClient(current, listType);
                        }
                    }
                    maDetail.EndSelect();
                }

                // Writes each client's result the same way as RecalculateForSingleRecord, but
                // judges completeness by udfCount, the number of filled slots, instead of list
                // length.
                foreach (Client c in clientList.Values)
                {
                    int nstep = m_indexedUDFs.Count;
                    // A client without any detail row gets all-null slots, which FinishClient
                    // turns into "" or 0.0 for alpha and numeric fields, so a formula over those
                    // kinds can still be evaluated.
                    if (c.udfValues == null)
                    {
                        c.udfValues = new List<object>(nstep);
                        for (int i = 0; i < nstep; i++)
                        {
                            c.udfValues.Add(null);
                        }
                        FinishClient(c, listType);
                    }

                    maDetail.Clear();
                    maDetail.Client_Id = c.m_clientID;
                    maDetail.Contact_Number = (int)c.m_contactNumber;
                    maDetail.Type_Id = m_type_id;

                    bool saveAsNull = false;
                    object o = null;
                    // With no formula detail fields, nstep is 0 and every client is evaluated.
                    if (c.udfCount < nstep)
                    {
                        // Not all of the needed values were found (e.g. parent/alternate address records).
                        // We need to remember to delete any existing record, if that was the case.
                        saveAsNull = true;
                    }
                    else
                    {
                        o = m_formula.Evaluate(c);
                        FixCalculatedValue(ref o);
                        if (o == null)
                        {
                            saveAsNull = true;
                        }
                    }

                    // Deletes when the result is null or incomplete, updates only when the result
                    // differs from the stored value, and inserts when no row exists and the result
                    // is not null.
                    if (maDetail.Select(1))
                    {
                        if (saveAsNull)
                        {
                            maDetail.Delete();
                        }
                        else
                        {
                            object saved = getObjectFromMaDetail(maDetail);
                            if (!saved.Equals(o))
                            {
                                this.copyObjectToMaDetail(maDetail, o);
                                maDetail.Update();
                            }
                        }
                        maDetail.EndSelect();
                    }
                    else
                    {
                        if (!saveAsNull)
                        {
                            maDetail.Clear();
                            maDetail.Client_Id = c.m_clientID;
                            maDetail.Contact_Number = (int)c.m_contactNumber;
                            maDetail.Type_Id = m_type_id;
                            this.copyObjectToMaDetail(maDetail, o);
                            maDetail.Insert();
                        }
                    }
                    // Counted for every client, including those where nothing was written.
                    num_updates++;
                }
                if (bContinue)
                {
                    // The pause happens only between pages, not after the last one.
                    System.Threading.Thread.Sleep((int)sleepMilliseconds);
                }
                // The pointer is turned into a ProgressCallback delegate with
                // Marshal.GetDelegateForFunctionPointer on every page, and a zero pointer skips
                // reporting. The delegate receives the total count so far, not the page's count.
                if (callbackDelegate_int.ToInt64() != 0)
                {
                    UdfCalculation.ProgressCallback callbackDelegate = (UdfCalculation.ProgressCallback)Marshal.GetDelegateForFunctionPointer(callbackDelegate_int, typeof(UdfCalculation.ProgressCallback));
                    callbackDelegate((int)num_updates);
                }
            }
        }

        #endregion // Evaluation

        #region Utility

        /// <summary>
        /// Reads a detail row's value by the row's own Style_Id, using the same bit order as the
        /// constructor. 768 gives the text column; 256 gives the date column parsed by
        /// FieldConversion.DateFromString; 512 gives the numeric column as a double; styles below
        /// 256 give Table_Item; anything else, such as 1024, gives null. The result feeds both the
        /// formula's values and the change check before updates.
        /// </summary>
        public static object getObjectFromMaDetail(Detail maDetail)
        {
            int style = maDetail.Style_Id;
            if ((style & 768) == 768)
            {
                return maDetail.AlphaNumericCol;
            }
            else if ((style & 256) == 256)
            {
                return FieldConversion.DateFromString(maDetail.DateCol);
            }
            else if ((style & 512) == 512)
            {
                return (double)maDetail.NumericCol;
            }
            else if (style < 256)
            {
                return maDetail.Table_Item;
            }
            return null;
        }

        /// <summary>
        /// Writes o into the column chosen by the evaluator's return type. o must have the matching
        /// runtime type or the cast throws, and an unknown return type writes nothing.
        /// </summary>
        private void copyObjectToMaDetail(Detail maDetail, object o)
        {
            if (m_returnType == ReturnType.TYPE_STRING)
            {
                maDetail.AlphaNumericCol = (string)o;
            }
            else if (m_returnType == ReturnType.TYPE_DATE)
            {
                DateTime dt = (DateTime)o;
                // Dates are written as year, month and day joined with "-" and without zero
                // padding, so a month or day below 10 has a single digit.
                maDetail.DateCol = dt.Year.ToString() + "-" + dt.Month.ToString() + "-" + dt.Day.ToString();
            }
            else if (m_returnType == ReturnType.TYPE_NUMERIC)
            {
                maDetail.NumericCol = (double)o;
            }
        }

        #endregion // Utility

        #region Client

        /// <summary>
        /// Values of one source record passed to the formula. The key is m_clientID plus
        /// m_contactNumber, which is 0 for cases, opportunities and campaigns; the other fields
        /// carry basic values, detail values and looked-up names.
        /// </summary>
        public class Client
        {
            public string m_clientID;
            public uint m_contactNumber;
            public List<object> basicFieldValues;
            /// <summary>
            /// One slot per formula detail field, aligned with m_indexedUDFs. It is null until
            /// detail rows are read, and a slot may hold a List&lt;string&gt; until FinishClient
            /// joins it.
            /// </summary>
            public List<object> udfValues;
            /// <summary>
            /// Number of slots filled or defaulted; a value below the slot count makes the bulk
            /// recalculation delete the stored result.
            /// </summary>
            public int udfCount;
            /// <summary>
            /// Set from the latest contact-0 record, or from a "41" record whose contact number
            /// matches altAddressId.
            /// </summary>
            public Client parent;
            /// <summary>
            /// Non-zero marks a record waiting for, or linked to, a "41" record with this contact
            /// number.
            /// </summary>
            public int altAddressId;

            /// <summary>
            /// Names start as "" so a failed lookup leaves an empty string rather than null; ids of
            /// 0, or an empty contactClientId, mean no lookup is made.
            /// </summary>
            public string reportsToName;
            public int reportsToId;
            public string territoryName;
            public int territoryId;
            public int strategyId;
            public string strategyName;
            public int teamId;
            public string teamName;
            public int reasonId;
            public string reasonName;
            public string contactClientId;
            public int contactContactNumber;
            public string contactName;

            public Client(string clientID, uint contactNumber)
            {
                m_clientID = clientID;
                m_contactNumber = contactNumber;
                basicFieldValues = new List<object>();
                udfValues = null;
                udfCount = 0;
                parent = null;
                altAddressId = 0;

                reportsToName = "";
                reportsToId = 0;
                territoryName = "";
                territoryId = 0;
                strategyName = "";
                strategyId = 0;
                teamName = "";
                teamId = 0;

                reasonName = "";
                reasonId = 0;

                contactClientId = "";
                contactContactNumber = 0;
                contactName = "";
            }
        }

        #endregion // Client
    }
}
