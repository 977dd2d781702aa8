// Does the sync engine's part for the ACT! 7 library: it builds the front end, adds records
// through its tables and reads them back.
using System;
using System.Linq;

class Program : SellazaAct7FW
{
    static void Main()
    {
        Program fw = new Program();
        Add(fw.m_pContactTable, "FIRSTNAME=Ada", "LASTNAME=Lovelace", "PHONE=+44 20 7946 0000", "SALARY=1250.50");
        Add(fw.m_pContactTable, "FULLNAME=Alan Turing", "TITLE=Mathematician");
        Add(fw.m_pCompanyTable, "NAME=Analytical Engines Ltd", "EMPLOYEES=12");
        Add(fw.m_pGroupTable, "NAME=Pioneers", "DESCRIPTION=Early computing");
        Add(fw.m_pOpportunityTable, "NAME=Difference engine", "STAGE=Proposal", "MANAGER=admin");
        fw.m_pOpportunityTable.SetFlag("SubRecord", true);
        Add(fw.m_pOpportunityTable, "NAME=Brass gears", "QUANTITY=40", "PRICE=2.25");
        // SubRecord is on only for the add between these calls and is cleared again, so the later
        // adds and prints on this table run with it off.
        fw.m_pOpportunityTable.SetFlag("SubRecord", false);
        Add(fw.m_pNoteTable, "REGARDING=Asked for the notes on the engine");
        Add(fw.m_pHistoryTable, "REGARDING=Sent the proposal", "HISTORYTYPE=CallCompleted");
        Add(fw.m_pDateBookTable, "REGARDING=Lunch with Ada", "ACTIVITYTYPE=2", "STARTTIME=2026-12-11 12:30:00");
        Add(fw.m_pToDoTable, "REGARDING=Send the drawings", "ACTIVITYTYPE=3", "STARTTIME=2026-12-12 09:00:00");

        Print("Contacts", fw.m_pContactTable, "FULLNAME", "PHONE", "SALARY", "TITLE");
        Print("Companies", fw.m_pCompanyTable, "NAME", "EMPLOYEES");
        Print("Groups", fw.m_pGroupTable, "NAME", "DESCRIPTION");
        Print("Opportunities", fw.m_pOpportunityTable, "NAME", "STAGE", "MANAGER");
        fw.m_pOpportunityTable.MoveFirst();
        // MoveFirst comes before the flag is set, so the table is on its first opportunity when
        // the Products rows are printed.
        fw.m_pOpportunityTable.SetFlag("SubRecord", true);
        Print("  Products", fw.m_pOpportunityTable, "NAME", "QUANTITY", "PRICE");
        fw.m_pOpportunityTable.SetFlag("SubRecord", false);
        Print("Notes", fw.m_pNoteTable, "REGARDING", "NOTETYPE");
        Print("Histories", fw.m_pHistoryTable, "REGARDING", "HISTORYTYPE");
        // The type string "2" is the ACTIVITYTYPE given to the meeting added above, as "3" is for
        // the to-do below, and STARTTIME is the sort field.
        fw.m_pDateBookTable.Sort("2", "STARTTIME", true);
        Print("Meetings", fw.m_pDateBookTable, "REGARDING", "STARTTIME");
        fw.m_pToDoTable.Sort("3", "STARTTIME", true);
        Print("To-dos", fw.m_pToDoTable, "REGARDING", "STARTTIME");

        Console.WriteLine("Contact with the id 'no-such-id' found: " + fw.m_pContactTable.MoveToRecord("no-such-id"));
    }

    // adds one record through a table: "COLUMN=value" strings, set in their string form
    static void Add(SellazaAct7Table pTable, params string[] saFields)
    {
        pTable.Open();
        pTable.AddRecord();
        foreach (string sField in saFields)
        {
            // Splitting into at most two parts keeps any later '=' in the value, so "A=B=C" gives
            // "A" and "B=C". A string without '=' throws at sa[1].
            string[] sa = sField.Split(new[] { '=' }, 2);
            // A failed field is only reported, and the record is still saved below with the fields
            // that were set.
            if (!pTable.SetField(sa[0], sa[1]))
            {
                Console.WriteLine("SetField(" + sa[0] + ") failed");
            }
        }
        pTable.SaveRecord();
    }

    static void Print(string sTitle, SellazaAct7Table pTable, params string[] saFields)
    {
        Console.WriteLine(sTitle + ": " + pTable.GetCount());
        // MoveFirst returns false on an empty table, so no row is printed, and MoveNext returns
        // false after the last row.
        for (bool bMore = pTable.MoveFirst(); bMore; bMore = pTable.MoveNext())
        {
            Console.WriteLine("  " + string.Join(" | ", saFields.Select(pTable.GetFieldAsString)));
        }
    }
}
