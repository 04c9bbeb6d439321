using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

namespace JalvaVel
{
	/// <summary>
	/// Summary description for FennolioWaitDiag.
	/// </summary>
	public class FennolioWaitDiag : FormTemplate
	{
		public string PromptLabelText { get { return (PromptLabel.Text == null) ? "" : PromptLabel.Text; } }

		private System.Windows.Forms.Label PromptLabel;
		private System.Windows.Forms.Timer timer1;
		System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
		private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
		double pbUnit;
		Thread mShowDialog;
		int mWidth, mHeight, mComplete;
		Bitmap bmp;
		System.Drawing.Graphics g;
		volatile bool mKillRequested;

		/// <summary>
		/// The dialog runs modally on its own background thread so the caller keeps working. Other
		/// threads must use changeLabel and kill, which marshal to it; kill waits for the close only while
		/// the dialog's thread runs, since nothing would close it on a thread that has ended.
		/// </summary>
		public FennolioWaitDiag(string pText, string pHeaderText)
		{
			InitializeComponent();
			this.Text		= string.IsNullOrEmpty(pHeaderText) ? "Lordalia" : pHeaderText;
			PromptLabel.Text = pText;

			mShowDialog = new Thread(ShowForm) { IsBackground = true };
			mShowDialog.Start();
            Application.DoEvents();
		}

		private void ShowForm()
		{
			ShowDialog();
		}

		protected override void Dispose( bool disposing )
		{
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
            this.PromptLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // PromptLabel
            // 
            this.PromptLabel.BackColor = System.Drawing.Color.White;
            this.PromptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PromptLabel.Location = new System.Drawing.Point(40, 9);
            this.PromptLabel.Name = "PromptLabel";
            this.PromptLabel.Size = new System.Drawing.Size(224, 60);
            this.PromptLabel.TabIndex = 0;
            this.PromptLabel.Text = "label";
            this.PromptLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Location = new System.Drawing.Point(13, 84);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(279, 25);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // FennolioWaitDiag
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(306, 117);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.PromptLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Location = new System.Drawing.Point(250, 250);
            this.MinimizeBox = false;
            this.Name = "FennolioWaitDiag";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FennolioWaitDiag";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FennolioWaitDiag_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		public void changeLabel(string pText)
		{
			if (this.InvokeRequired)
			{
				MethodInvoker d			= () => PromptLabel.Text = pText;
				this.Invoke(d);
			}
			else
			{
				PromptLabel.Text = pText;
			}
			// DoEvents lets the label repaint when the caller blocks its own thread.
			Application.DoEvents();
		}

		/// <summary>
		/// The bar is 100 steps wide; a 279-pixel box gives 2.79 pixels per step.
		/// </summary>
		private void FennolioWaitDiag_Load(object sender, EventArgs e)
		{
			mWidth						= pictureBox1.Width;
			mHeight						= pictureBox1.Height;
			pbUnit						= ((double)mWidth) / 100;
			mComplete					= 0;
			bmp							= new Bitmap(mWidth, mHeight);
            t.Interval					= 20;
			t.Tick						+= new EventHandler(this.timer1_Tick);
			t.Start();
			if (mKillRequested)
			{
				BeginInvoke((MethodInvoker)Close);
			}
		}

		/// <summary>
		/// Exceptions are swallowed, so closing a form that is already closed or disposed does
		/// nothing. Before its handle exists the dialog is left to close itself when it loads.
		/// </summary>
		public void kill()
		{
			mKillRequested				= true;
			try
			{
				if (this.InvokeRequired)
				{
					MethodInvoker d			= () => Close();
					IAsyncResult lClosed	= this.BeginInvoke(d);
					while (!lClosed.IsCompleted && mShowDialog.IsAlive)
						lClosed.AsyncWaitHandle.WaitOne(20);
				}
				else if (IsHandleCreated)
				{
					Close();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The fill grows by one step every 20 ms and wraps to empty after step 99, about every 2
		/// seconds.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			g							= Graphics.FromImage(bmp);
			g.Clear(Color.LightSkyBlue);
			g.FillRectangle(Brushes.CornflowerBlue, new Rectangle(0, 0, (int) (mComplete * pbUnit), mHeight));
			pictureBox1.Image			= bmp;
			mComplete++;
			if (mComplete == 100)
			{
				mComplete				= 0;
				t.Start();
			}
		}
	}
}
