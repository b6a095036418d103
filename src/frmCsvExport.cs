/*
 * Lets the user choose which columns of a table go into a CSV file and hands that choice to
 * frmProgressExport. On Load, the metadata rows that CSqlView_Table returns for the table name are
 * stored in _TableInfo. Their ColumnNotes are added to clbColumns, all checked and in the same
 * order, so a list index is also an index into _TableInfo. The export click asks for a save path.
 * It then turns the checked indices into a header line and a column-name array and shows the
 * progress dialog modally. The ItemCheck handler keeps some items from being unchecked and, for
 * t_User, links items that share a Seq.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace VR_SecurityUser
{
    /// <summary>
    /// frmCsvExport の概要の説明です。
    /// </summary>
    public class frmCsvExport : CDialogForm
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private string _TableName;
		private string _TableNameDisp;
		/// <summary>
		/// One entry per metadata row, filled on Load in clbColumns order; both handlers index it
		/// with list indices, so the list and this array must stay aligned.
		/// </summary>
		private CSqlView_Table.st_TableInfo[] _TableInfo;
		private System.Windows.Forms.CheckedListBox clbColumns;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.GroupBox gbColumns;
		private System.Windows.Forms.CheckBox chkHeaderOutput;
		private System.Windows.Forms.Button btnExport;
		/// <summary>
		/// True while clbColumns_ItemCheck itself changes other items, so the ItemCheck events
		/// those changes raise return at once instead of recursing.
		/// </summary>
		private bool _ItemCheck;

		public frmCsvExport(string tableName,string tableNameDisp)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			this.InitializeComponent();

			this._TableName = tableName;
			this._TableNameDisp=tableNameDisp;

			this.Text = string.Format("{0}登録 エクスポート",this._TableNameDisp);
		}
        /// <summary>
        /// エクスポートファイルの指定
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private DialogResult SetExportFileName(ref string fileName)
        {
            DialogResult ret = DialogResult.Abort;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "エクスポートファイルの保存先指定";
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dlg.FileName = string.Format("{0}一覧{1}", this._TableNameDisp, ".csv");
                dlg.Filter = string.Format("すべてのﾌｧｲﾙ (*.*)|*.*|ﾃｷｽﾄﾌｧｲﾙ (*{0})|*{0}", ".csv");
                // FilterIndex is 1-based, so 2 preselects the *.csv filter.
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                dlg.ShowHelp = false;
                dlg.CreatePrompt = false;
                dlg.OverwritePrompt = true;
                dlg.CheckFileExists = false;
                dlg.CheckPathExists = true;
                dlg.AddExtension = true;
                dlg.ValidateNames = true;

                ret = dlg.ShowDialog();
                if (ret == DialogResult.OK)
                {
                    // fileName is written only on OK, so on cancel the caller keeps its old value
                    // and goes by the returned result instead.
                    fileName = dlg.FileName;
                }
            }

            return ret;
        }

        private void frmCsvExport_Load(object sender, EventArgs e)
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
                foreach(DataRow dr in dt.Rows)
                {
                    this._TableInfo[index] = new CSqlView_Table.st_TableInfo();
                    sql.CastTableInfo(dr, ref this._TableInfo[index]);
                    
                    this.clbColumns.Items.Add(dr["ColumnNotes"], true);
                    index++;
                }
            }
            // Reached whether or not the fill succeeded; if SqlOpen fails, the method returns
            // before this and the list stays empty.
            sql.SqlClose(true);
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            if (this.clbColumns.CheckedItems.Count == 0)
            {
                MessageBox.Show("出力対象項目を選択してください。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.clbColumns.Focus();
                return;
            }

            string exportFile = string.Empty;
            // Cancelling the save dialog leaves this form open with nothing exported.
            if (this.SetExportFileName(ref exportFile) != DialogResult.OK) { return; }

            StringBuilder header = new StringBuilder();
            string[] colNames = new string[this.clbColumns.CheckedIndices.Count];

            int index = 0;
            // CheckedIndices runs in ascending list order, so header entries and colNames come out
            // in the same order as the list.
            foreach (int chkIdx in this.clbColumns.CheckedIndices)
            {
                if (this.chkHeaderOutput.Checked == true)
                {
                    header.AppendFormat("\"{0}\",", this._TableInfo[chkIdx].ColumnNotes);
                }
                colNames[index++] = this._TableInfo[chkIdx].ColumnName;
            }
            // Each entry ends with a comma, so the last one is trimmed: notes A and B build
            // "A","B", and this turns it into "A","B" without the trailing comma. With the header
            // box unchecked the builder stays empty and this is skipped.
            if (header.Length > 1) { header.Remove(header.Length - 1, 1); }

            DialogResult result;
            using (frmProgressExport dlgRun = new frmProgressExport(this._TableName,exportFile,header.ToString(),colNames))
            {
                result = dlgRun.ShowDialog(this);
            }

            // Setting DialogResult closes this modal form and passes the progress dialog's result
            // back to the caller.
            this.DialogResult = result;
        }

        private void  clbColumns_ItemCheck(object sender, ItemCheckEventArgs e)
{
    // Skips every rule below while this handler is changing linked items itself.
    if (_ItemCheck) { return; }

    if (this._TableName == "t_PhoneGroup")
    {
        // グループ名1～3がﾁｪｯｸ外れないように抑制
        if (e.Index <= 2) { e.NewValue = CheckState.Checked; }
    }
    else
    if (this._TableName == "t_PhoneNum")
    {
        // Index0がﾁｪｯｸ外れないように抑制
        if (e.Index == 0) { e.NewValue = CheckState.Checked; }
    }
    else if (this._TableName == "t_User")
    {
        // Items whose _TableInfo entries share a Seq are checked or unchecked together: if items 3
        // and 4 both have Seq 7, unchecking item 3 also unchecks item 4.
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

    // Index0がﾁｪｯｸ外れないように抑制(必須項目)
    if ((e.Index == 0) && (e.NewValue == CheckState.Unchecked)) { e.NewValue = CheckState.Checked; }
}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.clbColumns = new System.Windows.Forms.CheckedListBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.gbColumns = new System.Windows.Forms.GroupBox();
            this.chkHeaderOutput = new System.Windows.Forms.CheckBox();
            this.btnExport = new System.Windows.Forms.Button();
            this.gbColumns.SuspendLayout();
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
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(256, 52);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(91, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // gbColumns
            // 
            this.gbColumns.Controls.Add(this.chkHeaderOutput);
            this.gbColumns.Controls.Add(this.clbColumns);
            this.gbColumns.Location = new System.Drawing.Point(12, 12);
            this.gbColumns.Name = "gbColumns";
            this.gbColumns.Size = new System.Drawing.Size(228, 380);
            this.gbColumns.TabIndex = 0;
            this.gbColumns.TabStop = false;
            this.gbColumns.Text = "項目選択";
            // 
            // chkHeaderOutput
            // 
            this.chkHeaderOutput.AutoSize = true;
            this.chkHeaderOutput.Checked = true;
            this.chkHeaderOutput.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkHeaderOutput.Location = new System.Drawing.Point(16, 348);
            this.chkHeaderOutput.Name = "chkHeaderOutput";
            this.chkHeaderOutput.Size = new System.Drawing.Size(145, 16);
            this.chkHeaderOutput.TabIndex = 1;
            this.chkHeaderOutput.Text = "先頭行に列名を出力する";
            this.chkHeaderOutput.UseVisualStyleBackColor = true;
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(256, 16);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(91, 23);
            this.btnExport.TabIndex = 1;
            this.btnExport.Text = "エクスポート";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // frmCsvExport
            // 
            this.AcceptButton = this.btnExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(362, 406);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.gbColumns);
            this.Controls.Add(this.btnClose);
            this.Name = "frmCsvExport";
            this.Text = "CSVファイル エクスポート";
            this.Load += new System.EventHandler(this.frmCsvExport_Load);
            this.gbColumns.ResumeLayout(false);
            this.gbColumns.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

	}
}
