using Xunit;

public class RequestStatusTests
{
    [Fact]
    public void StatusIsLookedUpByItsCode()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // GetStatusId turns a code into a row id; the record's Comment and GetStatusTitle give
        // different texts for the same code.
        int processed = RequestStatusData.GetStatusId(3);
        Assert.Equal("In process", RequestStatusData.ReadRecord(processed).Comment);
        Assert.Equal("Processed", RequestStatusData.GetStatusTitle(3));
        Assert.Equal(-1, RequestStatusData.GetStatusId(9));   // a number without a code
        Assert.Equal("", RequestStatusData.GetStatusTitle(9));

        int open = UserRequestDaoTests.NewId(), closed = UserRequestDaoTests.NewId();
        UserRequestDaoTests.NewRequest(open, "Waiting");
        UserRequestDaoTests.NewRequest(closed, "Refused");
        // A request created as "Waiting" has status code 2.
        Assert.Equal(2, RequestStatusData.LoadRequestStatusCode(open));
        Assert.False(RequestStatusData.IsRequestClosed(open));
        Assert.True(RequestStatusData.IsRequestClosed(closed));
        // GetClosedFlag agrees with IsRequestClosed as "N" and "Y".
        Assert.Equal("N", UserRequestDao.GetClosedFlag(open));
        Assert.Equal("Y", UserRequestDao.GetClosedFlag(closed));

        // No status for code 0 or a code without status: nothing is stored, the request keeps its status.
        int waiting = UserRequestDao.LoadRecord(open).StatusId;
        Assert.False(RequestStatusData.TryProcessRequest(open, 0, 12, "someone@example.org", out int _));
        Assert.False(RequestStatusData.TryProcessRequest(open, 9, 12, "someone@example.org", out int _));
        Assert.Equal(waiting, UserRequestDao.LoadRecord(open).StatusId);
    }
}
