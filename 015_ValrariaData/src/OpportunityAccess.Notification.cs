/*
 * Records opportunity changes as notes and user journal entries, and builds and stores
 * notification mails for them. NotifyOpportunityChange decides whether SendOpportunityNotification
 * runs. That method resolves names, logs notes through LogOpportunityNote and
 * LogContactChangeNote, and builds subject and body from BuildNotificationDetails and
 * BuildNotificationComment or from configured templates. It then collects recipients for a main
 * mail and a partner mail. State passes through fields on the opportunity (m_sChangedFieldsNote,
 * m_NoteTextLogInsert, m_NotesToBeLogged, the owner fields) and on this instance
 * (m_sStatusSubject_OppStatusChanged, m_OldOwnerId), so logging has to run before the body is
 * built. ResetOwnerTeam rewrites a per-owner opportunity record, and the two Compare methods split
 * two id lists into three groups.
 */
namespace Valraria.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.InteropServices;
    using BridaTix;

    public partial class OpportunityAccess : MxAbAccessFiscal
    {
        /// <summary>
        /// Writes note text for an opportunity change. logType 0 builds a full summary from a
        /// resource format, logType 1 uses the prepared m_sChangedFieldsNote, and any other value
        /// yields no text. The text either goes into the opportunity's m_NoteTextLogInsert buffer
        /// or is inserted as notes, and it can also go into the logged-in user's journal. Within
        /// this class, LogChangedContact and LogContactChangeNote call it with 1, and
        /// SendOpportunityNotification calls it with its notification type.
        /// </summary>
        private void LogOpportunityNote(Opportunity opportunity, int logType)
        {
            // A null opportunity does nothing at all.
            if (opportunity != null)
            {
                // The logged-in user supplies both logging switches (note and journal) and the
                // user id stamped onto the opportunity below.
                User current = GetLoggedInUser(m_sLoginString);
                // When note logging is off for this user the method returns here, before the
                // journal check further down, so no journal entry is written either.
                if (!current.Logging.OpportunitiesToNote.Value)
                {
                    return;
                }

                // Resource texts for the summary come from the assembly holding this class, under
                // the same base name NotifyOpportunityChange uses.
                ResourceManager resourceManager = new ResourceManager(ar.coe(30809), this.GetType().Assembly);
                // Stamps the owner address book and user id onto the opportunity before any text
                // is built; these assignments stay even when the note text later turns out empty.
                opportunity.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
                string userId = current.UserId.m_sValue;
                opportunity.OwnerAddressBookUserId = userId;
                int length = opportunity.Strategy.m_sValue.Length;
                string noteText = null;
                string corporatePrefix = string.Empty;
                string revenuePrefix = corporatePrefix;
                // Read once up front, but its value only matters for logType 0.
                string corporateCurrencyKey = ReadCorporateCurrencyKey();
                switch (logType)
                {
                    case 0:
                        // Currency prefixes are looked up only when a corporate currency key
                        // exists. Forecast revenue uses the opportunity's own revenue currency and
                        // falls back to the corporate prefix when the opportunity has none; cost
                        // always uses the corporate prefix.
                        if (0 < corporateCurrencyKey.Length)
                        {
                            corporatePrefix = ReadCurrencyPrefix(corporateCurrencyKey);
                            string revenueCurrencyKey = opportunity.RevenueCurrencyKey.m_sValue;
                            if (revenueCurrencyKey.Length > 0)
                            {
                                revenuePrefix = ReadCurrencyPrefix(revenueCurrencyKey);
                            }
                            else
                            {
                                revenuePrefix = corporatePrefix;
                            }
                        }

                        // Prefixed amounts are used only when both prefixes are non-empty. With no
                        // corporate key both stay empty and the plain formatting below is used,
                        // and the same happens if a prefix lookup returns an empty string.
                        if (revenuePrefix.Length > 0 && corporatePrefix.Length > 0)
                        {
                            // The format receives eight arguments in fixed order: parent name,
                            // objective, forecast revenue, team name, team leader user id, an
                            // empty value at index 5, opportunity id and cost. The resource text
                            // has to use those positions.
                            object[] prefixedArgs = new object[] { opportunity.ParentName.m_sValue, opportunity.Objective.m_sValue, MxDouble.ToCurrencyString(opportunity.ForecastRevenue.m_dValue, m_oObjectCulture, revenuePrefix), opportunity.TeamName.m_sValue, User.GetUserIdFromKey(opportunity.TeamLeader.m_sValue), String.Empty, opportunity.OpportunityId.m_sValue, MxDouble.ToCurrencyString(opportunity.Cost.m_dValue, m_oObjectCulture, corporatePrefix) };
                            // One token in the resource text is replaced by the separator token
                            // used throughout this file before formatting, so the stored format
                            // can mark where the note needs that separator.
                            noteText = string.Format(opportunity.GetStringValue(resourceManager, ar.coe(66280)).Replace(ar.coe(8474), ar.coe(31526)), prefixedArgs);
                            break;
                        }

                        // Same eight arguments as the prefixed branch, with amounts formatted by
                        // culture alone.
                        object[] args = new object[] { opportunity.ParentName.m_sValue, opportunity.Objective.m_sValue, MxDouble.ToCurrencyString(opportunity.ForecastRevenue.m_dValue, m_oObjectCulture), opportunity.TeamName.m_sValue, User.GetUserIdFromKey(opportunity.TeamLeader.m_sValue), String.Empty, opportunity.OpportunityId.m_sValue, MxDouble.ToCurrencyString(opportunity.Cost.m_dValue, m_oObjectCulture) };
                        noteText = string.Format(opportunity.GetStringValue(resourceManager, ar.coe(66280)).Replace(ar.coe(8474), ar.coe(31526)), args);
                        break;

                    case 1:
                        // Without a prepared change note, noteText stays null and the check below
                        // ends the method.
                        if (opportunity.m_sChangedFieldsNote.Length > 0)
                        {
                            noteText = opportunity.m_sChangedFieldsNote;
                        }

                        break;

                    default:
                        noteText = String.Empty;
                        break;
                }

                // Empty text ends here, so neither a note nor a journal entry is written; this
                // covers every logType other than 0 and 1.
                if (string.IsNullOrEmpty(noteText))
                {
                    return;
                }

                // In unified mode the text is only buffered, each entry followed by the separator
                // token, and no note is inserted here. The type 1 body that
                // SendOpportunityNotification builds without a preset subject includes this
                // buffer.
                if (opportunity.UnifiedNoteLogging)
                {
                    opportunity.m_NoteTextLogInsert.Append(noteText);
                    opportunity.m_NoteTextLogInsert.Append(ar.coe(31526));
                }
                else
                {
                    NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString) { m_oObjectCulture = m_oObjectCulture };
                    // One timestamp, formatted with invariant culture, is shared by the
                    // opportunity note and the client note so both carry the same time.
                    string noteDateTime = GetCurrentDateTime().ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);

                    // An exception from either insert is caught and discarded, so the journal step
                    // below still runs.
                    try
                    {
                        // The first note is keyed to the opportunity id, with contact number 0 and
                        // the logged-in user as creator.
                        Note note = new Note();
                        string opportunityId = opportunity.OpportunityId.m_sValue;
                        note.ClientId.m_sValue = opportunityId;
                        note.ContactNumber.m_iValue = 0;
                        note.Type.m_iValue = 9;
                        string creatorKey = GetLoggedInUserKey();
                        note.Creator.m_sValue = creatorKey;
                        note.DateTime.ValueNoCheck = noteDateTime;
                        note.Text.m_sValue = noteText;
                        note.EntityType.m_iValue = 2;
                        noteAccess.Insert(note);
                        // Only a summary (logType 0) is also copied as a note on the opportunity's
                        // client.
                        if (logType == 0)
                        {
                            // Reset clears the first note's values so the client note is built
                            // again on the same object, which is why creator and date are set a
                            // second time.
                            note.Reset();
                            string clientId = opportunity.ClientId.m_sValue;
                            note.ClientId.m_sValue = clientId;
                            note.ContactNumber.m_iValue = 0;
                            note.Type.m_iValue = 8;
                            string clientCreatorKey = GetLoggedInUserKey();
                            note.Creator.m_sValue = clientCreatorKey;
                            note.DateTime.ValueNoCheck = noteDateTime;
                            note.Text.m_sValue = noteText;
                            note.EntityType.m_iValue = 1;
                            noteAccess.Insert(note);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Journal entries have their own user switch and are written after the note or
                // buffer step, whichever mode was used.
                if (!current.Logging.OpportunitiesToJournal.Value)
                {
                    return;
                }

                // As with notes, a failed journal insert is caught and discarded and the method
                // simply ends.
                try
                {
                    Note journalNote = new Note();
                    DateTime now = GetCurrentDateTime();
                    journalNote.DateTime.Value = now.ToString(MxDateTime.MxDateTimePattern);
                    NoteAccess journalAccess = new NoteAccess(m_pMaHost, m_sLoginString) { m_oObjectCulture = m_oObjectCulture };
                    string journalUserId = current.UserId.ToString();
                    // The journal note is keyed to the logged-in user rather than the opportunity,
                    // and its entity type is taken from the user's key.
                    journalNote.ClientId.m_sValue = journalUserId;
                    journalNote.ContactNumber.m_iValue = 0;
                    journalNote.Type.m_iValue = 9;
                    journalNote.Text.m_sValue = noteText;
                    int userNumber = MxAbObject.GetEntityTypeFromKey(current.Key, false);
                    journalNote.EntityType.m_iValue = userNumber;
                    journalAccess.Insert(journalNote);
                    // The client journal entry reuses journalNote without a reset. Its date and
                    // text carry over, and only the key, type and entity type change.
                    if (logType == 0)
                    {
                        string clientId = opportunity.ClientId.m_sValue;
                        journalNote.ClientId.m_sValue = clientId;
                        journalNote.ContactNumber.m_iValue = 0;
                        journalNote.Type.m_iValue = 8;
                        journalNote.EntityType.m_iValue = 1;
                        journalAccess.Insert(journalNote);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Logs a contact change on an opportunity using noteFormat, whose placeholder {0} receives
        /// the contact's full name. Only the first address-book entry found for contactKey is used.
        /// </summary>
        private void LogChangedContact(Opportunity opportunity, string contactKey, string noteFormat)
        {
            // IndexOf gives -1 when the token is missing, and both that and position 0 pass. An id
            // built the way ResetOwnerTeam builds one, with a non-empty part before the token,
            // gives a positive position and is skipped.
            int position = opportunity.OpportunityId.m_sValue.IndexOf(ar.coe(17437));
            if (position <= 0)
            {
                AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
                string key = MxSearchString.MakeKEY(contactKey);
                AbEntryList abEntryList = abEntryAccess.ReadList(key, 0);
                // A null or empty result, such as a key with no matching entry, ends the method
                // without logging anything.
                if (abEntryList != null && abEntryList.Count > 0)
                {
                    string fullName = abEntryList[0].FullName.m_sValue;
                    // Setting m_sChangedFieldsNote before the call is required, because
                    // LogOpportunityNote with type 1 reads it as its text.
                    opportunity.m_sChangedFieldsNote = string.Format(noteFormat, fullName);
                    this.LogOpportunityNote(opportunity, 1);
                }
            }
        }

        /// <summary>
        /// Logs a note when the opportunity's contact was replaced, using a resource format with
        /// the previous contact's name as {0} and the new one as {1}. It runs only when
        /// m_sPrevContactKey or m_sNewContactKey is set, and it skips ids with the same token check
        /// as LogChangedContact.
        /// </summary>
        private void LogContactChangeNote(ResourceManager resourceManager, Opportunity opportunity)
        {
            // As in LogOpportunityNote, the owner address book and user id are stamped on the
            // opportunity first; here the user id comes from GetLoggedInUserId.
            string ownerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
            opportunity.OwnerAddressBook = ownerAddressBook;
            string ownerUserId = this.GetLoggedInUserId();
            opportunity.OwnerAddressBookUserId = ownerUserId;
            // The format is read before the check, even when no note follows.
            string noteFormat = opportunity.GetStringValue(resourceManager, ar.coe(66180));
            if (opportunity.OpportunityId.m_sValue.IndexOf(ar.coe(17437)) <= 0 && (!string.IsNullOrEmpty(opportunity.m_sPrevContactKey) || !string.IsNullOrEmpty(opportunity.m_sNewContactKey)))
            {
                string newContactName = string.Empty;
                string note;
                string previousContactName = newContactName;
                AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
                // A key that is empty or finds no entry leaves that name empty, and the note is
                // still written with a blank in its place; for example, with only m_sNewContactKey
                // set, {0} is empty.
                if (!string.IsNullOrEmpty(opportunity.m_sPrevContactKey))
                {
                    string key = MxSearchString.MakeKEY(opportunity.m_sPrevContactKey);
                    AbEntryList abEntryList = abEntryAccess.ReadList(key, 0);
                    if (abEntryList != null && abEntryList.Count > 0)
                    {
                        previousContactName = abEntryList[0].FullName.m_sValue;
                    }
                }

                if (!string.IsNullOrEmpty(opportunity.m_sNewContactKey))
                {
                    string key = MxSearchString.MakeKEY(opportunity.m_sNewContactKey);
                    AbEntryList abEntryList = abEntryAccess.ReadList(key, 0);
                    if (abEntryList != null && abEntryList.Count > 0)
                    {
                        newContactName = abEntryList[0].FullName.m_sValue;
                    }
                }

                // With a format holding {0} and {1} and names "Old" and "New", the note shows
                // "Old" where {0} stood and "New" where {1} stood.
                note = string.Format(noteFormat, previousContactName, newContactName);
                opportunity.m_sChangedFieldsNote = note;
                // The note is also appended to m_NotesToBeLogged, which NotifyOpportunityChange
                // clears after each notification.
                opportunity.m_NotesToBeLogged.Append(note);
                this.LogOpportunityNote(opportunity, 1);
            }
        }

        /// <summary>
        /// Entry point for a change notification. It stamps the owner fields and status name on the
        /// opportunity, runs SendOpportunityNotification when allowed, and afterwards clears the
        /// changed-field list and pending notes.
        /// </summary>
        private void NotifyOpportunityChange(int notificationType, Opportunity opportunity, string product, string category, List<string> partnerKeys, string additionalText, CultureInfo culture, [MarshalAs(UnmanagedType.U1)] bool sendEmail)
        {
            ResourceManager resourceManager = new ResourceManager(ar.coe(30809), this.GetType().Assembly);
            User user = GetLoggedInUser(m_sLoginString);
            string ownerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
            opportunity.OwnerAddressBook = ownerAddressBook;
            string ownerUserId = user.UserId.m_sValue;
            opportunity.OwnerAddressBookUserId = ownerUserId;
            // SetStatusName fills the opportunity's status name from resources before any
            // notification text uses it.
            opportunity.SetStatusName(resourceManager);
            // The send step runs when the id does not start with the owner-record prefix that
            // ResetOwnerTeam also uses, the opportunity does not suppress mail, and either mail is
            // wanted or this is type 1 with note logging on. In that last case sendEmail is false,
            // so SendOpportunityNotification only logs notes. Types 0 and 2 with sendEmail false
            // get neither notes nor mail here.
            if (!opportunity.OpportunityId.m_sValue.StartsWith(ar.coe(17431)) && (sendEmail || notificationType == 1 && user.Logging.OpportunitiesToNote.Value) && !opportunity.bSuppressEmail)
            {
                this.SendOpportunityNotification(resourceManager, notificationType, opportunity, product, category, partnerKeys, additionalText, culture, sendEmail);
            }

            // These clears happen whether or not the send step ran. When it did not run,
            // m_sStatusSubject_OppStatusChanged and m_OldOwnerId keep their values, since only
            // SendOpportunityNotification resets them.
            opportunity.m_ChangedFieldIdList.Clear();
            opportunity.m_NotesToBeLogged.Clear();
        }

        /// <summary>
        /// Builds log notes, subjects and bodies and queues up to two mails. One goes to the team,
        /// team leader and assigned user; the other goes to partners, with account managers on Cc.
        /// It also clears m_sStatusSubject_OppStatusChanged and m_OldOwnerId when done.
        /// </summary>
        private void SendOpportunityNotification(ResourceManager resourceManager, int notificationType, Opportunity opportunity, string product, string category, List<string> partnerKeys, string additionalText, CultureInfo culture, [MarshalAs(UnmanagedType.U1)] bool sendEmail)
        {
            // body and secondaryBody start empty. For notification types other than 0, 1 and 2 no
            // case sets subject or body, and an empty secondaryBody blocks the partner mail.
            string subject = string.Empty;
            string body = subject;
            string secondaryBody = subject;
            AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
            string parentName = string.Empty;
            string contactName = parentName;
            string opportunityId = opportunity.OpportunityId.m_sValue;
            string teamLeaderName = parentName;
            string teamName = opportunity.TeamName.m_sValue;
            UserAccess userAccess = new UserAccess(m_pMaHost, m_sLoginString);
            User loggedInUser = GetLoggedInUser(m_sLoginString);
            Company company = null;
            Individual individual = null;
            Contact contact = null;
            // The parent entry is classified by exact runtime type, so any other type sets no
            // variable and leaves parentName empty. The variable set here goes to MergeTemplate
            // and decides which account manager is put on Cc.
            AbEntryList abEntryList = abEntryAccess.ReadList(MxSearchString.MakeKEY(opportunity.ParentKey), 0);
            if (abEntryList.Count > 0)
            {
                // The "as" casts follow an exact type check, so they yield the entry itself and
                // the FullName reads act on it.
                if (abEntryList[0].GetType().Equals(typeof(Individual)))
                {
                    individual = abEntryList[0] as Individual;
                    parentName = individual.FullName.m_sValue;
                }
                else if (abEntryList[0].GetType().Equals(typeof(Contact)))
                {
                    contact = abEntryList[0] as Contact;
                    parentName = contact.FullName.m_sValue;
                }
                else if (abEntryList[0].GetType().Equals(typeof(Company)))
                {
                    company = abEntryList[0] as Company;
                    parentName = company.FullName.m_sValue;
                }
            }

            // The contact lookup reuses the same three variables. A contact of the parent's type
            // replaces it (an Individual parent with an Individual contact leaves only the
            // contact), while a contact of another type sits beside it, so both feed the template
            // and the Cc list.
            if (0 < opportunity.ContactKey.m_sValue.Length)
            {
                string contactKey = MxSearchString.MakeKEY(opportunity.ContactKey.m_sValue);
                abEntryList = abEntryAccess.ReadList(contactKey, 0);
                if (abEntryList.Count > 0)
                {
                    if (abEntryList[0].GetType().Equals(typeof(Individual)))
                    {
                        individual = abEntryList[0] as Individual;
                        contactName = individual.FullName.m_sValue;
                    }
                    else if (abEntryList[0].GetType().Equals(typeof(Contact)))
                    {
                        contact = abEntryList[0] as Contact;
                        contactName = contact.FullName.m_sValue;
                    }
                    else if (abEntryList[0].GetType().Equals(typeof(Company)))
                    {
                        company = abEntryList[0] as Company;
                        contactName = company.FullName.m_sValue;
                    }
                }
            }

            // Read once and used both as the fallback for the team leader name and as input to
            // MergeTemplate.
            UserList userList = userAccess.ReadListLight(string.Empty, 0);
            OptionList teamMemberList = ReadUserList(opportunity.Team.m_sValue);
            if (!string.IsNullOrEmpty(opportunity.TeamLeader.m_sValue))
            {
                bool found = false;
                foreach (Option option in teamMemberList)
                {
                    // Team members are matched to the leader key ignoring case, and the first
                    // match supplies the display name.
                    if (string.Compare(option.m_sFieldVal, opportunity.TeamLeader.m_sValue, true) != 0)
                    {
                        continue;
                    }

                    found = true;
                    teamLeaderName = option.m_sDisplayVal;
                    break;
                }

                // A leader outside the team's member list is named from the full user list
                // instead.
                if (!found)
                {
                    teamLeaderName = User.GetDisplayName(userList, null, opportunity.TeamLeader.m_sValue);
                }
            }

            string productName = string.Empty;
            string categoryName = productName;
            // Stored product and category are read only when both arguments are empty. If either
            // is given, both passed values are used as they are, so product "X" with an empty
            // category leaves categoryName empty.
            if (0 == product.Length && 0 == category.Length)
            {
                // The opportunity key goes to ReadProductAndCategory, which fills both names by
                // reference.
                this.ReadProductAndCategory(opportunity.m_key.ToString(), ref productName, ref categoryName);
            }
            else
            {
                productName = product;
                categoryName = category;
            }

            // Logging runs before the body is built. In unified mode it fills m_NoteTextLogInsert,
            // which the type 1 body below reads, and LogContactChangeNote can add a second entry
            // to it.
            this.LogOpportunityNote(opportunity, notificationType);
            this.LogContactChangeNote(resourceManager, opportunity);
            string objectiveName = opportunity.Objective.m_sValue;
            // The details use the resolved display names rather than keys.
            string details = this.BuildNotificationDetails(resourceManager, opportunity, opportunityId, objectiveName, parentName, contactName, teamLeaderName, teamName, categoryName, productName);
            string comment = this.BuildNotificationComment(resourceManager, opportunity, opportunity.Comment.m_sValue);
            int primaryTemplateId = 0;
            int secondaryTemplateId = 0;
            // Each case sets a default subject and body, and cases 0 and 1 can set a template
            // pair: the primary id is for the main mail and the secondary id for the partner mail.
            // Type 2 sets no templates, so its plain body is used and no partner mail goes out.
            switch (notificationType)
            {
                case 0:
                    {
                        primaryTemplateId = 10;
                        secondaryTemplateId = 15;
                        // The default subject joins two resource texts, the opportunity id and the
                        // objective with the same separator token used in the other cases.
                        subject = string.Concat(string.Concat(opportunity.GetStringValue(resourceManager, ar.coe(52544)), ar.coe(23521)), opportunityId, string.Concat(string.Concat(ar.coe(23521), opportunity.GetStringValue(resourceManager, ar.coe(65929))), ar.coe(23521)), opportunity.Objective.m_sValue);
                        body = string.Concat(details, ar.coe(31526), comment);
                        break;
                    }

                case 1:
                    // m_sStatusSubject_OppStatusChanged holds a preset subject. It selects the template pair by matching one of
                    // three formatted standing texts; anything else uses 13/18.
                    if (0 < this.m_sStatusSubject_OppStatusChanged.Length)
                    {
                        if (this.m_sStatusSubject_OppStatusChanged == string.Format(opportunity.GetStringValue(resourceManager, ar.coe(66152)), opportunity.OpportunityId.m_sValue, opportunity.Objective.m_sValue))
                        {
                            primaryTemplateId = 9;
                            secondaryTemplateId = 14;
                        }
                        else if (this.m_sStatusSubject_OppStatusChanged == string.Format(opportunity.GetStringValue(resourceManager, ar.coe(66056)), opportunity.OpportunityId.m_sValue, opportunity.Objective.m_sValue))
                        {
                            primaryTemplateId = 11;
                            secondaryTemplateId = 16;
                        }
                        else if (this.m_sStatusSubject_OppStatusChanged == string.Format(opportunity.GetStringValue(resourceManager, ar.coe(66083)), opportunity.OpportunityId.m_sValue, opportunity.Objective.m_sValue))
                        {
                            primaryTemplateId = 12;
                            secondaryTemplateId = 17;
                        }
                        else
                        {
                            primaryTemplateId = 13;
                            secondaryTemplateId = 18;
                        }

                        // The preset subject is used as the mail subject unchanged, and the body
                        // is details, separator, comment, unless a template replaces it.
                        subject = this.m_sStatusSubject_OppStatusChanged;
                        body = string.Concat(details, ar.coe(31526), comment);
                    }
                    else
                    {
                        // Without a preset subject no template ids are set, so this text body is
                        // final. It holds details and comment, a labelled line, the buffered note
                        // text when there is any, and then additionalText, which is used nowhere
                        // else.
                        subject = string.Concat(string.Concat(opportunity.GetStringValue(resourceManager, ar.coe(52544)), ar.coe(23521)), opportunityId, string.Concat(string.Concat(ar.coe(23521), opportunity.GetStringValue(resourceManager, ar.coe(65987))), ar.coe(5832)), opportunity.Objective.m_sValue);
                        body = string.Concat(details, comment, ar.coe(95147));
                        body = string.Concat(body, string.Concat(opportunity.GetStringValue(resourceManager, ar.coe(66023)), ar.coe(31526)));
                        if (opportunity.m_NoteTextLogInsert.Length > 0)
                        {
                            body = string.Concat(body, opportunity.m_NoteTextLogInsert.ToString(), ar.coe(31526));
                        }

                        if (!string.IsNullOrEmpty(additionalText))
                        {
                            body = string.Concat(body, additionalText);
                        }
                    }

                    break;

                case 2:
                    {
                        subject = string.Concat(string.Concat(opportunity.GetStringValue(resourceManager, ar.coe(52544)), ar.coe(23521)), opportunityId, string.Concat(ar.coe(23521), opportunity.GetStringValue(resourceManager, ar.coe(66215))));
                        // The type 2 body opens with a labelled line holding m_sNotifyFromAddress,
                        // followed by details and comment.
                        body = string.Concat(string.Concat(opportunity.GetStringValue(resourceManager, ar.coe(66122)), ar.coe(23521)), this.m_sNotifyFromAddress, ar.coe(31526), string.Concat(details, ar.coe(31526), comment));
                        break;
                    }
            }

            bool accountManagerEnabled = false;
            bool teamLeaderEnabled = false;
            bool primaryHtml = false;
            bool secondaryHtml = false;
            bool assignedUserEnabled = false;
            ConfigSettingAccess configSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
            // Recipient switches are read even when no template applies; they control the team
            // leader, the account managers and the assigned user below.
            configSettingAccess.ReadOppNotifyRecipients(out teamLeaderEnabled, out accountManagerEnabled, out assignedUserEnabled);
            // Templates are only considered when a case set an id.
            if (0 < primaryTemplateId || 0 < secondaryTemplateId)
            {
                string udfText = string.Empty;
                DetailFieldAccess detailFieldAccess = new DetailFieldAccess(m_pMaHost, m_sLoginString);
                string opportunityKey = opportunity.m_key.ToString();
                // Scans the opportunity's user-defined fields for the matching type id with a
                // non-null field. Each match overwrites udfText, so the last one wins and no match
                // leaves it empty.
                IEnumerator enumerator = detailFieldAccess.ReadUdfDefinitionAndUdfList(opportunityKey, false).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    UdfDefinition udfDefinition = enumerator.Current as UdfDefinition;
                    if (udfDefinition.m_iTypeId != 60045)
                    {
                        continue;
                    }

                    MxField field = udfDefinition.m_Field;
                    if (field == null)
                    {
                        continue;
                    }

                    udfText = field.ToFriendlyString(m_oObjectCulture);
                }

                if (0 < primaryTemplateId)
                {
                    string template = string.Empty;
                    // ReadOppNotifyTemplate also reports whether the template is HTML, and that
                    // flag later sets the mail type.
                    configSettingAccess.ReadOppNotifyTemplate(primaryTemplateId, out template, out primaryHtml, false);
                    // An empty template leaves the default body in place, while a non-empty one
                    // replaces it completely and the text-built body is dropped.
                    if (0 < template.Length)
                    {
                        // MergeTemplate gets every resolved value: opportunity, logged-in user,
                        // parent and contact entries, the user list, product, category, the chosen
                        // user-defined field text and the caller's culture.
                        body = Opportunity.MergeTemplate(template, opportunity, loggedInUser, company, individual, contact, userList, productName, categoryName, udfText, culture);
                    }
                }

                if (0 < secondaryTemplateId)
                {
                    string template = string.Empty;
                    configSettingAccess.ReadOppNotifyTemplate(secondaryTemplateId, out template, out secondaryHtml, false);
                    // The partner body comes only from its template. Without one, secondaryBody
                    // stays empty and the partner mail is not sent.
                    if (0 < template.Length)
                    {
                        secondaryBody = Opportunity.MergeTemplate(template, opportunity, loggedInUser, company, individual, contact, userList, productName, categoryName, udfText, culture);
                    }
                }
            }

            string to = string.Empty;
            string partnerTo = to;
            string accountManagerCc = to;
            // The main recipient list always starts with the users from GetNotificationUserList;
            // the team leader and assigned user are added only when their switches are on.
            foreach (User user in GetNotificationUserList(opportunity, true))
            {
                string emailAddress = user.Details.EmailAddress.m_sValue;
                // Each address is appended to the To string with one token, while account managers
                // are added to the Cc string with a different token.
                Email.AddToEmailAddressString(ref to, user.DisplayName, emailAddress, ar.coe(52669));
            }

            if (teamLeaderEnabled && !string.IsNullOrEmpty(opportunity.TeamLeader.m_sValue))
            {
                // The team leader is read by key and only the first match is used; a leader
                // without a user record adds nothing.
                UserList teamLeaderList = userAccess.ReadList(MxSearchString.MakeKEY(opportunity.TeamLeader.m_sValue), 1);
                if (teamLeaderList.Count > 0)
                {
                    User teamLeader = teamLeaderList[0];
                    string emailAddress = teamLeader.Details.EmailAddress.m_sValue;
                    Email.AddToEmailAddressString(ref to, teamLeader.DisplayName, emailAddress, ar.coe(52669));
                }
            }

            UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
            Hashtable partnerDescriptions = new Hashtable();
            AbEntryList partnerList = null;
            // A null partnerKeys reads the partners stored for the opportunity, an empty list
            // means no partners, and otherwise only the given keys are read.
            if (partnerKeys == null)
            {
                string opportunityKey = opportunity.m_key.ToString();
                partnerList = this.ReadPartnerList(opportunityKey, ref partnerDescriptions);
            }
            else if (partnerKeys.Count > 0)
            {
                // The given keys are combined into a single list search against the address book.
                string partnerSearch = MxSearchString.MakeLIST(partnerKeys.ToArray());
                partnerList = abEntryAccess.ReadList(partnerSearch, 0);
            }

            if (partnerList != null)
            {
                foreach (AbEntry partner in partnerList)
                {
                    // Partner addresses come from GetBestEmailAddress for the address-book entry,
                    // not from a user record.
                    string emailAddress = udfAccess.GetBestEmailAddress(partner.Key, true, false);
                    string displayName = partner.FullName.m_sValue;
                    Email.AddToEmailAddressString(ref partnerTo, displayName, emailAddress, ar.coe(52669));
                }
            }

            // Account managers go only to the Cc of the partner mail, so they receive nothing
            // unless that mail is sent. Each of the up to three resolved entries can add one.
            if (accountManagerEnabled)
            {
                if (company != null && !string.IsNullOrEmpty(company.AccountManager.m_sValue))
                {
                    UserList accountManagerList = userAccess.ReadList(MxSearchString.MakeKEY(company.AccountManager.m_sValue), 1);
                    if (accountManagerList.Count > 0)
                    {
                        User accountManager = accountManagerList[0];
                        string emailAddress = accountManager.Details.EmailAddress.m_sValue;
                        Email.AddToEmailAddressString(ref accountManagerCc, accountManager.DisplayName, emailAddress, ar.coe(49506));
                    }
                }

                if (individual != null && !string.IsNullOrEmpty(individual.AccountManager.m_sValue))
                {
                    UserList accountManagerList = userAccess.ReadList(MxSearchString.MakeKEY(individual.AccountManager.m_sValue), 1);
                    if (accountManagerList.Count > 0)
                    {
                        User accountManager = accountManagerList[0];
                        string emailAddress = accountManager.Details.EmailAddress.m_sValue;
                        Email.AddToEmailAddressString(ref accountManagerCc, accountManager.DisplayName, emailAddress, ar.coe(49506));
                    }
                }

                if (contact != null && !string.IsNullOrEmpty(contact.AccountManager.m_sValue))
                {
                    UserList accountManagerList = userAccess.ReadList(MxSearchString.MakeKEY(contact.AccountManager.m_sValue), 1);
                    if (accountManagerList.Count > 0)
                    {
                        User accountManager = accountManagerList[0];
                        string emailAddress = accountManager.Details.EmailAddress.m_sValue;
                        Email.AddToEmailAddressString(ref accountManagerCc, accountManager.DisplayName, emailAddress, ar.coe(49506));
                    }
                }
            }

            // m_OldOwnerId is looked up with an equality search on a user field, and that user is
            // added to the main To list.
            if (assignedUserEnabled && !string.IsNullOrEmpty(this.m_OldOwnerId))
            {
                UserList assignedUserList = userAccess.ReadList(MxSearchString.MakeEQ(ar.coe(22800), this.m_OldOwnerId), 1);
                if (assignedUserList.Count > 0)
                {
                    User assignedUser = assignedUserList[0];
                    string emailAddress = assignedUser.Details.EmailAddress.m_sValue;
                    Email.AddToEmailAddressString(ref to, assignedUser.DisplayName, emailAddress, ar.coe(52669));
                }
            }

            // The main mail is stored only when it has recipients, sendEmail is set and the To
            // string is shorter than the field's maximum length; a longer list skips the mail with
            // no error. Exceptions while filling or storing the mail are discarded.
            if (0 < to.Length && sendEmail)
            {
                Email email = new Email();
                // A fresh Email is created first so the To field's maximum length can be read
                // before any value is assigned.
                if (email.To.m_iMaximumLength > to.Length)
                {
                    try
                    {
                        EmailAccess emailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
                        email.From.Value = this.m_sNotifyFromAddress;
                        email.To.Value = to;
                        email.Subject.Value = subject;
                        email.Body.Value = body;
                        int emailType;
                        // The HTML flag comes from the primary template read; when no template was
                        // read it stays false, giving type 0.
                        if (!primaryHtml)
                        {
                            emailType = 0;
                        }
                        else
                        {
                            emailType = 1;
                        }

                        email.Type.Value = emailType;
                        emailAccess.Insert(email);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The partner mail reuses the main subject and needs a secondary body, partner
            // recipients, sendEmail and a To string under the field's limit.
            if (0 < secondaryBody.Length && 0 < partnerTo.Length && sendEmail)
            {
                Email partnerEmail = new Email();
                if (partnerEmail.To.m_iMaximumLength > partnerTo.Length)
                {
                    try
                    {
                        EmailAccess partnerEmailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
                        partnerEmail.From.Value = this.m_sNotifyFromAddress;
                        partnerEmail.To.Value = partnerTo;
                        partnerEmail.Cc.Value = accountManagerCc;
                        partnerEmail.Subject.Value = subject;
                        partnerEmail.Body.Value = secondaryBody;
                        int partnerEmailType;
                        if (!secondaryHtml)
                        {
                            partnerEmailType = 0;
                        }
                        else
                        {
                            partnerEmailType = 1;
                        }

                        partnerEmail.Type.Value = partnerEmailType;
                        partnerEmailAccess.Insert(partnerEmail);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // m_sStatusSubject_OppStatusChanged and m_OldOwnerId apply to a single notification and are reset here for the next call.
            this.m_sStatusSubject_OppStatusChanged = string.Empty;
            this.m_OldOwnerId = string.Empty;
        }

        /// <summary>
        /// The details part of an opportunity notification: a "label: value" line for each
        /// non-empty value, labelled like the opportunity's own field for it.
        /// </summary>
        internal string BuildNotificationDetails(ResourceManager resourceManager, Opportunity opportunity, string opportunityId, string objective, string parentName, string contactName, string teamLeaderName, string teamName, string categoryName, string productName)
        {
            // Lines appear in fixed order: id, objective, parent, contact, team leader, team,
            // category, product, and empty values are dropped. For example, an empty contactName
            // and teamName "Sales" give no contact line but do give a team line.
            System.Text.StringBuilder details = new System.Text.StringBuilder();
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.OpportunityId, opportunityId);
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.Objective, objective);
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.ParentName, parentName);
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.ContactName, contactName);
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.TeamLeader, teamLeaderName);
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.Team, teamName);
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.Category, categoryName);
            AppendNotificationLine(details, resourceManager, opportunity, opportunity.Product, productName);
            return details.ToString();
        }

        /// <summary>The comment part of an opportunity notification, labelled like the Comment field; empty without a comment.</summary>
        internal string BuildNotificationComment(ResourceManager resourceManager, Opportunity opportunity, string comment)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            AppendNotificationLine(text, resourceManager, opportunity, opportunity.Comment, comment);
            return text.ToString();
        }

        /// <summary>
        /// Used by both builders; field only supplies the label, and value is the text shown after
        /// it.
        /// </summary>
        private static void AppendNotificationLine(System.Text.StringBuilder text, ResourceManager resourceManager, Opportunity opportunity, MxField field, string value)
        {
            // Null or empty values add nothing, which is how BuildNotificationComment returns an
            // empty string when there is no comment.
            if (string.IsNullOrEmpty(value))
                return;
            // The label is the field's resource text passed through GetRidOfColon when it has a
            // ResourceId, otherwise FieldLabel, and FieldName when that is empty too.
            string label = string.IsNullOrEmpty(field.ResourceId) ? field.FieldLabel : opportunity.GetRidOfColon(resourceManager, field.ResourceId);
            if (string.IsNullOrEmpty(label))
                label = field.FieldName;
            // A label "Team" with value "Sales" appends "Team: Sales" and CRLF; the caller then
            // puts a separator between details and comment.
            text.Append(label).Append(": ").Append(value).Append("\r\n");
        }

        /// <summary>
        /// Finds the per-owner opportunity record, whose id is built from a prefix, the owner id
        /// and a suffix, and sets its team to 65535 and its owner. Returns true after a good update
        /// and false when no record matches, and throws MxMaAccessUpdateException when the update
        /// fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ResetOwnerTeam(string ownerId)
        {
            bool result = false;
            string opportunityId = ar.coe(17431) + ownerId + ar.coe(17437);
            // m_opportunityTable is an instance field used by other calls too, so it is cleared
            // before the id is set as the select key.
            this.m_opportunityTable.Clear();
            this.m_opportunityTable.Opp_Id = opportunityId;
            // Select(1) loads the record with this id; when none is found the method returns false
            // without writing.
            if (this.m_opportunityTable.Select(1))
            {
                this.m_opportunityTable.Team_Id = 65535;
                this.m_opportunityTable.Owner_Id = ownerId;
                if (this.m_opportunityTable.Update())
                {
                    result = true;
                }
                else
                {
                    // A failed update throws with the table's last event description rather than
                    // returning false, so false only means a missing record.
                    throw new MxMaAccessUpdateException(this.m_opportunityTable.GetLastEventDesc());
                }
            }

            return result;
        }

        /// <summary>
        /// Splits the standings of two lists by OpportunityStandingId, adding each id's string form
        /// to onlyInFirst, inBoth or onlyInSecond. Ids are compared as integers but stored as
        /// strings. The output lists are appended to, not cleared, and what they already hold
        /// affects the second pass.
        /// </summary>
        private void CompareStandingLists(OpportunityStandingList firstList, OpportunityStandingList secondList, ref ArrayList onlyInSecond, ref ArrayList onlyInFirst, ref ArrayList inBoth)
        {
            IEnumerator enumerator = firstList.GetEnumerator();
            // Each first-list entry is checked against the whole second list, so the work grows
            // with the product of both lengths. Example: ids 1 and 2 against 2 and 3 put 1 in
            // onlyInFirst and 2 in inBoth.
            while (enumerator.MoveNext())
            {
                OpportunityStanding opportunityStanding = enumerator.Current as OpportunityStanding;
                bool isInSecond = false;
                IEnumerator matchEnumerator = secondList.GetEnumerator();
                while (matchEnumerator.MoveNext())
                {
                    OpportunityStanding current = matchEnumerator.Current as OpportunityStanding;
                    // Entries count as the same standing only by integer id, whatever their other
                    // values.
                    if (opportunityStanding.OpportunityStandingId.m_iValue != current.OpportunityStandingId.m_iValue)
                    {
                        continue;
                    }

                    // A first-list id that occurs twice and is in the second list is added to
                    // inBoth twice.
                    inBoth.Add(opportunityStanding.OpportunityStandingId.ToString());
                    isInSecond = true;
                    break;
                }

                if (!isInSecond)
                {
                    onlyInFirst.Add(opportunityStanding.OpportunityStandingId.ToString());
                }
            }

            // The second pass adds what was not already recorded; in the example, 3 goes to
            // onlyInSecond.
            IEnumerator secondEnumerator = secondList.GetEnumerator();
            while (secondEnumerator.MoveNext())
            {
                OpportunityStanding current = secondEnumerator.Current as OpportunityStanding;
                if (inBoth.Contains(current.OpportunityStandingId.ToString()) || onlyInFirst.Contains(current.OpportunityStandingId.ToString()))
                {
                    continue;
                }

                // Only ids found in neither inBoth nor onlyInFirst reach this list. An id repeated
                // in the second list and absent from the first is added once per occurrence, since
                // onlyInSecond itself is not checked.
                onlyInSecond.Add(current.OpportunityStandingId.ToString());
            }
        }

        /// <summary>
        /// Same three-way split as CompareStandingLists, keyed on OpportunityActivityId, with the
        /// same rules for appending, duplicates and cost.
        /// </summary>
        private void CompareActivityLists(OpportunityActivityList firstList, OpportunityActivityList secondList, ref ArrayList onlyInSecond, ref ArrayList onlyInFirst, ref ArrayList inBoth)
        {
            IEnumerator enumerator = firstList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                OpportunityActivity opportunityActivity = enumerator.Current as OpportunityActivity;
                bool isInSecond = false;
                IEnumerator matchEnumerator = secondList.GetEnumerator();
                while (matchEnumerator.MoveNext())
                {
                    OpportunityActivity current = matchEnumerator.Current as OpportunityActivity;
                    // Matches by integer activity id, and the first match in the second list ends
                    // the inner search.
                    if (opportunityActivity.OpportunityActivityId.m_iValue != current.OpportunityActivityId.m_iValue)
                    {
                        continue;
                    }

                    inBoth.Add(opportunityActivity.OpportunityActivityId.ToString());
                    isInSecond = true;
                    break;
                }

                if (!isInSecond)
                {
                    onlyInFirst.Add(opportunityActivity.OpportunityActivityId.ToString());
                }
            }

            // As in the standing version, second-list entries already recorded from the first pass
            // are skipped by their string form, and the rest go to onlyInSecond.
            IEnumerator secondEnumerator = secondList.GetEnumerator();
            while (secondEnumerator.MoveNext())
            {
                OpportunityActivity current = secondEnumerator.Current as OpportunityActivity;
                if (inBoth.Contains(current.OpportunityActivityId.ToString()) || onlyInFirst.Contains(current.OpportunityActivityId.ToString()))
                {
                    continue;
                }

                onlyInSecond.Add(current.OpportunityActivityId.ToString());
            }
        }
    }
}
