/*
 * Dialog that shows the phone numbers of the given group codes in a UCPhoneNumList. The codes are
 * kept from the constructor and loaded in the Load handler under a wait cursor. The single close
 * button is both accept and cancel button, so Enter and Esc both close with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
	/// <summary>
	/// 選択したグループに所属する電話番号を確認するダイアログ
	/// </summary>
	public class frmCheckPhoneNum : CDialogForm
	{
		private short[] _GroupCodes;
		private System.ComponentModel.IContainer components = null;
		private UCPhoneNumList ucPhoneNumList;
		private Button btnClose;

		/// <param name="groupCodes">表示するグループのコード</param>
		public frmCheckPhoneNum(short[] groupCodes)
		{
			InitializeComponent();
			_GroupCodes = groupCodes;
		}

		private void frmCheckPhoneNum_Load(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			ucPhoneNumList.ReadPhoneNumInGroup(_GroupCodes);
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
			this.ucPhoneNumList = new UCPhoneNumList();
			this.btnClose = new Button();
			this.SuspendLayout();
			// 
			// ucPhoneNumList
			// 
			this.ucPhoneNumList.AllItemsCount = 0;
			this.ucPhoneNumList.CountLabelVisible = true;
			this.ucPhoneNumList.ImeMode = ImeMode.Disable;
			this.ucPhoneNumList.Location = new Point(12, 12);
			this.ucPhoneNumList.MinimumSize = new Size(300, 200);
			this.ucPhoneNumList.Name = "ucPhoneNumList";
			this.ucPhoneNumList.NoteComboVisible = false;
			this.ucPhoneNumList.Size = new Size(490, 400);
			this.ucPhoneNumList.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Location = new Point(411, 424);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(91, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "閉じる";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// frmCheckPhoneNum
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(514, 459);
			this.Controls.Add(this.ucPhoneNumList);
			this.Controls.Add(this.btnClose);
			this.Name = "frmCheckPhoneNum";
			this.Text = "電話番号確認";
			this.Load += new EventHandler(this.frmCheckPhoneNum_Load);
			this.ResumeLayout(false);
		}
	}
}
