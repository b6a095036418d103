/*
 * Base dialog form with a fixed single border, no control box or minimize and maximize buttons, no
 * taskbar entry, centred on its parent. Setting Movable to false stops the user dragging it by its
 * title bar, and without a control box the window class also gets the save-bits style.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VR_SecurityUser
{
	public class CDialogForm : System.Windows.Forms.Form
	{
		///<summary>
		///ウィンドウをリサイズできなくするために必要
		///</summary>
		protected const int WM_NCHITTEST = 0x0084;
		protected const int HTCLIENT = 1;
		protected const int HTCAPTION = 2;
	
	  ///<summary>
		///WndProc と CreateParams をprotected に設定
	  ///</summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);

			// After default hit-testing, a caption hit is reported as client area when Movable is
			// false, so dragging the title bar no longer moves the form; other results are kept.
			if(!movable && m.Msg == WM_NCHITTEST)
			{
				if(m.Result.ToInt32() == HTCAPTION)
				{
					m.Result = new IntPtr(HTCLIENT);
				}
			}
		}

		///<summary>
		///自分のウィンドウを変更可能
		///</summary>
		protected override CreateParams CreateParams
		{
			get
			{
				// With a control box, the default parameters are used unchanged.
				if(ControlBox)
				{
					return base.CreateParams;
				}
				else
				{
					CreateParams cp = base.CreateParams;

					cp.ClassStyle = cp.ClassStyle | 0x0200;//CS_SAVEBITS;
					return cp;
				}
			}
		}

		///<summary>
		///フォーム移動の可否
		///</summary>
		private bool movable = true;
		[Category("ウィンドウ スタイル"),
		Description("フォームの移動を許可するかどうかを設定します。"),
		DefaultValue(true)]
		public bool Movable
		{
			get { return movable; }
			set { movable = value; }
		}

		///<summary>
		///フォームのデストラクタ
		///</summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		///<summary>
		/// ユーザー定義の変数です。
		///</summary>
		private System.ComponentModel.IContainer components;
		///<summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		///</summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDialogForm));
			this.SuspendLayout();
			// 
			// CDialogForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CDialogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CDialogForm";
			this.ResumeLayout(false);
		}
		///<summary>
		///コンストラクタです。
		///</summary>
		public CDialogForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			this.InitializeComponent();
		}
	}
}
