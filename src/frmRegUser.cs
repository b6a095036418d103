/*
 * Lets an administrator create or edit one user account. The constructor picks insert or update
 * mode from whether a user code was given. On load, the form resets its controls, then uses one
 * database connection to fill them with the stored user and that user's checked loggers and phone
 * groups. On OK, the user code is trimmed and CheckRegistration validates the input;
 * ExecuteRegistration then writes the user row, logger links and group links in one transaction.
 * The fields _Password, _PasswordAge and _PasswordAgeDays hold the loaded values so the save path
 * can tell whether the password or its expiry changed.
 */
using System;
using System.Windows.Forms;
using VR_Cryptography;

namespace VR_SecurityUser
{
	public class frmRegUser : CDialogForm
	{
		private RowEditMode _Mode;

		private string _UserCode;

		/// <summary>
		/// Password as loaded in update mode. It stays null on insert, or when GetUserInfo sends
		/// the stored value to the message path, so CheckRegistration then treats any entry as a
		/// changed password.
		/// </summary>
		private string _Password;

		private short _PasswordAgeDays;

		/// <summary>
		/// Starts at the minimum sentinel, so on insert any nonzero age in SetRegistValue produces
		/// a fresh expiry of now plus that many days.
		/// </summary>
		private DateTime _PasswordAge = Program.DATETIME_MINVALUE;

		private System.ComponentModel.IContainer components;

		private Label lblUserCode;

		private Label lblPassword;

		private CheckBox chkChangeAtNext;

		private CheckBox chkAuthority01;

		private CheckBox chkAuthority02;

		private CheckBox chkAuthority03;

		private CheckBox chkAuthority05;

		private CheckBox chkAuthority04;

		private Label lblPasswordAgeDays;

		private TextBox txtUserCode;

		private TextBox txtPassword1;

		private GroupBox gbAuthority;

		private NumericUpDown nudPasswordAgeDays;

		private Button btnCancel;

		private GroupBox gbBasic;

		private GroupBox gbOther;

		private Button btnOk;

		private TextBox txtPassword2;

		private Label lblPassword2;

		private Label lblDays;

		private Label lblStartDate;

		private DateTimePicker dtStartDate;

		private Label lblEndDate;

		private DateTimePicker dtEndDate;

		private CPasswordViewLabel lblPasswordView;

		private UCSelectList ucLoggerList;

		private UCSelectList ucGroupList;

		private CheckBox chkAuthority06;
		private CheckBox chkAuthority07;
		private CheckBox chkAuthority08;
		private CheckBox chkAuthority09;
		private CheckBox chkAuthority10;

		public frmRegUser(string userCode)
		{
			InitializeComponent();
			_UserCode = userCode;
			// An empty code means a new user; a null code would throw on Length.
			if (_UserCode.Length > 0)
			{
				_Mode = RowEditMode.Update;
			}
			else
			{
				_Mode = RowEditMode.Insert;
			}
			// Setting a DateTimePicker Value outside MinDate..MaxDate throws, so the pickers are
			// widened to the sentinel range that InitControls and GetUserInfo assign.
			dtStartDate.MinDate = Program.DATETIME_MINVALUE;
			dtStartDate.MaxDate = Program.DATETIME_MAXVALUE;
			dtEndDate.MinDate = Program.DATETIME_MINVALUE;
			dtEndDate.MaxDate = Program.DATETIME_MAXVALUE;
			// Zero is allowed and is saved by SetRegistValue as a never-expiring password age (the
			// maximum sentinel).
			nudPasswordAgeDays.Minimum = 0m;
			nudPasswordAgeDays.Maximum = 180m;
		}

		public string UserCode
		{
			get
			{
				return _UserCode;
			}
		}

		private void InitControls()
		{
			// In update mode the code identifies the row, so it can't be edited or tabbed into.
			txtUserCode.ReadOnly = _Mode == RowEditMode.Update;
			txtUserCode.TabStop = !txtUserCode.ReadOnly;
			txtUserCode.Text = string.Empty;
			dtStartDate.Value = DateTime.Now.Date;
			dtEndDate.Value = Program.DATETIME_MAXVALUE;
			txtPassword1.Text = string.Empty;
			txtPassword2.Text = string.Empty;
			chkChangeAtNext.Checked = false;
			nudPasswordAgeDays.Value = 0m;
			chkAuthority01.Checked = false;
			chkAuthority02.Checked = false;
			chkAuthority03.Checked = false;
			chkAuthority04.Checked = false;
			chkAuthority05.Checked = false;
			chkAuthority06.Checked = false;
			chkAuthority07.Checked = false;
			chkAuthority08.Checked = false;
			chkAuthority09.Checked = false;
			chkAuthority10.Checked = false;
		}

		/// <summary>
		/// Returns true at once on insert, leaving the reset values from InitControls. On update it
		/// fills every control from the stored row and records the loaded values in fields. When
		/// Program.LenB of the stored password differs from its length, the text goes back through
		/// password instead, and the Load handler shows it in a message box.
		/// </summary>
		private bool GetUserInfo(ref CSqlServer db, ref string password)
		{
			if (_Mode == RowEditMode.Insert)
			{
				return true;
			}
			CSqlTable_User sqlUser = new CSqlTable_User(db);
			CSqlTable_User.st_User userInfo = default(CSqlTable_User.st_User);
			if (!sqlUser.ReadUser(_UserCode, ref userInfo))
			{
				MessageBox.Show(string.Format("ユーザー情報の検索に失敗しました。\n{0}", db.ErrorMessage), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			txtUserCode.Text = userInfo.UserCode;
			dtStartDate.Value = userInfo.StartDate;
			dtEndDate.Value = userInfo.EndDate;
			if (Program.LenB(userInfo.Password) == userInfo.Password.Length)
			{
				txtPassword1.Text = userInfo.Password;
				txtPassword2.Text = userInfo.Password;
				_Password = userInfo.Password;
			}
			else
			{
				password = userInfo.Password;
			}
			// The minimum sentinel in PasswordAge is what marks "change at next login";
			// SetRegistValue writes it back the same way.
			chkChangeAtNext.Checked = (userInfo.PasswordAge == Program.DATETIME_MINVALUE);
			nudPasswordAgeDays.Value = userInfo.PasswordAgeDays;
			_PasswordAgeDays = userInfo.PasswordAgeDays;
			_PasswordAge = userInfo.PasswordAge;
			chkAuthority01.Checked = (userInfo.Authority01 == "1");
			chkAuthority02.Checked = (userInfo.Authority02 == "1");
			chkAuthority03.Checked = (userInfo.Authority03 == "1");
			chkAuthority04.Checked = (userInfo.Authority04 == "1");
			chkAuthority05.Checked = (userInfo.Authority05 == "1");
			chkAuthority06.Checked = (userInfo.Authority06 == "1");
			chkAuthority07.Checked = (userInfo.Authority07 == "1");
			chkAuthority08.Checked = (userInfo.Authority08 == "1");
			chkAuthority09.Checked = (userInfo.Authority09 == "1");
			chkAuthority10.Checked = (userInfo.Authority10 == "1");
			return true;
		}

		/// <summary>
		/// Checks run in the order shown; each failure shows its message, focuses the offending
		/// control and stops further checks. Yes/No questions default to No.
		/// </summary>
		private bool CheckRegistration(ref CSqlServer db)
		{
			CDataCheck dataCheck = new CDataCheck(db, _Mode, "t_User");
			// _Mode is passed by ref, so this check can change the mode that the later steps use.
			if (!dataCheck.DuplicationCode(txtUserCode, "UserCode", ref _Mode))
			{
				return false;
			}
			if (!dataCheck.LengthCheck(txtUserCode, "UserCode", false))
			{
				return false;
			}
			// Only the date parts are compared, so a start equal to the end passes.
			if (dtStartDate.Value.Date > dtEndDate.Value.Date)
			{
				MessageBox.Show("日付範囲が不正です。", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				dtEndDate.Focus();
				return false;
			}
			if (dtEndDate.Value.Date < DateTime.Now.Date && MessageBox.Show("有効期限が過ぎています。\nこのまま登録してよろしいですか？", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				dtEndDate.Focus();
				return false;
			}
			if (txtPassword1.Text.Length == 0)
			{
				MessageBox.Show("パスワードが入力されていません。", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtPassword1.Focus();
				return false;
			}
			if (txtPassword2.Text.Length == 0)
			{
				MessageBox.Show("パスワードが入力されていません。", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtPassword2.Focus();
				return false;
			}
			if (txtPassword1.Text != txtPassword2.Text)
			{
				MessageBox.Show("新しいパスワードを確認できません。\nもう一度パスワードを入力してください。", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtPassword2.Focus();
				txtPassword2.SelectAll();
				return false;
			}
			CPasswordPolicy policy = new CPasswordPolicy();
			if (!policy.CheckComplexity(txtPassword1.Text))
			{
				System.Text.StringBuilder message = new System.Text.StringBuilder("パスワードポリシーを満たしていません。\n設定するパスワードは次の要件を満たす必要があります。");
				// The length line appears only when the minimum exceeds 1; the category lines
				// appear only when complexity is required.
				if (Program.PASSWORD_MIN_LENGTH > 1)
				{
					message.AppendFormat("\n・{0}文字以上であること", Program.PASSWORD_MIN_LENGTH);
				}
				if (Program.COMPLEXITY_REQUIRE)
				{
					message.Append("\n・次の4つのカテゴリのうち3つ以上のカテゴリの文字を含むこと");
					message.Append("\n　　大文字(A～Z)");
					message.Append("\n　　小文字(a～z)");
					message.Append("\n　　数字(0～9)");
					message.Append("\n　　感嘆符(!)、ドル記号($)などの英数字以外の文字");
				}
				MessageBox.Show(message.ToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtPassword1.Focus();
				txtPassword1.SelectAll();
				return false;
			}
			// Saving with no authority checked is allowed once the user answers Yes.
			if (!chkAuthority01.Checked && !chkAuthority02.Checked && !chkAuthority03.Checked && !chkAuthority04.Checked && !chkAuthority05.Checked && !chkAuthority06.Checked && !chkAuthority07.Checked && !chkAuthority08.Checked && !chkAuthority09.Checked && !chkAuthority10.Checked && MessageBox.Show("権限が設定されていません。\nこのまま登録してよろしいですか？", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				chkAuthority01.Focus();
				return false;
			}
			if (!CheckRegistrationSelectList(ucLoggerList))
			{
				return false;
			}
			if (!CheckRegistrationSelectList(ucGroupList))
			{
				return false;
			}
			if (_Mode == RowEditMode.Update)
			{
				// Runs during validation and outside the transaction in ExecuteRegistration. A
				// later failed save therefore does not undo this password-history call, and a
				// nonzero return blocks the save.
				if (!txtPassword1.Text.Equals(_Password) || !txtPassword2.Text.Equals(_Password))
				{
					if (policy.ResetPasswordHistory(_UserCode, CCryptography.EncryptString(txtPassword1.Text)) != 0)
					{
						MessageBox.Show("パスワードの変更に失敗しました。", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Asks only when the list has items but none are checked; an empty list passes.
		/// </summary>
		private bool CheckRegistrationSelectList(UCSelectList ucSelList)
		{
			if (ucSelList.lvSelect.Items.Count > 0 && ucSelList.lvSelect.CheckedItems.Count == 0 && MessageBox.Show(string.Format("{0}が設定されていません。\nこのまま登録してよろしいですか？", ucSelList.Title), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				ucSelList.lvSelect.Focus();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each step runs only if the previous one succeeded: begin the transaction, write the user
		/// row, then the logger links, then the group links. Everything commits together, or on any
		/// failure the error is shown and the transaction is rolled back.
		/// </summary>
		private bool ExecuteRegistration(ref CSqlServer db)
		{
			CSqlTable_User.st_User userInfo = default(CSqlTable_User.st_User);
			SetRegistValue(ref userInfo);
			CSqlTable_User sqlUser = new CSqlTable_User(db);
			bool result = db.StartTransaction();
			if (result)
			{
				result = sqlUser.RegistUser(_Mode, userInfo);
			}
			if (result)
			{
				int[] loggerCodes = new int[ucLoggerList.lvSelect.CheckedItems.Count];
				for (int i = 0; i < ucLoggerList.lvSelect.CheckedItems.Count; i++)
				{
					// The code is read from the second column of each checked row; int.Parse
					// throws if that text is not numeric.
					loggerCodes[i] = int.Parse(ucLoggerList.lvSelect.CheckedItems[i].SubItems[1].Text);
				}
				result = sqlUser.RegistUserLogger(loggerCodes, userInfo.UserCode);
			}
			if (result)
			{
				short[] groupCodes = new short[ucGroupList.lvSelect.CheckedItems.Count];
				for (int j = 0; j < ucGroupList.lvSelect.CheckedItems.Count; j++)
				{
					groupCodes[j] = short.Parse(ucGroupList.lvSelect.CheckedItems[j].SubItems[1].Text);
				}
				result = sqlUser.RegistUserGroup(groupCodes, userInfo.UserCode);
			}
			if (result)
			{
				db.Commit();
			}
			else
			{
				MessageBox.Show(string.Format("ユーザー情報の登録に失敗しました。\n{0}", db.ErrorMessage), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				db.Rollback();
			}
			return result;
		}

		/// <summary>
		/// Builds the row to save from the controls. Seq is always 0 and UserName is always empty.
		/// </summary>
		private void SetRegistValue(ref CSqlTable_User.st_User userInfo)
		{
			userInfo.UserCode = txtUserCode.Text;
			userInfo.Seq = 0;
			userInfo.UserName = string.Empty;
			userInfo.StartDate = dtStartDate.Value;
			userInfo.EndDate = dtEndDate.Value;
			userInfo.Password = txtPassword1.Text;
			userInfo.PasswordAgeDays = (short)nudPasswordAgeDays.Value;
			// Example: the stored age is 30 days with a real expiry and the user leaves 30. The
			// old expiry is kept. Changing to 60 gives now plus 60 days, and 0 gives the maximum
			// sentinel. Ticking the checkbox overrides all of these with the minimum sentinel.
			if (chkChangeAtNext.Checked)
			{
				userInfo.PasswordAge = Program.DATETIME_MINVALUE;
			}
			else if (userInfo.PasswordAgeDays == 0)
			{
				userInfo.PasswordAge = Program.DATETIME_MAXVALUE;
			}
			else if (userInfo.PasswordAgeDays != _PasswordAgeDays || _PasswordAge == Program.DATETIME_MINVALUE)
			{
				userInfo.PasswordAge = DateTime.Now.AddDays(userInfo.PasswordAgeDays);
			}
			else
			{
				userInfo.PasswordAge = _PasswordAge;
			}
			userInfo.Authority01 = ConvertAuthority(chkAuthority01);
			userInfo.Authority02 = ConvertAuthority(chkAuthority02);
			userInfo.Authority03 = ConvertAuthority(chkAuthority03);
			userInfo.Authority04 = ConvertAuthority(chkAuthority04);
			userInfo.Authority05 = ConvertAuthority(chkAuthority05);
			userInfo.Authority06 = ConvertAuthority(chkAuthority06);
			userInfo.Authority07 = ConvertAuthority(chkAuthority07);
			userInfo.Authority08 = ConvertAuthority(chkAuthority08);
			userInfo.Authority09 = ConvertAuthority(chkAuthority09);
			userInfo.Authority10 = ConvertAuthority(chkAuthority10);

			// Authorities 11 to 20 have no controls on this form and are always saved as "0".
			userInfo.Authority11 = "0";
			userInfo.Authority12 = "0";
			userInfo.Authority13 = "0";
			userInfo.Authority14 = "0";
			userInfo.Authority15 = "0";
			userInfo.Authority16 = "0";
			userInfo.Authority17 = "0";
			userInfo.Authority18 = "0";
			userInfo.Authority19 = "0";
			userInfo.Authority20 = "0";
		}

		private string ConvertAuthority(CheckBox chkWork)
		{
			if (chkWork.Checked)
			{
				return "1";
			}
			return "0";
		}

		/// <summary>
		/// InitControls must run before GetUserInfo so that insert mode starts from blank values.
		/// In insert mode the lists are read with an empty user code. The connection is closed
		/// before any failure closes the form.
		/// </summary>
		private void frmRegUser_Load(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			InitControls();
			CSqlServer db = new CSqlServer();
			if (!db.SqlOpen())
			{
				MessageBox.Show(db.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Close();
			}
			else
			{
				string password = string.Empty;
				bool result = GetUserInfo(ref db, ref password);
				if (result)
				{
					result = ucLoggerList.ReadUserLogger(ref db, _UserCode);
				}
				if (result)
				{
					result = ucGroupList.ReadUserPhoneGroup(ref db, _UserCode);
				}
				db.SqlClose(true);
				if (!result)
				{
					Close();
				}
				Cursor = Cursors.Default;
				// password is non-empty only when GetUserInfo took the message path. The form is
				// shown first so the message appears over it, and the focus then goes to the
				// password box for a new entry.
				if (Program.LenB(password) != password.Length)
				{
					Show();
					MessageBox.Show(password, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					txtPassword1.Focus();
				}
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Trimming first means both the duplicate and length checks and the saved row see the
			// trimmed code.
			txtUserCode.Text = txtUserCode.Text.Trim();
			btnOk.Focus();
			CSqlServer db = new CSqlServer();
			if (!db.SqlOpen())
			{
				MessageBox.Show(db.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else
			{
				if (!CheckRegistration(ref db))
				{
					db.SqlClose(true);
					return;
				}
				Cursor = Cursors.WaitCursor;
				bool result = ExecuteRegistration(ref db);
				db.SqlClose(true);
				if (result)
				{
					// Only after a successful save is the code published through UserCode and the
					// dialog closed with OK.
					_UserCode = txtUserCode.Text;
					base.DialogResult = DialogResult.OK;
				}
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Both lists raise this event, but it always collects the checked group codes from
		/// ucGroupList. The logger list hides its button.
		/// </summary>
		private void ucSelectList_ShowButtonClick(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			short[] groupCodes = new short[ucGroupList.lvSelect.CheckedItems.Count];
			for (int i = 0; i < ucGroupList.lvSelect.CheckedItems.Count; i++)
			{
				groupCodes[i] = short.Parse(ucGroupList.lvSelect.CheckedItems[i].SubItems[1].Text);
			}
			using (frmCheckPhoneNum frmCheck = new frmCheckPhoneNum(groupCodes))
			{
				frmCheck.ShowDialog();
			}
			Cursor = Cursors.Default;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			lblUserCode = new Label();
			lblPassword = new Label();
			chkChangeAtNext = new CheckBox();
			chkAuthority01 = new CheckBox();
			chkAuthority02 = new CheckBox();
			chkAuthority03 = new CheckBox();
			chkAuthority04 = new CheckBox();
			chkAuthority05 = new CheckBox();
			lblPasswordAgeDays = new Label();
			txtUserCode = new TextBox();
			txtPassword1 = new TextBox();
			gbAuthority = new GroupBox();
			chkAuthority06 = new CheckBox();
			chkAuthority07 = new CheckBox();
			chkAuthority08 = new CheckBox();
			chkAuthority10 = new CheckBox();
			chkAuthority09 = new CheckBox();
			nudPasswordAgeDays = new NumericUpDown();
			btnCancel = new Button();
			gbBasic = new GroupBox();
			lblDays = new Label();
			txtPassword2 = new TextBox();
			lblPassword2 = new Label();
			lblEndDate = new Label();
			lblStartDate = new Label();
			dtEndDate = new DateTimePicker();
			dtStartDate = new DateTimePicker();
			gbOther = new GroupBox();
			btnOk = new Button();
			lblPasswordView = new CPasswordViewLabel();
			ucLoggerList = new UCSelectList();
			ucGroupList = new UCSelectList();
			gbAuthority.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(nudPasswordAgeDays)).BeginInit();
			gbBasic.SuspendLayout();
			gbOther.SuspendLayout();
			SuspendLayout();
			lblUserCode.AutoSize = true;
			lblUserCode.Location = new System.Drawing.Point(16, 32);
			lblUserCode.Name = "lblUserCode";
			lblUserCode.Size = new System.Drawing.Size(56, 12);
			lblUserCode.TabIndex = 0;
			lblUserCode.Text = "ユーザーID";
			lblPassword.AutoSize = true;
			lblPassword.Location = new System.Drawing.Point(16, 60);
			lblPassword.Name = "lblPassword";
			lblPassword.Size = new System.Drawing.Size(52, 12);
			lblPassword.TabIndex = 2;
			lblPassword.Text = "パスワード";
			chkChangeAtNext.AutoSize = true;
			chkChangeAtNext.Location = new System.Drawing.Point(160, 112);
			chkChangeAtNext.Name = "chkChangeAtNext";
			chkChangeAtNext.Size = new System.Drawing.Size(220, 16);
			chkChangeAtNext.TabIndex = 6;
			chkChangeAtNext.Text = "次回ログイン時にパスワードの変更が必要";
			chkChangeAtNext.UseVisualStyleBackColor = true;
			chkAuthority01.AutoSize = true;
			chkAuthority01.Location = new System.Drawing.Point(16, 28);
			chkAuthority01.Name = "chkAuthority01";
			chkAuthority01.Size = new System.Drawing.Size(78, 16);
			chkAuthority01.TabIndex = 0;
			chkAuthority01.Text = "検索・再生";
			chkAuthority01.UseVisualStyleBackColor = true;
			chkAuthority02.AutoSize = true;
			chkAuthority02.Location = new System.Drawing.Point(144, 92);
			chkAuthority02.Name = "chkAuthority02";
			chkAuthority02.Size = new System.Drawing.Size(51, 16);
			chkAuthority02.TabIndex = 7;
			chkAuthority02.Text = "コピー";
			chkAuthority02.UseVisualStyleBackColor = true;
			chkAuthority03.AutoSize = true;
			chkAuthority03.Location = new System.Drawing.Point(16, 92);
			chkAuthority03.Name = "chkAuthority03";
			chkAuthority03.Size = new System.Drawing.Size(73, 16);
			chkAuthority03.TabIndex = 6;
			chkAuthority03.Text = "WAV変換";
			chkAuthority03.UseVisualStyleBackColor = true;
			chkAuthority04.AutoSize = true;
			chkAuthority04.Location = new System.Drawing.Point(272, 92);
			chkAuthority04.Name = "chkAuthority04";
			chkAuthority04.Size = new System.Drawing.Size(82, 16);
			chkAuthority04.TabIndex = 8;
			chkAuthority04.Text = "ファイル削除";
			chkAuthority04.UseVisualStyleBackColor = true;
			chkAuthority05.AutoSize = true;
			chkAuthority05.Location = new System.Drawing.Point(16, 28);
			chkAuthority05.Name = "chkAuthority05";
			chkAuthority05.Size = new System.Drawing.Size(98, 16);
			chkAuthority05.TabIndex = 0;
			chkAuthority05.Text = "システムログイン";
			chkAuthority05.UseVisualStyleBackColor = true;
			lblPasswordAgeDays.AutoSize = true;
			lblPasswordAgeDays.Location = new System.Drawing.Point(16, 140);
			lblPasswordAgeDays.Name = "lblPasswordAgeDays";
			lblPasswordAgeDays.Size = new System.Drawing.Size(100, 12);
			lblPasswordAgeDays.TabIndex = 7;
			lblPasswordAgeDays.Text = "パスワード有効期限";
			txtUserCode.Font = new System.Drawing.Font("ＭＳ ゴシック", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
			txtUserCode.ImeMode = ImeMode.Off;
			txtUserCode.Location = new System.Drawing.Point(88, 28);
			txtUserCode.MaxLength = 20;
			txtUserCode.Name = "txtUserCode";
			txtUserCode.Size = new System.Drawing.Size(126, 19);
			txtUserCode.TabIndex = 1;
			txtPassword1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
			txtPassword1.Location = new System.Drawing.Point(88, 56);
			txtPassword1.MaxLength = 20;
			txtPassword1.Name = "txtPassword1";
			txtPassword1.PasswordChar = '*';
			txtPassword1.ShortcutsEnabled = false;
			txtPassword1.Size = new System.Drawing.Size(126, 19);
			txtPassword1.TabIndex = 3;
			gbAuthority.Controls.Add(chkAuthority06);
			gbAuthority.Controls.Add(chkAuthority01);
			gbAuthority.Controls.Add(chkAuthority07);
			gbAuthority.Controls.Add(chkAuthority02);
			gbAuthority.Controls.Add(chkAuthority08);
			gbAuthority.Controls.Add(chkAuthority03);
			gbAuthority.Controls.Add(chkAuthority10);
			gbAuthority.Controls.Add(chkAuthority09);
			gbAuthority.Controls.Add(chkAuthority04);
			gbAuthority.Location = new System.Drawing.Point(420, 12);
			gbAuthority.Name = "gbAuthority";
			gbAuthority.Size = new System.Drawing.Size(400, 128);
			gbAuthority.TabIndex = 1;
			gbAuthority.TabStop = false;
			gbAuthority.Text = "検索・再生操作関連";
			chkAuthority06.AutoSize = true;
			chkAuthority06.Location = new System.Drawing.Point(16, 60);
			chkAuthority06.Name = "chkAuthority06";
			chkAuthority06.Size = new System.Drawing.Size(73, 16);
			chkAuthority06.TabIndex = 3;
			chkAuthority06.Text = "再生フラグ";
			chkAuthority06.UseVisualStyleBackColor = true;
			chkAuthority07.AutoSize = true;
			chkAuthority07.Location = new System.Drawing.Point(144, 60);
			chkAuthority07.Name = "chkAuthority07";
			chkAuthority07.Size = new System.Drawing.Size(41, 16);
			chkAuthority07.TabIndex = 4;
			chkAuthority07.Text = "メモ";
			chkAuthority07.UseVisualStyleBackColor = true;
			chkAuthority08.AutoSize = true;
			chkAuthority08.Location = new System.Drawing.Point(272, 60);
			chkAuthority08.Name = "chkAuthority08";
			chkAuthority08.Size = new System.Drawing.Size(48, 16);
			chkAuthority08.TabIndex = 5;
			chkAuthority08.Text = "分類";
			chkAuthority08.UseVisualStyleBackColor = true;
			chkAuthority10.AutoSize = true;
			chkAuthority10.Location = new System.Drawing.Point(272, 28);
			chkAuthority10.Name = "chkAuthority10";
			chkAuthority10.Size = new System.Drawing.Size(100, 16);
			chkAuthority10.TabIndex = 2;
			chkAuthority10.Text = "通話データ保存";
			chkAuthority10.UseVisualStyleBackColor = true;
			chkAuthority09.AutoSize = true;
			chkAuthority09.Location = new System.Drawing.Point(144, 28);
			chkAuthority09.Name = "chkAuthority09";
			chkAuthority09.Size = new System.Drawing.Size(91, 16);
			chkAuthority09.TabIndex = 1;
			chkAuthority09.Text = "ダイレクト再生";
			chkAuthority09.UseVisualStyleBackColor = true;
			nudPasswordAgeDays.Location = new System.Drawing.Point(124, 136);
			nudPasswordAgeDays.Maximum = new decimal(new int[]
			{
				180,
				0,
				0,
				0
			});
			nudPasswordAgeDays.Name = "nudPasswordAgeDays";
			nudPasswordAgeDays.Size = new System.Drawing.Size(56, 19);
			nudPasswordAgeDays.TabIndex = 8;
			nudPasswordAgeDays.TextAlign = HorizontalAlignment.Right;
			btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(728, 560);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(91, 23);
			btnCancel.TabIndex = 6;
			btnCancel.Text = "キャンセル";
			btnCancel.UseVisualStyleBackColor = true;
			gbBasic.Controls.Add(lblDays);
			gbBasic.Controls.Add(txtPassword2);
			gbBasic.Controls.Add(lblPassword);
			gbBasic.Controls.Add(lblPasswordAgeDays);
			gbBasic.Controls.Add(chkChangeAtNext);
			gbBasic.Controls.Add(lblPassword2);
			gbBasic.Controls.Add(lblEndDate);
			gbBasic.Controls.Add(nudPasswordAgeDays);
			gbBasic.Controls.Add(lblStartDate);
			gbBasic.Controls.Add(txtPassword1);
			gbBasic.Controls.Add(dtEndDate);
			gbBasic.Controls.Add(dtStartDate);
			gbBasic.Controls.Add(txtUserCode);
			gbBasic.Controls.Add(lblUserCode);
			gbBasic.Location = new System.Drawing.Point(12, 12);
			gbBasic.Name = "gbBasic";
			gbBasic.Size = new System.Drawing.Size(400, 200);
			gbBasic.TabIndex = 0;
			gbBasic.TabStop = false;
			gbBasic.Text = "基本情報";
			lblDays.AutoSize = true;
			lblDays.Location = new System.Drawing.Point(184, 140);
			lblDays.Name = "lblDays";
			lblDays.Size = new System.Drawing.Size(141, 12);
			lblDays.TabIndex = 9;
			lblDays.Text = "日　（1～180日、0：無期限）";
			txtPassword2.Font = new System.Drawing.Font("ＭＳ ゴシック", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
			txtPassword2.Location = new System.Drawing.Point(88, 84);
			txtPassword2.MaxLength = 20;
			txtPassword2.Name = "txtPassword2";
			txtPassword2.PasswordChar = '*';
			txtPassword2.ShortcutsEnabled = false;
			txtPassword2.Size = new System.Drawing.Size(126, 19);
			txtPassword2.TabIndex = 5;
			lblPassword2.AutoSize = true;
			lblPassword2.Location = new System.Drawing.Point(16, 88);
			lblPassword2.Name = "lblPassword2";
			lblPassword2.Size = new System.Drawing.Size(65, 12);
			lblPassword2.TabIndex = 4;
			lblPassword2.Text = "（確認入力）";
			lblEndDate.AutoSize = true;
			lblEndDate.Location = new System.Drawing.Point(236, 172);
			lblEndDate.Name = "lblEndDate";
			lblEndDate.Size = new System.Drawing.Size(17, 12);
			lblEndDate.TabIndex = 12;
			lblEndDate.Text = "～";
			lblStartDate.AutoSize = true;
			lblStartDate.Location = new System.Drawing.Point(16, 172);
			lblStartDate.Name = "lblStartDate";
			lblStartDate.Size = new System.Drawing.Size(93, 12);
			lblStartDate.TabIndex = 10;
			lblStartDate.Text = "ユーザー有効期間";
			dtEndDate.Location = new System.Drawing.Point(256, 168);
			dtEndDate.MinDate = new DateTime(2000, 1, 1, 0, 0, 0, 0);
			dtEndDate.Name = "dtEndDate";
			dtEndDate.Size = new System.Drawing.Size(108, 19);
			dtEndDate.TabIndex = 13;
			dtEndDate.Value = new DateTime(2099, 12, 31, 0, 0, 0, 0);
			dtStartDate.Location = new System.Drawing.Point(124, 168);
			dtStartDate.MinDate = new DateTime(2000, 1, 1, 0, 0, 0, 0);
			dtStartDate.Name = "dtStartDate";
			dtStartDate.Size = new System.Drawing.Size(108, 19);
			dtStartDate.TabIndex = 11;
			gbOther.Controls.Add(chkAuthority05);
			gbOther.Location = new System.Drawing.Point(420, 152);
			gbOther.Name = "gbOther";
			gbOther.Size = new System.Drawing.Size(400, 60);
			gbOther.TabIndex = 2;
			gbOther.TabStop = false;
			gbOther.Text = "その他";
			btnOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			btnOk.Location = new System.Drawing.Point(616, 560);
			btnOk.Name = "btnOk";
			btnOk.Size = new System.Drawing.Size(91, 23);
			btnOk.TabIndex = 5;
			btnOk.Text = "OK";
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += btnOk_Click;
			lblPasswordView.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			lblPasswordView.Location = new System.Drawing.Point(654, 0);
			lblPasswordView.Name = "lblPasswordView";
			lblPasswordView.PasswordTextBox = txtPassword2;
			lblPasswordView.Size = new System.Drawing.Size(165, 12);
			lblPasswordView.TabIndex = 7;
			lblPasswordView.TextAlign = System.Drawing.ContentAlignment.TopRight;
			ucLoggerList.ImeMode = ImeMode.Disable;
			ucLoggerList.Location = new System.Drawing.Point(12, 224);
			ucLoggerList.MinimumSize = new System.Drawing.Size(284, 300);
			ucLoggerList.Mode = UCSelectList.ListMode.UserLogger;
			ucLoggerList.Name = "ucLoggerList";
			ucLoggerList.ShowPhoneNumButton = false;
			ucLoggerList.Size = new System.Drawing.Size(400, 320);
			ucLoggerList.TabIndex = 3;
			ucLoggerList.ShowButtonClick += new UCSelectList.ShowButtonClickEventHandler(ucSelectList_ShowButtonClick);
			ucGroupList.ImeMode = ImeMode.Disable;
			ucGroupList.Location = new System.Drawing.Point(420, 224);
			ucGroupList.MinimumSize = new System.Drawing.Size(284, 300);
			ucGroupList.Mode = UCSelectList.ListMode.UserPhoneGroup;
			ucGroupList.Name = "ucGroupList";
			ucGroupList.ShowPhoneNumButton = true;
			ucGroupList.Size = new System.Drawing.Size(400, 320);
			ucGroupList.TabIndex = 4;
			ucGroupList.ShowButtonClick += new UCSelectList.ShowButtonClickEventHandler(ucSelectList_ShowButtonClick);
			AcceptButton = btnOk;
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(832, 597);
			Controls.Add(ucGroupList);
			Controls.Add(ucLoggerList);
			Controls.Add(lblPasswordView);
			Controls.Add(gbOther);
			Controls.Add(gbBasic);
			Controls.Add(btnOk);
			Controls.Add(btnCancel);
			Controls.Add(gbAuthority);
			Name = "frmRegUser";
			Text = "ユーザー登録";
			Load += new EventHandler(frmRegUser_Load);
			gbAuthority.ResumeLayout(false);
			gbAuthority.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(nudPasswordAgeDays)).EndInit();
			gbBasic.ResumeLayout(false);
			gbBasic.PerformLayout();
			gbOther.ResumeLayout(false);
			gbOther.PerformLayout();
			ResumeLayout(false);
		}
	}
}
