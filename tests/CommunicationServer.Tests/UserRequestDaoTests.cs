using System;
using Xunit;

public class UserRequestDaoTests
{
    /// <summary>
    /// The remainder stays within ±999,999,999, so Math.Abs never sees int.MinValue. Ids fall
    /// between 1,000,000 and 1,000,999,999, well inside int.
    /// </summary>
    internal static int NewId() => 1000000 + Math.Abs(Guid.NewGuid().GetHashCode() % 1000000000);

    /// <summary>
    /// Sets the connection string itself so any test can call it. A request that fails to save
    /// stops the test right here.
    /// </summary>
    internal static UserRequestDao.UserRequest NewRequest(int id, string statusCode)
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        UserRequestDao.UserRequest request = UserRequestDao.CreateRecord(false);
        request.Id = id;
        request.CategoryId = 7;
        request.StatusId = RequestStatusData.GetStatusId(RequestStatusData.ParseStatusCode(statusCode));
        request.Subject = "Printer";
        request.RequesterEmail = "someone@example.org";
        request.ParentId = 1;
        request.RequestTypeId = 1;
        Assert.Equal(id, UserRequestDao.Save(request));
        return request;
    }

    [Fact]
    public void RequestIsSavedLoadedBackAndUpdated()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        int id = NewId();
        UserRequestDao.UserRequest request = UserRequestDao.CreateRecord(false);
        request.Id = id;
        request.CategoryId = 7;
        request.StatusId = 1;
        request.PriorityId = 2;
        request.DueDate = 1700000000L;
        request.Subject = new string('x', 254) + "'s tail";   // cut to 255 characters before the quote is doubled
        request.Description = "Grüße, it's broken";
        request.RequesterEmail = "someone@example.org";
        request.RequesterId = -1;                                  // an unknown requester stays -1 on both, so Level == Score
        request.CustomerId = -1;
        request.SolverGroupId = 3;
        request.WaitingMinutes = 0;
        request.ProcessedAt = 1700000100L;
        request.ParentId = 1;
        request.RequestTypeId = 1;
        request.Channel = "M";

        Assert.Equal(id, UserRequestDao.Save(request));
        Assert.Equal(-1, UserRequestDao.Save(request));    // the key is taken

        UserRequestDao.UserRequest back = UserRequestDao.LoadRecord(id);
        // The subject comes back as the 255-character cut ending in one quote, so the quote
        // doubling never reaches the stored text.
        Assert.Equal(new object[] { id, 7, 1, 2, 1700000000L, null, new string('x', 254) + "'", "Grüße, it's broken", "someone@example.org" },
            new object[] { back.Id, back.CategoryId, back.StatusId, back.PriorityId, back.DueDate, back.Deadline, back.Subject, back.Description, back.RequesterEmail });
        // Fields left unset load as null, -1 or an empty string, depending on the column.
        Assert.Equal(new object[] { -1, -1, 3, null, -1, 0, 1700000100L, null, 1, 1, "M", "" },
            new object[] { back.RequesterId, back.CustomerId, back.SolverGroupId, back.SolverId, back.PreviousSolverId, back.WaitingMinutes, back.ProcessedAt, back.FirstProcessedAt, back.ParentId, back.RequestTypeId, back.Channel, back.Label });

        back.SolverId = 42;
        back.FirstProcessedAt = 1700000200L;
        Assert.True(UserRequestDao.TryUpdate(back));
        UserRequestDao.UserRequest updated = UserRequestDao.LoadRecord(id);
        Assert.Equal(42, updated.SolverId);
        Assert.Equal(1700000200L, updated.FirstProcessedAt);

        int person = NewId();
        Assert.Equal(1, DbHelper.ExecuteNonQuery("INSERT INTO TPerson (ID, OpyId, Email) VALUES (" + person + ", 1, 'P" + person + "@Example.org')"));
        // The lookup ignores case: the row was stored as "P…@Example.org" and is found with the
        // lowercase address.
        Assert.Equal(person, UserRequestDao.FindPersonIdByEmail("p" + person + "@example.org"));
        Assert.Equal(-1, UserRequestDao.FindPersonIdByEmail("nobody" + person + "@example.org"));

        back.Id = NewId();
        Assert.False(UserRequestDao.TryUpdate(back));       // no such request
        // An unknown id still yields a record, with Id -1, rather than null.
        Assert.Equal(-1, UserRequestDao.LoadRecord(back.Id).Id);
    }

    [Fact]
    public void DueDateIsThePrioritysResolveTime()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        int priority = NewId();
        Assert.Equal(1, DbHelper.ExecuteNonQuery("INSERT INTO THDRequestPriority (ID, OpyId, ResolveMinutes) VALUES (" + priority + ", 1, 90)"));
        DateTime before = DateTime.Now;
        DateTime? due = UserRequestDao.CalculateDueDate(NewId(), priority);    // a category without calendar: every minute counts
        // The bounds bracket the call. A call at 10:00:00 that finishes at 10:00:01 must return a
        // time between 11:30:00 and 11:30:01.
        Assert.InRange(due.Value, before.AddMinutes(90), DateTime.Now.AddMinutes(90));
        Assert.Null(UserRequestDao.CalculateDueDate(NewId(), NewId()));        // no such priority
    }
}
