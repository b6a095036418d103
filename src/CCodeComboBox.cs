using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VR_SecurityUser
{
	/// <summary>
	/// 登録済一覧から空きコードを選択するコンボボックス
	/// </summary>
	public class CCodeComboBox : ComboBox
	{
		//	メンバー変数

		private short[] _UsedCodes = new short[1];	//登録済コード
		private short _Minimum = 1;
		private short _Maximum = 100;
		private string ADD_TEXT_FORMAT = "{0:D3}";	//（表示する）空きコードの書式

		//	プロパティ

		/// <summary>
		/// コードの最小値を設定します。
		/// </summary>
		[Category("データ"),
		Description("コードの最小値を設定します。"),
		DefaultValue(1),
		EditorBrowsable(EditorBrowsableState.Always)]
		public short Minimum
		{
			get { return _Minimum; }
			set { _Minimum = value; }
		}

		/// <summary>
		/// コードの最大値を設定します。
		/// </summary>
		[Category("データ"),
		Description("コードの最大値を設定します。"),
		DefaultValue(100),
		EditorBrowsable(EditorBrowsableState.Always)]
		public short Maximum
		{
			get	{ return _Maximum; }
			set
			{
				_Maximum = value;

				// Widths are padded to match the maximum, e.g. 7 shows as "007" below 1000 and
				// "0007" from 1000 up. AddUnusedCodes sets its maximum through here too; Minimum
				// leaves the format as it is.
				if(_Maximum < 1000) { ADD_TEXT_FORMAT = "{0:D3}"; }
				else { ADD_TEXT_FORMAT = "{0:D4}"; }
			}
		}


		/// <summary>
		/// 空きコードの書式を返します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TextFormat { get { return ADD_TEXT_FORMAT; } }

		//	メソッド

		/// <summary>
		/// 登録済みリストから空きコードを認識してアイテムに登録します。
		/// </summary>
		/// <param name="lvList">登録済レコード</param>
		/// <param name="min">コードの最小値</param>
		/// <param name="max">コードの最大値</param>
		public void AddUnusedCodes(ListView lvList, short min, short max)
		{
			// The maximum goes through its setter, so the display format follows it.
			_Minimum = min;
			Maximum = max;

			//登録済み（ソート済み）コード
			SortUsedCodes(lvList);
			//登録対象コード
			short regCode = _Minimum;
			short usdCode = 0;

			// Items are appended, not cleared, so calling this twice lists the free codes twice.
			BeginUpdate();

			// Merge walk over the sorted used codes. With used {2,5}, min 1 and max 6 it adds 001,
			// 003, 004, 006. A duplicate used code is skipped by the "less than" branch, and so is
			// the initial zero entry when min is at least 1.
			while(regCode <= _Maximum)
			{
				if(usdCode >= _UsedCodes.Length)
				{
					//登録済コードがなくなった
					Items.Add(string.Format(ADD_TEXT_FORMAT, regCode++));
				}
				else
				{
					if(_UsedCodes[usdCode] > regCode)
					{
						//次の登録済コードまでに空き(未登録)コードがある
						Items.Add(string.Format(ADD_TEXT_FORMAT, regCode++));
					}
					else if(_UsedCodes[usdCode] < regCode)
					{
						//次の登録済コードまでは未チェックの登録済コード？ 次のチェック
						++usdCode;
					}
					else
					{
						//未登録コードではないので次のコードへ
						++usdCode;
						++regCode;
					}
				}
			}

			// Setting SelectedIndex to 0 on an empty list would throw, so this only runs when at
			// least one code is free.
			if(Items.Count > 0)
			{
				this.SelectedIndex = 0;
			}

			EndUpdate();
		}

		/// <summary>
		/// 登録済みコードを取得し、ソートします。
		/// </summary>
		/// <param name="lvList">コードを含んだレコードリスト</param>
		private void SortUsedCodes(ListView lvList)
		{
			// With an empty list the previous array is kept, or the initial one-element {0}.
			// short.Parse throws if an item's text is not a number in short range.
			if(lvList.Items.Count > 0)
			{
				_UsedCodes = new short[lvList.Items.Count];

				for(int i = 0; i < lvList.Items.Count; i++)
				{
					_UsedCodes[i] = short.Parse(lvList.Items[i].Text);
				}
				Array.Sort(_UsedCodes);
			}
		}

		/// <summary>
		/// 編集中の行情報をセットします。
		/// </summary>
		/// <param name="editCode">編集中の行コード</param>
		public void SetEditCode(short editCode)
		{
			//コードのみ
			Items.Add(string.Format(ADD_TEXT_FORMAT, editCode));

			// DropDownList stops the user typing another code. Index 0 is the edit code only when
			// the list was empty before this call.
			DropDownStyle = ComboBoxStyle.DropDownList;
			this.SelectedIndex = 0;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.TabStop = false;
		}
	}
}
