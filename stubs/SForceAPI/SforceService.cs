// Stand-in for the SForceAPI web reference: the proxy Visual Studio generates from Salesforce's
// partner WSDL (API 19.0), and the Salesforce org behind it, which can't be reached here.
// Only the members SFCustom.cs calls. Every SforceService shares one in-memory org: records per
// sObject type, the SOQL forms SForce sends, paging with queryMore, describe from a plain schema.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace SForceWrapper.SForceAPI
{
    public enum fieldType { @string, textarea, phone, email, picklist, id, reference, boolean, date, datetime, @int, percent, currency }

    public class CallOptions { public string client; }
    public class SessionHeader { public string sessionId; }
    public class QueryOptions { public int batchSize; public bool batchSizeSpecified; }
    public class LoginResult { public string sessionId; public string serverUrl; }
    public class GetUserInfoResult { public string userId; }
    public class GetServerTimestampResult { public DateTime timestamp; }
    public class Field { public string name; public fieldType type; }
    public class DescribeSObjectResult { public Field[] fields; }
    public class Error { public string message; }
    public class SaveResult { public bool success; public string id; public Error[] errors; }
    public class DeleteResult { public bool success; public string id; public Error[] errors; }
    public class DeletedRecord { public string id; public DateTime deletedDate; }
    public class GetDeletedResult { public DeletedRecord[] deletedRecords; }
    public class QueryResult { public bool done; public string queryLocator; public sObject[] records; public int size; }
    public class sObject { public string type; public string Id; public string[] fieldsToNull; public XmlElement[] Any; }

    public class SforceService
    {
        public CallOptions CallOptionsValue;
        public SessionHeader SessionHeaderValue;
        public QueryOptions QueryOptionsValue;
        public string Url;

        // the plain schema: the fields the conduits name, beside Id, OwnerId and LastModifiedDate
        static readonly Dictionary<string, string> Schema = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            { "Contact", "AccountId:reference Salutation:picklist FirstName LastName Title Email:email Phone:phone MobilePhone:phone MailingStreet:textarea MailingCity Birthdate:date Description:textarea" },
            { "Account", "Name Phone:phone Fax:phone Website Description:textarea BillingStreet:textarea BillingCity BillingState BillingPostalCode BillingCountry" },
            { "Event", "WhatId:reference WhoId:reference Subject IsAllDayEvent:boolean ActivityDate:date ActivityDateTime:datetime DurationInMinutes:int Location Description:textarea IsPrivate:boolean ShowAs:picklist IsReminderSet:boolean ReminderDateTime:datetime" },
            { "Task", "Subject ActivityDate:date Status:picklist Priority:picklist Description:textarea IsClosed:boolean ReminderDateTime:datetime IsReminderSet:boolean RecurrenceActivityId:reference IsRecurrence:boolean RecurrenceStartDateOnly:date RecurrenceEndDateOnly:date RecurrenceTimeZoneSidKey:picklist RecurrenceType:picklist RecurrenceInterval:int RecurrenceDayOfWeekMask:int RecurrenceDayOfMonth:int RecurrenceInstance:picklist RecurrenceMonthOfYear:picklist" },
            { "Opportunity", "AccountId:reference Name Description:textarea StageName:picklist Probability:percent Amount:currency Type:picklist IsClosed:boolean CloseDate:date IsDeleted:boolean IsWon:boolean" },
            { "Note", "ParentId:reference Title IsPrivate:boolean Body:textarea" },
        };
        static readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> Org = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<KeyValuePair<string, DeletedRecord>> Deleted = new List<KeyValuePair<string, DeletedRecord>>();
        static readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        static readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        static readonly Dictionary<string, QueryResult> Cursors = new Dictionary<string, QueryResult>();
        static int s_iLastId;

        public SforceService()
        {
            Url = Properties.Settings.Default.SForceWrapper_SForceAPI_SforceService;
        }

        public LoginResult login(string username, string password)
        {
            if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
            {
                throw new Exception("INVALID_LOGIN: Invalid username, password, security token; or user locked out.");
            }
            if (!Users.ContainsKey(username))
            {
                // Any non-empty username and password log in here, and a new user id is made on
                // first use; Salesforce rejects unknown users and wrong passwords with
                // INVALID_LOGIN.
                Users[username] = "005" + (Users.Count + 1).ToString("D12");
            }
            // serverUrl is simply this service's own Url, whereas Salesforce returns the server
            // URL that the session's later calls are to use.
            LoginResult lr = new LoginResult { sessionId = Guid.NewGuid().ToString("N"), serverUrl = Url };
            Sessions[lr.sessionId] = Users[username];
            return lr;
        }

        public GetUserInfoResult getUserInfo()
        {
            return new GetUserInfoResult { userId = UserId() };
        }

        public GetServerTimestampResult getServerTimestamp()
        {
            UserId();
            return new GetServerTimestampResult { timestamp = DateTime.UtcNow };
        }

        public DescribeSObjectResult describeSObject(string sObjectType)
        {
            UserId();
            return new DescribeSObjectResult { fields = Fields(sObjectType) };
        }

        public QueryResult query(string queryString)
        {
            UserId();
            // Only select, from and an optional where with conditions joined by AND and the
            // operators = and > are read here. Salesforce's SOQL has much more, such as OR, LIKE,
            // ORDER BY and LIMIT, which this stub rejects as MALFORMED_QUERY.
            Match m = Regex.Match(queryString, @"^select (.+?) from (\w*)(?: where (.+))?$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new Exception("MALFORMED_QUERY: " + queryString);
            }
            String sType = m.Groups[2].Value;
            Field[] fields = Fields(sType);
            String[] saSelect = m.Groups[1].Value.Split(',').Select(s => s.Trim()).ToArray();
            bool bCount = saSelect.Length == 1 && saSelect[0].Equals("count()", StringComparison.OrdinalIgnoreCase);
            foreach (String sField in bCount ? new String[0] : saSelect)
            {
                Check(fields, sField.Contains(".") ? sField.Split('.')[0] + "Id" : sField, sType);
            }

            IEnumerable<Dictionary<string, string>> rows = Table(sType).Values;
            foreach (String sCond in m.Groups[3].Success ? Regex.Split(m.Groups[3].Value, " AND ", RegexOptions.IgnoreCase) : new String[0])
            {
                Match c = Regex.Match(sCond.Trim(), @"^(\w+) (=|>) (?:'(.*)'|(\S+))$");
                if (!c.Success)
                {
                    throw new Exception("MALFORMED_QUERY: unexpected condition: " + sCond);
                }
                String sField = c.Groups[1].Value, sValue = c.Groups[3].Success ? c.Groups[3].Value : c.Groups[4].Value;
                Check(fields, sField, sType);
                if (c.Groups[2].Value == "=")
                {
                    rows = rows.Where(r => Value(r, sField) == sValue).ToList();
                }
                else
                {
                    DateTime dt = Date(sValue);
                    rows = rows.Where(r => Value(r, sField) != "" && Date(Value(r, sField)) > dt).ToList();
                }
            }

            // Rows come back ordered by Id in this stub, while Salesforce gives no set order to a
            // query without ORDER BY.
            List<Dictionary<string, string>> list = rows.OrderBy(r => r["Id"], StringComparer.Ordinal).ToList();
            XmlDocument doc = new XmlDocument();
            return Page(new QueryResult {
                size = list.Count,
                records = bCount ? new sObject[0] : list.Select(r => new sObject {
                    type = sType, Id = r["Id"],
                    Any = saSelect.Select(f => { XmlElement e = doc.CreateElement(f); e.InnerText = Value(r, f); return e; }).ToArray()
                }).ToArray()
            });
        }

        public QueryResult queryMore(string queryLocator)
        {
            UserId();
            QueryResult rest;
            if (queryLocator == null || !Cursors.TryGetValue(queryLocator, out rest))
            {
                throw new Exception("INVALID_QUERY_LOCATOR: invalid query locator");
            }
            Cursors.Remove(queryLocator);
            return Page(rest);
        }

        public SaveResult[] create(sObject[] sObjects)
        {
            String sUser = UserId();
            return sObjects.Select(o => Save(o, () => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                { "Id", o.type.Substring(0, 3).ToUpper() + (++s_iLastId).ToString("D12") }, { "OwnerId", sUser } })).ToArray();
        }

        public SaveResult[] update(sObject[] sObjects)
        {
            UserId();
            return sObjects.Select(o => Save(o, () => {
                Dictionary<string, string> r;
                if (!Table(o.type).TryGetValue(o.Id, out r))
                {
                    throw new Exception("ENTITY_IS_DELETED: entity is deleted");
                }
                return r;
            })).ToArray();
        }

        public DeleteResult[] delete(string[] ids)
        {
            UserId();
            return ids.Select(sId => {
                KeyValuePair<string, Dictionary<string, Dictionary<string, string>>> t = Org.FirstOrDefault(p => p.Value.ContainsKey(sId));
                if (t.Value == null)
                {
                    return new DeleteResult { id = sId, errors = new[] { new Error { message = "ENTITY_IS_DELETED: entity is deleted" } } };
                }
                t.Value.Remove(sId);
                Deleted.Add(new KeyValuePair<string, DeletedRecord>(t.Key, new DeletedRecord { id = sId, deletedDate = DateTime.UtcNow }));
                return new DeleteResult { id = sId, success = true };
            }).ToArray();
        }

        public GetDeletedResult getDeleted(string sObjectType, DateTime startDate, DateTime endDate)
        {
            UserId();
            return new GetDeletedResult { deletedRecords = Deleted.Where(p => p.Key.Equals(sObjectType, StringComparison.OrdinalIgnoreCase) &&
                p.Value.deletedDate >= startDate.ToUniversalTime() && p.Value.deletedDate <= endDate.ToUniversalTime()).Select(p => p.Value).ToArray() };
        }

        String UserId()
        {
            String sUser;
            // Sessions in this stub never expire, unlike Salesforce sessions, which time out and
            // then fail with INVALID_SESSION_ID.
            if (SessionHeaderValue == null || SessionHeaderValue.sessionId == null || !Sessions.TryGetValue(SessionHeaderValue.sessionId, out sUser))
            {
                throw new Exception("INVALID_SESSION_ID: Invalid Session ID found in SessionHeader: Illegal Session");
            }
            return sUser;
        }

        QueryResult Page(QueryResult all)
        {
            // Any batch size is used as given here. Salesforce treats batchSize as a request and
            // keeps it between 200 and 2000, with 500 as the default, as here.
            int iBatch = QueryOptionsValue != null && QueryOptionsValue.batchSizeSpecified ? QueryOptionsValue.batchSize : 500;
            QueryResult qr = new QueryResult { size = all.size, records = all.records.Take(iBatch).ToArray(), done = all.records.Length <= iBatch };
            if (!qr.done)
            {
                qr.queryLocator = Guid.NewGuid().ToString("N");
                Cursors[qr.queryLocator] = new QueryResult { size = all.size, records = all.records.Skip(iBatch).ToArray() };
            }
            return qr;
        }

        // create and update: sets the fields, clears fieldsToNull; a record's errors come back in its SaveResult
        SaveResult Save(sObject o, Func<Dictionary<string, string>> record)
        {
            try
            {
                Field[] fields = Fields(o.type);
                XmlElement[] values = o.Any.Where(e => e != null).ToArray();
                foreach (String sField in values.Select(e => e.LocalName).Concat(o.fieldsToNull ?? new String[0]))
                {
                    Check(fields, sField, o.type);
                }
                Dictionary<string, string> r = record();
                foreach (XmlElement e in values)
                {
                    r[e.LocalName] = e.InnerText;
                }
                foreach (String sField in o.fieldsToNull ?? new String[0])
                {
                    r.Remove(sField);
                }
                r["LastModifiedDate"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                Table(o.type)[r["Id"]] = r;
                return new SaveResult { success = true, id = r["Id"] };
            }
            catch (Exception ex)
            {
                return new SaveResult { errors = new[] { new Error { message = ex.Message } } };
            }
        }

        static Field[] Fields(String sType)
        {
            String sFields;
            if (sType == null || !Schema.TryGetValue(sType, out sFields))
            {
                throw new Exception("INVALID_TYPE: sObject type '" + sType + "' is not supported.");
            }
            return ("Id:id OwnerId:reference LastModifiedDate:datetime " + sFields).Split(' ').Select(s => s.Split(':')).Select(a => new Field {
                name = a[0], type = a.Length > 1 ? (fieldType)Enum.Parse(typeof(fieldType), a[1]) : fieldType.@string }).ToArray();
        }

        static void Check(Field[] fields, String sField, String sType)
        {
            if (!fields.Any(f => f.name.Equals(sField, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception("INVALID_FIELD: No such column '" + sField + "' on entity '" + sType + "'");
            }
        }

        static Dictionary<string, Dictionary<string, string>> Table(String sType)
        {
            Fields(sType);
            if (!Org.ContainsKey(sType))
            {
                Org[sType] = new Dictionary<string, Dictionary<string, string>>();
            }
            return Org[sType];
        }

        // a field's value; Account.Name is the Name of the Account that AccountId names
        static String Value(Dictionary<string, string> r, String sField)
        {
            String s;
            String[] sa = sField.Split('.');
            if (sa.Length > 1)
            {
                r = r.TryGetValue(sa[0] + "Id", out s) ? Org.Values.Where(t => t.ContainsKey(s)).Select(t => t[s]).FirstOrDefault() : null;
                sField = sa[1];
            }
            return r != null && r.TryGetValue(sField, out s) ? s : "";
        }

        static DateTime Date(String s)
        {
            DateTime dt;
            if (!Regex.IsMatch(s, @"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d") || !DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out dt))
            {
                throw new Exception("MALFORMED_QUERY: value of filter criterion is not of type dateTime: " + s);
            }
            return dt;
        }
    }
}
