/*
 * Applies deputy periods once a minute. For today's deputy records it first adds any missing
 * assign rules. It then hands open requests from a solver to that record's deputy. For periods
 * that have ended, it returns each request to its previous solver and deletes the rules keyed by
 * the record id. RunSync stops the timer while it works and restores it from isActive, the state
 * last asked for through SetEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class ResourceMonitor
{
    private MainForm.LogLineHandler notifyAction;
    private readonly System.Timers.Timer WatcherTimer;
    /// <summary>
    /// This holds the state last requested through SetEnabled, so a manual RunSync leaves the timer
    /// off if it was switched off.
    /// </summary>
    private bool isActive;

    internal ResourceMonitor()
    {
        WatcherTimer = new System.Timers.Timer { Enabled = false };
        WatcherTimer.Elapsed += TimedEvent;
    }

    internal void SetCallback(MainForm.LogLineHandler action)
    {
        notifyAction = action;
    }

    internal void SetEnabled(bool timerActive)
    {
        // The interval is fixed at one minute (60000 ms) and does not come from settings.
        WatcherTimer.Interval = 60000;
        isActive = timerActive;
        WatcherTimer.Enabled = timerActive;
    }

    internal bool RunSync()
    {
        WatcherTimer.Enabled = false;

        try
        {
            // The connection string must be set before any repository call below.
            ConnectionFactory.SetConnectionString(ConfigStore.settings.Database.ConnectionString);

            if (notifyAction != null)
                notifyAction(Project.Properties.Resources.CheckingDeputies);

            List<DeputyRepository.Record> records = DeputyRepository.LoadToday();

            foreach (DeputyRepository.Record record in records)
            {
                // A rule is inserted only when none exists for this category, deputy and kind, so
                // the run every minute does not add duplicates.
                if (!AssignRuleData.Exists(record.CategoryId, record.DeputyId, ResourceStrings.GetString(87416)))
                {
                    AssignRuleData.AssignRuleRecord rule = AssignRuleData.CreateRecord(false);
                    rule.Group = ResourceStrings.GetString(85972);
                    rule.Cap = record.Id;
                    rule.Revision = DbHelper.GetTenantId();
                    rule.Offset = record.DeputyId;
                    rule.Kind = ResourceStrings.GetString(87416);
                    rule.ExpiryDays = record.CategoryId;
                    rule.Code = ResourceStrings.GetString(85974);
                    rule.Priority = 1;
                    AssignRuleData.Insert(rule);
                }
            }

            foreach (DeputyRepository.Record record in records)
            {
                // Each open request for this record's category and solver is examined.
                foreach (int requestId in DeputyRepository.ListOpenRequestIds(record.CategoryId, record.SolverId))
                {
                    UserRequestDao.UserRequest request = UserRequestDao.LoadRecord(requestId);
                    // This collects today's deputies whose solver and category match the request.
                    // It only decides whether to reassign: the request goes to the current
                    // record's DeputyId, not to an entry in this list.
                    List<int> matches = records
                        .Where(r => r.SolverId == request.SolverId && r.CategoryId == request.CategoryId)
                        .Select(r => r.DeputyId)
                        .ToList();

                    if (matches.Count > 0)
                    {
                        UserRequestDao.ReassignSolver(requestId, record.DeputyId, record.SolverGroupId, record.SolverId, record.Id, Project.Properties.Resources.SolverAbsentNote);
                    }
                }
            }

            // This second phase handles deputy periods that have ended but still have requests
            // tied to the record.
            foreach (DeputyRepository.Record record in DeputyRepository.LoadEndedWithRequests())
            {
                foreach (int requestId in UserRequestDao.ListIds(record.Id))
                {
                    UserRequestDao.UserRequest request = UserRequestDao.LoadRecord(requestId);
                    // The request goes back to its PreviousSolverId, and null is passed where the
                    // record id was given during reassignment.
                    UserRequestDao.ReassignSolver(requestId, request.PreviousSolverId, record.SolverGroupId, request.PreviousSolverId, null, Project.Properties.Resources.DeputyPeriodOverNote);
                }

                // The record id and the tenant filter are appended to the query text, and each
                // returned rule id is deleted one at a time.
                foreach (int ruleId in DbHelper.GetKeyList("SELECT ID FROM MELRILIXAssignRule WHERE T_Group_Cert_User_Level = " + record.Id + DbHelper.BuildTenantFilter(""), "ID"))
                    AssignRuleData.Delete(ruleId);
            }

            DeputyRepository.IsDatabaseEmpty();
        }
        catch (Exception ex)
        {
            // A failure in any phase is logged and the method returns false; the finally block
            // still restores the timer.
            ConfigStore.logger.WriteError(ResourceStrings.GetString(86008) + ex.Message + ResourceStrings.GetString(85818));
            return false;

        }
        finally
        {
            // The timer is set back to the requested state rather than simply turned on.
            WatcherTimer.Enabled = isActive;
        }

        return true;
    }

    private void TimedEvent(object source, System.Timers.ElapsedEventArgs e)
    {
        try
        {
            RunSync();
        }
        catch
        {
            // RunSync catches its own errors; this catch restores the timer if something escapes
            // anyway.
            WatcherTimer.Enabled = isActive;
        }
    }
}
