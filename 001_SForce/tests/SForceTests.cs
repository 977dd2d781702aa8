/*
 * Exercises the SForce conduit end to end. Each test signs in as its own user and posts
 * tab-separated Add, Update and Delete lines through UpdateData. It then reads the records back by
 * calling OpenModified or OpenConduit and repeating GetRecordsAsString. SignIn gives a connected
 * conduit, Add posts one line and returns the new id, Read opens a conduit by type letter and
 * ReadAll joins its pages. Rows come back as CRLF-separated lines of tab-separated values, in the
 * column order that GetFieldList reports.
 */
using System;
using System.IO;
using System.Linq;
using SForceWrapper.SForceAPI;
using Xunit;

public class SForceTests
{
    // a conduit signed in as its own user, as the sync engine sets it up
    static SForce.SForce SignIn(String sUser)
    {
        SForce.SForce sf = new SForce.SForce();
        // Each call to GetTempFileName returns a new file, so no two conduits write to the same
        // log.
        sf.SetLogPaths(Path.GetTempFileName(), Path.GetTempFileName());
        // Asserting here stops a failed sign-in before it can surface as a confusing read failure
        // later.
        Assert.True(sf.Connect(sUser, "secret"));
        return sf;
    }

    static String Add(SForce.SForce sf, String sType, String sFields)
    {
        String sIds;
        // An Add line holds the verb, the object type, a client reference and then Field=value
        // pairs. The counts 1, 0, 0 stand for adds, updates and deletes, as the other tests pass
        // them.
        Assert.True(sf.UpdateData("Add\t" + sType + "\tref\t" + sFields, 1, 0, 0, out sIds));
        // The reply line is "ref<TAB>id<CRLF>", so Split('\t')[1] is the id with its line break,
        // which Trim removes.
        return sIds.Split('\t')[1].Trim();
    }

    // every page of the open conduit; iPages counts the calls
    static String[] ReadAll(SForce.SForce sf, out int iPages)
    {
        String sAll = "", sPage;
        bool bMore;
        iPages = 0;
        do
        {
            // GetRecordsAsString returns true while more pages remain, so the page that returns
            // false is still appended.
            bMore = sf.GetRecordsAsString(out sPage);
            sAll += sPage;
            iPages++;
        } while (bMore);
        // The pages are joined before the split, so rows never depend on page boundaries, and
        // RemoveEmptyEntries drops the empty piece after the final CRLF.
        return sAll.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
    }

    static String[] Read(SForce.SForce sf, char cType, String sLastModified = null)
    {
        int iPages;
        // sLastModified defaults to null. The tests pass a stamp only where they want records
        // changed since then, and for 'D' the deleted ids listed after the rows.
        Assert.True(sf.OpenModified(cType, sLastModified));
        return ReadAll(sf, out iPages);
    }

    [Fact]
    public void SignsInWithPasswordOrSession()
    {
        SForce.SForce sf = SignIn("s1@example.com");
        Add(sf, "Opportunity", "Name=Deal");
        Assert.Single(Read(sf, 'O'));

        SforceService binding = new SforceService();
        SForce.SForce sfSession = new SForce.SForce();
        sfSession.SetLogPaths(Path.GetTempFileName(), Path.GetTempFileName());
        // A second conduit joins with the URL and session id from a direct login through the
        // service binding, and sees the same single opportunity.
        Assert.True(sfSession.SessionConnect(binding.Url, binding.login("s1@example.com", "secret").sessionId));
        Assert.Single(Read(sfSession, 'O'));

        // SessionConnect accepts any id. The bad session only shows up when OpenConduit queries
        // the service and returns false.
        Assert.True(sfSession.SessionConnect(binding.Url, "expired"));
        Assert.False(sfSession.OpenConduit('O'));
    }

    [Fact]
    public void ReadsContactsWithTheirAccountAndTextFields()
    {
        SForce.SForce sf = SignIn("s2@example.com");
        String sAccount = Add(sf, "Account", "Name=Acme");
        // The Title holds a control character, to check that text values come back unchanged.
        String sContact = Add(sf, "Contact", "AccountId=" + sAccount + "\tLastName=Lovelace\tTitle=a\x05b");

        String[] saRows = Read(sf, 'A');
        String sFields;
        sf.GetFieldList(out sFields);
        // The field list is joined by ", " in the order of the row's values, so each value is
        // found by the index of its column name.
        String[] saFields = sFields.Split(new[] { ", " }, StringSplitOptions.None);
        String[] saRow = saRows.Single().Split('\t');
        Assert.Equal(sContact, saRow[Array.IndexOf(saFields, "Id")]);
        Assert.Equal("Acme", saRow[Array.IndexOf(saFields, "Account.Name")]);
        Assert.Equal("Lovelace", saRow[Array.IndexOf(saFields, "LastName")]);
        Assert.Equal("a\x05b", saRow[Array.IndexOf(saFields, "Title")]);
        // Salutation is read here but left out by GetFields in ListsTheContactTextFields, so the
        // two lists differ.
        Assert.Contains("Salutation", saFields);
        Assert.DoesNotContain("Birthdate", saFields);
    }

    [Fact]
    public void ReadsOnlyTheAccountFieldsTheOrgHas()
    {
        SForce.SForce sf = SignIn("s2b@example.com");
        Add(sf, "Account", "Name=Acme\tWebsite=acme.example");
        Read(sf, 'C');
        String sFields;
        sf.GetFieldList(out sFields);
        // A leading ", " shows that Website is not the first column.
        Assert.Contains(", Website", sFields);
        Assert.DoesNotContain("Shipping", sFields);
    }

    [Fact]
    public void TellsWhetherAConduitChangedSince()
    {
        SForce.SForce sf = SignIn("s3@example.com");
        Add(sf, "Note", "Title=Call back");
        // IsUpdated takes a string of type letters. With a stamp far in the past, the note just
        // added makes it true.
        Assert.True(sf.IsUpdated("AM", "2000-01-01T00:00:00Z"));
        // A stamp a day ahead leaves nothing newer, so the result is false.
        Assert.False(sf.IsUpdated("M", DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ssZ")));
    }

    [Fact]
    public void FailedQueriesReturnFalseWithoutAMessage()
    {
        SForce.SForce sf = SignIn("s3b@example.com");
        // An unparseable stamp makes the query fail, and both calls return false instead of
        // throwing.
        Assert.False(sf.IsUpdated("A", "yesterday"));
        Assert.False(sf.OpenModified('O', "yesterday"));
    }

    [Fact]
    public void ListsTheContactTextFields()
    {
        SForce.SForce sf = SignIn("s4@example.com");
        String sFields;
        // GetFields joins names with tabs, unlike GetFieldList.
        Assert.True(sf.GetFields(out sFields));
        String[] saFields = sFields.Split('\t');
        Assert.Contains("Email", saFields);
        Assert.Contains("Phone", saFields);
        Assert.DoesNotContain("AccountId", saFields);
        Assert.DoesNotContain("Salutation", saFields);
    }

    [Fact]
    public void PostedLinesAddUpdateAndDelete()
    {
        SForce.SForce sf = SignIn("s5@example.com");
        String sIds;
        // The third line names an unknown field. UpdateData still returns true, but the reply
        // holds ids only for t1 and t2.
        Assert.True(sf.UpdateData("Add\tTask\tt1\tSubject=Call\tPriority=High\r\nAdd\tTask\tt2\tSubject=Mail\r\nAdd\tTask\tt3\tNoSuchField=x", 3, 0, 0, out sIds));
        String[] saIds = sIds.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(new[] { "t1", "t2" }, saIds.Select(s => s.Split('\t')[0]));
        String sFirst = saIds[0].Split('\t')[1], sSecond = saIds[1].Split('\t')[1];

        // A line may end in a bare '\n'. "Priority=" with no value clears the field, and Delete
        // takes only the id.
        Assert.True(sf.UpdateData("Update\tTask\t" + sFirst + "\tSubject=Call again\tPriority=\nDelete\t" + sSecond, 0, 1, 1, out sIds));
        String[] saRow = Read(sf, 'T').Single().Split('\t');
        Assert.Equal(sFirst, saRow[0]);
        Assert.Equal("Call again", saRow[2]);
        // Index 5, which the test reads as Priority, is empty after the clear.
        Assert.Equal("", saRow[5]);
    }

    [Fact]
    public void GivesTheServerTime()
    {
        SForce.SForce sf = SignIn("s6@example.com");
        String sTime;
        Assert.True(sf.GetServerTime(out sTime));
        // The server time must fall within a minute either side of the local UTC clock.
        Assert.InRange(DateTime.Parse(sTime), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
    }

    [Fact]
    public void CreatesInBatchesOf200AndPagesBy250()
    {
        SForce.SForce sf = SignIn("paging@example.com");
        // The 260 adds span two batches of 200, that is 200 + 60.
        String sPost = String.Join("\n", Enumerable.Range(0, 260).Select(i => "Add\tContact\tc" + i + "\tLastName=N" + i));
        String sIds;
        Assert.True(sf.UpdateData(sPost, 260, 0, 0, out sIds));
        Assert.Equal(260, sIds.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);

        String sFirstPage;
        Assert.True(sf.OpenConduit('A'));
        Assert.True(sf.GetRecordsAsString(out sFirstPage));
        // The first page holds 250 rows, so 10 of the 260 remain.
        Assert.Equal(250, sFirstPage.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
        int iPages;
        Assert.Equal(10, ReadAll(sf, out iPages).Length);
        // ReadAll fetches those 10 in one call, because that page reports no more.
        Assert.Equal(1, iPages);
    }

    [Fact]
    public void FiltersByOwnerAndLastModifiedDate()
    {
        SForce.SForce sfOther = SignIn("other@example.com");
        String sTheirs = Add(sfOther, "Contact", "LastName=Theirs");
        Add(sfOther, "Account", "Name=Theirs");
        SForce.SForce sf = SignIn("owner@example.com");
        String sMine = Add(sf, "Contact", "LastName=Mine");

        // Under the default filter, 'A' returns only this user's contact.
        Assert.Equal(new[] { sMine }, Read(sf, 'A').Select(s => s.Split('\t')[0]));
        // 'C' is empty, because the only account belongs to the other user.
        Assert.Empty(Read(sf, 'C'));
        // A stamp a minute ahead excludes every record.
        Assert.Empty(Read(sf, 'A', DateTime.UtcNow.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ssZ")));
        // SetFilter(1) widens the read to other owners' records, so both contacts appear.
        sf.SetFilter(1);
        String[] saAll = Read(sf, 'A', "2000-01-01T00:00:00Z").Select(s => s.Split('\t')[0]).ToArray();
        Assert.Contains(sMine, saAll);
        Assert.Contains(sTheirs, saAll);
    }

    [Fact]
    public void ListsDeletedEventsAfterTheLastPage()
    {
        SForce.SForce sf = SignIn("events@example.com");
        String sKept = Add(sf, "Event", "Subject=Lunch");
        String sGone = Add(sf, "Event", "Subject=Cancelled");
        String sIds;
        Assert.True(sf.UpdateData("Delete\t" + sGone, 0, 0, 1, out sIds));

        // With a stamp, live events come first as tab-separated rows, and deleted ids follow as
        // bare lines.
        String[] saRows = Read(sf, 'D', DateTime.UtcNow.AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ssZ"));
        Assert.Equal(sKept, saRows[0].Split('\t')[0]);
        Assert.Equal(sGone, saRows[1]);
        // Without a stamp, only the kept event comes back.
        Assert.Single(Read(sf, 'D'));
    }
}
