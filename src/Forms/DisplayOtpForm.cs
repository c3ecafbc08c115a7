/*
 * Shows the current one-time password for one account in a modal dialog, with a progress bar
 * counting down the seconds left in the current interval. Load sizes the bar to the account's
 * Interval and computes the first code. A 100 ms timer then recomputes the bar on each tick and
 * regenerates the code when the bar jumps back to full. The copy button puts the shown code on the
 * clipboard. ShowChildForm opens the dialog, blocks until it closes and then disposes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SmartOtp.Accounts;

namespace SmartOtp.Forms
{
	public class DisplayOtpForm : Form
	{
		private System.ComponentModel.IContainer components;
		private Label lab_otp;
		private ProgressBar progress_OTP;
		private Button button_copy;
		private Button button_cancel;
		private Label lab_copy_status;
		private Timer timer_OTP_interval;

		private Account argumentValues;
		private int interval_OTP_max;
		/// <summary>
		/// Bar value from the previous tick. Comparing against it makes the code regenerate once
		/// per interval, not on every 100 ms tick during the second the bar sits at full.
		/// </summary>
		private int prevProgressValue;
		private CustomizeConfig conf = new CustomizeConfig();
		private static readonly Logger logger = Logger.GetLogger(typeof(DisplayOtpForm));

		public DisplayOtpForm(Account receiveValues)
		{
			this.argumentValues = receiveValues;
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayOtpForm));
			this.lab_otp = new Label();
			this.progress_OTP = new ProgressBar();
			this.button_copy = new Button();
			this.button_cancel = new Button();
			this.lab_copy_status = new Label();
			this.timer_OTP_interval = new Timer(this.components);
			this.SuspendLayout();
			//
			// lab_otp
			//
			this.lab_otp.AutoSize = true;
			this.lab_otp.Font = new Font("メイリオ", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
			this.lab_otp.Location = new Point(90, 12);
			this.lab_otp.Name = "lab_otp";
			this.lab_otp.Size = new Size(98, 31);
			this.lab_otp.TabIndex = 2;
			this.lab_otp.Text = "123456";
			//
			// progress_OTP
			//
			this.progress_OTP.Location = new Point(36, 46);
			this.progress_OTP.Name = "progress_OTP";
			this.progress_OTP.Size = new Size(212, 15);
			this.progress_OTP.Step = 0;
			this.progress_OTP.Style = ProgressBarStyle.Continuous;
			this.progress_OTP.TabIndex = 3;
			this.progress_OTP.Value = 100;
			//
			// button_copy
			//
			this.button_copy.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_copy.Location = new Point(17, 70);
			this.button_copy.Name = "button_copy";
			this.button_copy.Size = new Size(114, 44);
			this.button_copy.TabIndex = 0;
			this.button_copy.Text = "クリップボードに\r\nOTPをコピー";
			this.button_copy.UseVisualStyleBackColor = true;
			this.button_copy.Click += new EventHandler(this.button_copy_Click);
			//
			// button_cancel
			//
			this.button_cancel.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_cancel.Location = new Point(137, 70);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new Size(127, 44);
			this.button_cancel.TabIndex = 1;
			this.button_cancel.Text = "メニュー画面に戻る";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
			//
			// lab_copy_status
			//
			this.lab_copy_status.AutoSize = true;
			this.lab_copy_status.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.lab_copy_status.Location = new Point(16, 120);
			this.lab_copy_status.Name = "lab_copy_status";
			this.lab_copy_status.Size = new Size(156, 18);
			this.lab_copy_status.TabIndex = 4;
			this.lab_copy_status.Text = "クリップボード ステータス";
			this.lab_copy_status.Visible = false;
			//
			// timer_OTP_interval
			//
			this.timer_OTP_interval.Enabled = true;
			this.timer_OTP_interval.Interval = 100;
			this.timer_OTP_interval.Tick += new EventHandler(this.timer_OTP_interval_Tick);
			//
			// DisplayOtpForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(275, 153);
			this.Controls.Add(this.lab_copy_status);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_copy);
			this.Controls.Add(this.progress_OTP);
			this.Controls.Add(this.lab_otp);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DisplayOtpForm";
			this.Text = "OTP 表示";
			this.Load += new EventHandler(this.DisplayOtpForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void DisplayOtpForm_Load(object sender, EventArgs e)
		{
			try
			{

				// コントロールに座標を絶対値指定した時のズレが発生するのでフォントを同じにしておく
				foreach (Control c in this.Controls)
				{
					c.Font = SystemFonts.MessageBoxFont;
				}
				this.lab_otp.Font = new System.Drawing.Font(SystemFonts.MessageBoxFont.FontFamily, 16f, System.Drawing.FontStyle.Bold);
				// progressBar.MaximumとprogressBar.Valueの値を初期化
				this.interval_OTP_max = this.argumentValues.Interval;
				this.progress_OTP.Maximum = interval_OTP_max;
				// Seconds left in the current interval, counted from the UTC seconds of the
				// minute: with Interval 30 at second 45, 30 - 45 % 30 gives 15. A zero Interval
				// throws here, and the catch turns that into a logged exit.
				this.progress_OTP.Value = interval_OTP_max - DateTime.UtcNow.Second % interval_OTP_max;
				this.lab_otp.Text = this.argumentValues.GetSeed().CalcOtp(interval_OTP_max);
				this.Text = conf.WindowOtpTitle;
				this.button_copy.Text = conf.WindowOtpBtnCopy;
				this.button_cancel.Text = conf.WindowOtpBtnMenu;
				this.lab_copy_status.Text = "";
			}
			catch (Exception ex)
			{
				logger.Fatal("DisplayOtpForm_Load() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		/// <summary>
		/// Closing the form ends the ShowDialog call in ShowChildForm, which then disposes it.
		/// </summary>
		private void button_cancel_Click(object sender, EventArgs e)
		{
			// クローズ処理
			this.Close();
		}

		private void button_copy_Click(object sender, EventArgs e)
		{
			Clipboard.SetText(lab_otp.Text);
			this.lab_copy_status.Text = conf.WindowOTtpLabClipboard;
			this.lab_copy_status.Visible = true;
		}

		private void timer_OTP_interval_Tick(object sender, EventArgs e)
		{
			try
			{
				prevProgressValue = this.progress_OTP.Value;
				int progressValue = this.interval_OTP_max - DateTime.UtcNow.Second % this.interval_OTP_max;
				this.progress_OTP.Value = progressValue;
				// progressがゼロからインターバル最大値に戻ったらOTP再生成
				if (progressValue == this.interval_OTP_max && progressValue != prevProgressValue)
				{
					// Reached only when the bar has just returned to full, for example at UTC
					// second 0 or 30 with Interval 30. The copy status is hidden because the
					// copied code no longer matches the new label.
					this.lab_copy_status.Text = "";
					this.lab_copy_status.Visible = false;
					this.lab_otp.Text = this.argumentValues.GetSeed().CalcOtp(this.interval_OTP_max);
				}
			}
			catch (Exception ex)
			{
				logger.Fatal("timer_OTP_interval_Tick() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		public static void ShowChildForm(Account accouont)
		{
			var displayOtpForm = new DisplayOtpForm(accouont);
			displayOtpForm.ShowDialog();
			displayOtpForm.Dispose();
		}
	}
}
