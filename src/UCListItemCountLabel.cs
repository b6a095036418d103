using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
	/// <summary>
	/// 一覧の件数（選択件数 / 全件数）を表示するコントロール
	/// </summary>
	public class UCListItemCountLabel : UserControl
	{
		private int _CheckedItemsCount;
		private int _AllItemsCount;
		private Label lblCount;

		public UCListItemCountLabel()
		{
			InitializeComponent();
			ShowCount();
		}

		#region プロパティ
		/// <summary>
		/// 選択件数を設定します。
		/// </summary>
		public int CheckedItemsCount
		{
			set { _CheckedItemsCount = value; ShowCount(); }
		}

		/// <summary>
		/// 全件数を設定します。
		/// </summary>
		public int AllItemsCount
		{
			set { _AllItemsCount = value; ShowCount(); }
		}
		#endregion

		private void ShowCount()
		{
			lblCount.Text = string.Format("{0:#,##0} / {1:#,##0}", _CheckedItemsCount, _AllItemsCount);
		}

		private void InitializeComponent()
		{
			this.lblCount = new Label();
			this.SuspendLayout();
			// 
			// lblCount
			// 
			this.lblCount.Dock = DockStyle.Fill;
			this.lblCount.Location = new Point(0, 0);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new Size(92, 12);
			this.lblCount.TabIndex = 0;
			this.lblCount.TextAlign = ContentAlignment.MiddleRight;
			// 
			// UCListItemCountLabel
			// 
			this.Controls.Add(this.lblCount);
			this.Name = "UCListItemCountLabel";
			this.Size = new Size(92, 12);
			this.ResumeLayout(false);
		}
	}
}
