/*
 * Edits one account in a modal dialog, either registering a new one or updating an existing one,
 * depending on whether the passed account has an empty name. ShowChildForm creates the form, runs
 * ShowDialog and reads returnResult once the form has closed. The Load handler sets the mode,
 * fills the inputs and sets every caption from CustomizeConfig. The update button collects the
 * trimmed input into AccountInputData, validates it, saves it through AccountSave and closes the
 * form. Any exception in loading or saving is logged and shown as a system error, and then the
 * process ends with exit code 1.
 */
using System;
using System.Windows.Forms;
using SmartOtp.Accounts;
using System.Drawing;
namespace SmartOtp.Forms
{
    /// <summary>
    /// 認証アカウントの編集画面を提供します。
    /// </summary>
    public class AccountForm : Form
    {
        /// <summary>
        /// In update mode the seed box shows this mask instead of the stored seed. If the box still
        /// holds exactly this text when the user saves, the stored seed is used.
        /// </summary>
        private const string INIT_SEED_VALUE = "****";
        private static readonly Logger logger = Logger.GetLogger(typeof(AccountForm));
        /// <summary>
        /// Its AccountName decides the mode. In update mode it also supplies the stored seed and is
        /// passed to UpdateAccount.
        /// </summary>
        private Account argumentValues;
        /// <summary>
        /// Stays false unless a save completes, so closing the window any other way makes
        /// ShowChildForm return false.
        /// </summary>
        private bool returnResult;
        /// <summary>
        /// Set once in AccountForm_Load. button_update_Click reads it to choose how the seed is
        /// handled and whether to call AddAccount or UpdateAccount.
        /// </summary>
        private int mode;//新規:0 既存:1
        /// <summary>
        /// Supplies every caption, dialog message, initial value and edit permission used by this
        /// form.
        /// </summary>
        private CustomizeConfig conf = new CustomizeConfig();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txt_displayName;
        private System.Windows.Forms.Label lab_displayName;
        private System.Windows.Forms.Label lab_uid;
        private System.Windows.Forms.TextBox txt_uid;
        private System.Windows.Forms.TextBox txt_url;
        private System.Windows.Forms.Label lab_url;
        private System.Windows.Forms.TextBox txt_seed;
        private System.Windows.Forms.Label lab_seed;
        private System.Windows.Forms.Label lab_interval;
        private System.Windows.Forms.RadioButton radio_interval_30;
        private System.Windows.Forms.RadioButton radio_interval_60;
        private System.Windows.Forms.Button button_update;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Panel panel_interval;

        /// <summary>
        /// アカウントの編集画面の表示します。
        /// </summary>
        /// <param name="accouont">
        /// 編集するアカウンのデータ。
        /// 新規登録の場合はアカウント名が空のデータ
        /// </param>
        /// <returns>
        /// true:機能実行後フォームを閉じる
        /// false:キャンセル実行後フォームを閉じる
        /// </returns>
        public static bool ShowChildForm(Account accouont)
        {
            AccountForm form = new AccountForm(accouont);
            form.ShowDialog();
            // The result is read after ShowDialog returns. The event handlers have closed the
            // form by then, and it is disposed here.
            bool result = form.returnResult;
            form.Dispose();
            return result;
        }

        /// <summary>
        /// ウィンドウの起動を行います。
        /// アカウント名が設定されていない場合、新規アカウント登録画面を表示します。
        /// アカウント名が設定されている場合、アカウント更新画面を表示します。
        /// </summary>
        /// <param name="receiveValues">編集するアカウントのデータ</param>
        public AccountForm(Account receiveValues)
        {
            // Only stores the account here; the inputs are filled later, in AccountForm_Load.
            this.argumentValues = receiveValues;
            InitializeComponent();
        }

        private void AccountForm_Shown(object sender, EventArgs e)
        {
            //フォーカスを表示名の入力にセット
            this.ActiveControl = this.txt_displayName;
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Closing the form ends the modal dialog, and ShowChildForm then returns false.
            this.returnResult = false;
            this.Close();
        }
        private void AccountForm_Load(object sender, EventArgs e)
        {
            try
            {
                //画面部品のフォントを指定に合わせる
                foreach (Control t in Controls)
                {
                    // Controls holds only direct children. The radio buttons inside panel_interval
                    // keep the fonts set for them in InitializeComponent.
                    t.Font = SystemFonts.MessageBoxFont;
                }

                // A null or empty account name selects insert mode; any other name selects update
                // mode.
                if (String.IsNullOrEmpty(argumentValues.AccountName))
                {
                    //引数が空の場合は登録
                    mode = Const.ACCOUT_MODE_INSERT;
                    this.txt_displayName.Text = "";
                    this.txt_uid.Text = "";
                    this.txt_url.Text = conf.EnvCustomUrlInit;
                    this.txt_seed.Text = "";
                    button_update.Text = conf.WindowAccountBtnRegister;
                    // Any configured value other than INTERVAL_30 selects the 60-second option.
                    if (conf.EnvCustomIntervalInit == Const.INTERVAL_30)
                    {
                        this.radio_interval_30.Checked = true;
                    }
                    else
                    {
                        this.radio_interval_60.Checked = true;
                    }
                }
                else
                {
                    //引数が空でない場合は更新
                    mode = Const.ACCOUT_MODE_UPDATE;
                    this.txt_displayName.Text = argumentValues.AccountName;
                    this.txt_uid.Text = argumentValues.GetUserID();
                    this.txt_url.Text = argumentValues.LoginUrl;
                    // The real seed is never put into the text box; the mask stands in for it.
                    this.txt_seed.Text = INIT_SEED_VALUE;
                    button_update.Text = conf.WindowAccountBtnUpdate;
                    if (argumentValues.Interval == Const.INTERVAL_30)
                    {
                        this.radio_interval_30.Checked = true;
                    }
                    else
                    {
                        this.radio_interval_60.Checked = true;
                    }
                }

                this.Text = conf.WindowAccountTitle;
                this.radio_interval_30.Text = conf.WindowAccountLabInterval30s;
                this.radio_interval_60.Text = conf.WindowAccountLabInterval60s;
                this.button_cancel.Text = conf.WindowAccountBtnCancel;
                this.lab_displayName.Text = conf.WindowAccountLabDisplayName;
                this.lab_interval.Text = conf.WindowAccountLabInterval;
                this.lab_uid.Text = conf.WindowAccountLabUid;
                this.lab_seed.Text = conf.WindowAccountLabSeed;
                this.lab_url.Text = conf.WindowAccountLabUrl;
                // These config flags replace the designer's Enabled values, which leave the URL
                // box and both interval radios disabled.
                this.txt_uid.Enabled = conf.EnvCustomUidEdit;
                this.radio_interval_30.Enabled = conf.EnvCustomIntervalEdit;
                this.radio_interval_60.Enabled = conf.EnvCustomIntervalEdit;
                this.txt_url.Enabled = conf.EnvCustomUrlEdit;
            }
            catch (Exception ex)
            {
                logger.Fatal("AccountForm_Load() failed."
                , ex);
                MessageBox.Show(
                    conf.DlgCommonMsgSyserr
                    , conf.DlgCommonMsgTitle
                    , MessageBoxButtons.OK);
                // Environment.Exit ends the process at once, so ShowDialog never returns to
                // ShowChildForm.
                System.Environment.Exit(1);
            }
        }

        private void button_update_Click(object sender, EventArgs e)
        {
            try
            {
                // Trimming turns a name made only of whitespace into an empty string before
                // validation.
                String name = this.txt_displayName.Text.Trim();
                String uid = this.txt_uid.Text.Trim();
                String url = this.txt_url.Text.Trim();
                String seed = this.txt_seed.Text.Trim();
                int interval = 0;
                // Load always checks one of the two radios, so an unchecked 30-second option means
                // the 60-second option is selected.
                if (this.radio_interval_30.Checked)
                {
                    interval = Const.INTERVAL_30;
                }
                else
                {
                    interval = Const.INTERVAL_60;
                }
                //入力データ整形
                AccountInputData accountInput = new AccountInputData();
                accountInput.Name = name;
                accountInput.Uid = uid;
                accountInput.Url = url;
                if (mode == Const.ACCOUT_MODE_INSERT)
                {
                    // A new account has no stored seed, so the typed value is used as it is.
                    accountInput.Seed = seed;
                }
                else
                {
                    if (seed == null || seed.Length == 0)
                    {
                        // An empty seed is passed through unchanged, so the old seed is not kept
                        // and the validator sees the seed as empty.
                        accountInput.Seed = seed;
                    }
                    else
                    {
                        // For example, if the box still shows "****", the stored seed's Base32
                        // text is validated and saved. If it shows "ABCD", that text replaces the
                        // stored seed.
                        if (seed.Equals(INIT_SEED_VALUE))
                        {
                            accountInput.Seed = argumentValues.GetSeed().GetBase32Seed();
                        }
                        else
                        {
                            accountInput.Seed = seed;
                        }
                    }
                }
                accountInput.Interval = interval;

                //入力チェック
                int errCode = AccountInputDataValidator.InputDataCheck(accountInput);
                // On a validation error the message is shown and the method returns. The form
                // stays open with the user's input kept.
                if (errCode != Const.ACCOUNT_OK)
                {
                    showErrDialog(errCode);
                    return;
                }
                // The save object is created only after validation has passed.
                AccountSave accountSave = new AccountSave(accountInput);

                //保存
                if (mode == Const.ACCOUT_MODE_INSERT)
                {
                    accountSave.AddAccount();
                }
                else
                {
                    // The original account is passed together with the new input.
                    accountSave.UpdateAccount(argumentValues);
                }
                // Set before closing so that ShowChildForm, which reads the field after
                // ShowDialog returns, reports true only after a successful save.
                returnResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                logger.Fatal("button_update_Click() failed.", ex);
                MessageBox.Show(
                    conf.DlgCommonMsgSyserr
                    , conf.DlgCommonMsgTitle
                    , MessageBoxButtons.OK);
                // As in the Load handler, a failed save ends the process with exit code 1.
                System.Environment.Exit(1);
            }
        }

        /// <summary>
        /// Maps validator error codes to configured messages. An unknown code throws an
        /// ArgumentException. Because the call comes from inside button_update_Click's try block,
        /// that exception is logged there and the process ends.
        /// </summary>
        private void showErrDialog(int errCode)
        {
            string errMessage;
            switch (errCode)
            {
                case Const.ACCOUNT_NAME_EMPTY:
                    {
                        errMessage = conf.DlgAccountMsgNoDisplayName;
                        break;
                    }
                case Const.UID_VALUE_INCORRECT:
                    {
                        errMessage = conf.DlgAccountMsgInvaildUid;
                        break;
                    }
                case Const.URL_VALUE_INCORRECT:
                    {
                        errMessage = conf.DlgAccountMsgInvalidUrl;
                        break;
                    }
                case Const.SEED_VALUE_EMPTY:
                    {
                        errMessage = conf.DlgAccountMsgNoSeed;
                        break;
                    }
                case Const.SEED_VALUE_INCORRECT:
                    {
                        errMessage = conf.DlgAccountMsgInvalidSeed;
                        break;
                    }
                default:
                    {
                        throw new ArgumentException("invalid parameters. errCode=" + errCode);
                    }
            }

            MessageBox.Show(
                errMessage
                , conf.DlgCommonMsgTitle
                , MessageBoxButtons.OK);
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only when disposing is true, that is, when
            // Dispose is called explicitly and not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The captions and Enabled states set here are replaced in
        /// AccountForm_Load, and Load and Shown are wired to their handlers at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountForm));
            this.txt_displayName = new System.Windows.Forms.TextBox();
            this.lab_displayName = new System.Windows.Forms.Label();
            this.lab_uid = new System.Windows.Forms.Label();
            this.txt_uid = new System.Windows.Forms.TextBox();
            this.txt_url = new System.Windows.Forms.TextBox();
            this.lab_url = new System.Windows.Forms.Label();
            this.txt_seed = new System.Windows.Forms.TextBox();
            this.lab_seed = new System.Windows.Forms.Label();
            this.lab_interval = new System.Windows.Forms.Label();
            this.radio_interval_30 = new System.Windows.Forms.RadioButton();
            this.radio_interval_60 = new System.Windows.Forms.RadioButton();
            this.button_update = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.panel_interval = new System.Windows.Forms.Panel();
            this.panel_interval.SuspendLayout();
            this.SuspendLayout();
            // 
            // txt_displayName
            // 
            this.txt_displayName.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.txt_displayName.Location = new System.Drawing.Point(104, 21);
            this.txt_displayName.MaxLength = 32;
            this.txt_displayName.Name = "txt_displayName";
            this.txt_displayName.Size = new System.Drawing.Size(181, 18);
            this.txt_displayName.TabIndex = 0;
            // 
            // lab_displayName
            // 
            this.lab_displayName.AutoSize = true;
            this.lab_displayName.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.lab_displayName.Location = new System.Drawing.Point(12, 21);
            this.lab_displayName.Name = "lab_displayName";
            this.lab_displayName.Size = new System.Drawing.Size(47, 12);
            this.lab_displayName.TabIndex = 9;
            this.lab_displayName.Text = "表示名：";
            // 
            // lab_uid
            // 
            this.lab_uid.AutoSize = true;
            this.lab_uid.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.lab_uid.Location = new System.Drawing.Point(12, 55);
            this.lab_uid.Name = "lab_uid";
            this.lab_uid.Size = new System.Drawing.Size(62, 12);
            this.lab_uid.TabIndex = 12;
            this.lab_uid.Text = "ユーザーID：";
            // 
            // txt_uid
            // 
            this.txt_uid.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.txt_uid.Location = new System.Drawing.Point(104, 55);
            this.txt_uid.MaxLength = 64;
            this.txt_uid.Name = "txt_uid";
            this.txt_uid.Size = new System.Drawing.Size(181, 18);
            this.txt_uid.TabIndex = 1;
            // 
            // txt_url
            // 
            this.txt_url.Enabled = false;
            this.txt_url.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.txt_url.Location = new System.Drawing.Point(104, 91);
            this.txt_url.MaxLength = 512;
            this.txt_url.Name = "txt_url";
            this.txt_url.Size = new System.Drawing.Size(181, 18);
            this.txt_url.TabIndex = 2;
            // 
            // lab_url
            // 
            this.lab_url.AutoSize = true;
            this.lab_url.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.lab_url.Location = new System.Drawing.Point(12, 91);
            this.lab_url.Name = "lab_url";
            this.lab_url.Size = new System.Drawing.Size(69, 12);
            this.lab_url.TabIndex = 13;
            this.lab_url.Text = "ログインURL：";
            // 
            // txt_seed
            // 
            this.txt_seed.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.txt_seed.Location = new System.Drawing.Point(104, 122);
            this.txt_seed.Name = "txt_seed";
            this.txt_seed.Size = new System.Drawing.Size(181, 18);
            this.txt_seed.TabIndex = 3;
            // 
            // lab_seed
            // 
            this.lab_seed.AutoSize = true;
            this.lab_seed.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.lab_seed.Location = new System.Drawing.Point(12, 122);
            this.lab_seed.Name = "lab_seed";
            this.lab_seed.Size = new System.Drawing.Size(67, 12);
            this.lab_seed.TabIndex = 14;
            this.lab_seed.Text = "OTPの鍵値：";
            // 
            // lab_interval
            // 
            this.lab_interval.AutoSize = true;
            this.lab_interval.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.lab_interval.Location = new System.Drawing.Point(10, 155);
            this.lab_interval.Name = "lab_interval";
            this.lab_interval.Size = new System.Drawing.Size(91, 12);
            this.lab_interval.TabIndex = 15;
            this.lab_interval.Text = "OTPの更新間隔：";
            // 
            // radio_interval_30
            // 
            this.radio_interval_30.AutoSize = true;
            this.radio_interval_30.Enabled = false;
            this.radio_interval_30.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.radio_interval_30.Location = new System.Drawing.Point(7, 3);
            this.radio_interval_30.Name = "radio_interval_30";
            this.radio_interval_30.Size = new System.Drawing.Size(47, 16);
            this.radio_interval_30.TabIndex = 4;
            this.radio_interval_30.TabStop = true;
            this.radio_interval_30.Text = "30秒";
            this.radio_interval_30.UseVisualStyleBackColor = true;
            // 
            // radio_interval_60
            // 
            this.radio_interval_60.AutoSize = true;
            this.radio_interval_60.Enabled = false;
            this.radio_interval_60.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.radio_interval_60.Location = new System.Drawing.Point(7, 23);
            this.radio_interval_60.Name = "radio_interval_60";
            this.radio_interval_60.Size = new System.Drawing.Size(47, 16);
            this.radio_interval_60.TabIndex = 4;
            this.radio_interval_60.TabStop = true;
            this.radio_interval_60.Text = "60秒";
            this.radio_interval_60.UseVisualStyleBackColor = true;
            // 
            // button_update
            // 
            this.button_update.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.button_update.Location = new System.Drawing.Point(35, 208);
            this.button_update.Name = "button_update";
            this.button_update.Size = new System.Drawing.Size(90, 29);
            this.button_update.TabIndex = 7;
            this.button_update.Text = "登録";
            this.button_update.UseVisualStyleBackColor = true;
            this.button_update.Click += new System.EventHandler(this.button_update_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.button_cancel.Location = new System.Drawing.Point(196, 208);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(90, 29);
            this.button_cancel.TabIndex = 8;
            this.button_cancel.Text = "キャンセル";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // panel_interval
            // 
            this.panel_interval.Controls.Add(this.radio_interval_30);
            this.panel_interval.Controls.Add(this.radio_interval_60);
            this.panel_interval.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.panel_interval.Location = new System.Drawing.Point(107, 153);
            this.panel_interval.Name = "panel_interval";
            this.panel_interval.Size = new System.Drawing.Size(178, 45);
            this.panel_interval.TabIndex = 4;
            // 
            // AccountForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 256);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_update);
            this.Controls.Add(this.lab_interval);
            this.Controls.Add(this.lab_seed);
            this.Controls.Add(this.txt_seed);
            this.Controls.Add(this.lab_url);
            this.Controls.Add(this.txt_url);
            this.Controls.Add(this.lab_uid);
            this.Controls.Add(this.txt_uid);
            this.Controls.Add(this.lab_displayName);
            this.Controls.Add(this.txt_displayName);
            this.Controls.Add(this.panel_interval);
            this.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AccountForm";
            this.Text = "アカウント管理";
            this.Load += new System.EventHandler(this.AccountForm_Load);
            this.Shown += new System.EventHandler(this.AccountForm_Shown);
            this.panel_interval.ResumeLayout(false);
            this.panel_interval.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
