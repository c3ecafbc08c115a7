/*
 * Main window listing account names. Selecting an account enables showing its one-time password in
 * DisplayOtpForm. If the account has a login URL, selection also enables copying a login string to
 * the clipboard and opening that URL. The settings button opens SettingForm modally and reloads
 * the list only when it reports a change. Every handler logs any exception as fatal, shows a
 * generic error dialog and ends the process with exit code 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SmartOtp.Accounts;

namespace SmartOtp.Forms
{
	public class MenuForm : Form
	{
		private System.ComponentModel.IContainer components;
		private Button button_otp;
		private Button button_setting;
		private ListBox list_displayNames;
		private Button button_browser;

		private AccountList allAccounts = new AccountList();
		/// <summary>
		/// Starts as an empty Account; both action buttons stay disabled until a list selection
		/// replaces it.
		/// </summary>
		private Account selectedAccount = new Account();
		private CustomizeConfig conf = new CustomizeConfig();
		private static readonly Logger logger = Logger.GetLogger(typeof(MenuForm));

		public MenuForm()
		{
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
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuForm));
			this.button_otp = new Button();
			this.button_setting = new Button();
			this.list_displayNames = new ListBox();
			this.button_browser = new Button();
			this.SuspendLayout();
			//
			// button_otp
			//
			this.button_otp.Enabled = false;
			this.button_otp.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_otp.Location = new Point(168, 139);
			this.button_otp.Name = "button_otp";
			this.button_otp.Size = new Size(83, 45);
			this.button_otp.TabIndex = 2;
			this.button_otp.Text = "OTPを表示";
			this.button_otp.UseVisualStyleBackColor = true;
			this.button_otp.Click += new EventHandler(this.button_otp_Click);
			//
			// button_setting
			//
			this.button_setting.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_setting.Location = new Point(266, 139);
			this.button_setting.Name = "button_setting";
			this.button_setting.Size = new Size(80, 45);
			this.button_setting.TabIndex = 3;
			this.button_setting.Text = "設定";
			this.button_setting.UseVisualStyleBackColor = true;
			this.button_setting.Click += new EventHandler(this.button_setting_Click);
			//
			// list_displayNames
			//
			this.list_displayNames.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.list_displayNames.FormattingEnabled = true;
			this.list_displayNames.HorizontalScrollbar = true;
			this.list_displayNames.ItemHeight = 18;
			this.list_displayNames.Location = new Point(26, 18);
			this.list_displayNames.Name = "list_displayNames";
			this.list_displayNames.ScrollAlwaysVisible = true;
			this.list_displayNames.Size = new Size(320, 112);
			this.list_displayNames.Sorted = true;
			this.list_displayNames.TabIndex = 0;
			this.list_displayNames.SelectedIndexChanged += new EventHandler(this.list_displayNames_SelectedIndexChanged);
			//
			// button_browser
			//
			this.button_browser.Enabled = false;
			this.button_browser.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_browser.Location = new Point(25, 139);
			this.button_browser.Name = "button_browser";
			this.button_browser.Size = new Size(128, 45);
			this.button_browser.TabIndex = 1;
			this.button_browser.Text = "ブラウザを起動して\r\nログイン";
			this.button_browser.UseVisualStyleBackColor = true;
			this.button_browser.Click += new EventHandler(this.button_browser_Click);
			//
			// MenuForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(362, 201);
			this.Controls.Add(this.button_browser);
			this.Controls.Add(this.list_displayNames);
			this.Controls.Add(this.button_setting);
			this.Controls.Add(this.button_otp);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MenuForm";
			this.Text = "EvlaRex Smart OTP Windows";
			this.Load += new EventHandler(this.MenuForm_Load);
			this.ResumeLayout(false);
		}

		private void button_browser_Click(object sender, EventArgs e)
		{
			try
			{
				var seed = selectedAccount.GetSeed();
				// The clipboard receives Const.CLIPBORAD_HEADER, then the OTP for the account's
				// Interval, then its user ID, joined with no separator, before the browser is
				// started.
				Clipboard.SetText(Const.CLIPBORAD_HEADER + seed.CalcOtp(selectedAccount.Interval) + selectedAccount.GetUserID());
				System.Diagnostics.Process.Start(selectedAccount.LoginUrl);
			}
			catch (Exception ex)
			{
				logger.Fatal("startBrowser_Click() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void button_otp_Click(object sender, EventArgs e)
		{
			try
			{
				DisplayOtpForm.ShowChildForm(selectedAccount);
			}
			catch (Exception ex)
			{
				logger.Fatal("displayOTP_Click() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void button_setting_Click(object sender, EventArgs e)
		{
			try
			{
				var changed = SettingForm.ShowChildForm();
				if (changed)
				{
					this.RefreshList();
				}
			}
			catch (Exception ex)
			{
				logger.Fatal("startConf_Click() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void list_displayNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// A cleared selection (index -1) changes nothing here, because RefreshList
				// disables the buttons itself.
				if (list_displayNames.SelectedIndex != -1)
				{
					// Looks the account up by the text shown in the list, so the account name
					// serves as the key.
					this.selectedAccount = allAccounts.Get(list_displayNames.SelectedItem.ToString());
					button_otp.Enabled = true;
					if (!String.IsNullOrEmpty(selectedAccount.LoginUrl))
					{
						button_browser.Enabled = true;
					}
					else
					{
						button_browser.Enabled = false;
					}
				}
			}
			catch (Exception ex)
			{
				logger.Fatal("list_displayNames_SelectedIndexChanged() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void MenuForm_Load(object sender, EventArgs e)
		{
			try
			{
				// フォントをシステムのメッセージボックス用フォントへ置き換える
				foreach (Control c in this.Controls)
				{
					c.Font = SystemFonts.MessageBoxFont;
				}

				RefreshList();
				this.Text = conf.WindowMenuTitle;
				this.button_browser.Text = conf.WindowMenuBtnBrowser;
				this.button_otp.Text = conf.WindowMenuBtnOtp;
				this.button_setting.Text = conf.WindowMenuBtnSetting;
			}
			catch (Exception ex)
			{
				logger.Fatal("MenuForm_Load() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}
		/// <summary>
		/// Clears the items and selection and disables both action buttons before refilling, so no
		/// button acts on an account from the old list. This ListBox is Sorted, so it reorders the
		/// names itself whatever order GetSortedList returns.
		/// </summary>
		private void RefreshList()
		{
			this.list_displayNames.Items.Clear();
			this.list_displayNames.ClearSelected();
			this.button_browser.Enabled = false;
			this.button_otp.Enabled = false;
			foreach (Account item in allAccounts.GetSortedList(Const.SORT_NAME))
			{
				this.list_displayNames.Items.Add(item.AccountName);
			}
		}
	}
}
