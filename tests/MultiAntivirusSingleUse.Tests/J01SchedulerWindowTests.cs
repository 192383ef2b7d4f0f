using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using OpenAVServiceMode.Antivirus;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    public class J01SchedulerWindowTests
    {
        [Fact]
        public void J1_WindowShowsWaitingAndScanningJobsAndThreadLoad()
        {
            new Module();
            ScanHub.SetMaxThread(1, false);
            HeldRequest scanning = new HeldRequest("\\held\\scanning.txt");
            HeldRequest waiting = new HeldRequest("\\held\\waiting.txt");
            ScanHub.AddRequest(scanning);
            ScanHub.AddRequest(waiting);
            try
            {
                using (FormScheduler form = new FormScheduler())
                {
                    form.Show();
                    // tmrRefresh ticks every 2 s.
                    for (int i = 0; i < 60 && form.Controls.Find("lblLoadThreads", true)[0].Text != "1/1"; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    Assert.Equal("Scheduler", form.Text);
                    Assert.Equal("1/1", form.Controls.Find("lblLoadThreads", true)[0].Text);
                    Assert.Equal("Jobs add (1)", form.Controls.Find("labelJobs", true)[0].Text);
                    Assert.Equal("Scanning for (1)", form.Controls.Find("labelJobScanning", true)[0].Text);
                    ListView jobs = (ListView)form.Controls.Find("listJobs", true)[0];
                    Assert.Equal("\\held\\waiting.txt", jobs.Items[0].SubItems[1].Text);
                    Assert.Equal("1", jobs.Items[0].SubItems[0].Text);
                    ListView scanningList = (ListView)form.Controls.Find("listJobScanning", true)[0];
                    Assert.Equal("\\held\\scanning.txt", scanningList.Items[0].SubItems[1].Text);
                }
            }
            finally
            {
                scanning.Release();
                waiting.Release();
                ScanHub.Start();
            }
        }

        [Fact]
        public void ThreadBoxChoosesTheSavedLimit()
        {
            new Module();
            ScanHub.Start();
            using (FormScheduler form = new FormScheduler())
            {
                form.Show();
                ComboBox box = (ComboBox)form.Controls.Find("comboBoxMaxThreads", true)[0];
                Assert.Equal(1024, box.Items.Count);
                Assert.Equal(ScanHub.GetMaxThread(), box.SelectedItem);
                // As the user's pick: the selection moves, then the box commits it.
                box.SelectedItem = 5;
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
            }
            string conf = Module.LocalPath("conf/openav/threads").Substring(1);
            Assert.Equal(5, ScanHub.GetMaxThread());
            Assert.Equal("5", File.ReadAllText(conf).Trim());
            File.Delete(conf);
            ScanHub.Start();
        }
    }
}
