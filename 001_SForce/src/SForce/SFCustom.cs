/*
 * Wraps a Salesforce SOAP binding for a caller that exchanges records as tab-separated text. A
 * session is set up first with Connect or SessionConnect. OpenConduit then queries one object
 * type, and GetRecordsAsString is called repeatedly to pull the results page by page, with deleted
 * Event ids appended after the last page. UpdateData works in the other direction: it parses
 * posted lines into create, update and delete requests, sent in groups of up to 200. The binding,
 * the current query result and the field list are shared instance state, so calls must follow this
 * order, and each step reports failure through its bool result and the two log files.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using SForceWrapper.Properties;
using SForceWrapper.SForceAPI;

namespace SForce
{
    public partial class SForce
    {
        /// <summary>
        /// Running line numbers for the main and error logs, starting at 1 and advancing once per
        /// written entry. The error log's number is also quoted in the main log so entries in the
        /// two files can be matched.
        /// </summary>
        int m_iLogLine = 1;
        int m_iErrorLogLine = 1;

        /// <summary>
        /// Comma-separated select list built by the last OpenConduit. GetFieldList hands it back so
        /// the caller knows the column order of the rows from GetRecordsAsString.
        /// </summary>
        String m_sConduitFields;
        /// <summary>
        /// An empty path turns the matching log off; see LogWrite.
        /// </summary>
        String m_sLogPath;
        String m_sErrorLogPath;

        /// <summary>
        /// The SOAP binding shared by all service calls. It only exists after Connect or
        /// SessionConnect, so one of them must run before any query or update.
        /// </summary>
        SForceWrapper.SForceAPI.SforceService  m_binding;
        /// <summary>
        /// Current page of query results; GetRecordsAsString replaces it with the next page through
        /// queryMore.
        /// </summary>
        SForceWrapper.SForceAPI.QueryResult  m_qRecordCollection;
        /// <summary>
        /// Deleted Event ids fetched by OpenConduit, emitted once after the final page and then
        /// cleared.
        /// </summary>
        SForceWrapper.SForceAPI.GetDeletedResult m_deletedRecords;
        /// <summary>
        /// Records still to be returned. It starts at the query's total size and drops by the batch
        /// size each time a further page is fetched.
        /// </summary>
        int m_iRecordCount;

        /// <summary>
        /// Zero, the default, restricts Contact queries to the current user's records; any other
        /// value set through SetFilter lifts that restriction for Contacts only.
        /// </summary>
        int m_iOwnerFilter;

        /// <summary>
        /// Request buffers, reallocated at the start of each group of at most 200 records sent by
        /// CreateRecords, UpdateRecords and DeleteRecords.
        /// </summary>
        SForceWrapper.SForceAPI.sObject[] m_soaCreateRecords;
        SForceWrapper.SForceAPI.sObject[] m_soaUpdateRecords;
        String[] m_saDeleteRecords;

        /// <summary>
        /// Stores the two log paths; an empty string turns the matching log off. Always returns
        /// true.
        /// </summary>
        public bool SetLogPaths(String sLogPath, String sErrorLogPath)
        {
            m_sLogPath = sLogPath;
            m_sErrorLogPath = sErrorLogPath;

            return true;
        }

        /// <summary>
        /// Logs in with user name and password. On success the login's session id is attached to
        /// every later call, and the binding's Url is switched to the server address the login
        /// returned, so later requests go there. On failure the error is logged, a warning box is
        /// shown and false is returned.
        /// </summary>
        public bool Connect(String sUsername, String sPassword)
        {
            m_binding = new SForceWrapper.SForceAPI.SforceService();

            try
            {
                String strAppIdentifier = "<SALESFORCE_CLIENT_ID>";
                SForceWrapper.SForceAPI.CallOptions callOption;

                callOption = new SForceWrapper.SForceAPI.CallOptions();
                callOption.client = strAppIdentifier ;
                // Set before login so the client identifier goes out with the login request as
                // well.
                m_binding.CallOptionsValue = callOption;

                SForceWrapper.SForceAPI.LoginResult lr = m_binding.login(sUsername, sPassword);


                // The session header and Url come from the login result, so they can only be set
                // once login has succeeded.
                m_binding.SessionHeaderValue = new SForceWrapper.SForceAPI.SessionHeader();
                m_binding.SessionHeaderValue.sessionId = lr.sessionId;
                m_binding.Url = lr.serverUrl;
            }
            catch (Exception ex)
            {
                LogWrite("Exception: DLL Connect()");
                ErrorLogWrite(ex.Message, ex);
                MessageBox.Show(ex.Message, "SalesForce Login failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reuses an existing session instead of logging in: the given session id and server URL
        /// are applied directly and no request is made here. An invalid session therefore only
        /// shows up on the first later service call.
        /// </summary>
        public bool SessionConnect(String sUrl, String sSessionId)
        {
            m_binding = new SForceWrapper.SForceAPI.SforceService();

            try
            {
                String strAppIdentifier = "<SALESFORCE_CLIENT_ID>";
                m_binding.CallOptionsValue = new SForceWrapper.SForceAPI.CallOptions();
                m_binding.CallOptionsValue.client = strAppIdentifier;

                m_binding.SessionHeaderValue = new SForceWrapper.SForceAPI.SessionHeader();
                m_binding.SessionHeaderValue.sessionId = sSessionId;
                m_binding.Url = sUrl;
            }
            catch (Exception ex)
            {
                LogWrite("Exception: DLL Connect()");
                ErrorLogWrite(ex.Message, ex);
                MessageBox.Show(ex.Message, "SalesForce Login failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as OpenConduit with a modified-since filter. The value is placed into the query
        /// text unquoted, so it has to be in the service's date-time literal form already.
        /// </summary>
        public bool OpenModified(char cType, String sLastModified)
        {
            if (!OpenConduit(cType, sLastModified))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens a conduit with no modified-since filter, so every record that passes the owner
        /// rule is selected.
        /// </summary>
        public bool OpenConduit(char cType)
        {
            if (!OpenConduit(cType, null))
            {
                return false;
            }
            return true;
       }

        /// <summary>
        /// Builds and runs the select for one object type chosen by a letter: A Contact, C Account,
        /// D Event, T Task, O Opportunity, M Note. The first page of results is kept in
        /// m_qRecordCollection for GetRecordsAsString, and the field list in m_sConduitFields for
        /// GetFieldList.
        /// </summary>
        public bool OpenConduit(char cType, String sLastModified)
        {
            // Pages of 250 rows. GetRecordsAsString reads this same batch size to know how many
            // rows each page holds.
            m_binding.QueryOptionsValue = new SForceWrapper.SForceAPI.QueryOptions();
            m_binding.QueryOptionsValue.batchSize = 250;
            m_binding.QueryOptionsValue.batchSizeSpecified = true;

            String sTableName = null, sClause = null;
            String[] saBadFields = null;
            
            // Cleared so deleted ids from an earlier Event query are not emitted again for this
            // conduit.
            m_deletedRecords = null;

            switch (cType)
            {
                case 'A':   // Contacts
                    sTableName = "Contact";
                    m_sConduitFields = "Id, LastModifiedDate, OwnerId, Account.Name";
                    break;

                case 'C':	// Companies

                    sTableName = "Account";
                    m_sConduitFields = "Id, LastModifiedDate, OwnerId, Name";
                    // Optional fields: each is selected only if the object's describe result lists
                    // it, and the rest are logged as excluded.
                    saBadFields =new String[] {
                        "Phone",
                        "Fax",
                        "Website",
                        "Description",
                        "BillingStreet",
                        "BillingCity",
                        "BillingState",
                        "BillingPostalCode",
                        "BillingCountry",
                        "ShippingStreet",
                        "ShippingCity",
                        "ShippingState",
                        "ShippingPostalCode",
                        "ShippingCountry"
                    };
                    break;


                case 'D':   // Events
                    sTableName = "Event";
                    m_sConduitFields = "Id, LastModifiedDate, OwnerId, WhatId, WhoId, Subject, IsAllDayEvent, ActivityDate, ActivityDateTime, DurationInMinutes";
                    saBadFields = new String[] {
                        "Location",
                        "Description",
                        "IsPrivate",
                        "ShowAs",
                        "IsReminderSet",
                        "ReminderDateTime",
                        "RecurrenceActivityId",
                        "IsRecurrence",
                        "RecurrenceStartDateTime",
                        "RecurrenceEndDateOnly",
                        "RecurrenceTimeZoneSidKey",
                        "RecurrenceType",
                        "RecurrenceInterval",
                        "RecurrenceDayOfWeekMask",
                        "RecurrenceDayOfMonth",
                        "RecurrenceInstance",
                        "RecurrenceMonthOfYear"
                    };
                    break;

                case 'T':		// Tasks
                    sTableName = "Task";
                    m_sConduitFields = "Id, OwnerId, Subject, ActivityDate, Status, Priority, Description, IsClosed, LastModifiedDate, ReminderDateTime, IsReminderSet, RecurrenceActivityId, IsRecurrence, RecurrenceStartDateOnly, RecurrenceEndDateOnly, RecurrenceTimeZoneSidKey, RecurrenceType, RecurrenceInterval, RecurrenceDayOfWeekMask, RecurrenceDayOfMonth, RecurrenceInstance, RecurrenceMonthOfYear";
                    break;

                case 'O':		// Opportunity
                    sTableName = "Opportunity";
                    m_sConduitFields = "Id, OwnerId, LastModifiedDate, AccountId, Account.Name, Name, Description, StageName, Probability, Amount, Type, IsClosed, CloseDate, IsDeleted, IsWon";
                    break;
                case 'M':		// Notes
                    sTableName = "Note";
                    m_sConduitFields = "Id, OwnerId, ParentId, Title, IsPrivate, Body, LastModifiedDate";
                    break;

                case 'B':		// Conversion "Event"
                    break;

                case 'N':   // Conversion "Note"
                    break;

                default:
                    break;

            }

            try
            {
                // salesforce doesn't allow you to filter queries on read-only fields
                // the birthdate fields are read-only in L/B so we add them dynamically here
                if (cType == 'A')
                {
                    // Appends every Contact field of text, text area, phone or email type, plus
                    // Birthday and Salutation whatever their type.
                    DescribeSObjectResult dsr = m_binding.describeSObject(sTableName);
                    for (int i = 0; i < dsr.fields.GetLength(0); i++)
                    {
                        fieldType fType = dsr.fields[i].type;
                        String sField = dsr.fields[i].name;

                        switch (fType)
                        {
                            case fieldType.@string:
                            case fieldType.textarea:
                            case fieldType.phone:
                            case fieldType.email:
                                m_sConduitFields = m_sConduitFields + ", " + sField;
                                break;

                            default:
                                if (sField == "Birthday" || sField == "Salutation")
                                {
                                    m_sConduitFields = m_sConduitFields + ", " + sField;
                                }
                                break;
                        }
                    }
                }   

                // if a bad field list was set up for this conduit we verify each custom field
                if (saBadFields != null)
                {
                    // Names are compared exactly, case included, against the describe result.
                    DescribeSObjectResult dsr = m_binding.describeSObject(sTableName);
                    for (int i = 0; i < saBadFields.Length; i++)
                    {
                        bool bFound = false;
                        for (int j = 0; j < dsr.fields.GetLength(0); j++)
                        {
                            if (saBadFields[i] == dsr.fields[j].name)
                            {
                                m_sConduitFields = m_sConduitFields + ", " + saBadFields[i];
                                bFound = true;
                            }
                        }
                        if (!bFound)
                        {
                            LogWrite("Excluding Field: " + saBadFields[i]);
                        }
                    }
                }

                // Every object type except Contact is always limited to records owned by the
                // logged-in user; Contacts are limited only while the owner filter is 0.
                if ((cType != 'A') || (m_iOwnerFilter == 0))
                {
                    GetUserInfoResult userInfo = m_binding.getUserInfo();

                    sClause = " where OwnerId = '" + userInfo.userId + "'";
                }

                // The where/AND joining gives " where OwnerId = '<id>' AND LastModifiedDate >
                // <value>" when both filters apply, and " where LastModifiedDate > <value>" for
                // Contacts with the owner filter lifted.
                if (sLastModified != null)
                {
                    if (sClause == null)
                    {
                        sClause = " where ";
                    }
                    else
                    {
                        sClause = sClause + " AND ";
                    }

                    sClause = sClause + "LastModifiedDate > " + sLastModified;
                }
   
                // When no filter applies sClause is still null, and string concatenation treats
                // null as empty, so the query simply has no where clause.
                String sSQL = "select " + m_sConduitFields + " from " + sTableName + sClause;

                this.LogWrite("Using Query: " + sSQL);

                m_qRecordCollection = m_binding.query(sSQL);
                // size is the total number of matching records across all pages, not the length of
                // this first page.
                m_iRecordCount = m_qRecordCollection.size;


                if (m_iRecordCount > 0)
                {
                    this.LogWrite(m_iRecordCount  + " total " + sTableName + " records found" );
                }
                else
                {
                    this.LogWrite("No " + sTableName + " records found");
                }

                // For Events with a modified-since value, this also fetches the ids deleted
                // between that moment and now (UTC) and holds them for GetRecordsAsString.
                // DateTime.Parse throws on an unparsable value, which lands in the catch below.
                if (cType == 'D')
                {
                    if (sLastModified != null)
                    {
                        DateTime dt = DateTime.Parse(sLastModified);
                        m_deletedRecords = m_binding.getDeleted(sTableName,dt,DateTime.UtcNow);
                        if (m_deletedRecords.deletedRecords != null)
                        {
                            this.LogWrite(m_deletedRecords.deletedRecords.GetLength(0) +" Deleted Records");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWrite("Exception: DLL OpenConduit('" + cType + "')");
                ErrorLogWrite(ex.Message, ex);
                // Opportunity failures are only logged, without the warning box shown for the
                // other types.
                if (cType != 'O')
                {
                    MessageBox.Show(ex.Message, "SalesForce Query failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks whether any object type named by the letters in sConduits has a record modified
        /// after sDateTime, running one count() query per letter. Returns false as soon as a query
        /// throws.
        /// </summary>
        public bool IsUpdated(String sConduits, String sDateTime)
        {
            bool bUpdated = false;
            m_binding.QueryOptionsValue = new SForceWrapper.SForceAPI.QueryOptions();
            m_binding.QueryOptionsValue.batchSize = 250;
            m_binding.QueryOptionsValue.batchSizeSpecified = true;

            String sTableName = null;

            // The !bUpdated condition ends the scan once one type has changes, so later letters
            // are not queried.
            for (int i=0; (i < sConduits.ToCharArray().Length) && (!bUpdated); i++)
            {
                char cType = sConduits.ToCharArray()[i];
                switch (cType)
                {
                    case 'A':
                        sTableName = "Contact";
                        break;

                    case 'C':
                        sTableName = "Account";
                        break;

                    case 'D':
                        sTableName = "Event";
                        break;

                    case 'T':
                        sTableName = "Task";
                        break;

                    case 'M':
                        sTableName = "Note";
                        break;

                    case 'O':
                        sTableName = "Opportunity";
                        break;

                    case 'B':
                        break;

                    default:
                        break;

                }


            try
            {
                // A count() query returns no rows; the number of matches comes back in size.
                String sSQL = "select count() from " + sTableName + " where LastModifiedDate > " +sDateTime;
                m_qRecordCollection = m_binding.query(sSQL);

                this.LogWrite(m_qRecordCollection.size + " " + sTableName + " modified after " + sDateTime);

                if (m_qRecordCollection.size > 0)
                {
                    bUpdated = true;
                }

            }
            catch (Exception ex)
            {
                LogWrite("Exception: DLL IsUpdated('" + sConduits + "')");
                ErrorLogWrite(ex.Message, ex);
                return false;
            }

            }

           return bUpdated;
        }

        /// <summary>
        /// Returns the select list of the most recent OpenConduit, in the same column order as the
        /// rows from GetRecordsAsString. Before any OpenConduit it returns null.
        /// </summary>
        public bool GetFieldList( out String sFields)
        {
            sFields = m_sConduitFields;

            return true;
        }


        /// <summary>
        /// Only affects Contact queries, and only from the next OpenConduit on; see m_iOwnerFilter.
        /// </summary>
        public bool SetFilter(int iOwnerFilter)
        {
            m_iOwnerFilter = iOwnerFilter;
            return true;
        }

        /// <summary>
        /// Lists the names of all Contact fields of text, text area, phone or email type, each
        /// followed by a tab, so the string ends in a tab. Exceptions from describeSObject are not
        /// caught here and reach the caller.
        /// </summary>
        public bool GetFields(out String sFields)
        {
            sFields = "";

            DescribeSObjectResult dsr = m_binding.describeSObject("Contact");

            for(int i=0 ; i < dsr.fields.GetLength(0) ; i++)
            {
                fieldType fType = dsr.fields[i].type;

                switch (fType)
                {
                    case fieldType.@string:
                    case fieldType.textarea:
                    case fieldType.phone:
                    case fieldType.email:
                        sFields = sFields + dsr.fields[i].name + "\t";
                        break;

                    default:
                        break;
                }
            }

            return true;
        }


        /// <summary>
        /// Returns the current page as text: one CRLF-terminated row per record, with a tab after
        /// each field and values passed through EncodeString. Returns true when a further page has
        /// been fetched and the caller should call again. Returns false after the last page; at
        /// that point any pending deleted Event ids are appended, one per line.
        /// </summary>
        public bool GetRecordsAsString(out String sRecords)
        {
            sRecords = "";

            int i;

            // Caps the rows read at the batch size. With 600 matches and batches of 250, the calls
            // read 250, 250, then min(100, 250) = 100 rows, while m_iRecordCount falls from 600 to
            // 350 to 100.
            for (i=0 ; i < m_iRecordCount && i < m_binding.QueryOptionsValue.batchSize ; i++)
            {
                sObject sObj = m_qRecordCollection.records[i];

                // Any holds the field values in select-list order; InnerText flattens any child
                // elements into one string.
                for (int j = 0; j < sObj.Any.Length; j++)
                {
                    sRecords = sRecords + EncodeString(sObj.Any[j].InnerText) + "\t";
                }

                sRecords = sRecords + "\r\n";
            }

            LogWrite("GetRecordsAsString() retrieved "  + i  + " records");

            // The next page is fetched here, before the caller asks, so the next call starts
            // reading it at index 0.
            if (!m_qRecordCollection.done)
            {
                m_qRecordCollection = m_binding.queryMore(m_qRecordCollection.queryLocator);
                m_iRecordCount = m_iRecordCount - m_binding.QueryOptionsValue.batchSize;

                LogWrite("GetRecordsAsString() more records = true");

                return true;
            }
            else
            {
                // Deleted Records

                if (m_deletedRecords != null)
                {
                    // Deleted ids are only sent once, after the final page, and the field is
                    // cleared afterwards so a repeat call does not send them again. deletedRecords
                    // is null when nothing was deleted, which leaves the count at 0.
                    int iDeleteCount=0;

                    if (m_deletedRecords.deletedRecords != null)
                    {
                        iDeleteCount = m_deletedRecords.deletedRecords.GetLength(0);
                    }

                    for (i=0 ; i < iDeleteCount; i++)
                    {
                        sRecords = sRecords + m_deletedRecords.deletedRecords[i].id + "\r\n";
                    }

                    m_deletedRecords = null;
                }

            }

            LogWrite("GetRecordsAsString() END");
            return false;
        }

        /// <summary>
        /// Splits a posted block into Add, Update and Delete lines and sends them in that order;
        /// sIds receives the results of creation. The three counts size the arrays and must equal
        /// the number of lines starting with each word. Lines with any other start, such as an
        /// empty trailing line, are skipped.
        /// </summary>
        public bool UpdateData(String sPost, int iCreateCount,  int iUpdateCount, int iDeleteCount, out String sIds)
        {
            String[] saCreateRecords = new String[iCreateCount];
            String[] saUpdateRecords = new String[iUpdateCount];
            String[] saDeleteRecords = new String[iDeleteCount];

            int iCreateIdx=0, iUpdateIdx=0, iDeleteIdx=0;

            // for some reason post was sending back \r\n in line ending instead of just \n
            sPost = sPost.Replace("\r\n", "\n");

            // Each line is one record, with tab-separated columns and the action word in column 0.
            String[] saRecords = sPost.Split('\n');

            foreach (String sField in saRecords)
            {
                if (sField.StartsWith("Add"))
                {
                    saCreateRecords[iCreateIdx] = sField;
                    iCreateIdx++;
                }
                else if (sField.StartsWith("Update"))
                {
                    saUpdateRecords[iUpdateIdx] = sField;
                    iUpdateIdx++;
                }
                else if (sField.StartsWith("Delete"))
                {
                    saDeleteRecords[iDeleteIdx] = sField;
                    iDeleteIdx++;
                }
            }

            // The && chain stops at the first failing step, so a failed create sends no updates or
            // deletes.
            if ((CreateRecords(saCreateRecords,out sIds)) && 
                (UpdateRecords(saUpdateRecords)) &&
                (DeleteRecords(saDeleteRecords)))
            {
                return true;
            }
            else
            {
                return false;
            }  
        }


        /// <summary>
        /// Sends Add lines as create requests of at most 200 records each. Column 1 is the object
        /// type, column 2 a caller reference and later columns are name=value pairs. Each
        /// successful create adds a line "reference&lt;TAB&gt;new id" to sIds; failed items are
        /// only logged. Empty input sends nothing and returns true.
        /// </summary>
        public bool CreateRecords(String[] saCreateRecords, out String sIds)
        {
            int iLength = saCreateRecords.Length;
            int iOffset = 0;

            sIds = "";

            for (int i = 0; i < iLength; i++)
            {
                // A fresh buffer for each group, sized to the records left, up to 200, so the last
                // group has no empty slots.
                if (i == 0)
                {
                    if (iLength > 200)
                    {
                        m_soaCreateRecords =   new SForceWrapper.SForceAPI.sObject[200];
                    }
                    else
                    {
                        m_soaCreateRecords =   new SForceWrapper.SForceAPI.sObject[iLength];
                    }
                }

                String[] saRecord = saCreateRecords[iOffset + i].Split('\t');

                m_soaCreateRecords[i] = CreateStringToObject(saRecord);

                // A group is sent when it is full or the input runs out. With 450 records, the
                // first two groups of 200 go at i = 199; iOffset becomes 200 then 400 and iLength
                // 250 then 50, and the last group of 50 goes at i = 49.
                if ((i == 199) || (i == iLength - 1))
                {
                    try
                    {
                        SaveResult[] saveResults = m_binding.create(m_soaCreateRecords);

                        // Results come back in request order, so result j belongs to input line
                        // iOffset + j, whose column 2 is the caller's reference.
                        for (int j = 0; j < saveResults.Length; j++)
                        {
                            if (!saveResults[j].success)
                            {
                                LogWrite("Item " + j.ToString() + " had an error creating.");
                                LogWrite("The error reported was: "
                                + saveResults[j].errors[0].message);
                            }
                            else
                            {
                                // hand back the posted reference with the new id
                                sIds = sIds + saCreateRecords[iOffset + j].Split('\t')[2] + "\t" + saveResults[j].id + "\r\n";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogWrite("Exception: DLL CreateRecords()");
                        ErrorLogWrite(ex.Message, ex);
                        MessageBox.Show(ex.Message, "SalesForce UpdateData failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    // Moves the window past the group just sent. Setting i to -1 makes it 0 after
                    // the loop's increment, which starts a new buffer.
                    iOffset = iOffset + (i + 1);
                    iLength = iLength - (i + 1);
                    i = -1;
                }
            }

            return true;

        }

        /// <summary>
        /// Sends Update lines in groups of at most 200, built by UpdateStringToObject, with the
        /// same windowing as CreateRecords. Item-level failures are only logged and still return
        /// true; only an exception returns false, leaving later groups unsent.
        /// </summary>
        public bool UpdateRecords(String[] saUpdateRecords)
        {
            int iLength = saUpdateRecords.Length;
            int iOffset = 0;

            for (int i = 0; i < iLength; i++)
            {
                if (i == 0)
                {
                    if (iLength > 200)
                    {
                        m_soaUpdateRecords =   new SForceWrapper.SForceAPI.sObject[200];
                    }
                    else
                    {
                        m_soaUpdateRecords =   new SForceWrapper.SForceAPI.sObject[iLength];
                    }
                }

                String[] saRecord = saUpdateRecords[iOffset + i].Split('\t');

                m_soaUpdateRecords[i] = UpdateStringToObject(saRecord);

                if ((i == 199) || (i == iLength - 1))
                {
                    try
                    {
                        SaveResult[] saveResults = m_binding.update(m_soaUpdateRecords);

                        for (int j = 0; j < saveResults.Length; j++)
                        {
                            if (!saveResults[j].success)
                            {
                                LogWrite("Item " + j.ToString() + " had an error updating.");
                                LogWrite("The error reported was: "
                                + saveResults[j].errors[0].message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogWrite("Exception: DLL UpdateRecords()");
                        ErrorLogWrite(ex.Message, ex);
                        MessageBox.Show(ex.Message, "SalesForce UpdateData failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    iOffset = iOffset + (i + 1);
                    iLength = iLength - (i + 1);
                    i = -1;
                }
            }

            return true;

        }

        /// <summary>
        /// Deletes by id, taken from column 1 of each Delete line, in groups of at most 200 with
        /// the same windowing as CreateRecords. Failed items are logged with the reason given.
        /// </summary>
        public bool DeleteRecords(String[] saDeleteRecords)
        {
            int iLength = saDeleteRecords.Length;
            int iOffset = 0;

            for (int i = 0; i < iLength; i++)
            {
                if (i == 0)
                {
                    if (iLength > 200)
                    {
                        m_saDeleteRecords = new String[200];
                    }
                    else
                    {
                        m_saDeleteRecords = new String[iLength];
                    }
                }

                String[] saRecord = saDeleteRecords[iOffset + i].Split('\t');

                m_saDeleteRecords[i] = saRecord[1];

                if ((i == 199) || (i == iLength - 1))
                {
                    try
                    {
                        DeleteResult[] deleteResults = m_binding.delete(m_saDeleteRecords);

                        for (int j=0; j < deleteResults.Length; j++)
                        {
                            if (!deleteResults[j].success)
                            {
                                this.LogWrite("Couldn't delete " + deleteResults[j].id + " because: " + deleteResults[j].errors[0].message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogWrite("Exception: DLL DeleteRecords()");
                        ErrorLogWrite(ex.Message, ex);
                        MessageBox.Show(ex.Message, "SalesForce DeleteRecords failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    iOffset = iOffset + (i + 1);
                    iLength = iLength - (i + 1);
                    i = -1;
                }
            }

            return true;

        }

        /// <summary>
        /// Reads the server's clock and returns it formatted by DateTime.ToString, which follows
        /// the current culture.
        /// </summary>
        public bool GetServerTime(out String sDateTime)
        {
            sDateTime = "";

            SForceWrapper.SForceAPI.GetServerTimestampResult sTime;

            try
            {
                sTime = m_binding.getServerTimestamp();
                sDateTime = sTime.timestamp.ToString();
            }
            catch (Exception ex)
            {
                LogWrite("Exception: DLL GetServerTime()");
                ErrorLogWrite(ex.Message, ex);
                MessageBox.Show(ex.Message, "SalesForce GetServerTime failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the three separators of the row format ('=', tab and newline) with control
        /// characters, so a value cannot be read as a field, column or row break; DecodeString
        /// reverses it. Carriage returns are left as they are.
        /// </summary>
        private String EncodeString(String sValue)
        {
            return sValue.Replace("=", "\x05").Replace("\t", "\x06").Replace("\n", "\x08");
        }

        /// <summary>
        /// Inverse of EncodeString, applied to posted values before they are sent.
        /// </summary>
        private String DecodeString(String sValue)
        {
            return sValue.Replace("\x05", "=").Replace("\x06", "\t").Replace("\x08", "\n");
        }


        /// <summary>
        /// Appends a numbered, timestamped entry such as "&lt;3&gt; (time) text" to the main log,
        /// opening and closing the file for each entry. An empty line truncates the file through
        /// File.CreateText, and the counter still advances.
        /// </summary>
        private void LogWrite(String sLogLine)
        {
            if (m_sLogPath != "")
            {

                StreamWriter w;

                if (sLogLine != "")
                {
                    w = File.AppendText(m_sLogPath);
                }
                else
                {
                    w = File.CreateText(m_sLogPath);
                }

                String log;
                log = "<" +m_iLogLine.ToString() + "> (" + DateTime.Now.ToString() + ") " + sLogLine ;
                w.WriteLine(log);
                w.Close();
                m_iLogLine++;
            }
        }

        /// <summary>
        /// Writes the exception type name in upper case, then the numbered message, to the error
        /// log. It then adds "ERROR: See errorlog line N" to the main log so the two can be
        /// matched. An empty message starts the error file afresh.
        /// </summary>
        private void ErrorLogWrite(String sLogLine, Exception e)
        {
            if (m_sErrorLogPath != "")
            {

                StreamWriter w;

                if (sLogLine != "")
                {
                    w = File.AppendText(m_sErrorLogPath);
                }
                else
                {
                    w = File.CreateText(m_sErrorLogPath);
                }

                w.WriteLine("Encountered exception: " + e.GetType().FullName.ToUpper());

                String log;
                log = "<" + m_iErrorLogLine.ToString() + "> (" + DateTime.Now.ToString() + ") " + sLogLine;
                w.WriteLine(log);
                w.Close();
                sLogLine = "ERROR: See errorlog line " + m_iErrorLogLine.ToString();
                m_iErrorLogLine++;
                LogWrite(sLogLine);
            }
        }


        /// <summary>
        /// Turns a split Add line into an sObject. Column 1 gives the type, and each column from 3
        /// on, split at its first '=', becomes an element named after the field and holding the
        /// decoded value. The element array is as long as the whole record, so element j lines up
        /// with column j.
        /// </summary>
        private SForceWrapper.SForceAPI.sObject CreateStringToObject(String[] saRecord)
        {
            SForceWrapper.SForceAPI.sObject sObj = new SForceWrapper.SForceAPI.sObject();

            sObj.type = saRecord[1];

            int iFields = saRecord.Length;

            XmlElement[] xmlElements = new XmlElement[iFields];
            XmlDocument xmlDoc = new XmlDocument();

            for (int j=3 ; j < iFields ; j++)
            {
                String sField = saRecord[j];
                // Values arrive encoded, so the first '=' separates name from value; ++iPos skips
                // past it.
                int iPos = sField.IndexOf("=");

                xmlElements[j]= xmlDoc.CreateElement(sField.Substring(0,iPos));
                xmlElements[j].InnerText = DecodeString(sField.Substring(++iPos));
            }

            sObj.Any = xmlElements;

            return sObj;
        }

        /// <summary>
        /// Like CreateStringToObject, but also sets Id from column 2. A field posted with an empty
        /// value, such as "Phone=", is not sent as an element; it goes into fieldsToNull, which
        /// asks the service to clear that field.
        /// </summary>
        private SForceWrapper.SForceAPI.sObject UpdateStringToObject(String[] saRecord)
        {
            SForceWrapper.SForceAPI.sObject sObj = new SForceWrapper.SForceAPI.sObject();

            sObj.type = saRecord[1];
            sObj.Id = saRecord[2];

            int iFields = saRecord.Length;

            XmlElement[] xmlElements = new XmlElement[iFields];
            XmlDocument xmlDoc = new XmlDocument();

            ArrayList alNullFields = new ArrayList();

            for (int j=3 ; j < iFields ; j++)
            {
                String sField = saRecord[j];
                int iPos = sField.IndexOf("=");
                String sLabel = sField.Substring(0,iPos);

                String sValue = sField.Substring(++iPos);
                if (sValue != "")
                {
                    xmlElements[j] = xmlDoc.CreateElement(sLabel);
                    xmlElements[j].InnerText = DecodeString(sValue);
                }
                else
                {
                    alNullFields.Add(sLabel);
                }
            }

            sObj.Any = xmlElements;
            sObj.fieldsToNull = (String[])alNullFields.ToArray(typeof(String));

            return sObj;
        }
    }
}
