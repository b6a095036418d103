/*
 * Paints the two counts as checked / all, right-aligned and vertically centred. The properties are
 * write-only, and each setter calls Invalidate so the new value shows on the next paint.
 * frmListGroup feeds it the listed group count and the capacity.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
	/// <summary>
	/// 一覧の件数（選択件数 / 全件数）を右寄せで表示するコントロール
	/// </summary>
	public class UCListItemCountLabel : UserControl
	{
		private int _CheckedItemsCount;
		private int _AllItemsCount;

		public UCListItemCountLabel()
		{
			InitializeComponent();
		}

		#region プロパティ
		/// <summary>
		/// 選択件数を設定します。
		/// </summary>
		public int CheckedItemsCount
		{
			set { _CheckedItemsCount = value; Invalidate(); }
		}

		/// <summary>
		/// 全件数を設定します。
		/// </summary>
		public int AllItemsCount
		{
			set { _AllItemsCount = value; Invalidate(); }
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			//高さが文字より低くても切らずに表示する
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip))
			using (Brush brush = new SolidBrush(ForeColor))
			{
				format.Alignment = StringAlignment.Far;
				format.LineAlignment = StringAlignment.Center;
				// With 1234 and 300 this draws 1,234 / 300, because the #,##0 format adds
				// thousands separators.
				e.Graphics.DrawString(string.Format("{0:#,##0} / {1:#,##0}", _CheckedItemsCount, _AllItemsCount),
					Font, brush, ClientRectangle, format);
			}
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// UCListItemCountLabel
			// 
			this.Name = "UCListItemCountLabel";
			this.Size = new Size(92, 12);
			this.ResumeLayout(false);
		}
	}
}
