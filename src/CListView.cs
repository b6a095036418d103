using System.Windows.Forms;

namespace VR_SecurityUser
{
	/// <summary>
	/// リストビューコントロールのカスタマイズ
	/// </summary>
	public class CListView : ListView
	{
		/// <summary>
		/// リスト一覧操作タイプ
		/// </summary>
		public enum CheckType
		{
			/// <summary>
			/// 全選択
			/// </summary>
			Select,
			/// <summary>
			/// 選択の反転
			/// </summary>
			Reverse,
			/// <summary>
			/// 選択の解除
			/// </summary>
			Release,
		};
		
		//	メンバー変数
		CListViewItemComparer _ItemComparer = new CListViewItemComparer();
		bool _IsUpdating;

		//	プロパティ

		/// <summary>
		/// リストビューアイテムソーターのプロパティ
		/// </summary>
		public CListViewItemComparer ItemComparer
		{
			// Assigning ListViewItemSorter sorts the items at once. A null comparer turns off
			// sorting on header clicks.
			set { _ItemComparer = value; ListViewItemSorter = _ItemComparer; }
		}

		/// <summary>
		/// リスト編集中かどうかを返します。
		/// </summary>
		public bool IsUpdating { get { return _IsUpdating; } }

		//　メソッド宣言
		/// <summary>
		/// 編集中の描画抑制を明示的に設定します。
		/// </summary>
		public new void BeginUpdate()
		{
			// This is a single flag, not a counter. One EndUpdate clears it even when an outer
			// BeginUpdate is still pending.
			_IsUpdating = true;
			base.BeginUpdate ();
		}

		/// <summary>
		/// 編集中の描画抑制を解除します。
		/// </summary>
		public new void EndUpdate()
		{
			_IsUpdating = false;
			base.EndUpdate ();
		}

		/// <summary>
		/// リスト描画の配置変更の抑制を設定
		/// （EndUpdate() 時に、表示有無変更にによる位置変更を抑制）
		/// 登録済リストの参照を開始
		/// </summary>
		public void BeginListRead()
		{
			//描画を抑制した状態で
			BeginUpdate();	//描画を中止する設定

			//並べ替えを無効にする
			ListViewItemSorter = null;
		}

		/// <summary>
		/// リストの配置変更の抑制を解除し、描画を再開する
		/// 登録済リストの参照を終了
		/// </summary>
		/// <param name="selected">アイテムの選択の有無</param>
		public void EndListRead(bool selected)
		{
			// Reinstalling the sorter re-sorts the rows read in unsorted, so the top row and the
			// colours are taken after this.
			ListViewItemSorter = _ItemComparer;

			if(!selected)
			{
				//先頭行を選択状態として描画
				if(Items.Count > 0)
				{
					Items[0].Selected = true;
				}
			}

			if(Items.Count > 0)
			{
				// With selected true, the caller must already have selected an item, or
				// SelectedIndices[0] throws.
				EnsureVisible(SelectedIndices[0]);
				BackColorChange();
			}

			EndUpdate();	//先ほど中止した処理を実施
		}

		/// <summary>
		/// リストビューの背景色を交互に変更する。
		/// </summary>
		public void BackColorChange()
		{
			for(int i = 0; i < Items.Count; i++)
			{
				// Colour follows display position: row 0 gets the even colour. It must be rerun
				// after any sort or insertion.
				if(i % 2 == 0)
				{
					Items[i].BackColor = Program.LISTVIEW_EVENROW_COLOR;
				}
				else
				{
					Items[i].BackColor = Program.LISTVIEW_ODDROW_COLOR;
				}
			}
		}

		/// <summary>
		/// リストビューで一括してチェックを変更する
		/// </summary>
		/// <param name="mode">CListView.CheckType の種類</param>
		public void ChangeItemCheck(CheckType mode)
		{
			// The cursor is restored to Default, not to whatever it was before.
			this.Cursor = Cursors.WaitCursor;

			BeginUpdate();
			for(int i = 0; i < Items.Count; i++)
			{
				switch(mode)
				{
					case CheckType.Select:
						// Each Checked change still raises the item check events. The update
						// wrapper only holds back redrawing.
						Items[i].Checked = true;
						break;

					case CheckType.Reverse:
						Items[i].Checked = !Items[i].Checked;
						break;

					case CheckType.Release:
						Items[i].Checked = false;
						break;
				}
			}
			EndUpdate();

			this.Cursor = Cursors.Default;
		}

		//	メソッドオーバーライド

		/// <summary>
		/// ヘッダがクリックされたときのイベントを上書きします。
		/// </summary>
		/// <param name="e">ヘッダのイベントハンドラ</param>
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);

			//ソーターが未確定ならソートしない
			if(_ItemComparer == null)
			{
				// Sorting is skipped when no comparer is set.
				return;
			}

			//ソータがセットされていなければセットする
			if(ListViewItemSorter == null)
			{
				// BeginListRead leaves the sorter null, so it is restored here before sorting.
				ListViewItemSorter = _ItemComparer;
			}

			//一時的に描画停止
			BeginUpdate();

			//クリックされた列にデータをセット
			_ItemComparer.Column = e.Column;

			//リストを再描画しソート
			Sort();

			//次行と同じ色にならないように背景交互色を切り替える
			BackColorChange();

			//保留していた描画再開
			EndUpdate();
		}

		/// <summary>
		/// キーを押したときの処理を実装します。
		/// </summary>
		/// <param name="e">KeyDown のイベントハンドラ</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Ctrl+A selects all rows only in multi-select mode. The base call still runs so
			// KeyDown handlers see the key.
			if(MultiSelect)
			{
				//Ctrl+A キーで全行を選択、
				if(e.KeyCode == Keys.A && e.Control)
				{
					foreach(ListViewItem item in Items)
					{
						item.Selected = true;
					}
				}
			}
			base.OnKeyDown (e);
		}
	}
}
