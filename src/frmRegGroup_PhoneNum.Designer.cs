namespace VR_SecurityUser
{
    partial class frmRegGroup_PhoneNum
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

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.gbSelectPhoneNum = new System.Windows.Forms.GroupBox();
            this.btnDelAll = new System.Windows.Forms.Button();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnAddAll = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.ucEntry = new UCPhoneNumList();
            this.ucSelect = new UCPhoneNumList();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbSelectPhoneNum.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSelectPhoneNum
            // 
            this.gbSelectPhoneNum.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbSelectPhoneNum.Controls.Add(this.btnDelAll);
            this.gbSelectPhoneNum.Controls.Add(this.btnDel);
            this.gbSelectPhoneNum.Controls.Add(this.btnAddAll);
            this.gbSelectPhoneNum.Controls.Add(this.btnAdd);
            this.gbSelectPhoneNum.Controls.Add(this.ucEntry);
            this.gbSelectPhoneNum.Controls.Add(this.ucSelect);
            this.gbSelectPhoneNum.Location = new System.Drawing.Point(12, 12);
            this.gbSelectPhoneNum.Name = "gbSelectPhoneNum";
            this.gbSelectPhoneNum.Size = new System.Drawing.Size(992, 482);
            this.gbSelectPhoneNum.TabIndex = 0;
            this.gbSelectPhoneNum.TabStop = false;
            this.gbSelectPhoneNum.Text = "電話番号の選択";
            // 
            // btnDelAll
            // 
            this.btnDelAll.Location = new System.Drawing.Point(448, 324);
            this.btnDelAll.Name = "btnDelAll";
            this.btnDelAll.Size = new System.Drawing.Size(96, 23);
            this.btnDelAll.TabIndex = 4;
            this.btnDelAll.Text = "<< すべて削除";
            this.btnDelAll.UseVisualStyleBackColor = true;
            this.btnDelAll.Click += new System.EventHandler(this.btnDelAll_Click);
            // 
            // btnDel
            // 
            this.btnDel.Location = new System.Drawing.Point(448, 176);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(96, 23);
            this.btnDel.TabIndex = 2;
            this.btnDel.Text = "<< 削除";
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // btnAddAll
            // 
            this.btnAddAll.Location = new System.Drawing.Point(448, 284);
            this.btnAddAll.Name = "btnAddAll";
            this.btnAddAll.Size = new System.Drawing.Size(96, 23);
            this.btnAddAll.TabIndex = 3;
            this.btnAddAll.Text = "すべて追加 >>";
            this.btnAddAll.UseVisualStyleBackColor = true;
            this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(448, 136);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(96, 23);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "追加 >>";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // ucEntry
            // 
            this.ucEntry.AllItemsCount = 0;
            this.ucEntry.CountLabelVisible = true;
            this.ucEntry.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.ucEntry.Location = new System.Drawing.Point(556, 28);
            this.ucEntry.MinimumSize = new System.Drawing.Size(300, 200);
            this.ucEntry.Name = "ucEntry";
            this.ucEntry.NoteComboVisible = false;
            this.ucEntry.PhoneNums = new System.Windows.Forms.ListViewItem[0];
            this.ucEntry.Size = new System.Drawing.Size(420, 436);
            this.ucEntry.TabIndex = 5;
            this.ucEntry.ListViewSelectIndexChanged += new UCPhoneNumList.ListViewSelectIndexChangeEventHandler(this.ucEntry_ListViewSelectIndexChanged);
            // 
            // ucSelect
            // 
            this.ucSelect.AllItemsCount = 0;
            this.ucSelect.CountLabelVisible = true;
            this.ucSelect.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.ucSelect.Location = new System.Drawing.Point(16, 28);
            this.ucSelect.MinimumSize = new System.Drawing.Size(300, 200);
            this.ucSelect.Name = "ucSelect";
            this.ucSelect.NoteComboVisible = true;
            this.ucSelect.PhoneNums = new System.Windows.Forms.ListViewItem[0];
            this.ucSelect.Size = new System.Drawing.Size(420, 436);
            this.ucSelect.TabIndex = 0;
            this.ucSelect.ListViewSelectIndexChanged += new UCPhoneNumList.ListViewSelectIndexChangeEventHandler(this.ucSelect_ListViewSelectIndexChanged);
            this.ucSelect.NoteComboSelectIndexChanged += new UCPhoneNumList.NoteComboSelectIndexChangeEventHandler(this.ucSelect_NoteComboSelectIndexChanged);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(800, 508);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(91, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(912, 508);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(91, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmRegGroup_PhoneNum
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1018, 546);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.gbSelectPhoneNum);
            this.Name = "frmRegGroup_PhoneNum";
            this.Text = "所属電話番号設定";
            this.Load += new System.EventHandler(this.frmRegGroup_PhoneNum_Load);
            this.gbSelectPhoneNum.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbSelectPhoneNum;
        private System.Windows.Forms.Button btnDelAll;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.Button btnAddAll;
        private System.Windows.Forms.Button btnAdd;
        private UCPhoneNumList ucEntry;
        private UCPhoneNumList ucSelect;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
