/*
 * Shows the live state of the shared ScanHub in a window and lets the user change its thread
 * limit. A 2000 ms timer calls ShowScanHub on the UI thread. ShowScanHub rebuilds the list of
 * queued jobs and the list of jobs being scanned, each with a priority and a path. It also puts
 * the running/maximum thread counts into a label and a progress bar. On load the combo box is
 * filled and set to the current maximum, and a user's pick there is passed straight to
 * ScanHub.SetMaxThread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pelmevel.Base;
using OpenAVServiceMode.Antivirus.EngineManager;
using OpenAVServiceMode.Antivirus.EnginesScanner;

namespace MultiAntivirusSingleUse
{
    public class FormScheduler : Form
    {

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.ListView listJobs;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label labelJobs;
        private System.Windows.Forms.Label labelJobScanning;
        private System.Windows.Forms.ListView listJobScanning;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblLoadThreads;
        private System.Windows.Forms.ProgressBar progressBarLoadThreads;
        private System.Windows.Forms.ComboBox comboBoxMaxThreads;
        private System.Windows.Forms.Timer tmrRefresh;
        private System.ComponentModel.IContainer components = null;


        public FormScheduler()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs every 2000 ms because InitializeComponent enables tmrRefresh with that interval.
        /// Timer ticks arrive on the UI thread, so the controls can be touched directly.
        /// </summary>
        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            this.ShowScanHub();
        }

        private void ShowScanHub()
        {
            
            // The counts returned by the refresh methods become the label texts, so the designer
            // texts "Waiting for scan" and "Scanning" are replaced on the first tick. For example,
            // three queued jobs give "Jobs add (3)".
            labelJobs.Text = "Jobs add (" + RefreshJobs(listJobs) + ")";
            labelJobScanning.Text = "Scanning for (" + RefreshJobScanning(listJobScanning) + ")";
            
            // GetRunningThreads is called again below for the bar, so the label and the bar can
            // show different counts if a thread starts or ends between the two reads.
            lblLoadThreads.Text = OpenAVServiceMode.Antivirus.ScanHub.GetRunningThreads().ToString() + "/" + OpenAVServiceMode.Antivirus.ScanHub.GetMaxThread().ToString();

            // Maximum is set before the running count is compared with it, so the bar follows a
            // new limit picked in the combo box on the same tick.
            progressBarLoadThreads.Maximum = OpenAVServiceMode.Antivirus.ScanHub.GetMaxThread();

            // Running threads can exceed the maximum. For example, 6 running with a maximum of 4
            // gives a full bar while the label still reads "6/4". The count is read once, so it
            // cannot grow between the comparison and the assignment.
            int running = OpenAVServiceMode.Antivirus.ScanHub.GetRunningThreads();
            if (running < progressBarLoadThreads.Maximum)
                progressBarLoadThreads.Value = running;
            else
                progressBarLoadThreads.Value = progressBarLoadThreads.Maximum;
        }

        /// <summary>
        /// Rebuilds listv from ScanHub.GetJobS and returns the job count. For example, two jobs of
        /// priority 3 give two rows of "3" and a path, and a return of 2.
        /// </summary>
        private int RefreshJobs(ListView listv)
        {
            List<OpenAVServiceMode.Antivirus.ScanRequestInterface> jobs = OpenAVServiceMode.Antivirus.ScanHub.GetJobS();

            // A non-empty queue is cleared and fully rebuilt on every tick. An empty queue clears
            // the list only if it still has rows, so an idle form does no list work.
            if (jobs.Count != 0)
            {
                listv.BeginUpdate();
                listv.Items.Clear();

                // The rows are built into an array and added with one AddRange between BeginUpdate
                // and EndUpdate, so the control repaints once rather than once per row.
                ListViewItem[] items = new ListViewItem[jobs.Count];
                for (int idx = 0; idx < jobs.Count; idx++)
                {
                    // Concatenating with "" turns the priority into text for the Priority column,
                    // and the path fills the File column.
                    string[] row = { jobs[idx].GetPriority() + "", jobs[idx].PathGet()};

                    items[idx] = new ListViewItem(row);
                }

                try
                {
                    listv.Items.AddRange(items);

                    listv.EndUpdate();

                    // A width of -1 sizes the Priority column to its longest entry after the rows
                    // are in place.
                    listv.Columns[0].Width = -1;
                }
                catch (Exception)
                {
                }
            } else
            {
                if (listv.Items.Count != 0)
                {
                    listv.BeginUpdate();
                    listv.Items.Clear();

                    listv.EndUpdate();
                }
            }

            // The count is returned on the empty branch too, so the label reads "(0)" when nothing
            // is queued.
            return jobs.Count;
        }


        /// <summary>
        /// Works like RefreshJobs, but reads ScanHub.GetJobSscanning for the second list and
        /// returns its count.
        /// </summary>
        private int RefreshJobScanning(ListView listv)
        {
            List<OpenAVServiceMode.Antivirus.ScanRequestInterface> jobsscanning = OpenAVServiceMode.Antivirus.ScanHub.GetJobSscanning();

            if (jobsscanning.Count != 0)
            {
                listv.BeginUpdate();
                listv.Items.Clear();

                ListViewItem[] items = new ListViewItem[jobsscanning.Count];
                for (int idx = 0; idx < jobsscanning.Count; idx++)
                {
                    string[] row = { jobsscanning[idx].GetPriority() + "", jobsscanning[idx].PathGet()};

                    items[idx] = new ListViewItem(row);
                }

                try
                {
                    listv.Items.AddRange(items);

                    listv.EndUpdate();

                    listv.Columns[0].Width = -1;
                } catch (Exception)
                {

                }
            } else
            {
                if (listv.Items.Count != 0)
                {
                    listv.BeginUpdate();
                    listv.Items.Clear();

                    listv.EndUpdate();
                }
            }

            return jobsscanning.Count;
        }

        private void FormScheduler_Load(object sender, EventArgs e)
        {
            // 1 to 1024 are the counts that SetMaxThread takes and InitMaxThreads keeps across a
            // restart.
            for (int t = 1; t <= 1024; t++)
                comboBoxMaxThreads.Items.Add(t);
            // The items are boxed ints, so the current maximum is found by value. If it is outside
            // the list, no entry is selected.
            comboBoxMaxThreads.SelectedItem = OpenAVServiceMode.Antivirus.ScanHub.GetMaxThread();
        }

        /// <summary>
        /// SelectionChangeCommitted fires on a user's choice, not when Load sets SelectedItem, so
        /// opening the form does not call SetMaxThread. The cast holds because every item added in
        /// Load is an int.
        /// </summary>
        private void comboBoxMaxThreads_SelectionChangeCommitted(object sender, EventArgs e)
        {
            OpenAVServiceMode.Antivirus.ScanHub.SetMaxThread((int)comboBoxMaxThreads.SelectedItem, true);
        }

        /// <summary>
        /// Pulisci le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            // components is the container the timer was created with, so disposing it also
            // disposes tmrRefresh.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScheduler));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.listJobs = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.labelJobs = new System.Windows.Forms.Label();
            this.labelJobScanning = new System.Windows.Forms.Label();
            this.listJobScanning = new System.Windows.Forms.ListView();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lblLoadThreads = new System.Windows.Forms.Label();
            this.progressBarLoadThreads = new System.Windows.Forms.ProgressBar();
            this.comboBoxMaxThreads = new System.Windows.Forms.ComboBox();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Teal;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.listJobs, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.labelJobs, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelJobScanning, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.listJobScanning, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 4);
            this.tableLayoutPanel2.ForeColor = System.Drawing.Color.White;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(599, 325);
            this.tableLayoutPanel2.TabIndex = 6;
            // 
            // listJobs
            // 
            this.listJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listJobs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.listJobs.HideSelection = false;
            this.listJobs.Location = new System.Drawing.Point(3, 23);
            this.listJobs.Name = "listJobs";
            this.listJobs.Size = new System.Drawing.Size(593, 121);
            this.listJobs.TabIndex = 4;
            this.listJobs.UseCompatibleStateImageBehavior = false;
            this.listJobs.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Priority";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "File";
            this.columnHeader4.Width = 250;
            // 
            // labelJobs
            // 
            this.labelJobs.AutoSize = true;
            this.labelJobs.Location = new System.Drawing.Point(3, 0);
            this.labelJobs.Name = "labelJobs";
            this.labelJobs.Size = new System.Drawing.Size(84, 13);
            this.labelJobs.TabIndex = 1;
            this.labelJobs.Text = "Waiting for scan";
            // 
            // labelJobScanning
            // 
            this.labelJobScanning.AutoSize = true;
            this.labelJobScanning.Location = new System.Drawing.Point(3, 147);
            this.labelJobScanning.Name = "labelJobScanning";
            this.labelJobScanning.Size = new System.Drawing.Size(52, 13);
            this.labelJobScanning.TabIndex = 5;
            this.labelJobScanning.Text = "Scanning";
            // 
            // listJobScanning
            // 
            this.listJobScanning.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listJobScanning.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader7,
            this.columnHeader8});
            this.listJobScanning.HideSelection = false;
            this.listJobScanning.Location = new System.Drawing.Point(3, 170);
            this.listJobScanning.Name = "listJobScanning";
            this.listJobScanning.Size = new System.Drawing.Size(593, 121);
            this.listJobScanning.TabIndex = 6;
            this.listJobScanning.UseCompatibleStateImageBehavior = false;
            this.listJobScanning.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Priority";
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "File";
            this.columnHeader8.Width = 250;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel3.Controls.Add(this.lblLoadThreads, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.progressBarLoadThreads, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.comboBoxMaxThreads, 2, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 297);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(593, 25);
            this.tableLayoutPanel3.TabIndex = 7;
            // 
            // lblLoadThreads
            // 
            this.lblLoadThreads.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLoadThreads.Location = new System.Drawing.Point(476, 0);
            this.lblLoadThreads.Name = "lblLoadThreads";
            this.lblLoadThreads.Size = new System.Drawing.Size(54, 25);
            this.lblLoadThreads.TabIndex = 2;
            this.lblLoadThreads.Text = "0/4";
            this.lblLoadThreads.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBarLoadThreads
            // 
            this.progressBarLoadThreads.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarLoadThreads.Location = new System.Drawing.Point(3, 3);
            this.progressBarLoadThreads.Name = "progressBarLoadThreads";
            this.progressBarLoadThreads.Size = new System.Drawing.Size(467, 19);
            this.progressBarLoadThreads.Step = 1;
            this.progressBarLoadThreads.TabIndex = 1;
            // 
            // comboBoxMaxThreads
            // 
            this.comboBoxMaxThreads.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxMaxThreads.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMaxThreads.FormattingEnabled = true;
            this.comboBoxMaxThreads.Location = new System.Drawing.Point(536, 3);
            this.comboBoxMaxThreads.Name = "comboBoxMaxThreads";
            this.comboBoxMaxThreads.Size = new System.Drawing.Size(54, 21);
            this.comboBoxMaxThreads.TabIndex = 8;
            this.comboBoxMaxThreads.SelectionChangeCommitted += new System.EventHandler(this.comboBoxMaxThreads_SelectionChangeCommitted);
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Enabled = true;
            this.tmrRefresh.Interval = 2000;
            this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
            // 
            // FormScheduler
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Teal;
            this.ClientSize = new System.Drawing.Size(623, 349);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormScheduler";
            this.Text = "Scheduler";
            this.Load += new System.EventHandler(this.FormScheduler_Load);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
