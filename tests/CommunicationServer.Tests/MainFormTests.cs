using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void StartAndStopSwitchTheServicesAndTheLogShowsLinesFromAnyThread()
    {
        using (var form = new MainForm())
        {
            form.Show();
            Button start = (Button)form.Controls.Find("btnStart", true).Single(), stop = (Button)form.Controls.Find("btnStop", true).Single();
            TextBox log = (TextBox)form.Controls.Find("txtLog", true).Single();

            start.PerformClick();
            Assert.False(start.Enabled);
            Assert.True(stop.Enabled);
            // Logging from a worker thread: the form must pass the line to the UI thread.
            var worker = new Thread(() => ConfigStore.logger.LogWarning("from a worker thread"));
            worker.Start();
            worker.Join();
            // Runs the queued update so the line is in the text box before the checks.
            Application.DoEvents();
            stop.PerformClick();

            Assert.True(start.Enabled);
            Assert.Contains("Services started.", log.Text);
            Assert.Contains("WARN from a worker thread", log.Text);
            // The stop line is the last line written.
            Assert.EndsWith("Services stopped." + System.Environment.NewLine, log.Text);
        }
    }
}
