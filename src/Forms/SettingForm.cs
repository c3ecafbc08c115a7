/*
 * Account management dialog that lists account names, adds or edits an account through
 * AccountForm, and deletes the selected one through AppStorage after a Yes/No confirmation. Any
 * add or edit that AccountForm reports as a change sets returnResult and reloads the list, and so
 * does every confirmed delete. ShowChildForm shows the dialog modally and hands returnResult back,
 * so the caller knows whether to reload its own list. Exceptions in handlers are logged as fatal,
 * reported in a generic dialog and end the process with exit code 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SmartOtp.Accounts;

namespace SmartOtp.Forms
{
	public class SettingForm : Form
	{
		private System.ComponentModel.IContainer components;
		private Button button_add;
		private Button button_edit;
		private Button button_delete;
		private ListBox list_displayNames;
		private Label lab_account;
		private Label lab_version;

		private AccountList allAccounts = new AccountList();
		private Account selectedAccount = new Account();
		private CustomizeConfig conf = new CustomizeConfig();
		/// <summary>
		/// Becomes true after the first change and is never reset while the dialog is open, so one
		/// change anywhere is enough for ShowChildForm to return true.
		/// </summary>
		private bool returnResult;
		private static readonly Logger logger = Logger.GetLogger(typeof(SettingForm));

		public SettingForm()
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
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingForm));
			this.button_add = new Button();
			this.button_edit = new Button();
			this.button_delete = new Button();
			this.list_displayNames = new ListBox();
			this.lab_account = new Label();
			this.lab_version = new Label();
			this.SuspendLayout();
			//
			// button_add
			//
			this.button_add.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_add.Location = new Point(337, 33);
			this.button_add.Name = "button_add";
			this.button_add.Size = new Size(119, 34);
			this.button_add.TabIndex = 1;
			this.button_add.Text = "アカウントの追加";
			this.button_add.UseVisualStyleBackColor = true;
			this.button_add.Click += new EventHandler(this.button_add_Click);
			//
			// button_edit
			//
			this.button_edit.Enabled = false;
			this.button_edit.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_edit.Location = new Point(337, 73);
			this.button_edit.Name = "button_edit";
			this.button_edit.Size = new Size(119, 34);
			this.button_edit.TabIndex = 2;
			this.button_edit.Text = "アカウントの編集";
			this.button_edit.UseVisualStyleBackColor = true;
			this.button_edit.Click += new EventHandler(this.button_edit_Click);
			//
			// button_delete
			//
			this.button_delete.Enabled = false;
			this.button_delete.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.button_delete.Location = new Point(337, 113);
			this.button_delete.Name = "button_delete";
			this.button_delete.Size = new Size(119, 34);
			this.button_delete.TabIndex = 3;
			this.button_delete.Text = "アカウントの削除";
			this.button_delete.UseVisualStyleBackColor = true;
			this.button_delete.Click += new EventHandler(this.button_delete_Click);
			//
			// list_displayNames
			//
			this.list_displayNames.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.list_displayNames.FormattingEnabled = true;
			this.list_displayNames.HorizontalScrollbar = true;
			this.list_displayNames.ItemHeight = 18;
			this.list_displayNames.Location = new Point(20, 33);
			this.list_displayNames.Name = "list_displayNames";
			this.list_displayNames.ScrollAlwaysVisible = true;
			this.list_displayNames.Size = new Size(299, 130);
			this.list_displayNames.TabIndex = 0;
			this.list_displayNames.SelectedIndexChanged += new EventHandler(this.list_displayNames_SelectedIndexChanged);
			//
			// lab_account
			//
			this.lab_account.AutoSize = true;
			this.lab_account.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.lab_account.Location = new Point(20, 9);
			this.lab_account.Name = "lab_account";
			this.lab_account.Size = new Size(128, 18);
			this.lab_account.TabIndex = 5;
			this.lab_account.Text = "登録済みアカウント：";
			//
			// lab_version
			//
			this.lab_version.AutoSize = true;
			this.lab_version.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.lab_version.Location = new Point(324, 171);
			this.lab_version.Name = "lab_version";
			this.lab_version.Size = new Size(146, 18);
			this.lab_version.TabIndex = 6;
			this.lab_version.Text = "Version : 1.1.0.170901A";
			//
			// SettingForm
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(476, 196);
			this.Controls.Add(this.lab_version);
			this.Controls.Add(this.lab_account);
			this.Controls.Add(this.list_displayNames);
			this.Controls.Add(this.button_delete);
			this.Controls.Add(this.button_edit);
			this.Controls.Add(this.button_add);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SettingForm";
			this.Text = "設定";
			this.Load += new EventHandler(this.SettingForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void button_add_Click(object sender, EventArgs e)
		{
			try
			{
				// A new Account instance is passed for adding, whereas edit passes the currently
				// selected account object.
				var changed = AccountForm.ShowChildForm(new Account());
				if (changed)
				{
					this.returnResult = true;
					this.RefreshList();
				}
			}
			catch (Exception ex)
			{
				logger.Fatal("addAccount_Click() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void button_edit_Click(object sender, EventArgs e)
		{
			try
			{
				var changed = AccountForm.ShowChildForm(selectedAccount);
				if (changed)
				{
					this.returnResult = true;
					this.RefreshList();
				}
			}
			catch (Exception ex)
			{
				logger.Fatal("editAccount_Click() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void button_delete_Click(object sender, EventArgs e)
		{
			try
			{
				// 削除確認ダイアログ表示
				if (MessageBox.Show(conf.DlgSettingMsgReconfirmDel,
					conf.DlgCommonMsgTitle, MessageBoxButtons.YesNo) == DialogResult.No)
				{
					// Answering No leaves storage, the list and returnResult untouched.
					return;
				}

				this.DeleteAccount();
				this.returnResult = true;
				this.RefreshList();
			}
			catch (Exception ex)
			{
				logger.Fatal("deleteAccount_Click() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void list_displayNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (list_displayNames.SelectedIndex != -1)
				{
					this.button_edit.Enabled = true;
					this.button_delete.Enabled = true;
					// Edit and delete both act on this account, which is found by the selected
					// name.
					this.selectedAccount = allAccounts.Get(list_displayNames.SelectedItem.ToString());
				}
			}
			catch (Exception ex)
			{
				logger.Fatal("list_displayNames_SelectedIndexChanged() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void SettingForm_Load(object sender, EventArgs e)
		{
			try
			{
				// フォントをシステムのメッセージボックス用フォントへ置き換える
				foreach (Control c in this.Controls)
				{
					c.Font = SystemFonts.MessageBoxFont;
				}

				this.Text = conf.WindowSettingTitle;
				this.lab_account.Text = conf.WindowSettingLabAccountList;
				this.button_add.Text = conf.WindowSettingBtnAddAccount;
				this.button_edit.Text = conf.WindowSettingBtnEditAccount;
				this.button_delete.Text = conf.WindowSettingBtnDelAccount;

				this.RefreshList();
			}
			catch (Exception ex)
			{
				logger.Fatal("SettingForm_Load() failed.", ex);
				MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
				Environment.Exit(1);
			}
		}

		private void RefreshList()
		{
			// Clearing the selection and disabling edit and delete forces a new selection before
			// either button acts again.
			this.list_displayNames.Items.Clear();
			this.list_displayNames.ClearSelected();
			this.button_edit.Enabled = false;
			this.button_delete.Enabled = false;
			// This ListBox is not Sorted, so the order shown is exactly what
			// GetSortedList(Const.SORT_NAME) returns.
			foreach (Account item in allAccounts.GetSortedList(Const.SORT_NAME))
			{
				this.list_displayNames.Items.Add(item.AccountName);
			}
		}

		private void DeleteAccount()
		{
			var appStorage = new AppStorage();
			// Deletes by AccountName, so the name is what identifies the stored account.
			appStorage.DeleteAccount(selectedAccount.AccountName);
		}

		public static bool ShowChildForm()
		{
			var settingForm = new SettingForm();
			settingForm.ShowDialog();
			// Read before Dispose; ShowDialog returns only after the dialog has closed.
			bool returnResult = settingForm.returnResult;
			settingForm.Dispose();
			return returnResult;
		}
	}
}
