/*
 * The export runs in three stages. Load paints the form and starts a worker thread; ThreadMain
 * reads the row count and the rows through CSqlExport and hands the table to WriteFile;
 * ThreadMainFinish then swaps the cancel button for the close button and sets the result. The
 * worker touches the controls only through InvokeIfRequired. The one field both threads use is
 * _Cancel, which the cancel button writes and the worker polls before writing and after each row.
 */
namespace VR_SecurityUser
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using VR_Cryptography;

    /// <summary>
    /// Dialog that exports the chosen columns of one table to a Shift_JIS CSV file on a background
    /// thread, in the form that frmCsvImport reads back: every field quoted, the password
    /// decrypted to text and dates as text.
    /// </summary>
    public class frmProgressExport : CDialogForm
    {
        private IContainer components = null;
        private string _TableName;
        private string _FileName;
        private string _Header;
        private string[] _ColNames;
        private bool _Cancel;
        private Button btnCancel;
        private Button btnClose;
        private CTransparentLabel lblMax;
        private CTransparentLabel lblSlash;
        private CTransparentLabel lblVal;
        private ProgressBar prbExport;

        public frmProgressExport(string tableName, string fileName, string header, string[] colNames)
        {
            this.InitializeComponent();
            this._TableName = tableName;
            this._FileName = fileName;
            this._Header = header;
            this._ColNames = colNames;
            this.btnClose.Visible = false;
            // The close button waits hidden in the cancel button's place until ThreadMainFinish
            // swaps their visibility, so the two never show at once.
            this.btnClose.Location = this.btnCancel.Location;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this._Cancel = true;
            // Disabling the button blocks a second click. The worker sees the flag only at its
            // next check, and the dialog stays open until ThreadMainFinish reports the cancel.
            this.btnCancel.Enabled = !this._Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void frmProgressExport_Load(object sender, EventArgs e)
        {
            this.SetProgressStyle(ProgressBarStyle.Marquee);
            // Load runs before the form is first shown, so Show and Refresh paint the marquee bar
            // before the worker starts. The bar has no count until the rows are counted.
            this.Show();
            this.Refresh();
            new Thread(new ThreadStart(this.ThreadMain)) { IsBackground = true }.Start();
        }

        private void IncrementProgress()
        {
            this.prbExport.PerformStep();
            this.lblVal.Text = string.Format("{0:#,##0}", this.prbExport.Value);
        }

        private void InitializeComponent()
        {
            this.lblSlash = new CTransparentLabel();
            this.lblMax = new CTransparentLabel();
            this.lblVal = new CTransparentLabel();
            this.btnCancel = new Button();
            this.prbExport = new ProgressBar();
            this.btnClose = new Button();
            base.SuspendLayout();
            this.lblSlash.AutoSize = true;
            this.lblSlash.BackColor = Color.Transparent;
            this.lblSlash.Location = new Point(228, 20);
            this.lblSlash.Name = "lblSlash";
            this.lblSlash.Size = new Size(11, 12);
            this.lblSlash.TabIndex = 5;
            this.lblSlash.Text = "/";
            this.lblMax.BackColor = Color.Transparent;
            this.lblMax.Location = new Point(240, 20);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new Size(38, 12);
            this.lblMax.TabIndex = 4;
            this.lblMax.Text = "12,345";
            this.lblMax.TextAlign = ContentAlignment.TopRight;
            this.lblVal.BackColor = Color.Transparent;
            this.lblVal.Location = new Point(188, 20);
            this.lblVal.Name = "lblVal";
            this.lblVal.Size = new Size(38, 12);
            this.lblVal.TabIndex = 3;
            this.lblVal.Text = "12,345";
            this.btnCancel.Location = new Point(196, 64);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(79, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "中止";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.prbExport.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.prbExport.ForeColor = Color.SkyBlue;
            this.prbExport.Location = new Point(16, 16);
            this.prbExport.Name = "prbExport";
            this.prbExport.Size = new Size(440, 20);
            this.prbExport.Step = 1;
            this.prbExport.TabIndex = 2;
            this.btnClose.Location = new Point(196, 88);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(79, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(471, 104);
            base.Controls.Add(this.btnClose);
            base.Controls.Add(this.lblSlash);
            base.Controls.Add(this.lblMax);
            base.Controls.Add(this.lblVal);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.prbExport);
            base.Name = "frmProgressExport";
            this.Text = "処理状態";
            base.Load += new EventHandler(this.frmProgressExport_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Writes the header (when given) and one line per row. Returns false on cancel or on an
        /// exception, whose message is shown.
        /// </summary>
        private bool WriteFile(DataTable dt)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(this._FileName, false, Encoding.GetEncoding("Shift_JIS")))
                {
                    // An empty header writes no header line. A null one throws here and ends in
                    // the catch below as a failed export.
                    if (this._Header.Length > 0)
                    {
                        writer.WriteLine(this._Header);
                    }
                    foreach (DataRow row in dt.Rows)
                    {
                        writer.WriteLine(ToCsvLine(row));
                        this.InvokeIfRequired(new MethodInvoker(this.IncrementProgress));
                        if (this._Cancel)
                        {
                            // Returning inside the using still closes the writer, so a cancelled
                            // export leaves the file holding the rows written so far.
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                this.InvokeIfRequired(new DelegateMessageBox(this.ShowMessageBox), exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }

        /// <summary>
        /// Every field is quoted with its quotes doubled; the password is decrypted and dates are
        /// written in a form that DateTime.Parse reads back.
        /// </summary>
        private static string ToCsvLine(DataRow row)
        {
            StringBuilder line = new StringBuilder();
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                object value = row[i];
                string text;
                if (value is byte[])
                {
                    // Every byte-array column goes through CCryptography.DecryptBytes, not just
                    // the password, and the result is quoted like any other text.
                    text = CCryptography.DecryptBytes((byte[])value);
                }
                else if (value is DateTime)
                {
                    // With InvariantCulture the slashes and colons stay literal, whatever the
                    // machine's date and time separators are.
                    text = ((DateTime)value).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    // A database null arrives as DBNull, whose text is empty, so it is written as
                    // an empty quoted field.
                    text = value.ToString();
                }
                if (i > 0)
                {
                    line.Append(',');
                }
                // For example, the value A"B is written as "A""B".
                line.AppendFormat("\"{0}\"", text.Replace("\"", "\"\""));
            }
            return line.ToString();
        }

        private void SetMaximumProgress(int maxValue)
        {
            this.prbExport.Value = 0;
            this.prbExport.Maximum = maxValue;
            this.lblVal.Text = string.Format("{0:#,##0}", this.prbExport.Value);
            this.lblMax.Text = string.Format("{0:#,##0}", maxValue);
        }

        private void SetProgressStyle(ProgressBarStyle style)
        {
            this.prbExport.Style = style;
            // The count labels show only in Continuous style, since the marquee stage has no count
            // to show.
            this.lblVal.Visible = style == ProgressBarStyle.Continuous;
            this.lblSlash.Visible = style == ProgressBarStyle.Continuous;
            this.lblMax.Visible = style == ProgressBarStyle.Continuous;
        }

        private void ShowMessageBox(string msg, MessageBoxButtons button, MessageBoxIcon icon)
        {
            this.SetProgressStyle(ProgressBarStyle.Continuous);
            MessageBox.Show(msg, this.Text, button, icon);
        }

        private void InvokeIfRequired(Delegate method, params object[] args)
        {
            if (base.InvokeRequired)
            {
                // Invoke blocks the worker until the UI thread has run the delegate, so progress
                // steps and message boxes keep pace with the rows. On the UI thread itself the
                // delegate is called directly.
                base.Invoke(method, args);
            }
            else
            {
                method.DynamicInvoke(args);
            }
        }

        /// <summary>
        /// Order matters: the rows are counted for the bar, then read, then written. A failure
        /// shows its message and skips the later steps, but still reaches ThreadMainFinish.
        /// </summary>
        private void ThreadMain()
        {
            CSqlExport db = new CSqlExport(this._TableName, this._ColNames);
            bool result = db.SqlOpen();
            object count = null;
            DataTable dt = new DataTable();
            if (result)
            {
                // The && skips GetSelect when GetCount fails, and either failure leaves its text
                // in db.ErrorMessage.
                result = db.GetCount(ref count) && db.GetSelect(ref dt);
                if (!result)
                {
                    this.InvokeIfRequired(new DelegateMessageBox(this.ShowMessageBox), db.ErrorMessage, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                // The connection is closed before any writing starts; the rows are already held in
                // dt.
                db.SqlClose(true);
            }
            else
            {
                this.InvokeIfRequired(new DelegateMessageBox(this.ShowMessageBox), string.Format("データベースの接続に失敗しました。\n{0}", db.ErrorMessage), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            if (result && !this._Cancel)
            {
                // The bar's maximum comes from GetCount, while WriteFile steps it once per row
                // that GetSelect returned.
                this.InvokeIfRequired(new DelegateSetMaximumProgress(this.SetMaximumProgress), (int)count);
                this.InvokeIfRequired(new DelegateSetProgressStyle(this.SetProgressStyle), ProgressBarStyle.Continuous);
                result = this.WriteFile(dt);
            }
            // The result passed on is true only if every stage succeeded and no cancel was seen,
            // even a cancel pressed after the last row was written.
            this.InvokeIfRequired(new DelegateThreadFinish(this.ThreadMainFinish), result && !this._Cancel);
        }

        private void ThreadMainFinish(bool result)
        {
            base.CancelButton = this.btnClose;
            this.btnClose.Visible = true;
            this.btnCancel.Visible = false;
            if (result)
            {
                this.ShowMessageBox("処理を終了しました。", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // On success the dialog closes with OK only when Close is clicked or Escape is
                // pressed.
                this.btnClose.DialogResult = DialogResult.OK;
            }
            else if (this._Cancel)
            {
                this.ShowMessageBox("処理を中断しました。", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Setting the form's DialogResult closes the modal dialog at once, without waiting
                // for Close.
                base.DialogResult = DialogResult.Cancel;
            }
            else
            {
                // Every failure's message was already shown from the worker, so only the result
                // for the Close click is set here.
                this.btnClose.DialogResult = DialogResult.Abort;
            }
        }

        public delegate void DelegateMessageBox(string msg, MessageBoxButtons button, MessageBoxIcon icon);

        private delegate void DelegateSetMaximumProgress(int maxValue);

        private delegate void DelegateSetProgressStyle(ProgressBarStyle style);

        private delegate void DelegateThreadFinish(bool result);
    }
}
