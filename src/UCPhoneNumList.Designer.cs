namespace VR_SecurityUser
{
    partial class UCPhoneNumList
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.cboNote = new System.Windows.Forms.ComboBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.ucPhoneNumCount = new VR_SecurityUser.UCListItemCountLabel();
            this.lvPhoneNum = new VR_SecurityUser.CListView();
            this.colPhoneNumCode = new System.Windows.Forms.ColumnHeader();
            this.colPhoneNum = new System.Windows.Forms.ColumnHeader();
            this.colDisplayName = new System.Windows.Forms.ColumnHeader();
            this.colOperatorId = new System.Windows.Forms.ColumnHeader();
            this.colNote = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // cboNote
            // 
            this.cboNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNote.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cboNote.FormattingEnabled = true;
            this.cboNote.Location = new System.Drawing.Point(64, 8);
            this.cboNote.Name = "cboNote";
            this.cboNote.Size = new System.Drawing.Size(208, 20);
            this.cboNote.TabIndex = 1;
            this.cboNote.SelectedIndexChanged += new System.EventHandler(this.cboNote_SelectedIndexChanged);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Location = new System.Drawing.Point(0, 12);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(53, 12);
            this.lblNote.TabIndex = 0;
            this.lblNote.Text = "備考選択";
            // 
            // ucPhoneNumCount
            // 
            this.ucPhoneNumCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ucPhoneNumCount.Location = new System.Drawing.Point(396, 12);
            this.ucPhoneNumCount.Name = "ucPhoneNumCount";
            this.ucPhoneNumCount.Size = new System.Drawing.Size(92, 12);
            this.ucPhoneNumCount.TabIndex = 3;
            this.ucPhoneNumCount.TabStop = false;
            // 
            // lvPhoneNum
            // 
            this.lvPhoneNum.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvPhoneNum.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colPhoneNumCode,
            this.colPhoneNum,
            this.colDisplayName,
            this.colOperatorId,
            this.colNote});
            this.lvPhoneNum.FullRowSelect = true;
            this.lvPhoneNum.HideSelection = false;
            this.lvPhoneNum.Location = new System.Drawing.Point(0, 36);
            this.lvPhoneNum.Name = "lvPhoneNum";
            this.lvPhoneNum.Size = new System.Drawing.Size(490, 400);
            this.lvPhoneNum.TabIndex = 2;
            this.lvPhoneNum.UseCompatibleStateImageBehavior = false;
            this.lvPhoneNum.View = System.Windows.Forms.View.Details;
            this.lvPhoneNum.SelectedIndexChanged += new System.EventHandler(this.lvPhoneNum_SelectedIndexChanged);
            // 
            // colPhoneNumCode
            // 
            this.colPhoneNumCode.Text = "電話番号ID";
            this.colPhoneNumCode.Width = 74;
            // 
            // colPhoneNum
            // 
            this.colPhoneNum.Text = "電話番号";
            this.colPhoneNum.Width = 132;
            // 
            // colDisplayName
            // 
            this.colDisplayName.Text = "表示名";
            this.colDisplayName.Width = 132;
            // 
            // colOperatorId
            // 
            this.colOperatorId.Text = "オペレータID";
            this.colOperatorId.Width = 106;
            // 
            // colNote
            // 
            this.colNote.Text = "備考";
            this.colNote.Width = 132;
            // 
            // UCPhoneNumList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.ucPhoneNumCount);
            this.Controls.Add(this.cboNote);
            this.Controls.Add(this.lvPhoneNum);
            this.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "UCPhoneNumList";
            this.Size = new System.Drawing.Size(490, 436);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ColumnHeader colPhoneNumCode;
        private System.Windows.Forms.ColumnHeader colPhoneNum;
        private System.Windows.Forms.ColumnHeader colDisplayName;
        private System.Windows.Forms.ColumnHeader colNote;
        private System.Windows.Forms.ComboBox cboNote;
        private VR_SecurityUser.UCListItemCountLabel ucPhoneNumCount;
        public CListView lvPhoneNum;
        private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.ColumnHeader colOperatorId;
    }
}
