// Does the sync engine's part for the Salesforce conduit: sign in, post contacts, read them back.
// Usage: SForceExample USER PASSWORD
using System;

class Program
{
    static int Main(string[] args)
    {
        SForce.SForce sf = new SForce.SForce();
        sf.SetLogPaths("sforce.log", "sforce-error.log");
        // Missing arguments are sent as empty strings, so a run without them still reaches Connect
        // and ends here when it fails.
        if (!sf.Connect(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : ""))
        {
            Console.WriteLine("Connect failed (see sforce-error.log)");
            return 1;
        }

        String sIds;
        sf.UpdateData("Add\tContact\tref1\tFirstName=Ada\tLastName=Lovelace\tEmail=ada@example.com\r\n" +
                      "Add\tContact\tref2\tFirstName=Alan\tLastName=Turing\tTitle=Mathematician", 2, 0, 0, out sIds);
        Console.Write("Added (reference, id):\n" + sIds);
        // The second field of the second line of sIds is the id that came back for ref2, and Trim
        // drops a trailing \r. Fewer lines or fields would throw here.
        String sSecond = sIds.Split('\n')[1].Split('\t')[1].Trim();
        sf.UpdateData("Update\tContact\t" + sSecond + "\tTitle=\tPhone=+44 20 7946 0000", 0, 1, 0, out sIds);

        String sFields, sRecords;
        sf.OpenConduit('A');
        sf.GetFieldList(out sFields);
        Console.WriteLine("Contacts: " + sFields);
        bool bMore;
        do
        {
            // Records come in pieces until GetRecordsAsString returns false, and each piece is
            // printed as it arrives.
            bMore = sf.GetRecordsAsString(out sRecords);
            Console.Write(sRecords);
        } while (bMore);

        String sTime;
        sf.GetServerTime(out sTime);
        Console.WriteLine("Server time: " + sTime);
        Console.WriteLine("Contacts modified since 2000-01-01: " + sf.IsUpdated("A", "2000-01-01T00:00:00Z"));
        return 0;
    }
}
