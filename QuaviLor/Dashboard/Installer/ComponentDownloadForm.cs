/*
 * Shows a fixed dialog that downloads one component through the native DownloadFile export and
 * tracks its progress. The caller sets ComponentUrl and may set Filename before showing the form;
 * ComponentUrl is shown in label2, and label2 is also where the URL is read from. On load, timer1
 * delays the download by one second. Its tick parses the URL and makes the blocking native call,
 * which calls back into InitializeDownload, Progress and Complete.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.IO;

namespace QuaviLor.Dashboard.Installer
{
	/// <summary>
	/// Summary description for ComponentDownloadForm.
	/// </summary>
	public class ComponentDownloadForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// One-shot timer that StartTimer creates on a helper thread; InitializeDownload disposes
        /// it once its callback has signalled theEvent.
        /// </summary>
        private System.Threading.Timer mainTimer;
        private Label label1;
        private ProgressBar progressBar1;
        private Label label2;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private IContainer components;

		public ComponentDownloadForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        public string ComponentUrl
        {
            set { this.label2.Text = value; }
        }

        public string Filename
        {
            set { strLocalFile = value; }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(424, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Codename: Dashboard is downloading the requested component. Please wait.";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(8, 56);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 16);
            this.progressBar1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(424, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "label2";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // ComponentDownloadForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(440, 82);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ComponentDownloadForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Dashboard Component Download";
            this.Load += new System.EventHandler(this.ComponentDownloadForm_Load);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// The three delegates are handed to native code, so their signatures must match the
        /// callbacks downloader.dll invokes. The caller treats a return value of 0 as success.
        /// </summary>
        [DllImport("downloader.dll")]public static extern uint DownloadFile(string Server, string URL, string Filename, InitializeDownloadHandler init, ProgressHandler progress, CompleteHandler complete);
        public delegate void InitializeDownloadHandler(uint uProgress, uint uStep);
        public delegate void ProgressHandler(uint uStep);
        public delegate void CompleteHandler();
        string strLocalFile="";

        AutoResetEvent theEvent = new AutoResetEvent(false);

        private void InitializeDownload(uint uProgress, uint uStep)
        {
            // Convert.ToInt32 throws OverflowException for a uint above int.MaxValue, so the
            // native totals must fit in an int.
            progressBar1.Maximum = Convert.ToInt32(uProgress);
            progressBar1.Step = Convert.ToInt32(uStep);
            Refresh();
            new Thread(new ThreadStart(StartTimer)).Start();
            // Blocks the calling thread until tCallback (after 1000 ms) or timer2_Tick sets the
            // event, which then resets itself for the next wait.
            theEvent.WaitOne();
            mainTimer.Dispose();
        }

        private void StartTimer()
        {
            // A due time of 1000 ms with a period of -1 makes the timer fire exactly once.
            mainTimer = new System.Threading.Timer(new TimerCallback(tCallback), null, 1000, -1);
        }

        private void tCallback(object oState)
        {
            theEvent.Set();
        }

        private void Progress(uint uStep)
        {
            progressBar1.PerformStep();
        }

        private void Complete()
        {
            Close();
        }

        private void ComponentDownloadForm_Load(object sender, System.EventArgs e)
        {
            timer1.Start();
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            timer1.Stop();
            string strTemp = label2.Text.Replace("pims://","");
            int iLoc = strTemp.IndexOf("/");
            string strServer = strTemp.Remove(iLoc,strTemp.Length-iLoc);
            string strUrl = strTemp.Remove(0,iLoc+1);
            string strFile;

            // With no Filename set, the file goes to the temp folder; GetTempPath ends with a
            // separator, so plain concatenation yields a valid path.
            if (strLocalFile == "")
                strFile = Path.GetTempPath() + "newcomponent.pimsxml";
            else
                strFile = strLocalFile;

            // Complete closes the form; its result tells the caller whether the file arrived.
            if(DownloadFile(strServer,strUrl,strFile,new InitializeDownloadHandler(InitializeDownload),new ProgressHandler(Progress),new CompleteHandler(Complete))==0)
                DialogResult = DialogResult.OK;
        }

        private void timer2_Tick(object sender, System.EventArgs e)
        {
            timer2.Stop();
            theEvent.Set();
        }
    }
}
