/*
 * Lets the user choose a CSV file and the table columns to load from it, previews the file and
 * hands the choice to frmProgressImport. Load fills clbColumns and _TableInfo from CSqlView_Table
 * in matching order. Picking a file calls PreviewMain on the UI thread, which clears lvPreview,
 * rebuilds its columns, copies the file path and header flag into fields and starts PreviewThread.
 * That thread reads up to 20 Shift_JIS lines, sends each one to AddPreviewList through Invoke,
 * then calls ListViewEndUpdate once. Import is enabled only after a good preview, a column change
 * disables it, and btnRefresh is enabled exactly while import is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    public class frmCsvImport : CDialogForm
    {
        /// <summary>
        /// プレビューリストビューに受け渡す処理のデリゲート
        /// </summary>
        /// <param name="line"></param>
        private delegate void DelegateAddPreviewList(ArrayList line);
        /// <summary>
        /// リストビューの更新終了
        /// </summary>
        private delegate void DelegateListViewEndUpdate(string msg);

        private string _TableName;
        private string _TableNameDisp;
        private CSqlView_Table.st_TableInfo[] _TableInfo;
        /// <summary>
        /// Copy of chkHeaderDisregard taken by PreviewMain for the worker thread; it starts false,
        /// so the constructor leaves the box unchecked.
        /// </summary>
        private bool _HeaderDisregard;
        private bool _ItemCheck;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckedListBox clbColumns;
        private System.Windows.Forms.GroupBox gbColumns;
        private System.Windows.Forms.GroupBox gbImportFile;
        private System.Windows.Forms.Label lblImportFile;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnFileOpen;
        private System.Windows.Forms.CheckBox chkHeaderDisregard;
        private System.Windows.Forms.GroupBox gbPreview;
        private System.Windows.Forms.ListView lvPreview;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnReverse;
        /// <summary>
        /// Path copied from lblImportFile by PreviewMain, so PreviewThread reads a field instead of
        /// touching a control off the UI thread.
        /// </summary>
        private string _ImportFile = string.Empty;

        public frmCsvImport(string tableName,string tableNameDisp)
        {
            this.InitializeComponent();

            this._TableName = tableName;
            this._TableNameDisp = tableNameDisp;

            this.Text = string.Format("{0}登録 インポート", this._TableNameDisp);
            // Preview and import stay disabled until a file has been chosen and previewed.
            this.gbPreview.Enabled = false;
            this.btnImport.Enabled = false;
            this.chkHeaderDisregard.Checked = this._HeaderDisregard;
            this.btnReverse.Visible = false;
        }
        /// <summary>
        /// プレビューリストビュー メイン処理
        /// </summary>
        private void PreviewMain()
        {
            // This BeginUpdate is paired with the EndUpdate in ListViewEndUpdate, which
            // PreviewThread invokes once when it finishes, even after an exception.
            this.lvPreview.BeginUpdate();
            this.lvPreview.Items.Clear();

            // ListViewColumns書き換え
            this.SetListViewColumns();

            // Both values are copied here on the UI thread before the worker starts.
            this._ImportFile = this.lblImportFile.Text;
            this._HeaderDisregard = this.chkHeaderDisregard.Checked;
            // A background thread does not keep the process alive if the form closes while the
            // thread is still reading.
            new Thread(new ThreadStart(PreviewThread)) { IsBackground = true }.Start();
        }
        /// <summary>
        /// プレビューリストビューのカラム再設定
        /// </summary>
        private void SetListViewColumns()
        {
            this.lvPreview.Columns.Clear();
            // One column per checked item, in list order; file fields fill these columns by
            // position, not by matching any names.
            ColumnHeader[] cols = new ColumnHeader[clbColumns.CheckedItems.Count];

            int index = 0;
            foreach (string itemStr in this.clbColumns.CheckedItems)
            {
                cols[index] = new ColumnHeader();
                cols[index].Text = itemStr;
                index++;
            }
            this.lvPreview.Columns.AddRange(cols);
        }
        /// <summary>
        /// プレビューリストビュー 処理
        /// </summary>
        private void PreviewThread()
        {
            string msg = string.Empty;
            try
            {
                using (StreamReader sr =
                    new StreamReader(this._ImportFile, Encoding.GetEncoding("Shift_JIS")))
                {
                    if (this._HeaderDisregard == true)
                    {
                        // The first line is read and dropped when the header flag is set.
                        sr.ReadLine();
                    }

                    DelegateAddPreviewList proc = new DelegateAddPreviewList(this.AddPreviewList);
                    int cnt = 0;
                    // At most 20 lines are previewed; Peek returns -1 at end of file, so shorter
                    // files stop early.
                    while ((sr.Peek() >= 0) && (cnt < 20))
                    {
                        ArrayList line = Program.CsvToArrayList(sr.ReadLine());
                        // Invoke blocks this thread until AddPreviewList has run on the UI thread,
                        // so rows are added in file order.
                        this.Invoke(proc, new object[] { line });

                        cnt++;
                    }
                }
            }
            catch (Exception ex) { msg = ex.Message; }

            // Runs after both success and failure; an empty msg means the read succeeded.
            this.Invoke(new DelegateListViewEndUpdate(this.ListViewEndUpdate), new object[] { msg });
        }
        /// <summary>
        /// プレビューリストビューへの項目追加
        /// </summary>
        /// <param name="line"></param>
        private void AddPreviewList(ArrayList line)
        {
            // The first field becomes the item text and each later field a subitem, so field i
            // lands in column i.
            ListViewItem lvItem = this.lvPreview.Items.Add(line[0] as string);
            for (int i = 1; i < line.Count; i++)
            {
                lvItem.SubItems.Add(line[i] as string);
            }
        }
        /// <summary>
        /// プレビューリストビューの終了処理
        /// </summary>
        /// <param name="msg"></param>
        private void ListViewEndUpdate(string msg)
        {
            // A width of -2 autosizes each column to its header.
            foreach (ColumnHeader hdr in this.lvPreview.Columns) { hdr.Width = -2; }
            this.lvPreview.EndUpdate();

            if (msg.Length > 0)
            {
                this.btnImport.Enabled = false;
                MessageBox.Show(msg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Import is enabled only after a preview has loaded at least one row. A failed read
            // disables it above.
            this.btnImport.Enabled = (this.lvPreview.Items.Count > 0);
        }

        private void frmCsvImport_Load(object sender, EventArgs e)
        {
            this.clbColumns.Items.Clear();

            CSqlView_Table sql = new CSqlView_Table(this._TableName);
            if (sql.SqlOpen() == false)
            {
                MessageBox.Show(sql.ErrorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DataTable dt = new DataTable();
            if (sql.ExecFill(ref dt) == true)
            {
                this._TableInfo = new CSqlView_Table.st_TableInfo[dt.Rows.Count];
                int index = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    this._TableInfo[index] = new CSqlView_Table.st_TableInfo();
                    sql.CastTableInfo(dr, ref this._TableInfo[index]);

                    this.clbColumns.Items.Add(dr["ColumnNotes"], true);
                    index++;
                }
            }
            sql.SqlClose(true);

            // Enter opens the file dialog until a file is previewed, when btnFileOpen_Click
            // switches it to btnImport.
            this.AcceptButton = this.btnFileOpen;
        }

        private void btnFileOpen_Click(object sender, EventArgs e)
        {
            this.btnFileOpen.Focus();

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "インポートファイルの選択";
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dlg.FileName = string.Format("{0}一覧{1}", this._TableNameDisp, ".csv");
                dlg.Filter = string.Format("すべてのﾌｧｲﾙ (*.*)|*.*|ﾃｷｽﾄﾌｧｲﾙ (*{0})|*{0}", ".csv");
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                dlg.ShowHelp = false;
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.AddExtension = true;
                dlg.ValidateNames = true;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.lblImportFile.Text = dlg.FileName;
                }
            }

            // The label keeps the last chosen path, so cancelling the dialog after an earlier pick
            // previews that file again.
            this.gbPreview.Enabled = (this.lblImportFile.Text.Length > 0);
            if (this.gbPreview.Enabled == true)
            {
                this.PreviewMain();
                this.AcceptButton = this.btnImport;
                // Moves focus to the next tab stop after the active control, wrapping at the end.
                this.SelectNextControl(this.ActiveControl, true, true, true, true);
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // At least two columns must be checked.
            if (clbColumns.CheckedItems.Count < 2)
            {
                MessageBox.Show("取り込み対象項目を選択してください。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.clbColumns.Focus();
                return;
            }

            // Only the checked metadata entries are passed, in list order, the same order as the
            // preview columns.
            CSqlView_Table.st_TableInfo[] checkTableInfo = new CSqlView_Table.st_TableInfo[this.clbColumns.CheckedItems.Count];
            int index = 0;
            foreach (int chkIdx in this.clbColumns.CheckedIndices)
            {
                checkTableInfo[index++] = this._TableInfo[chkIdx];
            }

            DialogResult result;
            using (frmProgressImport dlgRun = new frmProgressImport(
                this._TableName,
                this.lblImportFile.Text,
                this.chkHeaderDisregard.Checked,
                checkTableInfo))
            {
                result = dlgRun.ShowDialog(this);
            }

            // Closing with the progress dialog's result reports that result to the caller.
            this.DialogResult = result;
        }

        private void btnImport_EnabledChanged(object sender, EventArgs e)
        {
            // Refresh is usable exactly when import is not, so after any column change the preview
            // must be reloaded before importing.
            this.btnRefresh.Enabled = !this.btnImport.Enabled;
        }

        private void clbColumns_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Set while this handler or btnReverse_Click changes items itself, so those changes
            // skip every rule below, including the import disable at the end.
            if (this._ItemCheck) { return; }

            // The early returns for fixed items also skip the import disable, since those items
            // stay checked.
            if (this._TableName == "t_PhoneGroup")
            {
                // グループ名1～3がﾁｪｯｸ外れないように抑制
                if (e.Index <= 2) { e.NewValue = CheckState.Checked; return; }
            }
            else if (this._TableName == "t_PhoneNum")
            {
                // Index0がﾁｪｯｸ外れないように抑制
                if (e.Index == 0) { e.NewValue = CheckState.Checked; return; }
            }
            else if (this._TableName == "t_User")
            {
                // Items sharing the changed item's Seq follow its new state; the nested events
                // they raise stop at the guard above.
                for (int i = 0; i < this.clbColumns.Items.Count; i++)
                {
                    if ((i != e.Index) && (this._TableInfo[e.Index].Seq == this._TableInfo[i].Seq))
                    {
                        this._ItemCheck = true;
                        this.clbColumns.SetItemChecked(i, e.NewValue == CheckState.Checked);
                        this._ItemCheck = false;
                    }
                }
            }

            // Index0がﾁｪｯｸ外れないように抑制
            if ((e.Index == 0) && (e.NewValue == CheckState.Unchecked))
            {
                // Item 0 stays checked in every table, and returning here leaves the import button
                // as it was.
                e.NewValue = CheckState.Checked; return;
            }

            // 再読込＝プレビュー画面リフレッシュなので、登録するには再読込（ﾘﾌﾚｯｼｭ）ボタンが必要
            this.btnImport.Enabled = false;
        }
        /// <summary>
        /// Also wired to btnRefresh.Click, so toggling the header box and clicking reload both
        /// rebuild the preview.
        /// </summary>
        private void chkHeaderDisregard_CheckedChanged(object sender, EventArgs e)
        {
            // プレビュー画面リフレッシュ
            this.PreviewMain();
        }
        private void btnReverse_Click(object sender, EventArgs e)
        {
            // Item 0 is left out of the inversion, matching the rule that it stays checked.
            if (this.clbColumns.Items.Count <= 1) { return; }

            this.btnImport.Enabled = false;
            // With the guard set, the ItemCheck handler does nothing for these changes, so Seq
            // linking and fixed items are not applied and import is disabled directly above
            // instead.
            this._ItemCheck = true;
            for (int i = 1; i < this.clbColumns.Items.Count; i++)
            {
                this.clbColumns.SetItemChecked(i, !this.clbColumns.GetItemChecked(i));
            }
            this._ItemCheck = false;
        }
        /// <summary>
        /// 使用するリソースをクリーンアップする
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCsvImport));
            this.clbColumns = new System.Windows.Forms.CheckedListBox();
            this.gbColumns = new System.Windows.Forms.GroupBox();
            this.gbImportFile = new System.Windows.Forms.GroupBox();
            this.btnFileOpen = new System.Windows.Forms.Button();
            this.lblImportFile = new System.Windows.Forms.Label();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.chkHeaderDisregard = new System.Windows.Forms.CheckBox();
            this.gbPreview = new System.Windows.Forms.GroupBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.lvPreview = new System.Windows.Forms.ListView();
            this.btnReverse = new System.Windows.Forms.Button();
            this.gbColumns.SuspendLayout();
            this.gbImportFile.SuspendLayout();
            this.gbPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // clbColumns
            // 
            this.clbColumns.CheckOnClick = true;
            this.clbColumns.FormattingEnabled = true;
            this.clbColumns.Location = new System.Drawing.Point(16, 24);
            this.clbColumns.Name = "clbColumns";
            this.clbColumns.Size = new System.Drawing.Size(196, 312);
            this.clbColumns.TabIndex = 0;
            this.clbColumns.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbColumns_ItemCheck);
            // 
            // gbColumns
            // 
            this.gbColumns.Controls.Add(this.clbColumns);
            this.gbColumns.Location = new System.Drawing.Point(12, 12);
            this.gbColumns.Name = "gbColumns";
            this.gbColumns.Size = new System.Drawing.Size(228, 352);
            this.gbColumns.TabIndex = 0;
            this.gbColumns.TabStop = false;
            this.gbColumns.Text = "項目選択";
            // 
            // gbImportFile
            // 
            this.gbImportFile.Controls.Add(this.btnFileOpen);
            this.gbImportFile.Controls.Add(this.lblImportFile);
            this.gbImportFile.Location = new System.Drawing.Point(252, 12);
            this.gbImportFile.Name = "gbImportFile";
            this.gbImportFile.Size = new System.Drawing.Size(316, 64);
            this.gbImportFile.TabIndex = 1;
            this.gbImportFile.TabStop = false;
            this.gbImportFile.Text = "インポートファイル";
            // 
            // btnFileOpen
            // 
            this.btnFileOpen.Image = ((System.Drawing.Image)(resources.GetObject("btnFileOpen.Image")));
            this.btnFileOpen.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.btnFileOpen.Location = new System.Drawing.Point(280, 26);
            this.btnFileOpen.Name = "btnFileOpen";
            this.btnFileOpen.Size = new System.Drawing.Size(24, 24);
            this.btnFileOpen.TabIndex = 1;
            this.btnFileOpen.UseVisualStyleBackColor = true;
            this.btnFileOpen.Click += new System.EventHandler(this.btnFileOpen_Click);
            // 
            // lblImportFile
            // 
            this.lblImportFile.AllowDrop = true;
            this.lblImportFile.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblImportFile.Location = new System.Drawing.Point(16, 24);
            this.lblImportFile.Name = "lblImportFile";
            this.lblImportFile.Size = new System.Drawing.Size(256, 28);
            this.lblImportFile.TabIndex = 0;
            this.lblImportFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(580, 16);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(91, 23);
            this.btnImport.TabIndex = 3;
            this.btnImport.Text = "インポート";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            this.btnImport.EnabledChanged += new System.EventHandler(this.btnImport_EnabledChanged);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(580, 52);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(91, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // chkHeaderDisregard
            // 
            this.chkHeaderDisregard.AutoSize = true;
            this.chkHeaderDisregard.Location = new System.Drawing.Point(16, 24);
            this.chkHeaderDisregard.Name = "chkHeaderDisregard";
            this.chkHeaderDisregard.Size = new System.Drawing.Size(113, 16);
            this.chkHeaderDisregard.TabIndex = 0;
            this.chkHeaderDisregard.Text = "先頭行は無視する";
            this.chkHeaderDisregard.UseVisualStyleBackColor = true;
            this.chkHeaderDisregard.CheckedChanged += new System.EventHandler(this.chkHeaderDisregard_CheckedChanged);
            // 
            // gbPreview
            // 
            this.gbPreview.Controls.Add(this.btnRefresh);
            this.gbPreview.Controls.Add(this.chkHeaderDisregard);
            this.gbPreview.Controls.Add(this.lvPreview);
            this.gbPreview.Location = new System.Drawing.Point(252, 88);
            this.gbPreview.Name = "gbPreview";
            this.gbPreview.Size = new System.Drawing.Size(420, 276);
            this.gbPreview.TabIndex = 2;
            this.gbPreview.TabStop = false;
            this.gbPreview.Text = "プレビュー";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(328, 20);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 2;
            this.btnRefresh.Text = "再読込";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.chkHeaderDisregard_CheckedChanged);
            // 
            // lvPreview
            // 
            this.lvPreview.FullRowSelect = true;
            this.lvPreview.Location = new System.Drawing.Point(16, 52);
            this.lvPreview.MultiSelect = false;
            this.lvPreview.Name = "lvPreview";
            this.lvPreview.Size = new System.Drawing.Size(388, 208);
            this.lvPreview.TabIndex = 1;
            this.lvPreview.UseCompatibleStateImageBehavior = false;
            this.lvPreview.View = System.Windows.Forms.View.Details;
            // 
            // btnReverse
            // 
            this.btnReverse.Location = new System.Drawing.Point(28, 352);
            this.btnReverse.Name = "btnReverse";
            this.btnReverse.Size = new System.Drawing.Size(72, 23);
            this.btnReverse.TabIndex = 5;
            this.btnReverse.Text = "選択反転";
            this.btnReverse.UseVisualStyleBackColor = true;
            this.btnReverse.Click += new System.EventHandler(this.btnReverse_Click);
            // 
            // frmCsvImport
            // 
            this.AcceptButton = this.btnImport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(686, 378);
            this.Controls.Add(this.btnReverse);
            this.Controls.Add(this.gbPreview);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.gbImportFile);
            this.Controls.Add(this.gbColumns);
            this.Name = "frmCsvImport";
            this.Text = "CSVファイル インポート";
            this.Load += new System.EventHandler(this.frmCsvImport_Load);
            this.gbColumns.ResumeLayout(false);
            this.gbImportFile.ResumeLayout(false);
            this.gbPreview.ResumeLayout(false);
            this.gbPreview.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
