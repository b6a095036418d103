/*
 * Imports a Shift_JIS text file into one database table, one line at a time, inside a single
 * transaction, and shows each line's outcome in a progress dialog. The Load handler opens the
 * connection and starts a background thread. ThreadMain then starts the transaction, counts the
 * lines and switches the bar from marquee to a counted bar. After that it hands over to
 * LoopReadFile, which parses, checks and writes each line. When the worker is off the UI thread,
 * its UI updates go through Invoke with the private delegates at the end of the class.
 * ThreadMainFinish commits or rolls back, closes the connection and replaces the cancel button
 * with a close button.
 */
namespace VR_SecurityUser
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class frmProgressImport : CDialogForm
    {
        private IContainer components = null;
        private CSqlServer _db;
        /// <summary>
        /// When true, the first file line is discarded unread, and logged line numbers are shifted
        /// by one so they still match the file.
        /// </summary>
        private bool _HeaderDisregard;
        /// <summary>
        /// Its length is the minimum number of CSV fields a line must have to be imported.
        /// </summary>
        private CSqlView_Table.st_TableInfo[] _Columns;
        private string _FileName;
        private string _TableName;
        /// <summary>
        /// Set on the UI thread by btnCancel_Click. The worker polls it after counting lines and
        /// after each imported line.
        /// </summary>
        private bool _Cancel;
        private Button btnCancel;
        private Button btnClose;
        private ColumnHeader colLine;
        private ColumnHeader colMessage;
        private CTransparentLabel lblMax;
        private CTransparentLabel lblSlash;
        private CTransparentLabel lblVal;
        private ListView lvLog;
        private ProgressBar prbExport;

        /// <summary>
        /// btnClose starts hidden on top of btnCancel's position, so ThreadMainFinish can swap the
        /// two buttons in the same spot.
        /// </summary>
        public frmProgressImport(string tableName, string fileName, bool headerDisregard, CSqlView_Table.st_TableInfo[] columns)
        {
            this.InitializeComponent();
            this._TableName = tableName;
            this._FileName = fileName;
            this._HeaderDisregard = headerDisregard;
            this._Columns = columns;
            this.btnClose.Visible = false;
            this.btnClose.Location = this.btnCancel.Location;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancelling is not immediate. The worker finishes and logs the current line, then
            // stops, and the false result makes ThreadMainFinish roll back every line already
            // written.
            this._Cancel = true;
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

        private void frmProgressImport_Load(object sender, EventArgs e)
        {
            // The marquee style runs while the total is still unknown, and it hides the count
            // labels.
            this.SetProgressStyle(ProgressBarStyle.Marquee);
            this._db = new CSqlServer();
            // If the connection fails, no worker starts and no transaction is opened.
            if (!this._db.SqlOpen())
            {
                MessageBox.Show(string.Format("データベースの接続に失敗しました。\n{0}", this._db.ErrorMessage), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // The dialog is shown and painted before the worker starts calling Invoke on it.
                this.Show();
                this.Refresh();
                // A background thread does not keep the process alive if the application exits
                // while importing.
                new Thread(new ThreadStart(this.ThreadMain)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Runs on the UI thread once per processed line, whether the line succeeded or failed. The
        /// logged number is the progress value, plus one when a header was skipped. For example,
        /// with a header the third data line gives value 3 and is logged as 4, its line in the
        /// file. Failed lines are shown in red.
        /// </summary>
        private void IncrementProgress(bool result, string message)
        {
            this.prbExport.PerformStep();
            this.lblVal.Text = string.Format("{0:#,##0}", this.prbExport.Value);
            this.lvLog.BeginUpdate();
            int lineNumber = this.prbExport.Value;
            if (this._HeaderDisregard)
            {
                lineNumber++;
            }
            ListViewItem item = this.lvLog.Items.Add(lineNumber.ToString("#,##0"));
            item.SubItems.Add(message);
            if (!result)
            {
                item.ForeColor = Color.Red;
            }
            this.lvLog.EnsureVisible(this.lvLog.Items.Count - 1);
            this.lvLog.EndUpdate();
            // Every tenth line forces a repaint and sleeps 25 ms. The worker waits on the
            // synchronous Invoke, so this also slows the import.
            if ((this.prbExport.Value % 10) == 0)
            {
                this.Refresh();
                Thread.Sleep(25);
            }
        }

        private void InitializeComponent()
        {
            this.lblSlash = new CTransparentLabel();
            this.lblMax = new CTransparentLabel();
            this.lblVal = new CTransparentLabel();
            this.btnCancel = new Button();
            this.prbExport = new ProgressBar();
            this.lvLog = new ListView();
            this.colLine = new ColumnHeader();
            this.colMessage = new ColumnHeader();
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
            this.prbExport.Value = 50;
            this.lvLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvLog.Columns.AddRange(new ColumnHeader[] { this.colLine, this.colMessage });
            this.lvLog.FullRowSelect = true;
            this.lvLog.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvLog.Location = new Point(16, 112);
            this.lvLog.MultiSelect = false;
            this.lvLog.Name = "lvLog";
            this.lvLog.ShowGroups = false;
            this.lvLog.ShowItemToolTips = true;
            this.lvLog.Size = new Size(440, 280);
            this.lvLog.TabIndex = 6;
            this.lvLog.UseCompatibleStateImageBehavior = false;
            this.lvLog.View = View.Details;
            this.colLine.Text = "行";
            this.colLine.Width = 34;
            this.colMessage.Text = "状態";
            this.colMessage.Width = 386;
            this.btnClose.Location = new Point(196, 88);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(79, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(471, 410);
            base.Controls.Add(this.btnClose);
            base.Controls.Add(this.lvLog);
            base.Controls.Add(this.lblSlash);
            base.Controls.Add(this.lblMax);
            base.Controls.Add(this.lblVal);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.prbExport);
            base.Name = "frmProgressImport";
            this.Text = "処理状態";
            base.Load += new EventHandler(this.frmProgressImport_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Returns true only if the whole file was read without cancel or exception. A line
        /// rejected for field count, duplicate ID, CheckCode or ExecInUp is only logged and does
        /// not change the return value, so the other lines are still committed.
        /// </summary>
        private bool LoopReadFile()
        {
            try
            {
                // Holds the trimmed first field of each accepted t_User line. ArrayList.IndexOf
                // compares with Equals, so the check is by exact, case-sensitive string value.
                ArrayList userCodes = new ArrayList();
                using (StreamReader reader = new StreamReader(this._FileName, Encoding.GetEncoding("Shift_JIS")))
                {
                    if (this._HeaderDisregard)
                    {
                        // The header line is thrown away without any validation.
                        reader.ReadLine();
                    }
                    // Peek returns -1 at end of file, which ends the loop.
                    while (reader.Peek() >= 0)
                    {
                        bool result = true;
                        string message = string.Empty;
                        ArrayList values = Program.CsvToArrayList(reader.ReadLine());
                        // Only too few fields rejects a line; extra fields are allowed. For
                        // example, with 5 columns a line of 4 fields is logged with "(4)".
                        if (this._Columns.Length > values.Count)
                        {
                            message = string.Format("項目数が不足しています。({0})", values.Count);
                            result = false;
                        }
                        else
                        {
                            // The duplicate check within the file applies only to the t_User
                            // table, and the first field is trimmed before it is compared and
                            // imported.
                            if (this._TableName == "t_User")
                            {
                                values[0] = values[0].ToString().Trim();
                                if (userCodes.IndexOf(values[0]) < 0)
                                {
                                    userCodes.Add(values[0]);
                                }
                                else
                                {
                                    result = false;
                                    message = string.Format("ファイル内に同一ユーザーIDがあったためスキップします。({0})", values[0]);
                                }
                            }
                            // Built even for a rejected line, but CheckCode and ExecInUp only run
                            // while the result is still true, so the first failure's message is
                            // kept.
                            CSqlImport import = new CSqlImport(this._db, this._TableName, this._Columns, values);
                            if (result)
                            {
                                result = import.CheckCode(ref message);
                            }
                            if (result)
                            {
                                result = import.ExecInUp(ref message);
                            }
                        }
                        // Invoke blocks until the UI thread has logged the line, so log order
                        // matches file order.
                        if (base.InvokeRequired)
                        {
                            base.Invoke(new DelegateIncrementProgress(this.IncrementProgress), new object[] { result, message });
                        }
                        else
                        {
                            this.IncrementProgress(result, message);
                        }
                        if (this._Cancel)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                // A read or parse exception ends the whole import with false, which leads to a
                // rollback.
                if (base.InvokeRequired)
                {
                    base.Invoke(new DelegateMessageBox(this.ShowMessageBox), new object[] { exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation });
                }
                return false;
            }
        }

        /// <summary>
        /// Value is reset before Maximum is set, and both labels then show "0" over the total.
        /// </summary>
        private void SetMaximumProgress(int maxValue)
        {
            this.prbExport.Value = 0;
            this.prbExport.Maximum = maxValue;
            this.lblVal.Text = string.Format("{0:#,##0}", this.prbExport.Value);
            this.lblMax.Text = string.Format("{0:#,##0}", maxValue);
        }

        /// <summary>
        /// Reads the whole file once just to count lines for the progress maximum. A file with only
        /// a header line, or an empty file, gives 0.
        /// </summary>
        private bool SetMaxCount()
        {
            bool result = true;
            int lineCount = 0;
            try
            {
                // Loads the whole file into memory only to take its line count.
                lineCount = File.ReadAllLines(this._FileName, Encoding.GetEncoding("Shift_JIS")).Length;
                if (this._HeaderDisregard && lineCount > 0)
                {
                    lineCount--;
                }
            }
            catch (Exception exception)
            {
                result = false;
                if (base.InvokeRequired)
                {
                    base.Invoke(new DelegateMessageBox(this.ShowMessageBox), new object[] { exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation });
                }
                else
                {
                    this.ShowMessageBox(exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            // A cancel pressed while counting stops the run before any line is imported.
            if (result && this._Cancel)
            {
                result = false;
            }
            if (result)
            {
                if (base.InvokeRequired)
                {
                    base.Invoke(new DelegateSetMaximumProgress(this.SetMaximumProgress), new object[] { lineCount });
                }
                else
                {
                    this.SetMaximumProgress(lineCount);
                }
            }
            return result;
        }

        /// <summary>
        /// The numeric count labels are visible only with the Continuous style.
        /// </summary>
        private void SetProgressStyle(ProgressBarStyle style)
        {
            this.prbExport.Style = style;
            this.lblVal.Visible = style == ProgressBarStyle.Continuous;
            this.lblSlash.Visible = style == ProgressBarStyle.Continuous;
            this.lblMax.Visible = style == ProgressBarStyle.Continuous;
        }

        /// <summary>
        /// Switches to Continuous first, so the marquee stops and the counts are shown behind the
        /// message box.
        /// </summary>
        private void ShowMessageBox(string msg, MessageBoxButtons button, MessageBoxIcon icon)
        {
            this.SetProgressStyle(ProgressBarStyle.Continuous);
            MessageBox.Show(msg, this.Text, button, icon);
        }

        /// <summary>
        /// Each stage runs only if the previous one succeeded. ThreadMainFinish is reached on every
        /// path, including when StartTransaction fails.
        /// </summary>
        private void ThreadMain()
        {
            bool result = this._db.StartTransaction();
            if (result)
            {
                result = this.SetMaxCount();
            }
            if (result)
            {
                if (base.InvokeRequired)
                {
                    base.Invoke(new DelegateSetProgressStyle(this.SetProgressStyle), new object[] { ProgressBarStyle.Continuous });
                }
                else
                {
                    this.SetProgressStyle(ProgressBarStyle.Continuous);
                }
                result = this.LoopReadFile();
            }
            if (base.InvokeRequired)
            {
                base.Invoke(new DelegateThreadFinish(this.ThreadMainFinish), new object[] { result });
            }
            else
            {
                this.ThreadMainFinish(result);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Escape now maps to btnClose. On success, the close button returns
        /// OK and the last log row is selected. On cancel, setting DialogResult closes the dialog.
        /// On any other failure, the dialog stays open with its log after the rollback.
        /// </summary>
        private void ThreadMainFinish(bool result)
        {
            base.CancelButton = this.btnClose;
            this.btnClose.Visible = true;
            this.btnCancel.Visible = false;
            if (result)
            {
                this._db.Commit();
            }
            else
            {
                this._db.Rollback();
            }
            this._db.SqlClose(true);
            if (result)
            {
                this.ShowMessageBox("処理を終了しました。", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.btnClose.DialogResult = DialogResult.OK;
                if (this.lvLog.Items.Count > 0)
                {
                    this.lvLog.Items[this.lvLog.Items.Count - 1].Selected = true;
                }
                this.lvLog.Focus();
            }
            else if (this._Cancel)
            {
                this.ShowMessageBox("処理を中断しました。", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                base.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Signatures mirror the methods the worker invokes onto the UI thread.
        /// </summary>
        private delegate void DelegateIncrementProgress(bool result, string message);

        public delegate void DelegateMessageBox(string msg, MessageBoxButtons button, MessageBoxIcon icon);

        private delegate void DelegateSetMaximumProgress(int maxValue);

        private delegate void DelegateSetProgressStyle(ProgressBarStyle style);

        private delegate void DelegateThreadFinish(bool result);
    }
}
