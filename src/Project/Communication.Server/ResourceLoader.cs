/*
 * Sends assign-timeout and close-timeout reminders for user requests on a timer. A caller can
 * register a log-line callback with SetCallback, then turns the timer on with SetEnabled, which
 * takes its interval from settings. Each tick runs SendReminders. It stops the timer while the
 * reminders are sent and restarts it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class ResourceLoader
{
    private MainForm.LogLineHandler notifyAction;
    private readonly System.Timers.Timer WatcherTimer;

    internal ResourceLoader()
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
        // The setting is in minutes and is converted to milliseconds here: a value of 5 gives
        // 300000.
        WatcherTimer.Interval = ConfigStore.settings.Timers.EmailReminderTimerInterval * 60 * 1000;
        WatcherTimer.Enabled = timerActive;
    }

    internal bool SendReminders()
    {
        ConfigStore.logger.WriteLog(ResourceStrings.GetString(87525));

        // A manual call does nothing and returns false while the timer is off, so reminders go out
        // only while the watcher is enabled.
        if (WatcherTimer == null || WatcherTimer.Enabled == false)
        {
            return false;
        }

        try
        {
            if (notifyAction != null)
                notifyAction(Project.Properties.Resources.SendingReminders);

            // Stopping the timer during the database work keeps another Elapsed event from
            // starting a second, overlapping run.
            WatcherTimer.Enabled = false;

            try
            {
                ConnectionFactory.SetConnectionString(ConfigStore.settings.Database.ConnectionString);
                // Both reminder passes fill the same two lists, so the collected request ids and
                // addresses are shared across them.
                List<string> remindedRequestIds = new List<string>();
                List<string> remindedAddresses = new List<string>();
                UserRequestDao.SendAssignTimeoutReminders(remindedRequestIds, remindedAddresses);
                UserRequestDao.SendCloseTimeoutReminders(remindedRequestIds, remindedAddresses);
            }
            finally
            {
                // This runs even when a pass throws, so the timer restarts before the outer catch
                // logs the error and returns false.
                WatcherTimer.Enabled = true;
            }
        }
        catch(Exception ex)
        {
            ConfigStore.logger.WriteError(ResourceStrings.GetString(87296) + ex.Message + ResourceStrings.GetString(87374));
            return false;
        }

        return true;
    }

    private void TimedEvent(object source, System.Timers.ElapsedEventArgs e)
    {
        try
        {
            SendReminders();
        }
        catch
        {
            // SendReminders catches failures inside its try block; this catch handles anything
            // thrown before that block, such as the first log call, and keeps the timer running.
            WatcherTimer.Enabled = true;
        }
    }
}
