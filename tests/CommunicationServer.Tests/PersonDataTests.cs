using System;
using System.Linq;
using Xunit;

public class PersonDataTests
{
    /// <summary>
    /// Level takes the solver group; the id returned is checked by callers to be above 0.
    /// </summary>
    static int Save(string lastName, string mail, string kind, int solverGroup)
    {
        PersonStore.PersonRecord person;
        PersonStore.InitializeRecord(out person);
        person.FirstName = "Ann";
        person.LastName = lastName;
        person.Email = mail;
        person.Remarks = "Printers";
        person.Title = "Ms";
        person.Kind = kind;
        person.Level = solverGroup;
        return PersonStore.SavePerson(person);
    }

    [Fact]
    public void PersonIsFoundByMailAddress()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // Eight hex characters of a fresh GUID keep names and addresses apart between runs on the
        // shared database.
        string n = Guid.NewGuid().ToString("N").Substring(0, 8);
        string mail = "p" + n + "@localhost";
        int id = Save("L" + n, mail, "U", 7);
        Assert.True(id > 0);

        Assert.Equal(id, PersonStore.FindIdByEmailOrName(2, 0, "", "", mail));
        Assert.Equal(-1, PersonStore.FindIdByEmailOrName(3, id, "", "", mail));
        // An address that no person has gives -1.
        Assert.Equal(-1, PersonStore.FindIdByEmailOrName(2, 0, "", "", "x" + n + "@localhost"));
        // With an empty address, first and last name find the person.
        Assert.Equal(id, PersonStore.FindIdByEmailOrName(2, 0, "Ann", "L" + n, ""));

        Assert.Equal(mail, PersonStore.LoadEmail(id));
        // A null id gives an empty string, not an exception.
        Assert.Equal("", PersonStore.LoadEmail(null));
        PersonStore.PersonRecord person = PersonStore.LoadPerson(id);
        Assert.Equal(("Printers", "Ms", 7), (person.Remarks, person.Title, person.Level));
        Assert.Equal("Ann L" + n, PersonStore.LoadDisplayName(id));
        // An unknown id still returns a record; its Level is -1.
        Assert.Equal(-1, PersonStore.LoadPerson(-1).Level);
    }

    [Fact]
    public void PersonalNumberAndGroupAreStoredAsGiven()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        string n = Guid.NewGuid().ToString("N").Substring(0, 8);
        PersonStore.PersonRecord person;
        PersonStore.InitializeRecord(out person);
        person.LastName = "L" + n;
        // Apostrophes in these values must come back unchanged after both save and update.
        person.ReferenceNumber = "O'Neil-" + n;
        person.Group = "Printers' desk";
        int id = PersonStore.SavePerson(person);
        Assert.True(id > 0);

        person = PersonStore.LoadPerson(id);
        Assert.Equal(("O'Neil-" + n, "Printers' desk"), (person.ReferenceNumber, person.Group));
        person.Group = "Field's desk";
        Assert.True(PersonStore.UpdatePerson(person));
        Assert.Equal("Field's desk", PersonStore.LoadPerson(id).Group);
    }

    [Fact]
    public void CategoryRecipientsFollowKindAndSolverGroup()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        string n = Guid.NewGuid().ToString("N").Substring(0, 8);
        // A random category this high makes it unlikely that persons from other runs share it.
        int category = new Random().Next(100000000, int.MaxValue);
        int solver7 = Save("S" + n, "s7" + n + "@localhost", "S", 7);
        int solver8 = Save("S" + n, "s8" + n + "@localhost", "S", 8);
        int manager = Save("M" + n, "m" + n + "@localhost", "M", 7);
        // Save sets no CategoryId, so the three persons are moved into the category here.
        DbHelper.ExecuteNonQuery("UPDATE TPerson SET CategoryId = " + category + " WHERE ID IN (" + solver7 + ", " + solver8 + ", " + manager + ")");

        // Only kind "S" with group 7 counts; the manager has group 7 as well but kind "M".
        Assert.Equal(new[] { "s7" + n + "@localhost" }, PersonStore.ListSolverEmails(category, 7));
        // A null group lists every solver of the category; the order is not fixed, hence the sort.
        Assert.Equal(new[] { "s7" + n + "@localhost", "s8" + n + "@localhost" }, PersonStore.ListSolverEmails(category, null).OrderBy(m => m));
        Assert.Equal(new[] { "m" + n + "@localhost" }, PersonStore.ListManagerEmails(category));
    }
}
