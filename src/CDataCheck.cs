/*
 * Checks codes and text typed into forms against a table in the settings database before a row is
 * inserted or updated. Column metadata (name, type, length, display notes) is read once per
 * instance into _Columns on the first lookup, unless the constructor was given it; the checks that
 * take a column name look it up there, except SelectValue. Database checks build a parameterised
 * SELECT and run it through ReadCodeValue. That method combines whether a value came back with the
 * edit mode to give a ResultRowExists value. Each check returns false and leaves the reason in
 * ErrorMessage, and the TextBox and combo overloads also show that message, then focus and select
 * the control. CodeModeChange can switch the mode from Update to Insert, and that mode stays for
 * later checks on the same instance.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Text;

namespace VR_SecurityUser
{
	/// <summary>
	/// データチェック用の汎用関数
	/// </summary>
	public class CDataCheck
	{
		//	定数

		private const string SQL_SELECT_EXISTS_CODE = "SELECT [{3}] FROM [{0}]..[{1}] WHERE [{2}] = @p01";
		private const string SQL_SELECT_EXISTS_DATA = "SELECT [{4}] FROM [{0}]..[{1}] WHERE [{2}] != @p01 AND " +
																							"  [{3}] =  @p02";
		private const string SQL_SELECT_EXISTS_2COLS= "SELECT [{2}] FROM [{0}]..[{1}] WHERE [{2}] != @p01 AND "	+
																							"  [{3}] =  @p02 AND" + 
																							"  [{4}] =  @p03";
		/// <summary>
		/// {0} is the database and {1} the table whose rows are counted.
		/// </summary>
		private const string SQL_SELECT_COUNT_USER = "SELECT COUNT(*) FROM [{0}]..[{1}]";

		//	メンバー変数

		private CSqlServer _db;
		private string _TableName = string.Empty;
		/// <summary>
		/// Starts as the caller's mode and can be changed to Insert by CodeModeChange; it also
		/// decides which ResultRowExists value ReadCodeValue returns.
		/// </summary>
		private RowEditMode _Mode;
		/// <summary>
		/// Column metadata cache: it stays null until the first lookup fills it through
		/// GetColumnInfo, and after that the table's columns are not read again for this instance.
		/// </summary>
		private CSqlView_Table.st_TableInfo[] _Columns;
		/// <summary>
		/// Holds the reason for the last failed check; GetColumnInfo clears it at the start of each
		/// lookup, so it is only meaningful right after a call returned false.
		/// </summary>
		private string _ErrorMessage = string.Empty;
		
		//	プロパティ

		public RowEditMode Mode	{ get { return _Mode; } }
		public string ErrorMessage { get { return _ErrorMessage; } }

		//	コンストラクタ

		public CDataCheck(CSqlServer db, RowEditMode mode, string tableName)
		{
			_db = db;
			_Mode = mode;
			_TableName = tableName;
			// Null means the columns are read from the database on the first lookup.
			_Columns = null;
		}

		public CDataCheck(CSqlServer db, RowEditMode mode, string tableName, CSqlView_Table.st_TableInfo[] columns)
		{
			_db = db;
			_Mode = mode;
			_TableName = tableName;
			// A supplied array is used as is, so the database read is skipped, and a column
			// missing from it makes lookups fail with the invalid column message.
			_Columns = columns;
		}

		//	メソッド宣言

		/// <summary>
		/// コードテキストボックスを参照して最新の編集モードを設定、
		/// コードの重複チェックを行います。
		/// </summary>
		/// <param name="txtCode">コードテキストボックス</param>
		/// <param name="codeName">コードカラム名</param>
		/// <param name="mode">編集モード</param>
		public bool DuplicationCode(TextBox txtCode, string codeName, ref RowEditMode mode)
		{
			string wCodeNotes = string.Empty;
			// An empty wCodeNotes makes TextValue fill it with the column's display notes, which
			// CodeModeChange then uses in its messages.
			bool ret = TextValue(txtCode.Text, codeName, ref wCodeNotes);
			if(!ret)
			{
				//テキストチェック NG
				MessageBox.Show(_ErrorMessage, txtCode.FindForm().Text, 
												MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}

			// The existence query only runs when the text passed. CodeModeChange shows its own
			// dialogs, so this method shows at most one.
			if(ret)
			{
				//テキストチェック OK
				ResultRowExists rowExists = CodeExists(txtCode.Text, codeName);
				ret = CodeModeChange(rowExists, txtCode.FindForm().Text, wCodeNotes);
			}

			if(!ret)
			{
				txtCode.Focus();
				txtCode.SelectAll();
			}

			// The caller's mode is overwritten with _Mode whatever the result, so a Yes answer in
			// CodeModeChange reaches the caller as Insert.
			mode = _Mode;

			return ret;
		}

		/// <summary>
		/// コンボボックスを参照して最新の編集モードを設定、
		/// コードの重複チェックを行います。
		/// </summary>
		public bool DuplicationCode(CCodeComboBox cboCode, string codeName, ref RowEditMode mode, short min, short max)
		{
			string wCodeNotes = string.Empty;
			// Kept as object because NumberValue replaces it with the parsed short on success.
			object retCode = cboCode.Text;

			bool ret = NumberValue(ref retCode, codeName, ref wCodeNotes, min, max);
			if(!ret)
			{
				//テキストチェック NG
				MessageBox.Show(_ErrorMessage, cboCode.FindForm().Text, 
				                				MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}

			// The existence query is given the combo's text as typed, not the parsed number.
			if(ret)
			{
				//テキストチェック OK
				ResultRowExists rowExists = CodeExists(cboCode.Text, codeName);
				ret = CodeModeChange(rowExists, cboCode.FindForm().Text, wCodeNotes);
			}

			if(!ret)
			{
				cboCode.Focus();
				cboCode.SelectAll();
			}

			// On success retCode is a short, so TextFormat pads it: "7" with a maximum of 100
			// becomes "007". If NumberValue failed, retCode is still the typed string, and a
			// string ignores the D specifier, so the text is written back unchanged.
			cboCode.Text = string.Format(cboCode.TextFormat, retCode);

			mode = _Mode;

			return ret;
		}

		/// <summary>
		/// 有無を確認した結果の重複チェックを行います。
		/// </summary>
		/// <param name="rowExists">行存在判定結果</param>
		/// <param name="formText">呼び出し元フォームのテキスト</param>
		/// <param name="codeNotes">コードの表示名</param>
		public bool CodeModeChange(ResultRowExists rowExists, string formText, string codeNotes)
		{
			// A failed lookup or query, with the reason already in _ErrorMessage.
			if(rowExists == ResultRowExists.CheckError)
			{
				//行存在エラー
				MessageBox.Show(_ErrorMessage, formText,
													MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			// Inserting a key that already exists is rejected. Updating an existing key (Exists)
			// and inserting a new key (NewRow) fall through to true.
			if(_Mode == RowEditMode.Insert && rowExists == ResultRowExists.InsertExists)
			{
				//新規登録済み
				MessageBox.Show(string.Format("入力された{0}はすでに存在しています。", codeNotes),
													formText, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			// Updating a key that is not stored offers to insert it instead, with No as the
			// default button.
			if(_Mode == RowEditMode.Update && rowExists == ResultRowExists.UpdateNewRow)
			{
				//更新・未登録
				DialogResult wRes = MessageBox.Show(string.Format("入力された{0}は存在していません。" + 
					                                  "\n新規登録しますか？", codeNotes), formText, 
																						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				// Yes changes _Mode to Insert for this instance, so later ReadCodeValue calls
				// report InsertExists or NewRow instead of the Update results.
				if(wRes == DialogResult.Yes)
				{
					//登録モードへ移行
					_Mode = RowEditMode.Insert;
				}
				else
				{
					//チェック終了
					return false;
				}
			}

			//Insert・未登録新規
			//Update ・登録済新規
			//Update・未登録（登録モードへ移行）　は正常判定としてtrue
			return true;
		}

		/// <summary>
		/// 設定データベースの指定テーブルに指定値が存在するかどうかを判定します。
		/// </summary>
		/// <param name="codeVal">入力値</param>
		/// <param name="codeName">入力値を格納している列の名称</param>
		public ResultRowExists CodeExists(object codeVal, string codeName)
		{
			CSqlView_Table.st_TableInfo colCodeInfo = new CSqlView_Table.st_TableInfo();
			// A missing column or a failed metadata read is reported as CheckError, with the
			// reason left in _ErrorMessage by GetColumnInfo.
			if(!GetColumnInfo(codeName, ref colCodeInfo))
			{
				return ResultRowExists.CheckError;
			}

			return CodeExists(codeVal, colCodeInfo);
		}

		/// <summary>
		/// 設定データベースの指定テーブルに指定値が存在するかどうかを判定します。
		/// </summary>
		/// <param name="codeVal">入力値</param>
		/// <param name="codeInfo">入力値を格納している列の列情報</param>
		public ResultRowExists CodeExists(object codeVal, CSqlView_Table.st_TableInfo codeInfo)
		{
			// The column name fills both {2} and {3}, so the query selects the code column itself
			// where it equals @p01, and any value returned means the code is taken.
			string wSql = string.Format(SQL_SELECT_EXISTS_CODE, 
				                          CSqlServer.DB_VR700_SETTING, QuoteName(_TableName), 
																		QuoteName(codeInfo.ColumnName), QuoteName(codeInfo.ColumnName));
			// Type and length come from the column metadata so the parameter matches the column,
			// and Count is taken from the Value array so it agrees with the other arrays.
			CSqlServer.stParameter param;
			param.Type = new DbType[]{codeInfo.Type};
			param.Size = new int[]{codeInfo.Length};
			param.Direction = new ParameterDirection[]{ParameterDirection.Input};
			param.Value = new object[]{codeVal};
			param.Count = param.Value.Length;

			return ReadCodeValue(wSql, param, codeInfo.ColumnNotes);
		}

		/// <summary>
		/// 指定値がnotes を含んだ状態かどうかを判定、使用できない場合はエラー文を返します。
		/// </summary>
		/// <param name="codeVal">入力値</param>
		/// <param name="codeName">入力値を格納している列の列名</param>
		/// <param name="codeNotes">入力値の表示名（指定がなければ、列名で型を照合し表示名を返す）</param>
		public bool TextValue(string codeVal, string codeName, ref string codeNotes)
		{
			// Display notes are looked up only when the caller passed an empty string, and a
			// lookup failure returns false with _ErrorMessage already set.
			if(codeNotes == string.Empty)
			{
				CSqlView_Table.st_TableInfo colCodeInfo = new CSqlView_Table.st_TableInfo();
				if(!GetColumnInfo(codeName, ref colCodeInfo))
				{
					return false;
				}
				codeNotes = colCodeInfo.ColumnNotes;
			}

			// Only the local copy is trimmed. Callers such as DuplicationData still send the
			// untrimmed text to their queries.
			codeVal = codeVal.Trim();

			// Blank or all-space input fails here.
			if(codeVal.Length == 0)
			{
				//未入力
				_ErrorMessage = string.Format("{0}が未入力です。", codeNotes);
				return false;
			}

			// A lone "*" is rejected as a value.
			if(codeVal == "*")
			{
				//（フォーマット順序確認用コード）
				_ErrorMessage = string.Format("{0}に {1} を設定することはできません。", 
					              codeNotes, "*");
				return false;
			}

			return true;
		}

 		/// <summary>
		/// 指定値が指定した範囲内の数値として取得可能かどうかを判定、
		/// 使用できない場合はエラー文を返します。
		/// </summary>
 		/// <param name="codeVal">入力値（数値として参照）</param>
		/// <param name="codeName">入力値を格納している列の列名</param>
		/// <param name="codeNotes">入力値の表示名（指定がなければ、列名で型を照合し表示名を返す）</param>
		/// <param name="min">コードの最小値</param>
		/// <param name="max">コードの最大値</param>
		public bool NumberValue(ref object codeVal, string codeName, ref string codeNotes, short min, short max)
		{
			// As in TextValue, the notes are looked up only when they are empty.
			if(codeNotes == string.Empty)
			{
				CSqlView_Table.st_TableInfo colCodeInfo = new CSqlView_Table.st_TableInfo();
				if(!GetColumnInfo(codeName, ref colCodeInfo))
				{
					return false;
				}
				codeNotes = colCodeInfo.ColumnNotes;
			}

			// TryParse fails both for non-numbers and for values outside the short range, such as
			// "40000", so those get the "integer from min to max" message rather than the range
			// message.
			Int16 wCode;

			//数値として参照できない場合、エラー
			if(!Int16.TryParse(codeVal.ToString(), out wCode))
			{
				_ErrorMessage = string.Format("{0}に {1}～{2} の整数を設定してください。", codeNotes, min, max);
				return false;
			}

			// Bounds are inclusive: with min 1 and max 100, both 1 and 100 pass, while 0 and 101
			// fail.
			if(wCode < min || wCode > max)
			{
				//宣言番号が対応範囲を超えている
				_ErrorMessage = string.Format("{0}は {1}～{2} の範囲で設定してください。", codeNotes, min, max);
				return false;
			}

			// Reached only on success, so the caller's object becomes a boxed short; on failure it
			// keeps its original value.
			codeVal = wCode;

			return true;
		}

		/// <summary>
		/// テキストボックスに入力された文字に対するチェック
		/// </summary>
		/// <param name="workText">入力した文字</param>
		/// <param name="columnName">バイト制限値を持つ、入力文字を格納する列の定義名</param>
		/// <param name="isAnkOnly">入力順序が決まっているデータ？</param>
		/// <param name="isBlankPermit">未入力を許可するかどうか</param>
		public bool TextCheck(string workText, string columnName, bool isAnkOnly, bool isBlankPermit)
		{
			// Blank text skips the TextValue check only when isBlankPermit is set; otherwise blank
			// text and "*" are rejected. The length check runs in both cases.
			if(!(workText.Length == 0 && isBlankPermit))
			{
				// An empty wTxt makes TextValue look up the display notes itself.
				string wTxt = string.Empty;
				if(!TextValue(workText, columnName, ref wTxt))
				{
					return false;
				}
			}

			if(!LengthCheck(workText, columnName, isAnkOnly))
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// テキストボックス内容の重複をチェックします。
		/// </summary>
		/// <param name="txtWork">チェック対象のテキストボックス</param>
		/// <param name="columnName">チェック対象データの列名</param>
		/// <param name="codeName">登録キーの列名</param>
		/// <param name="codeVal">行編集キーの値</param>
		public bool DuplicationData(TextBox txtWork, string columnName, string codeName, object codeVal)
		{
			bool ret = DuplicationData(txtWork.Text, columnName, codeName, codeVal);
			// Shows the reason and puts focus back on the box with its text selected, so the user
			// can correct it at once.
			if(!ret)
			{
				//テキストチェック NG
				MessageBox.Show(_ErrorMessage, txtWork.FindForm().Text,
					                				MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				txtWork.Focus();
				txtWork.SelectAll();
			}
			return ret;
		}
		public bool DuplicationData(string workText, string columnName, string codeName, object codeVal)
		{
			CSqlView_Table.st_TableInfo inputKeyCol = new CSqlView_Table.st_TableInfo();
			// Both the key column and the checked column must exist in the metadata, because their
			// types and lengths type the two parameters.
			if(!GetColumnInfo(codeName, ref inputKeyCol))
			{
				return false;
			}

			CSqlView_Table.st_TableInfo inputTextCol = new CSqlView_Table.st_TableInfo();
			if(!GetColumnInfo(columnName, ref inputTextCol))
			{
				return false;
			}


			// Passing ColumnNotes by ref lets TextValue fill it if the metadata notes are empty.
			// Blank or "*" text fails before any query runs.
			if(!TextValue(workText, columnName, ref inputTextCol.ColumnNotes))
			{
				return false;
			}
			
			// {2} is the key column to exclude and {3}/{4} the checked column, so the query looks
			// for a row other than the one keyed by codeVal that already holds workText.
			string wSql = string.Format(SQL_SELECT_EXISTS_DATA,
				  																	CSqlServer.DB_VR700_SETTING, QuoteName(_TableName), 
																						QuoteName(codeName), QuoteName(columnName), QuoteName(columnName));
			CSqlServer.stParameter param;
			param.Type = new DbType[]{inputKeyCol.Type, inputTextCol.Type};
			param.Size = new int[]{inputKeyCol.Length, inputTextCol.Length};
			param.Direction = new ParameterDirection[]{ParameterDirection.Input, ParameterDirection.Input};
			param.Value = new object[]{codeVal, workText};
			param.Count = param.Value.Length;

			ResultRowExists rowExists = ReadCodeValue(wSql, param, inputTextCol.ColumnNotes);
			if(rowExists == ResultRowExists.CheckError)
			{
				return false;
			}

			//更新時の未登録は（更新データのチェックなので）合法
			if(rowExists == ResultRowExists.InsertExists || rowExists == ResultRowExists.Exists)
			{
				// Another row holding the value counts whether the mode is Update (Exists) or
				// Insert (InsertExists); NewRow and UpdateNewRow mean the value is free.
				_ErrorMessage = string.Format("入力された{0}はすでに存在しています。", inputTextCol.ColumnNotes);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// テキストボックス内容の重複をチェックします。
		/// </summary>
		/// <param name="txtWork">チェック対象のテキストボックスのインスタンス</param>
		/// <param name="columnName">チェック対象データ（txtWork）の列定義名</param>
		/// <param name="codeName">重複チェック対象以外の検索条件となるデータの列定義名</param>
		/// <param name="codeVal">txtWork 以外の検索条件となるデータ値</param>
		/// <param name="anotherColumn">重複した場合に、不備のない状態にするため修正を必要とする別データの列定義名</param>
		public bool DuplicationData(TextBox txtWork, string columnName, string codeName, object codeVal, string anotherColumn)
		{
			bool ret = DuplicationData(txtWork.Text, columnName, codeName, codeVal, anotherColumn);
			if(!ret)
			{
				//テキストチェック NG
				MessageBox.Show(_ErrorMessage, txtWork.FindForm().Text,
					                				MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				txtWork.Focus();
				txtWork.SelectAll();
			}
			return ret;
		}
		public bool DuplicationData(string workText, string columnName, string codeName, object codeVal, string anotherColumn)
		{
			CSqlView_Table.st_TableInfo inputKeyCol = new CSqlView_Table.st_TableInfo();
			if(!GetColumnInfo(codeName, ref inputKeyCol))
			{
				return false;
			}

			CSqlView_Table.st_TableInfo inputTextCol = new CSqlView_Table.st_TableInfo();
			if(!GetColumnInfo(columnName, ref inputTextCol))
			{
				return false;
			}

			CSqlView_Table.st_TableInfo inputAnotherCol = new CSqlView_Table.st_TableInfo();
			// anotherColumn is only looked up for its display notes in the message; it takes no
			// part in the query.
			if(!GetColumnInfo(anotherColumn, ref inputAnotherCol))
			{
				return false;
			}

			// Same query as the four-argument overload, but the text is not run through TextValue
			// first.
			string wSql = string.Format(SQL_SELECT_EXISTS_DATA,
				  																	CSqlServer.DB_VR700_SETTING, QuoteName(_TableName), 
																						QuoteName(codeName), QuoteName(columnName), QuoteName(columnName));
			CSqlServer.stParameter param;
			param.Type = new DbType[]{inputKeyCol.Type, inputTextCol.Type};
			param.Size = new int[]{inputKeyCol.Length, inputTextCol.Length};
			param.Direction = new ParameterDirection[]{ParameterDirection.Input, ParameterDirection.Input};
			param.Value = new object[]{codeVal, workText};
			param.Count = param.Value.Length;

			ResultRowExists rowExists = ReadCodeValue(wSql, param, inputTextCol.ColumnNotes);
			if(rowExists == ResultRowExists.CheckError)
			{
				return false;
			}

			//参照側チェックなので更新？新規、未登録の結果は求めるデータ
			//禁止事項は登録済みへの更新なので、重複登録不備
			if(rowExists == ResultRowExists.InsertExists || rowExists == ResultRowExists.Exists)
			{
				// The message names anotherColumn's notes as the data already registered under the
				// checked column.
				_ErrorMessage = string.Format("入力された{0}が{1}に登録されています。",
				                              inputAnotherCol.ColumnNotes, inputTextCol.ColumnNotes);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 指定された2列の値の組み合わせの登録状態を判定します。
		/// </summary>
		/// <param name="txtWork1">txtWork2 とcodeVal とから判定する組み合わせテキストのインスタンス</param>
		/// <param name="txtWork2">txtWork1　とcodeVal から判定する組み合わせテキストのインスタンス</param>
		/// <param name="columnName1">txtWork1　の列定義名</param>
		/// <param name="columnName2">txtWork2　の列定義名</param>
		/// <param name="codeName">txtWork1で指定するデータを含んだ行を識別する一意な列定義名</param>
		/// <param name="codeVal">txtWork1で指定するデータを含んだ行を識別するcodeName の列データ</param>
		public bool DuplicationData(TextBox txtWork1, TextBox txtWork2, string columnName1, string columnName2,
																												string codeName, object codeVal)
		{
			bool ret = DuplicationData(txtWork1.Text, txtWork2.Text, columnName1, columnName2, codeName, codeVal);
			if(!ret)
			{
				//テキストチェック NG
				MessageBox.Show(_ErrorMessage, txtWork1.FindForm().Text,
					                				MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				
				txtWork1.Focus();
				txtWork1.SelectAll();
			}
			return ret;
		}
		public bool DuplicationData(string workText1, string workText2, 
																	string columnName1, string columnName2,
																	string codeName, object codeVal)
		{
			CSqlView_Table.st_TableInfo inputTextCol1 = new CSqlView_Table.st_TableInfo();
			if(!GetColumnInfo(columnName1, ref inputTextCol1))
			{
				return false;
			}

			CSqlView_Table.st_TableInfo inputTextCol2 = new CSqlView_Table.st_TableInfo();
			if(!GetColumnInfo(columnName2, ref inputTextCol2))
			{
				return false;
			}

			CSqlView_Table.st_TableInfo inputKeyCol = new CSqlView_Table.st_TableInfo();
			if(!GetColumnInfo(codeName, ref inputKeyCol))
			{
				return false;
			}

			// {2} is the key column, {3} is columnName1 and {4} is columnName2. Parameters are
			// listed in the order @p01 key, @p02 workText1, @p03 workText2.
			string wSql = string.Format(SQL_SELECT_EXISTS_2COLS,
				  																	CSqlServer.DB_VR700_SETTING, QuoteName(_TableName), 
																						QuoteName(codeName), QuoteName(columnName1), QuoteName(columnName2));
			CSqlServer.stParameter param;
			param.Type = new DbType[]{inputKeyCol.Type, inputTextCol1.Type, inputTextCol2.Type};
			param.Size = new int[]{inputKeyCol.Length, inputTextCol1.Length, inputTextCol2.Length};
			param.Direction = new ParameterDirection[]{ParameterDirection.Input, ParameterDirection.Input, ParameterDirection.Input};
			param.Value = new object[]{codeVal, workText1, workText2};
			param.Count = param.Value.Length;

			// The first column's notes label a failed query.
			ResultRowExists rowExists = ReadCodeValue(wSql, param, inputTextCol1.ColumnNotes);
			if(rowExists == ResultRowExists.CheckError)
			{
				return false;
			}

			//参照側チェックなので更新？新規、未登録の結果は求めるデータ
			//禁止事項は登録済みへの更新なので、重複登録不備
			if(rowExists == ResultRowExists.InsertExists || rowExists == ResultRowExists.Exists)
			{
				// Any other row with the same pair is a duplicate, and the message names both
				// columns.
				_ErrorMessage = string.Format("入力された{0}と{1}の組み合わせはすでに登録されています。",
						                          inputTextCol1.ColumnNotes, inputTextCol2.ColumnNotes);
				return false;
			}
			return true;
		}


		/// <summary>
		/// SQL 文を実行して判定結果を返します。
		/// </summary>
		/// <param name="sqlText">Exists 句を含む判定用のSQL文</param>
		/// <param name="paramInfo">プレースホルダを含んだSQL 文に格納するパラメータ情報</param>
		/// <param name="colNotes">実行しているSQL 文中の判定対象データの列定義名</param>
		private ResultRowExists ReadCodeValue(string sqlText, CSqlServer.stParameter paramInfo, string colNotes)
		{
			// Parameters are stored on the shared CSqlServer object before the call, so each query
			// sets them just before it executes.
			_db.ParameterInfo = paramInfo;

			object ret = null;

			// The result depends on both the returned value and _Mode. A value means the key or
			// text is in use (Exists in Update, InsertExists otherwise), and no value means it is
			// free (NewRow in Insert, UpdateNewRow otherwise).
			if(_db.ExecScalar(sqlText, ref ret))
			{
			//	参照できなかった場合　はnull ？

				if(ret != null)
				{
					//判定対象キーが登録済み
					if(_Mode == RowEditMode.Update)
					{
						//更新
						return ResultRowExists.Exists;
					}
					else
					{
						//新規（Insert ）
						return ResultRowExists.InsertExists;
					}
				}
				else
				{
					//判定対象キーが未登録
					if(_Mode == RowEditMode.Insert)
					{
						//新規
						return ResultRowExists.NewRow;
					}
					else
					{
						//　（Update）
						return ResultRowExists.UpdateNewRow;
					}
				}
			}
			else
			{
				//確認失敗、本処理続行不能
				_ErrorMessage = string.Format("{1} 重複チェックに失敗しました。\n{0}", _db.ErrorMessage, colNotes);
				// CheckError carries the database's message, prefixed by the column notes.
				return ResultRowExists.CheckError;
			}
		}

		/// <summary>
		/// テキストボックス内のデータ長チェック用関数（MessageBox で結果を表示）
		/// </summary>
		/// <param name="txtWork">入力文字チェック用のテキストボックス</param>
		/// <param name="columnName">格納文字数の制限数を持った列の定義名</param>
		/// <param name="isAnkOnly">全半角混在不可能なデータ？</param>
		public bool LengthCheck(TextBox txtWork, string columnName, bool isAnkOnly)
		{
			bool ret = LengthCheck(txtWork.Text, columnName, isAnkOnly);
			if(!ret)
			{
				//入力文字長さがオーバー、確認用メッセージを表示
				MessageBox.Show(_ErrorMessage, txtWork.FindForm().Text,
					                				MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				txtWork.Focus();
				txtWork.SelectAll();
			}
			return ret;
		}

		/// <summary>
		/// 文字列長さチェック用関数
		/// </summary>
		/// <param name="workText">入力した文字</param>
		/// <param name="columnName">文字数制限値を持つ列の定義名</param>
		/// <param name="isAnkOnly">制限によって入力文字を限るかどうか</param>
		public bool LengthCheck(string workText, string columnName, bool isAnkOnly)
		{
			//列情報
			CSqlView_Table.st_TableInfo colInfo = new CSqlView_Table.st_TableInfo();
			// A failed lookup returns false with the reason from GetColumnInfo.
			if(!GetColumnInfo(columnName, ref colInfo))
			{
		    return false;
			}

			bool ret = true;

			if(ret)
			{
				//テキスト中に全角文字が含まれている
				if(isAnkOnly)
				{
					// With isAnkOnly set, text fails when Program.LenB differs from its character
					// count.
					if(Program.LenB(workText) != workText.Length)
					{
						_ErrorMessage = string.Format("{0} に全角文字は指定できません。", colInfo.ColumnNotes);
						ret = false;
					}
				}
			}

			if(ret)
			{
				//テキストが有効な文字数を超えている
				if(Program.LenB(workText) > colInfo.Length)
				{
					// The limit is the column's metadata Length compared with Program.LenB, and
					// the message shows both the limit and the actual count.
					_ErrorMessage = string.Format("{0} の最大入力可能文字数({1}バイト) を超えています。"
						                            + "({2}バイト)", colInfo.ColumnNotes,
																		 colInfo.Length, Program.LenB(workText));
					ret = false;
				}
			}

			// Runs only after both earlier checks passed, so the user sees one message at a time.
			if(ret)
			{
				//Unicode 文字が含まれた場合、SqlServer の転送時にエラーが発生するため
				//共用テキストにして返す→一致しなかったので、エラーにする。
				byte[] byteWorkText = Encoding.GetEncoding("Shift_JIS").GetBytes(workText);
				// Encoding to Shift_JIS and decoding again replaces any character the encoding
				// cannot represent, so a mismatch means the text holds such a character.
				if(workText != Encoding.GetEncoding("Shift_JIS").GetString(byteWorkText))
				{
					_ErrorMessage = "使用できない文字が含まれています。";
					ret = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// 設定データベースの指定テーブルから列情報を取得
		/// </summary>
		/// <param name="tableName">情報を取得するスキーマ名</param>
		/// <param name="columns">情報取得先の列情報配列</param>
		private bool GetTableInfo(string tableName, ref CSqlView_Table.st_TableInfo[] columns)
		{
			// A new CSqlView_Table is opened for each call. After a successful open it is closed
			// at the end, whether or not the fill worked.
			CSqlView_Table  viewTable = new CSqlView_Table(tableName);
			if(!viewTable.SqlOpen())
			{
				_ErrorMessage = string.Format("列情報取得時のデータベース接続に失敗しました。({0})",
																			 viewTable.ErrorMessage);
				return false;
			}

			DataTable dt = new DataTable();
			// On failure columns is left as passed in, so a null cache stays null and the next
			// lookup tries again.
			bool ret = viewTable.ExecFill(ref dt);
			if(ret)
			{
				//データを格納
				columns = new CSqlView_Table.st_TableInfo[dt.Rows.Count];

				int i = 0;
				foreach(DataRow dr in dt.Rows)
				{
					columns[i] = new CSqlView_Table.st_TableInfo();
					// Each metadata row is converted into one st_TableInfo by CastTableInfo, in
					// the order the rows come back.
					viewTable.CastTableInfo(dr, ref columns[i]);

					i++;
				}
			}
			else
			{
				_ErrorMessage = string.Format("列情報の取得に失敗しました。({0})", viewTable.ErrorMessage);
			}

			viewTable.SqlClose(true);

			return ret;
		}

		/// <summary>
		/// 設定データベースの指定テーブルから指定した列情報を取得
		/// </summary>
		/// <param name="columnName">情報を取得する列名</param>
		/// <param name="columnInfo">情報取得先の列情報のインスタンス</param>
		private bool GetColumnInfo(string columnName, ref CSqlView_Table.st_TableInfo columnInfo)
		{
			// Uses and fills the instance cache _Columns for this instance's table.
			return GetColumnInfo(_TableName, ref _Columns, columnName, ref columnInfo);
		}

		/// <summary>
		/// 設定データベースの指定テーブルから指定した列情報を取得
		/// </summary>
		/// <param name="tableName">情報を取得するスキーマ名</param>
		/// <param name="columns">情報取得先の列情報配列</param>
		/// <param name="columnName">情報を取得する列名</param>
		/// <param name="columnInfo">情報取得先の列情報のインスタンス</param>
		private bool GetColumnInfo(string tableName, ref CSqlView_Table.st_TableInfo[] columns, 
																					string columnName, ref CSqlView_Table.st_TableInfo columnInfo)
		{
			// Clearing first means a successful lookup leaves no stale message.
			_ErrorMessage = string.Empty;

			// Metadata is read only while the array is null; an empty but non-null array is never
			// reloaded, and every lookup against it fails.
			if(columns == null && !GetTableInfo(tableName, ref columns))
			{
				return false;
			}

			for(int i = 0; i < columns.Length; i++)
			{
				// Names are compared with ==, so the match is exact and case-sensitive, and the
				// first matching entry wins.
				if(columns[i].ColumnName == columnName)
				{
					columnInfo = columns[i];
					return true;
				}
			}

			//指定列が見つからなかった
			_ErrorMessage = "列名が不正です。(" + columnName + ")";
			return false;
		}

		/// <summary>
		/// 指定したテーブルから指定列に含まれた値から別列の項目を取得
		/// </summary>
		/// <param name="tableName">選択先のテーブル名</param>
		/// <param name="keyColumn">指定値が含まれた列（定義）名</param>
		/// <param name="keyVal">指定値</param>
		/// <param name="selColumn">指定値から取得する列（定義）名</param>
		/// <param name="retValue">指定項目の検索結果</param>
		public bool SelectValue(string tableName, string keyColumn, object keyVal, 
														string selColumn, ref object retValue)
		{
			//指定値の検索キーとなる列情報を取得
			CSqlView_Table.st_TableInfo[] columns = null;
			// A local null array makes this lookup read the other table's columns on every call
			// without touching _Columns.
			CSqlView_Table.st_TableInfo keyColumnInfo = new CSqlView_Table.st_TableInfo();
			if(!GetColumnInfo(tableName, ref columns, keyColumn, ref keyColumnInfo))
			{
				return false;
			}

			// Here {2} is the key column and {3} the column whose value is returned.
			string wSql = string.Format(SQL_SELECT_EXISTS_CODE, 
																	CSqlServer.DB_VR700_SETTING, QuoteName(tableName), 
																	QuoteName(keyColumn), QuoteName(selColumn));
			CSqlServer.stParameter param;
			param.Type = new DbType[]{keyColumnInfo.Type};
			param.Size = new int[]{keyColumnInfo.Length};
			param.Direction = new ParameterDirection[]{ParameterDirection.Input};
			param.Value = new object[]{keyVal};
			param.Count = param.Value.Length;

			_db.ParameterInfo = param;

			retValue = null;

			if(_db.ExecScalar(wSql, ref retValue))
			{
				//参照できなかった場合　はnull ？

				if(retValue != null)
				{
					//該当データあり
					return true;
				}
				else
				{
					//該当データ無し
					_ErrorMessage = string.Format("{0}：{1} が存在しません。", keyColumnInfo.ColumnNotes, keyVal);
					// A missing row is an error that names the key column's notes and the searched
					// value.
					return false;
				}
			}
			else
			{
				//確認失敗、本処理続行不能
				_ErrorMessage = string.Format("{1} 存在チェックに失敗しました。\n{0}",
					                            _db.ErrorMessage, keyColumnInfo.ColumnNotes);
				return false;
			}			

		}

		/// <summary>
		/// ユーザーに登録された件数を取得します。
		/// </summary>
		/// <param name="retValue">レコード件数</param>
		public bool GetUserCount(ref object retValue)
		{
			//ユーザーデータ件数を取得
			string wSql = string.Format(SQL_SELECT_COUNT_USER,
				                          CSqlServer.DB_VR700_SETTING, "t_User");
			// No parameters are set for this query. The count comes back in retValue as ExecScalar
			// returns it, and a null result is reported as an error.
			retValue = null;
			if(_db.ExecScalar(wSql, ref retValue))
			{
				if(retValue == null)
				{
					_ErrorMessage = String.Format("{0} 件数が存在しません。", 
						                           	"ユーザー");					
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				_ErrorMessage = String.Format("{1} 件数チェックに失敗しました。\n{0}",
					                            _db.ErrorMessage, "ユーザー");
				return false;
			}
		}

		/// <summary>
		/// 角かっこで囲む識別子をエスケープします。
		/// </summary>
		/// <param name="name">テーブル名または列名</param>
		private static string QuoteName(string name)
		{
			// Doubling ] keeps a name inside its brackets, so a]b is written as [a]]b] in the SQL;
			// a null name is returned as null.
			return name == null ? name : name.Replace("]", "]]");
		}
	}
}
