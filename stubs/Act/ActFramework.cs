// Stand-in for the ACT! 7 SDK (Act.Framework), the host program's API, which is not rebuilt here:
// an in-memory database per ActFramework, with only the types and members the Sellaza library calls.
// Records hold their values by column; a record's edits are kept apart until Update() or Cancel().
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.Users;

namespace Act.Framework
{
    public class ActFramework
    {
        public EntityManager Contacts = new EntityManager("TBL_CONTACT", () => new Contact(),
            "Contact:FULLNAME First_Name:FIRSTNAME Middle_Name:MIDDLENAME Last_Name:LASTNAME Company:COMPANY Title:TITLE E-mail:EMAIL " +
            "Phone:PHONE:Phone Mobile:MOBILE:Phone Birth_Date:BIRTHDATE:Date Salary:SALARY:Currency Picture:PICTURE:Picture Edit_Date:EDITDATE:Date");
        public EntityManager Companies = new EntityManager("TBL_COMPANY", () => new Company(),
            "Company:NAME Phone:PHONE:Phone Web_Site:WEBSITE Employees:EMPLOYEES:Number Revenue:REVENUE:Currency Edit_Date:EDITDATE:Date");
        public EntityManager Groups = new EntityManager("TBL_GROUP", () => new Group(),
            "Group:NAME Description:DESCRIPTION:Memo Edit_Date:EDITDATE:Date");
        public EntityManager Opportunities = new EntityManager("TBL_OPPORTUNITY", () => new Opportunity(),
            "Opportunity:NAME Stage:STAGE Probability:PROBABILITY:Number Total:TOTAL:Currency Close_Date:CLOSEDATE:Date Record_Manager:MANAGER Edit_Date:EDITDATE:Date");
        public EntityManager Products = new EntityManager("TBL_OPPORTUNITYPRODUCT", () => new OpportunityProduct(),
            "Product:NAME Quantity:QUANTITY:Number Price:PRICE:Currency Discount:DISCOUNT:Decimal Taxable:TAXABLE:YesNo");
        public EntityManager Notes = new EntityManager("TBL_NOTE", () => new Note(),
            "Regarding:REGARDING:Memo Date:NOTEDATE:Date Type:NOTETYPE Private:ISPRIVATE:YesNo Edit_Date:EDITDATE:Date");
        public HistoryManager Histories = new HistoryManager();
        public ActivityManager Activities = new ActivityManager();
        public UserManager Users = new UserManager();
        public PhoneManager PhoneManager = new PhoneManager();
    }

    public interface IFilterCriteria { }
}

namespace Act.Framework.Database
{
    public enum FieldDataType { Character = 0, Date = 1, Number = 2, YesNo = 3, Phone = 4, Memo = 5, Currency = 8, Decimal = 9, Picture = 14 }

    public class DBFieldDescriptor
    {
        public string DisplayName, ColumnName, TableName;
        public FieldDataType ACTFieldType;

        public object GetValue(object entity)
        {
            object value;
            return ((MutableEntity)entity).Current.TryGetValue(ColumnName, out value) ? value : null;
        }

        // a field holds values of its own type only, as the database column does
        public void SetValue(object entity, object value)
        {
            Type[] types = { typeof(string), typeof(DateTime), typeof(int), typeof(bool), typeof(PhoneNumber), typeof(string), null, null,
                typeof(decimal), typeof(decimal), null, null, null, null, typeof(Bitmap) };
            if (value != null && !types[(int)ACTFieldType].IsInstanceOfType(value))
            {
                throw new InvalidCastException(ColumnName + " is a " + ACTFieldType + " field and can't hold a " + value.GetType().Name);
            }
            MutableEntity e = (MutableEntity)entity;
            if (e.Edits == null)
            {
                e.Edits = new Dictionary<string, object>(e.Values);
            }
            e.Edits[ColumnName] = value;
        }
    }

    public class EntityManager
    {
        internal readonly List<MutableEntity> Store = new List<MutableEntity>();
        readonly Func<MutableEntity> m_pCreate;
        readonly DBFieldDescriptor[] m_pFields;

        // sFields: "Display_Name:COLUMN[:FieldDataType]" separated by spaces
        public EntityManager(string sTable, Func<MutableEntity> pCreate, string sFields)
        {
            m_pCreate = pCreate;
            sFields = "Record_ID:ID " + sFields;
            m_pFields = sFields.Split(' ').Select(s => s.Split(':')).Select(a => {
                DBFieldDescriptor f = a.Length > 2 && a[2] == "Phone" ? new PhoneNumberFieldDescriptor() : new DBFieldDescriptor();
                f.DisplayName = a[0].Replace('_', ' ');
                f.ColumnName = a[1];
                f.TableName = sTable;
                f.ACTFieldType = a.Length > 2 ? (FieldDataType)Enum.Parse(typeof(FieldDataType), a[2]) : FieldDataType.Character;
                return f;
            }).ToArray();
        }

        public DBFieldDescriptor GetFieldDescriptor(string sName)
        {
            return m_pFields.FirstOrDefault(f => f.ColumnName == sName || f.DisplayName == sName);
        }

        public DBFieldDescriptor[] GetFieldDescriptors()
        {
            return (DBFieldDescriptor[])m_pFields.Clone();
        }

        public MutableEntity CreateEntity()
        {
            MutableEntity e = m_pCreate();
            e.Store = Store;
            return e;
        }

        public MutableEntity[] GetEntities()
        {
            return Store.ToArray();
        }
    }
}

namespace Act.Framework.MutableEntities
{
    public class MutableEntity
    {
        internal List<MutableEntity> Store;
        internal Dictionary<string, object> Values = new Dictionary<string, object>(), Edits;
        internal Dictionary<string, object> Current { get { return Edits ?? Values; } }

        public Guid ID = Guid.NewGuid();
        public MutableEntity Parent;    // the contact of a secondary contact, the opportunity of a product

        public MutableEntity()
        {
            Values["ID"] = ID.ToString();
        }

        public void Update()
        {
            Values = Current;
            Edits = null;
            Values["EDITDATE"] = DateTime.Now;
            if (!Store.Contains(this))
            {
                Store.Add(this);
            }
        }

        public void Cancel()
        {
            Edits = null;
        }

        public void Delete()
        {
            Store.Remove(this);
        }
    }
}

namespace Act.Framework.Contacts { public class Contact : MutableEntity { } }
namespace Act.Framework.Companies { public class Company : MutableEntity { } }
namespace Act.Framework.Groups { public class Group : MutableEntity { } }
namespace Act.Framework.Notes { public class Note : MutableEntity { } }

namespace Act.Framework.Opportunities
{
    public class Opportunity : MutableEntity
    {
        public string Manager { get { return (string)new DBFieldDescriptor { ColumnName = "MANAGER" }.GetValue(this); } }
    }

    public class OpportunityProduct : MutableEntity { }
}

namespace Act.Framework.Histories
{
    public enum SystemHistoryType { CallCompleted = 1, MeetingHeld = 2, ToDoDone = 3 }

    public class History : MutableEntity { }

    public class HistoryType
    {
        public int HistoryTypeId;
        public string ActivityTypeName;
    }

    public class HistoryManager : EntityManager
    {
        public HistoryManager() : base("TBL_HISTORY", () => new History(),
            "Regarding:REGARDING:Memo Date:HISTORYDATE:Date Type:HISTORYTYPE Duration:DURATION:Number Edit_Date:EDITDATE:Date") { }

        public HistoryType[] GetHistoryTypes()
        {
            return Enum.GetValues(typeof(SystemHistoryType)).Cast<SystemHistoryType>()
                .Select(t => new HistoryType { HistoryTypeId = (int)t, ActivityTypeName = t.ToString() }).ToArray();
        }
    }
}

namespace Act.Framework.Activities
{
    public class Activity : MutableEntity { }
    public class ActivityTemplate : MutableEntity { }
    public class ActivitySortCriteria { }

    public class ActivityManager : EntityManager
    {
        public ActivityManager() : base("TBL_ACTIVITY", () => new Activity(),
            "Regarding:REGARDING Type:ACTIVITYTYPE:Number Start_Time:STARTTIME:Date End_Time:ENDTIME:Date Priority:PRIORITY Location:LOCATION Cleared:CLEARED:YesNo Edit_Date:EDITDATE:Date") { }

        public Activity ScheduleActivity(ActivityTemplate pTemplate)
        {
            MutableEntity pActivity = CreateEntity();
            pActivity.Edits = new Dictionary<string, object>(pTemplate.Current) { ["ID"] = pActivity.Values["ID"] };
            pActivity.Update();
            return (Activity)pActivity;
        }
    }
}

namespace Act.Framework.Users
{
    public class User
    {
        public Guid ID = Guid.NewGuid();
        public string UserLogOn, DisplayName;
    }

    public class UserManager
    {
        public User[] Users = { new User { UserLogOn = "admin", DisplayName = "Administrator" } };
    }
}

namespace Act.Framework.Phones
{
    public class PhoneNumberFieldDescriptor : DBFieldDescriptor { }

    public class PhoneNumber
    {
        public string CountryCode, FormattedNumber;
    }

    public class PhoneManager
    {
        // "+44 20 7946 0000": country code 44; without a leading + the country code is 1
        public PhoneNumber GetPhoneNumberFromString(string sData, MutableEntity pEntity)
        {
            string[] sa = sData.Trim().Split(new[] { ' ' }, 2);
            return sa[0].StartsWith("+") ? new PhoneNumber { CountryCode = sa[0].Substring(1), FormattedNumber = sa.Length > 1 ? sa[1].Trim() : "" }
                : new PhoneNumber { CountryCode = "1", FormattedNumber = sData.Trim() };
        }

        public PhoneNumberFieldDescriptor GetPhoneNumberFieldDescriptor(string sFieldName)
        {
            return new PhoneNumberFieldDescriptor { ColumnName = sFieldName, DisplayName = sFieldName, ACTFieldType = FieldDataType.Phone };
        }
    }
}
