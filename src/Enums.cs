namespace VR_SecurityUser
{
	/// <summary>
	/// 行の編集モード
	/// </summary>
	public enum RowEditMode
	{
		Insert,
		Update,
		Invalid,
		/// <summary>登録（Insert の別名）</summary>
		Regist = Insert,
		/// <summary>新規追加（Insert の別名）</summary>
		AddNew = Insert,
	}

	/// <summary>
	/// リストビューの比較モード
	/// </summary>
	public enum ComparerMode
	{
		String,
		Integer,
		DateTime,
		Days,
		CheckBox,
	}

	/// <summary>
	/// 行の存在判定結果
	/// </summary>
	public enum ResultRowExists
	{
		CheckError,
		Exists,
		InsertExists,
		NewRow,
		UpdateNewRow,
	}
}
