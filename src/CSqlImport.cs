/*
 * Imports one CSV row into t_User, t_PhoneNum or t_PhoneGroup by checking each cell and then
 * running a parameterized INSERT or UPDATE. The row's cells sit in an ArrayList that lines up by
 * position with the column list, and a cell holding "*" means that column was left out. CheckCode
 * must be called first: it checks the key cell, looks up whether that key already exists, and sets
 * _Mode to Insert or Update, which the checks and the SQL builder then read. ExecInUp counts the
 * supplied cells, lets the table's check method fill an array of column/value entries with the key
 * first, and turns that array into SQL. The checks rewrite cells in place, so later steps see
 * converted values such as day-only dates and the encrypted password.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace VR_SecurityUser
{
	/// <summary>
	/// One instance handles one CSV row. CheckCode and ExecInUp share the _Mode it sets, so both
	/// must be called on the same instance.
	/// </summary>
	public class CSqlImport
	{
		private CSqlServer _db;
		private string _TableName;
		/// <summary>
		/// Column descriptions for the row. Index i here describes cell i of _CsvData, and
		/// GetColumnIndex searches this array by ColumnName.
		/// </summary>
		private CSqlView_Table.st_TableInfo[] _Columns;
		/// <summary>
		/// The row's cell values. The checks overwrite cells with converted values, so this list is
		/// changed by the import.
		/// </summary>
		private ArrayList _CsvData;
		/// <summary>
		/// Set only by CheckCode. SqlExecute builds nothing when the mode is neither Insert nor
		/// Update.
		/// </summary>
		private RowEditMode _Mode;

		/// <summary>
		/// The list is kept by reference, not copied, so the caller's list sees the cells that the
		/// checks rewrite.
		/// </summary>
		public CSqlImport( CSqlServer db, string tableName, CSqlView_Table.st_TableInfo[] columns, ArrayList al )
		{
			_db = db;
			_TableName = tableName;
			_Columns = columns;
			_CsvData = al;
		}

		public bool ExecInUp( ref string msg )
		{
			// Returns -1 with msg already set when fewer than two cells are supplied, so the row
			// stops here.
			int impColCnt = GetImportColumnCount( ref msg );
			if( impColCnt < 0 )
			{
				return false;
			}

			// The array holds one slot per supplied cell. ImportInfoResize grows it when
			// PasswordAge is added, and impInfo is passed by ref so the larger array comes back.
			st_ImportInfo[] impInfo = new st_ImportInfo[impColCnt];

			// Fills impInfo in a fixed order with the key at index 0. EditSqlUpdate relies on that
			// order to build the WHERE clause.
			if( !CheckRegistration( ref impInfo, ref msg ) )
			{
				return false;
			}

			return SqlExecute( impInfo, ref msg );
		}

		private bool CheckRegistration( ref st_ImportInfo[] impInfo, ref string msg )
		{
			switch( _TableName )
			{
				case "t_User":
					return CheckUser( ref impInfo, ref msg );
				case "t_PhoneNum":
					return CheckPhoneNum( ref impInfo, ref msg );
				case "t_PhoneGroup":
					return CheckGroup( ref impInfo, ref msg );
				// An unknown table fails without setting msg, so the caller keeps whatever msg
				// held before.
				default:
					return false;
			}
		}

		/// <summary>
		/// Order matters here. The key goes first because CheckStringItem and EditSqlUpdate read
		/// index 0 as the key, and CheckPassword must run before the history reset below.
		/// </summary>
		private bool CheckUser( ref st_ImportInfo[] impInfo, ref string msg )
		{
			CDataCheck dataCheck = new CDataCheck( _db, _Mode, _TableName, _Columns );
			int impIdx = 0;
			int colIdx;

			colIdx = GetColumnIndex( "UserCode" );
			if( colIdx < 0 )
			{
				msg = "キー情報は省略できません。";
				return false;
			}
			ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );

			// An empty UserName is added without the duplicate and length checks. A non-empty name
			// must not clash with another row's name (checked against the key in impInfo[0]) and
			// must pass the length check.
			colIdx = GetColumnIndex( "UserName" );
			if( colIdx >= 0 && _CsvData[colIdx].ToString() != "*" )
			{
				if( _CsvData[colIdx].ToString() == string.Empty )
				{
					ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
				}
				else if( CheckStringItem( ref dataCheck, colIdx, false,
						impInfo[0].ColumnName, impInfo[0].DataValue, string.Empty, ref msg ) )
				{
					ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
				}
				else
				{
					return false;
				}
			}

			// Adds StartDate and EndDate only as a pair. Leaving both out is allowed; leaving out
			// one of them fails.
			if( !CheckDateFromTo( "StartDate", "EndDate", ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}

			// May also add PasswordAgeDays and a derived PasswordAge entry, and replaces the
			// password cell with its encrypted value.
			if( !CheckPassword( ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}

			// Each of the twenty authority flags is optional, but a flag that is supplied must be
			// 0 or 1.
			if( !CheckAuthority( "Authority01", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority02", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority03", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority04", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority05", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority06", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority07", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority08", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority09", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority10", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority11", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority12", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority13", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority14", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority15", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority16", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority17", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority18", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority19", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}
			if( !CheckAuthority( "Authority20", ref dataCheck, ref impInfo, ref impIdx, ref msg ) )
			{
				return false;
			}

			colIdx = GetColumnIndex( "LogoutTime" );
			if( colIdx >= 0 && _CsvData[colIdx].ToString() != "*" )
			{
				object val = _CsvData[colIdx];
				// LogoutTime must be a number from 0 to 99. NumberValue can rewrite val, and the
				// rewritten value is written back to the cell before it is added.
				if( dataCheck.NumberValue( ref val, "LogoutTime", ref _Columns[colIdx].ColumnNotes, 0, 99 ) )
				{
					_CsvData[colIdx] = val;
					ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
				}
				else
				{
					msg = dataCheck.ErrorMessage;
					return false;
				}
			}

			// By this point CheckPassword has replaced the password cell with its encrypted form,
			// so the cast to byte[] depends on CheckPassword running earlier. A failing history
			// reset stops the update.
			if( _Mode == RowEditMode.Update )
			{
				int codeColIdx = GetColumnIndex( "UserCode" );
				int passColIdx = GetColumnIndex( "Password" );
				if( passColIdx >= 0 && codeColIdx >= 0 && _CsvData[passColIdx].ToString() != "*" )
				{
					CPasswordPolicy policy = new CPasswordPolicy();
					if( policy.ResetPasswordHistory( _CsvData[codeColIdx].ToString(), (byte[])_CsvData[passColIdx] )
							!= 0 )
					{
						msg = "パスワードの変更に失敗しました。";
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Decides the password and its age together, using "*" and -1 as "not supplied". On Insert
		/// both are required. On Update, either one or both may be left out, and only the supplied
		/// ones are added.
		/// </summary>
		private bool CheckPassword( ref CDataCheck dataCheck, ref st_ImportInfo[] impInfo, ref int impIdx, ref string msg )
		{
			// パスワード未指定を示す固定文字列を初期値にしておく
			string password = "*";
			int passColIdx = GetColumnIndex( "Password" );

			// Passwordが有るなら「*」以外であることをチェック
			if( passColIdx >= 0 && _CsvData[passColIdx].ToString() != "*" )
			{
				if( dataCheck.TextCheck( _CsvData[passColIdx].ToString(), _Columns[passColIdx].ColumnName, true, false ) )
				{
					password = _CsvData[passColIdx].ToString();
					CPasswordPolicy policy = new CPasswordPolicy();
					if( !policy.CheckComplexity( password ) )
					{
						msg = "パスワードポリシーを満たしていません。";
						return false;
					}
					_CsvData[passColIdx] = VR_Cryptography.CCryptography.EncryptString( _CsvData[passColIdx].ToString() );
				}
				else
				{
					// dataCheckにMessage編集依頼済
					msg = dataCheck.ErrorMessage;
					return false;
				}
			}

			// パスワードの有効期間チェック
			// Password、PasswordAgeどちらかが無い時にエラー
			int ageColIdx = GetColumnIndex( "PasswordAgeDays" );
			// -1 means no age was supplied, because a valid age is always between 0 and 180.
			short passAge = -1;
			if( ageColIdx >= 0 && _CsvData[ageColIdx].ToString() != "*" )
			{
				object val = _CsvData[ageColIdx];
				if( dataCheck.NumberValue( ref val, "PasswordAgeDays", ref _Columns[ageColIdx].ColumnNotes, 0, 180 ) )
				{
					_CsvData[ageColIdx] = val;
					passAge = short.Parse( _CsvData[ageColIdx].ToString() );
				}
				else
				{
					// dataCheckにMessage編集依頼済
					msg = dataCheck.ErrorMessage;
					return false;
				}
			}

			// 項目自体が無い？
			if( password == "*" && passAge == -1 )
			{
				// Neither value was given. This is only an error for a new row, because an update
				// can keep the stored password.
				if( _Mode == RowEditMode.Insert )
				{
					msg = "新規登録時にパスワードを省略することは出来ません。";
					return false;
				}
				return true;
			}

			// 片方だけ制限を設けてもねぇ
			if( password == "*" || passAge == -1 )
			{
				// On Update, a single value is allowed and falls through, so only that value is
				// written.
				if( _Mode == RowEditMode.Insert )
				{
					msg = string.Format( "{0}と{1}のどちらかを省略することは出来ません。",
							GetColumnNotes( "Password" ), GetColumnNotes( "PasswordAgeDays" ) );
					return false;
				}
			}

			// The cell added here already holds the encrypted value set above.
			if( password != "*" )
			{
				ColInfoToImpInfo( ref impInfo, ref impIdx, passColIdx );
			}

			// PasswordAge処理は暗号化情報のチェックと違って排他
			if( passAge == -1 )
			{
				return true;
			}

			// パスワードの有効期限を設定
			ColInfoToImpInfo( ref impInfo, ref impIdx, ageColIdx );

			// Example: an age of 90 gives today's date plus 90 days. An age of 0 gives
			// DATETIME_MAXVALUE, so the password has no expiry date.
			DateTime passAgeEnd = Program.DATETIME_MINVALUE;
			if( passAge == 0 )
			{
				passAgeEnd = Program.DATETIME_MAXVALUE;
			}
			else
			{
				passAgeEnd = DateTime.Now.Date.AddDays( passAge );
			}

			// PasswordAge is not a CSV column. Its description is read from t_User's column
			// information and it is added as one extra entry.
			return ImportInfoResize( "t_User", "PasswordAge", passAgeEnd, ref impInfo, ref impIdx, ref msg );
		}

		/// <summary>
		/// Shared by the twenty authority columns. A missing or "*" cell is skipped and still
		/// returns true.
		/// </summary>
		private bool CheckAuthority( string colName, ref CDataCheck dataCheck, ref st_ImportInfo[] impInfo, ref int impIdx, ref string msg )
		{
			int authColIdx = GetColumnIndex( colName );
			if( authColIdx >= 0 && _CsvData[authColIdx].ToString() != "*" )
			{
				object val = _CsvData[authColIdx];
				// The accepted range is 0 to 1, so each authority is a flag.
				if( dataCheck.NumberValue( ref val, _Columns[authColIdx].ColumnName,
						ref _Columns[authColIdx].ColumnNotes, 0, 1 ) )
				{
					_CsvData[authColIdx] = val;
					ColInfoToImpInfo( ref impInfo, ref impIdx, authColIdx );
				}
				else
				{
					msg = dataCheck.ErrorMessage;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only PhoneNumCode is required. Each other column that is supplied must pass LengthCheck
		/// and is then added in this order.
		/// </summary>
		private bool CheckPhoneNum( ref st_ImportInfo[] impInfo, ref string msg )
		{
			CDataCheck dataCheck = new CDataCheck( _db, _Mode, _TableName, _Columns );
			int impIdx = 0;
			int colIdx;

			colIdx = GetColumnIndex( "PhoneNumCode" );
			if( colIdx < 0 )
			{
				msg = "キー情報は省略できません。";
				return false;
			}
			ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );

			// These length checks pass false as the third argument, the same value CheckUser
			// passes for UserName.
			colIdx = GetColumnIndex( "PhoneNum" );
			if( colIdx >= 0 && _CsvData[colIdx].ToString() != "*" )
			{
				if( !dataCheck.LengthCheck( _CsvData[colIdx].ToString(), _Columns[colIdx].ColumnName, false ) )
				{
					msg = dataCheck.ErrorMessage;
					return false;
				}
				ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
			}

			colIdx = GetColumnIndex( "DisplayName" );
			if( colIdx >= 0 && _CsvData[colIdx].ToString() != "*" )
			{
				if( !dataCheck.LengthCheck( _CsvData[colIdx].ToString(), _Columns[colIdx].ColumnName, false ) )
				{
					msg = dataCheck.ErrorMessage;
					return false;
				}
				ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
			}

			colIdx = GetColumnIndex( "OperatorId" );
			if( colIdx >= 0 && _CsvData[colIdx].ToString() != "*" )
			{
				if( !dataCheck.LengthCheck( _CsvData[colIdx].ToString(), _Columns[colIdx].ColumnName, false ) )
				{
					msg = dataCheck.ErrorMessage;
					return false;
				}
				ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
			}

			colIdx = GetColumnIndex( "Note" );
			if( colIdx >= 0 && _CsvData[colIdx].ToString() != "*" )
			{
				if( !dataCheck.LengthCheck( _CsvData[colIdx].ToString(), _Columns[colIdx].ColumnName, false ) )
				{
					msg = dataCheck.ErrorMessage;
					return false;
				}
				ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
			}

			return true;
		}

		/// <summary>
		/// Unlike the other tables, a group requires both the key and GroupName. A missing or "*"
		/// name fails.
		/// </summary>
		private bool CheckGroup( ref st_ImportInfo[] impInfo, ref string msg )
		{
			CDataCheck dataCheck = new CDataCheck( _db, _Mode, _TableName, _Columns );
			int impIdx = 0;
			int colIdx;

			// キー情報取得
			colIdx = GetColumnIndex( "GroupCode" );
			if( colIdx < 0 )
			{
				msg = "キー情報は省略できません。";
				return false;
			}
			ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );

			// グループ名取得
			colIdx = GetColumnIndex( "GroupName" );
			// The left side is checked first, so a missing column never indexes _CsvData with -1.
			if( colIdx < 0 || _CsvData[colIdx].ToString() == "*" )
			{
				msg = "グループ名は省略できません。";
				return false;
			}
			// The group name must be unique and pass the length check. The key value in impInfo[0]
			// is passed along for the duplicate lookup.
			if( CheckStringItem( ref dataCheck, colIdx, false,
					impInfo[0].ColumnName, impInfo[0].DataValue, string.Empty, ref msg ) )
			{
				ColInfoToImpInfo( ref impInfo, ref impIdx, colIdx );
			}
			else
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs the checks in order and stops at the first failure, copying dataCheck's message
		/// into msg. Both callers pass an empty anotherColumn, so the second duplicate check is
		/// skipped for them.
		/// </summary>
		private bool CheckStringItem( ref CDataCheck dataCheck, int colIdx,
				bool isAnkOnly, string codeName, object codeVal, string anotherColumn, ref string msg )
		{
			// キー値で指定された自分の項目が登録済ではないか
			if( !dataCheck.DuplicationData( _CsvData[colIdx].ToString(),
						_Columns[colIdx].ColumnName, codeName, codeVal ) )
			{
				msg = dataCheck.ErrorMessage;
				return false;
			}

			// キー値で指定された別の項目が登録済ではないか
			if( anotherColumn.Length > 0 && !dataCheck.DuplicationData( _CsvData[colIdx].ToString(),
					anotherColumn, codeName, codeVal, _Columns[colIdx].ColumnName ) )
			{
				msg = dataCheck.ErrorMessage;
				return false;
			}

			// Runs last, so a duplicate is reported before a length error.
			if( !dataCheck.LengthCheck( _CsvData[colIdx].ToString(),
					_Columns[colIdx].ColumnName, isAnkOnly ) )
			{
				msg = dataCheck.ErrorMessage;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Public and without side effects: it parses the value with the current culture and checks
		/// that it falls between Program's minimum and maximum dates. The message it builds is
		/// different for an unparsable value and for an out-of-range date.
		/// </summary>
		public bool CheckDateTimeItem( object dataVal, string columnNotes, ref string msg )
		{
			DateTime from;
			if( !DateTime.TryParse( dataVal.ToString(), out from ) )
			{
				msg = string.Format( "{0}に {1}～{2} の日付を設定してください。",
						columnNotes, Program.DATETIME_MINVALUE, Program.DATETIME_MAXVALUE );
				return false;
			}
			if( from < Program.DATETIME_MINVALUE || from > Program.DATETIME_MAXVALUE )
			{
				msg = string.Format( "{0}は {1}～{2} の範囲で設定してください。",
						columnNotes, Program.DATETIME_MINVALUE, Program.DATETIME_MAXVALUE );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Both dates are optional as a pair. When given, they must be ordered and the end date
		/// must not be in the past. The cells are reduced to their date part.
		/// </summary>
		private bool CheckDateFromTo( string fromColumn, string toColumn,
				ref st_ImportInfo[] impInfo, ref int impIdx, ref string msg )
		{
			DateTime datetimeFrom = Program.DATETIME_MINVALUE;
			DateTime datetimeTo = Program.DATETIME_MAXVALUE;
			// The flags stay true while a column is missing or "*". The default From and To values
			// are only placeholders for the comparisons.
			bool myMinVal = true;
			bool myMaxVal = true;

			int fromDateColIdx = GetColumnIndex( fromColumn );
			if( fromDateColIdx >= 0 && _CsvData[fromDateColIdx].ToString() != "*" )
			{
				if( CheckDateTimeItem( _CsvData[fromDateColIdx], _Columns[fromDateColIdx].ColumnNotes, ref msg ) )
				{
					datetimeFrom = DateTime.Parse( _CsvData[fromDateColIdx].ToString() );
					_CsvData[fromDateColIdx] = datetimeFrom.Date;
					myMinVal = false;			// 明示的に設定した事を示すフラグ・・・
				}
				else
				{
					return false;
				}
			}

			int toDateColIdx = GetColumnIndex( toColumn );
			if( toDateColIdx >= 0 && _CsvData[toDateColIdx].ToString() != "*" )
			{
				if( CheckDateTimeItem( _CsvData[toDateColIdx], _Columns[toDateColIdx].ColumnNotes, ref msg ) )
				{
					datetimeTo = DateTime.Parse( _CsvData[toDateColIdx].ToString() );
					_CsvData[toDateColIdx] = datetimeTo.Date;
					myMaxVal = false;			// 明示的に設定した事を示すフラグ・・・
				}
				else
				{
					return false;
				}
			}

			// 両方省略された場合は登録対象にしない
			if( myMinVal & myMaxVal )
			{
				// Neither date was given, so nothing is added and the stored dates stay as they
				// are.
				return true;
			}

			// 省略不可(そろえて)
			if( myMinVal | myMaxVal )
			{
				// Exactly one date was given, which is rejected.
				msg = string.Format( "{0}と{1}のどちらかを省略することは出来ません。",
						GetColumnNotes( fromColumn ), GetColumnNotes( toColumn ) );
				return false;
			}

			// 大小は守れ
			if( datetimeFrom > datetimeTo )
			{
				// An equal start and end date is allowed. Only a start date later than the end
				// date fails.
				msg = string.Format( "{0}と{1}の日付範囲が不正です。",
						_Columns[fromDateColIdx].ColumnNotes, _Columns[toDateColIdx].ColumnNotes );
				return false;
			}
			// 終了日に過去日は許容しない
			if( datetimeTo < DateTime.Now.Date )
			{
				// The comparison is with today's date at midnight, so an end date of today is
				// still accepted.
				msg = string.Format( "{0}に過去日が設定されています。",
						_Columns[toDateColIdx].ColumnNotes );
				return false;
			}

			// The dates are added as a pair, start date first.
			ColInfoToImpInfo( ref impInfo, ref impIdx, fromDateColIdx );
			ColInfoToImpInfo( ref impInfo, ref impIdx, toDateColIdx );

			return true;
		}

		/// <summary>
		/// Adds one entry whose value does not come from the CSV. It grows the array by one slot
		/// and fills that slot at impIdx. If the column information cannot be read, it fails with
		/// msg set.
		/// </summary>
		private bool ImportInfoResize( string tableName, string columnName, object dataValue,
				ref st_ImportInfo[] impInfo, ref int impIdx, ref string msg )
		{
			CSqlView_Table.st_TableInfo info = new CSqlView_Table.st_TableInfo();
			CSqlView_Table viewTable = new CSqlView_Table( tableName );
			if( viewTable.GetColumnInfo( columnName, ref info, ref msg ) == false )
			{
				return false;
			}
			Array.Resize( ref impInfo, impInfo.Length + 1 );
			ColInfoToImpInfo( ref impInfo, ref impIdx, info, dataValue );

			return true;
		}

		private bool SqlExecute( st_ImportInfo[] impInfo, ref string msg )
		{
			CSqlServer.stParameter param = new CSqlServer.stParameter();
			param.Value = new object[impInfo.Length];
			param.Type = new DbType[impInfo.Length];
			param.Size = new int[impInfo.Length];
			param.Direction = new ParameterDirection[impInfo.Length];
			string strSql;

			if( _Mode == RowEditMode.Insert )
			{
				strSql = EditSqlInsert( impInfo, ref param );
			}
			else if( _Mode == RowEditMode.Update )
			{
				strSql = EditSqlUpdate( impInfo, ref param );
			}
			else
			{
				return false;
			}

			// On failure the database's own error text becomes the message shown to the user.
			bool bRes = _db.ExecNonQuery( strSql, param );
			if( !bRes )
			{
				msg = _db.ErrorMessage;
			}

			return bRes;
		}

		private string EditSqlInsert( st_ImportInfo[] impInfo, ref CSqlServer.stParameter param )
		{
			StringBuilder columns = new StringBuilder( "( " );
			StringBuilder values = new StringBuilder( "( " );

			// The column list, the placeholders and the parameter slots are all built in the same
			// order, so placeholder @pNN matches slot NN-1.
			for( int i = 0 ; i < impInfo.Length ; i++ )
			{
				columns.AppendFormat( "[{0}], ", impInfo[i].ColumnName );
				values.AppendFormat( "@p{0:d2}, ", i + 1 );

				param.Value[i] = impInfo[i].DataValue;
				param.Type[i] = impInfo[i].Type;
				param.Size[i] = impInfo[i].Length;
				param.Direction[i] = ParameterDirection.Input;
			}

			// Removes the trailing ", " left by the last item before closing the brackets.
			columns.Remove( columns.Length - 2, 2 );
			values.Remove( values.Length - 2, 2 );
			columns.Append( " )" );
			values.Append( " )" );

			StringBuilder strBld = new StringBuilder();
			strBld.AppendFormat( "INSERT INTO [{0}]..[{1}] ",
					"VR-700-Setting", _TableName );
			strBld.AppendFormat( "{0} VALUES {1}", columns, values );

			return strBld.ToString();
		}

		private string EditSqlUpdate( st_ImportInfo[] impInfo, ref CSqlServer.stParameter param )
		{
			StringBuilder strSets = new StringBuilder();
			StringBuilder strWhere = new StringBuilder();

			strSets.AppendFormat( "UPDATE [{0}]..[{1}] SET ",
					"VR-700-Setting", _TableName );

			for( int i = 0 ; i < impInfo.Length ; i++ )
			{
				// カラム名 = 抽出値 等で組み立て
				string assignment = string.Format( "[{0}] = @p{1:d2}",
						impInfo[i].ColumnName, i + 1 );

				// Index 0 is the key because every check method adds the key first.
				if( i == 0 )
				{
					strWhere.AppendFormat( " WHERE {0}", assignment );
				}
				else
				{
					strSets.AppendFormat( "{0}, ", assignment );
				}

				param.Value[i] = impInfo[i].DataValue;
				param.Type[i] = impInfo[i].Type;
				param.Size[i] = impInfo[i].Length;
				param.Direction[i] = ParameterDirection.Input;
			}

			// Removes the last ", " and then appends the WHERE clause.
			strSets.Remove( strSets.Length - 2, 2 );
			strSets.Append( strWhere );

			return strSets.ToString();
		}

		/// <summary>
		/// Must run before ExecInUp. It checks the key cell for the table, writes back the value as
		/// NumberValue may have converted it, and sets _Mode from whether the key exists. The
		/// success message is written in advance into msg.
		/// </summary>
		public bool CheckCode( ref string msg )
		{
			bool bRes = true;
			int codeColIdx = -1;
			object code = new object();
			// This check always uses Insert mode, whatever _Mode holds, because _Mode is not yet
			// known at this point.
			CDataCheck dataCheck = new CDataCheck( _db, RowEditMode.Insert, _TableName );

			switch( _TableName )
			{
				case "t_User":
					codeColIdx = GetColumnIndex( "UserCode" );
					if( codeColIdx < 0 )
					{
						return false;
					}
					code = _CsvData[codeColIdx];
					bRes = dataCheck.TextValue( code.ToString(), _Columns[codeColIdx].ColumnName, ref _Columns[codeColIdx].ColumnNotes );
					if( bRes )
					{
						bRes = dataCheck.LengthCheck( code.ToString(), _Columns[codeColIdx].ColumnName, false );
					}
					break;
				case "t_PhoneNum":
					codeColIdx = GetColumnIndex( "PhoneNumCode" );
					if( codeColIdx < 0 )
					{
						return false;
					}
					code = _CsvData[codeColIdx];
					// Phone number codes and group codes must be numbers within the bounds defined
					// in Program. User codes are checked as text and for length instead.
					bRes = dataCheck.NumberValue( ref code, _Columns[codeColIdx].ColumnName,
							ref _Columns[codeColIdx].ColumnNotes, Program.PHONENUM_CODE_MIN, Program.PHONENUM_CODE_MAX );
					break;
				case "t_PhoneGroup":
					codeColIdx = GetColumnIndex( "GroupCode" );
					if( codeColIdx < 0 )
					{
						return false;
					}
					code = _CsvData[codeColIdx];
					bRes = dataCheck.NumberValue( ref code, _Columns[codeColIdx].ColumnName,
							ref _Columns[codeColIdx].ColumnNotes, Program.GROUP_CODE_MIN, Program.GROUP_CODE_MAX );
					break;
				default:
					bRes = false;
					break;
			}

			// codeColIdx is valid here, because every path with a missing key column has already
			// returned.
			if( bRes )
			{
				_CsvData[codeColIdx] = code;

				// Both "new" results select Insert and both "exists" results select Update. Any
				// other result fails with dataCheck's message.
				switch( dataCheck.CodeExists( _CsvData[codeColIdx], _Columns[codeColIdx] ) )
				{
					case ResultRowExists.NewRow:
					case ResultRowExists.UpdateNewRow:
						_Mode = RowEditMode.Insert;
						msg = string.Format( "登録に成功しました。(ID : {0})", _CsvData[codeColIdx] );
						break;
					case ResultRowExists.Exists:
					case ResultRowExists.InsertExists:
						_Mode = RowEditMode.Update;
						msg = string.Format( "更新に成功しました。(ID : {0})", _CsvData[codeColIdx] );
						break;
					default:
						bRes = false;
						break;
				}
			}

			// The user limit applies only to new users. Example: if USER_MAX_COUNT were 100 and
			// 100 users were stored, the new row would be refused.
			if( bRes && _TableName == "t_User" && _Mode == RowEditMode.Insert )
			{
				object userCount = null;
				bRes = dataCheck.GetUserCount( ref userCount );
				if( bRes && (int)userCount >= Program.USER_MAX_COUNT )
				{
					msg = string.Format( "{0}の最大登録件数を超えるため、新規登録できません。", "ユーザー" );
					return false;
				}
			}

			// Replaces the prepared success message with the failure text from dataCheck.
			if( !bRes )
			{
				msg = dataCheck.ErrorMessage;
			}

			return bRes;
		}

		/// <summary>
		/// Linear search by exact, case-sensitive name. It returns the first match or -1, and
		/// callers test for -1 before using the index.
		/// </summary>
		private int GetColumnIndex( string columnName )
		{
			for( int i = 0 ; i < _Columns.Length ; i++ )
			{
				if( _Columns[i].ColumnName == columnName )
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the column's label. A column that is not in the list is read from the column
		/// information, as ImportInfoResize does.
		/// </summary>
		private string GetColumnNotes( string columnName )
		{
			int colIdx = GetColumnIndex( columnName );
			if( colIdx >= 0 )
			{
				return _Columns[colIdx].ColumnNotes;
			}
			CSqlView_Table.st_TableInfo info = new CSqlView_Table.st_TableInfo();
			string msg = string.Empty;
			new CSqlView_Table( _TableName ).GetColumnInfo( columnName, ref info, ref msg );
			return info.ColumnNotes;
		}

		/// <summary>
		/// Counts cells up to the shorter of the two lists. Example: with five cells of which three
		/// are "*", the count is 2, which is just enough for a key and one value.
		/// </summary>
		private int GetImportColumnCount( ref string msg )
		{
			int colCnt = 0;
			for( int i = 0 ; i < _CsvData.Count && i < _Columns.Length ; i++ )
			{
				// カラム名とカラム値の２つがセットで必要
				if( _CsvData[i] as string != "*" )
				{
					colCnt++;
				}
			}

			// The key alone is not enough, so at least one other supplied cell is required.
			if( colCnt < 2 )
			{
				msg = "登録項目が設定されていません。";
				return -1;
			}
			return colCnt;
		}

		/// <summary>
		/// Copies column i's description and its current cell value, after any conversion done by
		/// the checks.
		/// </summary>
		private void ColInfoToImpInfo( ref st_ImportInfo[] impInfo, ref int impIdx, int colIdx )
		{
			ColInfoToImpInfo( ref impInfo, ref impIdx, _Columns[colIdx], _CsvData[colIdx] );
		}

		/// <summary>
		/// Writes at impIdx and advances the index. The caller must make sure the array has a free
		/// slot.
		/// </summary>
		private void ColInfoToImpInfo( ref st_ImportInfo[] impInfo, ref int impIdx,
				CSqlView_Table.st_TableInfo colInfo, object dataValue )
		{
			impInfo[impIdx] = new st_ImportInfo();
			impInfo[impIdx].ColumnName = colInfo.ColumnName;
			impInfo[impIdx].Type = colInfo.Type;
			impInfo[impIdx].Length = colInfo.Length;
			impInfo[impIdx].DataValue = dataValue;
			impIdx++;
		}

		/// <summary>
		/// One bound value for the SQL: the column name, the parameter type and size, and the value
		/// itself.
		/// </summary>
		public struct st_ImportInfo
		{
			public string ColumnName;
			public DbType Type;
			public short Length;
			public object DataValue;
		}
	}
}
