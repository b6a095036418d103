/*
 * Label with a transparent background. The style flag is set first, since WinForms rejects
 * Color.Transparent as a BackColor without it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VR_SecurityUser
{
	/// <summary>
	/// 背景を透過するラベル（プログレスバーの上に件数を表示する）
	/// </summary>
	public class CTransparentLabel : Label
	{
		public CTransparentLabel()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}
	}
}
