/*
 * Drives the table classes through Front, which subclasses SellazaAct7FW only to expose its
 * protected framework and tables. Add fills a record through AddRecord, SetField for each
 * "COLUMN=value" string and SaveRecord, then returns its ID. Read walks the table with MoveFirst
 * and MoveNext. The Sort(types, field, ascending) calls reload a table in a set order. Several
 * tests pass empty types to reload without a type filter, so Read sees current rows. xUnit builds
 * a new test-class instance for each test, so each test starts with a new Front.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using Act.Framework.Contacts;
using ObveLia;
using SellazaAct7Lists;
using Xunit;

// the tables as the front end builds them, as the sync engine reaches them
class Front : SellazaAct7FW
{
    /// <summary>
    /// Exposes the framework, so tests can build a ListManager and read descriptors directly.
    /// </summary>
    public Act.Framework.ActFramework ActFW { get { return m_pActFW; } }
    /// <summary>
    /// The casts reach members that only the contact table has, such as m_bIsSecondary and
    /// SetParentContact.
    /// </summary>
    public SellazaAct7ContactTable Contacts { get { return (SellazaAct7ContactTable)m_pContactTable; } }
    public SellazaAct7ContactTable Secondaries { get { return (SellazaAct7ContactTable)m_pSecondaryContactTable; } }
    public SellazaAct7Table Companies { get { return m_pCompanyTable; } }
    public SellazaAct7Table Groups { get { return m_pGroupTable; } }
    /// <summary>
    /// The cast reaches opportunity-only members such as GetManager and GetProductFieldAsBool.
    /// </summary>
    public SellazaAct7OpportunityTable Opportunities { get { return (SellazaAct7OpportunityTable)m_pOpportunityTable; } }
    public SellazaAct7Table Notes { get { return m_pNoteTable; } }
    public SellazaAct7Table Memos { get { return m_pMemoTable; } }
    public SellazaAct7Table Histories { get { return m_pHistoryTable; } }
    public SellazaAct7Table DateBook { get { return m_pDateBookTable; } }
    public SellazaAct7Table ToDo { get { return m_pToDoTable; } }
}

public class SellazaActTests
{
    readonly Front fw = new Front();

    // adds a record: "COLUMN=value" strings in their string form; returns its id
    static string Add(SellazaAct7Table pTable, params string[] saFields)
    {
        Assert.True(pTable.AddRecord());
        foreach (string sField in saFields)
        {
            // The split happens on the first '=' only, so a value may contain '='. The assertion
            // message names the field that failed.
            string[] sa = sField.Split(new[] { '=' }, 2);
            Assert.True(pTable.SetField(sa[0], sa[1]), sField);
        }
        Assert.True(pTable.SaveRecord());
        // SaveListRecord appends a record being added and makes it the position, so the ID read
        // here is the new record's.
        return pTable.GetFieldAsString("ID");
    }

    static string[] Read(SellazaAct7Table pTable, string sField)
    {
        ArrayList aValues = new ArrayList();
        // MoveFirst is false on an empty table, so nothing is read. MoveNext turns false after the
        // last record.
        for (bool bMore = pTable.MoveFirst(); bMore; bMore = pTable.MoveNext())
        {
            aValues.Add(pTable.GetFieldAsString(sField));
        }
        return (string[])aValues.ToArray(typeof(string));
    }

    [Fact]
    public void FrontEndBuildsTenTablesOverOneFramework()
    {
        Add(fw.DateBook, "REGARDING=Lunch", "ACTIVITYTYPE=2", "STARTTIME=2026-12-11 12:30:00");
        // An entry added through the date book is read back through the to-do table, so both lists
        // draw on the same activities.
        Assert.True(fw.ToDo.Sort("2", "STARTTIME", true));
        Assert.Equal(new[] { "Lunch" }, Read(fw.ToDo, "REGARDING"));
        Assert.True(fw.Secondaries.m_bIsSecondary && !fw.Contacts.m_bIsSecondary);
        fw.FixMemory();
    }

    [Fact]
    public void ContactsMakeTheirNameAndHoldTheirSecondaries()
    {
        Assert.True(fw.Contacts.Open());
        string sId = Add(fw.Contacts, "FIRSTNAME=Ada", "LASTNAME=Lovelace", "TITLE=Countess");
        // FULLNAME is built from the first and last names on save.
        Assert.Equal("Ada Lovelace", fw.Contacts.GetFieldAsString("FULLNAME"));
        Assert.True(fw.Contacts.EditRecord() && fw.Contacts.SetField("LASTNAME", "King") && fw.Contacts.SaveRecord());
        // It is rebuilt when LASTNAME is edited.
        Assert.Equal("Ada King", fw.Contacts.GetFieldAsString("FULLNAME"));
        // Setting only FULLNAME still saves a contact.
        Add(fw.Contacts, "FULLNAME=Charles Babbage");
        // Each entry joins display name, column, type, table and an empty last part with '\n',
        // matching CreateFieldInfo's five arguments in CreateFieldList.
        Assert.Contains("Last Name\nLASTNAME\nCharacter\nTBL_CONTACT\n\n", fw.Contacts.GetFieldList().Cast<string>());
        Assert.Contains("Phone\nPHONE\nPhone\nTBL_CONTACT\n\n", fw.Contacts.GetFieldList().Cast<string>());
        // GetFieldList(false) leaves PHONE out.
        Assert.DoesNotContain("Phone\nPHONE\nPhone\nTBL_CONTACT\n\n", fw.Contacts.GetFieldList(false).Cast<string>());

        Assert.True(fw.Contacts.MoveToRecord(sId));
        // The parent contact is handed over before Open, so the secondary table loads that
        // contact's secondaries.
        fw.Secondaries.SetParentContact(fw.Contacts.GetContact());
        Assert.True(fw.Secondaries.Open());
        Add(fw.Secondaries, "FULLNAME=Assistant");
        Assert.True(fw.Secondaries.RefreshTable() && fw.Contacts.RefreshTable());
        Assert.Equal(new[] { "Assistant" }, Read(fw.Secondaries, "FULLNAME"));
        // The count is 2, for Ada and Charles, because the assistant is not among the primary
        // contacts.
        Assert.Equal(2, fw.Contacts.GetCount());
    }

    [Fact]
    public void ContactPicturesAndPhonesKeepTheirForm()
    {
        Bitmap image = new Bitmap(4, 3);
        MemoryStream stream = new MemoryStream();
        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        Add(fw.Contacts, "PHONE=+44 20 7946 0000", "MOBILE=555 0100");
        // Add left the saved record current, so the binary SetField overload writes to it without
        // EditRecord.
        Assert.True(fw.Contacts.SetField("PICTURE", stream.ToArray()) && fw.Contacts.SaveRecord());

        // The stored bytes still decode to a 4×3 image.
        Assert.Equal(new Size(4, 3), new Bitmap(new MemoryStream(fw.Contacts.GetFieldAsBinary("PICTURE"))).Size);
        Assert.Equal("+44 20 7946 0000", fw.Contacts.GetFieldAsString("PHONE"));
        // A number given with a country code keeps its form. One given without reads back with "+1
        // " in front.
        Assert.Equal("+1 555 0100", fw.Contacts.GetFieldAsString("MOBILE"));
        // A text field has no binary form, so the result is null.
        Assert.Null(fw.Contacts.GetFieldAsBinary("TITLE"));
    }

    [Fact]
    public void CompaniesSortAndHoldCurrency()
    {
        Add(fw.Companies, "NAME=Beta", "EMPLOYEES=12");
        Add(fw.Companies, "NAME=Alpha");
        double dRevenue = 1250.5;
        // REVENUE goes through the ref double overload onto Alpha, the current record, and reads
        // back exactly.
        Assert.True(fw.Companies.SetField("REVENUE", ref dRevenue) && fw.Companies.SaveRecord());
        Assert.Equal(1250.5, fw.Companies.GetFieldAsDouble("REVENUE"));
        Assert.True(fw.Companies.Sort("", "NAME", false));
        // With empty types and NAME descending, Beta comes before Alpha.
        Assert.Equal(new[] { "Beta", "Alpha" }, Read(fw.Companies, "NAME"));
        Assert.True(fw.Companies.MoveFirst());
        // After the sort, the first record is Beta, whose EMPLOYEES is 12.
        Assert.Equal(12, fw.Companies.GetFieldAsInt("EMPLOYEES"));
        // An unknown sort field makes Sort return false.
        Assert.False(fw.Companies.Sort("", "NO_SUCH_FIELD", true));
    }

    [Fact]
    public void GroupsAreFoundEditedAndDeletedById()
    {
        string sId = Add(fw.Groups, "NAME=Pioneers");
        Add(fw.Groups, "NAME=Others");
        Assert.True(fw.Groups.MoveToRecord(sId));
        Assert.True(fw.Groups.SetField("DESCRIPTION", "Early computing") && fw.Groups.SaveRecord());
        // Reloading before the read shows that the description was stored, not just held in the
        // list.
        Assert.True(fw.Groups.RefreshTable() && fw.Groups.MoveToRecord(sId));
        Assert.Equal("Early computing", fw.Groups.GetFieldAsString("DESCRIPTION"));
        Assert.True(fw.Groups.DeleteRecord(sId, false));
        // The id is gone from the list, so IndexOf gives -1 and DeleteListRecord returns false.
        Assert.False(fw.Groups.DeleteRecord(sId, false));
        Assert.True(fw.Groups.RefreshTable());
        Assert.Equal(new[] { "Others" }, Read(fw.Groups, "NAME"));
    }

    [Fact]
    public void OpportunitiesHoldProductsAsSubRecords()
    {
        Add(fw.Opportunities, "NAME=First");
        Add(fw.Opportunities, "NAME=Engine", "MANAGER=Administrator");
        // MANAGER is set by user name, but GetManager returns the first user's ID.
        Assert.Equal(fw.ActFW.Users.Users[0].ID.ToString(), fw.Opportunities.GetManager());
        // SubRecord switches the table to the products of the current opportunity, Engine.
        Assert.True(fw.Opportunities.SetFlag("SubRecord", true));
        Add(fw.Opportunities, "NAME=Gears");
        Add(fw.Opportunities, "NAME=Levers", "TAXABLE=true");
        double dPrice = 2.25;
        Assert.True(fw.Opportunities.SetField("PRICE", ref dPrice) && fw.Opportunities.SaveRecord());
        // Levers was appended after Gears on save, so the position is 1.
        Assert.Equal(1, fw.Opportunities.GetPos());
        Assert.True(fw.Opportunities.GetProductFieldAsBool("TAXABLE"));
        Assert.Equal("2.25", fw.Opportunities.GetFieldAsString("PRICE"));

        Assert.True(fw.Opportunities.SetFlag("SubRecord", false));
        // Leaving the product view restores the opportunity position 1, which is Engine.
        Assert.Equal(1, fw.Opportunities.GetPos());
        Assert.True(fw.Opportunities.MoveFirst() && fw.Opportunities.SetFlag("SubRecord", true));
        // The first opportunity has no products.
        Assert.Equal(0, fw.Opportunities.GetCount());
        Assert.True(fw.Opportunities.SetFlag("SubRecord", false) && fw.Opportunities.MoveNext() && fw.Opportunities.SetFlag("SubRecord", true));
        // Going back to Engine shows its two products in the order they were added.
        Assert.Equal(new[] { "Gears", "Levers" }, Read(fw.Opportunities, "NAME"));
    }

    [Fact]
    public void ActivitiesAreScheduledSortedByTypeAndCompleted()
    {
        string sMeeting = Add(fw.DateBook, "REGARDING=Lunch", "ACTIVITYTYPE=2", "STARTTIME=2026-12-11 12:30:00");
        Add(fw.DateBook, "REGARDING=Breakfast", "ACTIVITYTYPE=2", "STARTTIME=2026-12-11 08:00:00");
        Add(fw.ToDo, "REGARDING=Drawings", "ACTIVITYTYPE=3", "STARTTIME=2026-12-10 09:00:00");
        // The first argument lists activity type ids separated by commas. "2" keeps the two type-2
        // entries, earliest start first.
        Assert.True(fw.DateBook.Sort("2", "STARTTIME", true));
        Assert.Equal(new[] { "Breakfast", "Lunch" }, Read(fw.DateBook, "REGARDING"));
        // "2,3" also takes the to-do, which starts earliest.
        Assert.True(fw.ToDo.Sort("2,3", "STARTTIME", true));
        Assert.Equal(new[] { "Drawings", "Breakfast", "Lunch" }, Read(fw.ToDo, "REGARDING"));
        // A type name instead of an id makes Sort return false.
        Assert.False(fw.DateBook.Sort("Meeting", "STARTTIME", true));

        // With "99" CompleteRecord returns false.
        Assert.False(fw.DateBook.CompleteRecord(sMeeting, false, "99"));
        // After a successful Sort on type "2", the same call with "2" succeeds.
        Assert.True(fw.DateBook.Sort("2", "STARTTIME", true) && fw.DateBook.CompleteRecord(sMeeting, false, "2"));
        Assert.True(fw.DateBook.GetFieldAsBool("CLEARED"));
        Assert.True(fw.Histories.Sort("", "", true));
        // Completing the meeting wrote a single history, Lunch, whose type is MeetingHeld.
        Assert.Equal(new[] { "Lunch" }, Read(fw.Histories, "REGARDING"));
        Assert.True(fw.Histories.MoveFirst());
        Assert.Equal("MeetingHeld", fw.Histories.GetFieldAsString("HISTORYTYPE"));
    }

    [Fact]
    public void ActivityListSplitTakesEachTypeOverTheDateRange()
    {
        Add(fw.DateBook, "REGARDING=Before", "ACTIVITYTYPE=1", "STARTTIME=2026-11-30 23:00:00");
        Add(fw.DateBook, "REGARDING=Call", "ACTIVITYTYPE=1", "STARTTIME=2026-12-02 10:00:00");
        Add(fw.DateBook, "REGARDING=Meeting", "ACTIVITYTYPE=2", "STARTTIME=2026-12-01 10:00:00");
        Add(fw.DateBook, "REGARDING=To-do", "ACTIVITYTYPE=3", "STARTTIME=2026-12-01 11:00:00");
        Add(fw.DateBook, "REGARDING=After", "ACTIVITYTYPE=2", "STARTTIME=2027-01-01 09:00:00");
        ListManager pList = new ListManager(fw.ActFW, 'A');
        // The constructor fills pList with one item per id in "2,1", in that order, so type 2
        // comes before type 1 whatever the start times. The range check includes both ends. Before
        // and After fall outside the range, and type 3 is not asked for.
        new SellazaActivityListSplit(null, null, "2,1", pList, fw.ActFW, new DateTime(2026, 12, 1), new DateTime(2026, 12, 31));
        Assert.Equal(new[] { "Meeting", "Call" }, pList.Cast<Act.Framework.MutableEntities.MutableEntity>()
            .Select(p => fw.ActFW.Activities.GetFieldDescriptor("REGARDING").GetValue(p)));
    }

    [Fact]
    public void NotesAndMemosEachHoldTheirOwn()
    {
        Add(fw.Notes, "REGARDING=A note", "NOTEDATE=2026-12-10 10:00:00");
        Add(fw.Memos, "REGARDING=A memo");
        Assert.True(fw.Notes.Sort("", "REGARDING", true) && fw.Memos.Sort("", "REGARDING", true));
        // Notes and memos are separate tables, and each reads back only its own record.
        Assert.Equal(new[] { "A note" }, Read(fw.Notes, "REGARDING"));
        Assert.True(fw.Notes.MoveFirst());
        // The NOTEDATE string converts back to the same DateTime.
        Assert.Equal(new DateTime(2026, 12, 10, 10, 0, 0), fw.Notes.GetFieldAsDate("NOTEDATE"));
        Assert.Equal(new[] { "A memo" }, Read(fw.Memos, "REGARDING"));
    }

    [Fact]
    public void HistoriesAreReadButNotSorted()
    {
        Assert.True(fw.Histories.Open());
        Add(fw.Histories, "REGARDING=Called", "DURATION=15");
        Add(fw.Histories, "REGARDING=Wrote");
        // The two-argument Sort returns false for histories.
        Assert.False(fw.Histories.Sort("REGARDING", false));
        Assert.True(fw.Histories.Sort("", "REGARDING", false));
        // The three-argument form succeeds, but the rows keep their added order even though
        // descending was asked for.
        Assert.Equal(new[] { "Called", "Wrote" }, Read(fw.Histories, "REGARDING"));
        Assert.True(fw.Histories.MoveFirst());
        // "15" was set from text and reads back as the int 15.
        Assert.Equal(15, fw.Histories.GetFieldAsInt("DURATION"));
    }

    [Fact]
    public void ReportGroupBreaksMoveWithinTheGroups()
    {
        Assert.False(fw.Contacts.MoveToGroup(0));
        // Before SetGroups there are no groups, so the move fails and the count is -1.
        Assert.Equal(-1, fw.Contacts.GetGroupCount());
        fw.Contacts.SetGroups(new ArrayList { "a", "b" });
        Assert.True(fw.Contacts.MoveToGroup(1));
        Assert.Equal(1, fw.Contacts.GetCurrentGroupIndex());
        Assert.Equal(2, fw.Contacts.GetGroupCount());
        // Index 2 is past the end of two groups, so the move fails and the current index then
        // reads 0.
        Assert.False(fw.Contacts.MoveToGroup(2));
        Assert.Equal(0, fw.Contacts.GetCurrentGroupIndex());
    }

    [Fact]
    public void FieldListIsSortedOnlyWhenAsked()
    {
        string[] saFields = fw.Groups.GetFieldList().Cast<string>().Select(s => s.Split('\n')[1]).ToArray();
        // Unsorted, the fields follow descriptor order.
        Assert.Equal(new[] { "ID", "NAME", "DESCRIPTION", "EDITDATE" }, saFields);
        Assert.True(fw.Groups.SetFlag("SortFieldList", true));
        // An unknown flag returns false and changes nothing.
        Assert.False(fw.Groups.SetFlag("NoSuchFlag", true));
        saFields = fw.Groups.GetFieldList().Cast<string>().Select(s => s.Split('\n')[1]).ToArray();
        // Sorting compares whole info strings, which begin with the display name, so the order
        // follows display names and puts ID last.
        Assert.Equal(new[] { "DESCRIPTION", "EDITDATE", "NAME", "ID" }, saFields);
    }

    [Fact]
    public void CancelDropsChangesAndUnknownFieldsAreRefused()
    {
        Add(fw.Companies, "NAME=Kept");
        Assert.True(fw.Companies.SetField("NAME", "Changed") && fw.Companies.CancelRecord());
        // Cancel on a saved record restores its saved NAME.
        Assert.Equal("Kept", fw.Companies.GetFieldAsString("NAME"));
        Assert.True(fw.Companies.AddRecord() && fw.Companies.SetField("NAME", "Dropped") && fw.Companies.CancelRecord());
        Assert.True(fw.Companies.RefreshTable());
        // Cancel on an added record drops it, so the reload finds only Kept.
        Assert.Equal(new[] { "Kept" }, Read(fw.Companies, "NAME"));

        Assert.False(fw.Companies.SetField("NO_SUCH_FIELD", "x"));
        bool bValue = true;
        // The ref bool overload also fails for a field the table does not have.
        Assert.False(fw.Notes.SetField("NO_SUCH_FIELD", ref bValue));
        // "many" cannot convert to the number type, so InternalSetField logs the error and returns
        // false.
        Assert.False(fw.Companies.SetField("EMPLOYEES", "many"));
        // An id that is not in the list leaves MoveToRecord false.
        Assert.False(fw.Companies.MoveToRecord("no-such-id"));
    }
}
