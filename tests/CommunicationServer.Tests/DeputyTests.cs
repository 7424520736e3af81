using System;
using System.Linq;
using Xunit;

public class DeputyTests
{
    [Fact]
    public void DeputyTakesTheOpenRequestsOfTheAbsentSolverAndGivesThemBack()
    {
        // Midnight of today in Unix seconds; 86400 seconds is one day, so the record runs from
        // yesterday midnight to today midnight.
        long today = UnixTime.ToUnixSeconds(DateTime.Now.Date);
        int category = UserRequestDaoTests.NewId(), solver = UserRequestDaoTests.NewId(), deputy = UserRequestDaoTests.NewId();
        int open = UserRequestDaoTests.NewId(), closed = UserRequestDaoTests.NewId();
        foreach (int id in new[] { open, closed })
        {
            // One open and one closed request, both of the same solver and category, so only the
            // status decides what the deputy takes.
            UserRequestDao.UserRequest request = UserRequestDaoTests.NewRequest(id, id == open ? "Processed" : "Resolved");
            request.CategoryId = category;
            request.SolverId = solver;
            Assert.True(UserRequestDao.TryUpdate(request));
        }

        DeputyRepository.Record record = DeputyRepository.NewRecord(false);
        record.ValidFrom = today - 86400;
        record.ValidTo = today;
        record.CategoryId = category;
        record.SolverId = solver;
        record.DeputyId = deputy;
        record.SolverGroupId = 5;
        record.Id = DeputyRepository.Insert(record);
        Assert.True(record.Id > 0);
        Assert.Contains(record.Id, DeputyRepository.LoadToday().Select(r => r.Id));
        Assert.True(DeputyRepository.IsTodayRecorded(category, solver));
        Assert.False(DeputyRepository.IsTodayRecorded(category, deputy));   // no deputy stands in for this solver
        Assert.Equal(new[] { open }, DeputyRepository.ListOpenRequestIds(category, solver));   // only the open request

        // The fourth argument ends up as PreviousSolverId and the fifth links the request to the
        // record, which ListIds reads back.
        Assert.True(UserRequestDao.ReassignSolver(open, deputy, 5, solver, record.Id, "Taken over"));
        UserRequestDao.UserRequest taken = UserRequestDao.LoadRecord(open);
        Assert.Equal(new object[] { deputy, solver, 5 }, new object[] { taken.SolverId, taken.PreviousSolverId, taken.SolverGroupId });
        Assert.Equal(new[] { open }, UserRequestDao.ListIds(record.Id));
        // A record still running today is not among the ended ones.
        Assert.DoesNotContain(record.Id, DeputyRepository.LoadEndedWithRequests().Select(r => r.Id));   // not over yet

        record.ValidTo = today - 86400;                     // the period is over: the requests go back
        Assert.True(DeputyRepository.Update(record));
        Assert.Contains(record.Id, DeputyRepository.LoadEndedWithRequests().Select(r => r.Id));
        // Passing null for the record drops the link, so ListIds comes back empty.
        Assert.True(UserRequestDao.ReassignSolver(open, taken.PreviousSolverId, 5, taken.PreviousSolverId, null, "Given back"));
        Assert.Equal(solver, UserRequestDao.LoadRecord(open).SolverId);
        Assert.Empty(UserRequestDao.ListIds(record.Id));
        // Each reassignment writes one note: taken over and given back make two.
        Assert.Equal(2, DbHelper.ExecuteScalarInt("SELECT COUNT(*) FROM THDRequestNote WHERE RequestId = " + open));
        // An id with no request gives false.
        Assert.False(UserRequestDao.ReassignSolver(UserRequestDaoTests.NewId(), deputy, 5, solver, null, "No such request"));
    }
}
