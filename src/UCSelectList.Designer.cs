namespace VR_SecurityUser
{
    partial class UCSelectList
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
            this.gbSelect = new System.Windows.Forms.GroupBox();
            this.btnShowPhoneNum = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.ucCheckCount = new VR_SecurityUser.UCListItemCountLabel();
            this.lvSelect = new VR_SecurityUser.CListView();
            this.btnRelease = new System.Windows.Forms.Button();
            this.gbSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSelect
            // 
            this.gbSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbSelect.Controls.Add(this.btnShowPhoneNum);
            this.gbSelect.Controls.Add(this.btnSelect);
            this.gbSelect.Controls.Add(this.ucCheckCount);
            this.gbSelect.Controls.Add(this.lvSelect);
            this.gbSelect.Controls.Add(this.btnRelease);
            this.gbSelect.Location = new System.Drawing.Point(0, 0);
            this.gbSelect.Name = "gbSelect";
            this.gbSelect.Size = new System.Drawing.Size(284, 388);
            this.gbSelect.TabIndex = 0;
            this.gbSelect.TabStop = false;
            this.gbSelect.Text = "管理グループ";
            // 
            // btnShowPhoneNum
            // 
            this.btnShowPhoneNum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShowPhoneNum.Location = new System.Drawing.Point(180, 348);
            this.btnShowPhoneNum.Name = "btnShowPhoneNum";
            this.btnShowPhoneNum.Size = new System.Drawing.Size(87, 23);
            this.btnShowPhoneNum.TabIndex = 5;
            this.btnShowPhoneNum.Text = "電話番号確認";
            this.btnShowPhoneNum.UseVisualStyleBackColor = true;
            this.btnShowPhoneNum.Visible = false;
            this.btnShowPhoneNum.Click += new System.EventHandler(this.btnShowPhoneNum_Click);
            // 
            // btnSelect
            // 
            this.btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSelect.Location = new System.Drawing.Point(16, 348);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(56, 23);
            this.btnSelect.TabIndex = 1;
            this.btnSelect.Tag = "";
            this.btnSelect.Text = "全選択";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.ListViewCheckButton_Click);
            // 
            // ucCheckCount
            // 
            this.ucCheckCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ucCheckCount.Location = new System.Drawing.Point(176, 12);
            this.ucCheckCount.Name = "ucCheckCount";
            this.ucCheckCount.Size = new System.Drawing.Size(92, 12);
            this.ucCheckCount.TabIndex = 4;
            this.ucCheckCount.TabStop = false;
            // 
            // lvSelect
            // 
            this.lvSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvSelect.CheckBoxes = true;
            this.lvSelect.FullRowSelect = true;
            this.lvSelect.HideSelection = false;
            this.lvSelect.Location = new System.Drawing.Point(16, 28);
            this.lvSelect.Name = "lvSelect";
            this.lvSelect.ShowItemToolTips = true;
            this.lvSelect.Size = new System.Drawing.Size(252, 310);
            this.lvSelect.TabIndex = 0;
            this.lvSelect.UseCompatibleStateImageBehavior = false;
            this.lvSelect.View = System.Windows.Forms.View.Details;
            this.lvSelect.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvSelect_ItemChecked);
            // 
            // btnRelease
            // 
            this.btnRelease.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRelease.Location = new System.Drawing.Point(88, 348);
            this.btnRelease.Name = "btnRelease";
            this.btnRelease.Size = new System.Drawing.Size(56, 23);
            this.btnRelease.TabIndex = 2;
            this.btnRelease.Tag = "";
            this.btnRelease.Text = "全解除";
            this.btnRelease.UseVisualStyleBackColor = true;
            this.btnRelease.Click += new System.EventHandler(this.ListViewCheckButton_Click);
            // 
            // UCSelectList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbSelect);
            this.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.MinimumSize = new System.Drawing.Size(284, 388);
            this.Name = "UCSelectList";
            this.Size = new System.Drawing.Size(284, 388);
            this.gbSelect.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbSelect;
        public CListView lvSelect;
        private VR_SecurityUser.UCListItemCountLabel ucCheckCount;
        private System.Windows.Forms.Button btnRelease;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Button btnShowPhoneNum;
    }
}
