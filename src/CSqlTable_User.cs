/*
 * Reads and writes user rows in t_User and the user's links in t_User_Logger and
 * t_User_PhoneGroup, all through the CSqlServer handed to the constructor. Each SQL template gets
 * table and column names from string.Format and values only through @pNN parameters, so each
 * method's parameter order must follow its template's numbering. RegistUser stores
 * CCryptography.EncryptString output, and ReadUser returns DecryptPassword text. The twenty
 * authority values travel as a string array between st_User and the Authority01 to Authority20
 * columns. No method here opens a connection or a transaction.
 */
using System;
using System.Data;
using VR_Cryptography;

namespace VR_SecurityUser
{
	/// <summary>
	/// ユーザー情報テーブル操作のためのクラス
	/// </summary>
	public class CSqlTable_User
	{
		#region メンバ変数
		/// <summary>
		/// 記録機数・グループ数は LEFT JOIN で集計し、リンクの無いユーザーは 0 にする。
		/// </summary>
		private const string SQL_SELECT_USER_LIST =
			"SELECT [{1}].[{4}], ISNULL([{6}], 0) AS [{6}], ISNULL([{8}], 0) AS [{8}]," +
			" [PasswordAgeDays], [PasswordAge], [LastDateTime], [StartDate], [EndDate] FROM [{0}]..[{1}]" +
			" LEFT JOIN ( SELECT [{4}], COUNT([{5}]) AS [{6}] FROM [{0}]..[{2}] GROUP BY [{4}] ) AS [{2}]" +
			" ON [{1}].[{4}] = [{2}].[{4}]" +
			" LEFT JOIN ( SELECT [{4}], COUNT([{7}]) AS [{8}] FROM [{0}]..[{3}] GROUP BY [{4}] ) AS [{3}]" +
			" ON [{1}].[{4}] = [{3}].[{4}] ORDER BY [{1}].[{4}]";

		private const string SQL_SELECT_USER =
			"SELECT * FROM [{0}]..[{1}] WHERE [{2}] = @p01";

		private const string SQL_INSERT_USER =
			"INSERT INTO [{0}]..[{1}] ( [UserCode], [Seq], [UserName], [StartDate], [EndDate], [Password]," +
			" [PasswordAgeDays], [PasswordAge]{2} ) VALUES ( @p01, @p02, @p03, @p04, @p05, @p06, @p07, @p08{3} )";

		/// <summary>
		/// 更新では連番とユーザー名（画面に無い項目）は変更しない。
		/// </summary>
		private const string SQL_UPDATE_USER =
			"UPDATE [{0}]..[{1}] SET [StartDate] = @p04, [EndDate] = @p05, [Password] = @p06," +
			" [PasswordAgeDays] = @p07, [PasswordAge] = @p08{2} WHERE [UserCode] = @p01";

		private const string SQL_INSERT_LINK =
			"INSERT INTO [{0}]..[{1}] ( [{2}], [{3}] ) VALUES ( @p01, @p02 )";

		private const string SQL_DELETE_USER =
			"DELETE FROM [{0}]..[{1}] WHERE [{2}] = @p01";

		/// <summary>
		/// 全ユーザーを、指定グループに所属していれば Selected = 1 として戻す。
		/// </summary>
		private const string SQL_SELECT_GROUP_USER =
			"SELECT [{1}].[{3}], ISNULL([{5}], 0) AS [{5}] FROM [{0}]..[{1}]" +
			" LEFT JOIN ( SELECT [{3}], 1 AS [{5}] FROM [{0}]..[{2}] WHERE [{4}] = @p01 ) AS [{2}]" +
			" ON [{1}].[{3}] = [{2}].[{3}] ORDER BY [{1}].[{3}]";

		private const int AUTHORITY_COUNT = 20;
		/// <summary>
		/// ReadUser puts this text into st_User.Password when the stored bytes fail the round-trip
		/// check, so that field holds either the plain password or this message.
		/// </summary>
		private const string MSG_DECRYPT_ERROR = "パスワードを復号できませんでした。パスワードを再設定してください。";

		/// <summary>
		/// Shared by every method. ReadUser and ReadGroupUser set its ParameterInfo before
		/// ExecFill, while the write methods pass their parameters straight to ExecNonQuery.
		/// </summary>
		private CSqlServer _db;
		#endregion

		#region ユーザー情報型定義構造体
		/// <summary>
		/// ユーザー情報型定義
		/// </summary>
		public struct st_User
		{
			public string	UserCode;
			public short	Seq;
			public string	UserName;
			public DateTime	StartDate;
			public DateTime	EndDate;
			public string	Password;			//復号した平文（復号できない場合はメッセージ）
			public short	PasswordAgeDays;
			public DateTime	PasswordAge;
			public string	Authority01;
			public string	Authority02;
			public string	Authority03;
			public string	Authority04;
			public string	Authority05;
			public string	Authority06;
			public string	Authority07;
			public string	Authority08;
			public string	Authority09;
			public string	Authority10;
			public string	Authority11;
			public string	Authority12;
			public string	Authority13;
			public string	Authority14;
			public string	Authority15;
			public string	Authority16;
			public string	Authority17;
			public string	Authority18;
			public string	Authority19;
			public string	Authority20;
		};

		/// <summary>
		/// ユーザー情報型定義（一覧作成用）
		/// </summary>
		public struct st_UserList
		{
			public string	UserCode;
			/// <summary>
			/// LoggerCount and GroupCount come from the ISNULL-wrapped counts, so a user with no
			/// links gets 0 rather than a null.
			/// </summary>
			public int		LoggerCount;
			public int		GroupCount;
			public short	PasswordAgeDays;
			public DateTime	PasswordAge;
			public DateTime	LastDateTime;
			public DateTime	StartDate;
			public DateTime	EndDate;
		};
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="db">データベースオブジェクト</param>
		public CSqlTable_User(CSqlServer db)
		{
			_db = db;
		}
		#endregion

		#region 一覧取得
		/// <summary>
		/// DataTableに全ユーザー情報を格納します。
		/// </summary>
		/// <param name="userList">ユーザー情報（全ユーザー）</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ReadUserList(ref DataTable userList)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_SELECT_USER_LIST, new object[]{
				CSqlServer.DB_VR700_SETTING,
				"t_User",
				"t_User_Logger",
				"t_User_PhoneGroup",
				"UserCode",
				"LoggerCode",
				"LoggerCount",
				"GroupCode",
				"GroupCount",
			});

			// The nine format arguments fill {0} with the database, {1} the user table, {2} and
			// {3} the logger and group link tables, and {4} the join key. {5} and {7} are the
			// counted columns and {6} and {8} their aliases. The result has one row per user,
			// ordered by UserCode.
			return _db.ExecFill(sqlText, ref userList);
		}

		/// <summary>
		/// 検索結果をユーザー情報（一覧用）構造体に格納します。
		/// </summary>
		/// <param name="dr">検索データロウ</param>
		/// <param name="user">ユーザー情報（一覧用）</param>
		public void CastUserInfo(DataRow dr, ref st_UserList user)
		{
			// These column names must match the aliases that ReadUserList's format arguments give
			// SQL_SELECT_USER_LIST.
			_db.Cast(ref user.UserCode, dr["UserCode"]);
			_db.Cast(ref user.LoggerCount, dr["LoggerCount"]);
			_db.Cast(ref user.GroupCount, dr["GroupCount"]);
			_db.Cast(ref user.PasswordAgeDays, dr["PasswordAgeDays"]);
			_db.Cast(ref user.PasswordAge, dr["PasswordAge"]);
			_db.Cast(ref user.LastDateTime, dr["LastDateTime"]);
			_db.Cast(ref user.StartDate, dr["StartDate"]);
			_db.Cast(ref user.EndDate, dr["EndDate"]);
		}

		/// <summary>
		/// 指定ユーザーの情報を取得します。
		/// </summary>
		/// <param name="userCode">ユーザーコード</param>
		/// <param name="userInfo">ユーザー情報（検索結果）</param>
		/// <returns>成功:true/失敗:false（該当なしを含む）</returns>
		public bool ReadUser(string userCode, ref st_User userInfo)
		{
			string sqlText = string.Format(SQL_SELECT_USER, CSqlServer.DB_VR700_SETTING, "t_User", "UserCode");
			_db.ParameterInfo = CSqlServer.CreateParameter(new DbType[]{ DbType.String }, new int[]{ 20 }, new object[]{ userCode });

			DataTable retTable = new DataTable();
			bool ret = _db.ExecFill(sqlText, ref retTable);
			if (ret){
				// Only the first matching row is read. With no row, userInfo is left as passed in
				// and the method returns false although the query itself succeeded.
				if (retTable.Rows.Count > 0){
					DataRow dr = retTable.Rows[0];
					_db.Cast(ref userInfo.UserCode, dr["UserCode"]);
					_db.Cast(ref userInfo.Seq, dr["Seq"]);
					_db.Cast(ref userInfo.UserName, dr["UserName"]);
					_db.Cast(ref userInfo.StartDate, dr["StartDate"]);
					_db.Cast(ref userInfo.EndDate, dr["EndDate"]);
					_db.Cast(ref userInfo.PasswordAgeDays, dr["PasswordAgeDays"]);
					_db.Cast(ref userInfo.PasswordAge, dr["PasswordAge"]);
					userInfo.Password = DecryptPassword(dr["Password"]);

					string[] authority = new string[AUTHORITY_COUNT];
					for (int i = 0; i < AUTHORITY_COUNT; i++){
						// Formatting i + 1 with D2 gives Authority01 for i = 0 up to Authority20
						// for i = 19.
						_db.Cast(ref authority[i], dr[string.Format("Authority{0:D2}", i + 1)]);
					}
					SetAuthority(ref userInfo, authority);
				} else{
					ret = false;
				}
			}

			return ret;
		}
		#endregion

		#region 登録
		/// <summary>
		/// 指定したユーザーの情報を登録します。（パスワードは暗号化して格納）
		/// </summary>
		/// <param name="mode">登録モード</param>
		/// <param name="userInfo">ユーザー情報</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool RegistUser(RowEditMode mode, st_User userInfo)
		{
			string[] authority = GetAuthority(userInfo);
			// Eight fixed parameters plus twenty authorities make 28 entries, numbered @p01 to
			// @p28 in the SQL.
			int count = 8 + AUTHORITY_COUNT;

			//権限列の SQL 文
			System.Text.StringBuilder columns = new System.Text.StringBuilder();
			System.Text.StringBuilder values = new System.Text.StringBuilder();
			System.Text.StringBuilder sets = new System.Text.StringBuilder();
			// For i = 0 this appends ", [Authority01]", ", @p09" and ", [Authority01] = @p09".
			// Insert uses the first two and update the third, so both statements bind authority i
			// to parameter i + 9.
			for (int i = 0; i < AUTHORITY_COUNT; i++){
				columns.AppendFormat(", [Authority{0:D2}]", i + 1);
				values.AppendFormat(", @p{0:D2}", i + 9);
				sets.AppendFormat(", [Authority{0:D2}] = @p{1:D2}", i + 1, i + 9);
			}

			string sqlText;
			if (mode == RowEditMode.Insert){
				// Insert and update share one parameter array, so update still receives @p02 and
				// @p03 although its SQL never references them.
				sqlText = string.Format(SQL_INSERT_USER, CSqlServer.DB_VR700_SETTING, "t_User", columns, values);
			} else{
				sqlText = string.Format(SQL_UPDATE_USER, CSqlServer.DB_VR700_SETTING, "t_User", sets);
			}

			//パラメータ設定
			DbType[] types = new DbType[count];
			int[] sizes = new int[count];
			object[] vals = new object[count];
			types[0] = DbType.String;	sizes[0] = 20;	vals[0] = userInfo.UserCode;
			types[1] = DbType.Int16;	sizes[1] = 0;	vals[1] = userInfo.Seq;
			types[2] = DbType.String;	sizes[2] = 30;	vals[2] = userInfo.UserName ?? string.Empty;
			types[3] = DbType.DateTime;	sizes[3] = 0;	vals[3] = userInfo.StartDate;
			types[4] = DbType.DateTime;	sizes[4] = 0;	vals[4] = userInfo.EndDate;
			// Password must be non-null here, because Encoding.Unicode.GetBytes throws on a null
			// string. The ciphertext is bound as binary.
			types[5] = DbType.Binary;	sizes[5] = 0;	vals[5] = CCryptography.EncryptString(userInfo.Password);
			types[6] = DbType.Int16;	sizes[6] = 0;	vals[6] = userInfo.PasswordAgeDays;
			types[7] = DbType.DateTime;	sizes[7] = 0;	vals[7] = userInfo.PasswordAge;
			for (int i = 0; i < AUTHORITY_COUNT; i++){
				types[i + 8] = DbType.String;
				sizes[i + 8] = 1;
				// A null authority is stored as "0", and each authority is bound as a
				// one-character string.
				vals[i + 8] = authority[i] ?? "0";
			}

			//SQL命令実行
			return _db.ExecNonQuery(sqlText, CSqlServer.CreateParameter(types, sizes, vals));
		}

		/// <summary>
		/// 指定したユーザーが利用する記録機を登録します。（既存の設定は全削除）
		/// </summary>
		/// <param name="loggerCodes">記録機コード</param>
		/// <param name="userCode">ユーザーコード</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool RegistUserLogger(int[] loggerCodes, string userCode)
		{
			object[] codes = new object[loggerCodes.Length];
			// CopyTo boxes each int into the object array, which lets RegistLink bind logger codes
			// and group codes alike.
			loggerCodes.CopyTo(codes, 0);
			return RegistLink("t_User_Logger", "LoggerCode", DbType.Int32, codes, userCode);
		}

		/// <summary>
		/// 指定したユーザーが所属するグループを登録します。（既存の設定は全削除）
		/// </summary>
		/// <param name="groupCodes">グループコード</param>
		/// <param name="userCode">ユーザーコード</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool RegistUserGroup(short[] groupCodes, string userCode)
		{
			object[] codes = new object[groupCodes.Length];
			groupCodes.CopyTo(codes, 0);
			return RegistLink("t_User_PhoneGroup", "GroupCode", DbType.Int16, codes, userCode);
		}

		private bool RegistLink(string tableName, string codeName, DbType codeType, object[] codes, string userCode)
		{
			//このユーザーの情報をすべて削除する。
			if (!DeleteUserRow(tableName, userCode)){
				return false;
			}

			string sqlText = string.Format(SQL_INSERT_LINK, CSqlServer.DB_VR700_SETTING, tableName, "UserCode", codeName);
			bool ret = true;
			// The loop stops at the first failed insert. The delete and the earlier inserts are
			// not undone here.
			for (int i = 0; i < codes.Length && ret; i++){
				ret = _db.ExecNonQuery(sqlText, CSqlServer.CreateParameter(new DbType[]{ DbType.String, codeType },
					new int[]{ 20, 0 }, new object[]{ userCode, codes[i] }));
			}
			return ret;
		}
		#endregion

		#region 削除
		/// <summary>
		/// 指定したユーザーを、記録機・グループの設定とともに削除します。
		/// </summary>
		/// <param name="userCode">ユーザーコード</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool DeleteUser(string userCode)
		{
			// Link rows go first and && stops at the first failure, so the t_User row is deleted
			// only after both link tables were cleared.
			return DeleteUserRow("t_User_Logger", userCode)
				&& DeleteUserRow("t_User_PhoneGroup", userCode)
				&& DeleteUserRow("t_User", userCode);
		}

		private bool DeleteUserRow(string tableName, string userCode)
		{
			string sqlText = string.Format(SQL_DELETE_USER, CSqlServer.DB_VR700_SETTING, tableName, "UserCode");
			return _db.ExecNonQuery(sqlText, CSqlServer.CreateParameter(new DbType[]{ DbType.String }, new int[]{ 20 }, new object[]{ userCode }));
		}
		#endregion

		#region 所属ユーザーを含めた一覧
		/// <summary>
		/// 指定したグループの所属設定を含めたユーザー一覧を戻します。
		/// </summary>
		/// <param name="groupCode">グループコード</param>
		/// <param name="userList">一覧（UserCode, Selected）</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ReadGroupUser(short groupCode, ref DataTable userList)
		{
			// {1} is the user table, {2} the group link table, {3} UserCode, {4} GroupCode and {5}
			// the Selected alias. @p01 is the group code bound below. Every user comes back with
			// Selected 1 when linked to that group, otherwise 0.
			string sqlText = string.Format(SQL_SELECT_GROUP_USER, new object[]{
				CSqlServer.DB_VR700_SETTING,
				"t_User",
				"t_User_PhoneGroup",
				"UserCode",
				"GroupCode",
				"Selected",
			});
			_db.ParameterInfo = CSqlServer.CreateParameter(new DbType[]{ DbType.Int16 }, new int[]{ 0 }, new object[]{ groupCode });

			return _db.ExecFill(sqlText, ref userList);
		}
		#endregion

		#region 内部処理
		/// <summary>
		/// 格納されたパスワードを復号します。復号できない場合は全角のメッセージを戻します。
		/// </summary>
		private string DecryptPassword(object value)
		{
			byte[] password = null;
			// If Cast leaves password null, decryption is skipped and the error message is
			// returned.
			_db.Cast(ref password, value);
			if (password != null){
				string text = CCryptography.DecryptBytes(password);
				//暗号化し直して一致しなければ、この鍵で暗号化されたデータではない
				if (Convert.ToBase64String(CCryptography.EncryptString(text)) == Convert.ToBase64String(password)){
					return text;
				}
			}
			return MSG_DECRYPT_ERROR;
		}

		/// <summary>
		/// The order must match SetAuthority, since index i is bound to column Authority(i + 1).
		/// </summary>
		private static string[] GetAuthority(st_User u)
		{
			return new string[]{
				u.Authority01, u.Authority02, u.Authority03, u.Authority04, u.Authority05,
				u.Authority06, u.Authority07, u.Authority08, u.Authority09, u.Authority10,
				u.Authority11, u.Authority12, u.Authority13, u.Authority14, u.Authority15,
				u.Authority16, u.Authority17, u.Authority18, u.Authority19, u.Authority20,
			};
		}

		/// <summary>
		/// Reads exactly twenty entries, so a shorter array throws IndexOutOfRangeException.
		/// </summary>
		private static void SetAuthority(ref st_User u, string[] a)
		{
			u.Authority01 = a[0];	u.Authority02 = a[1];	u.Authority03 = a[2];	u.Authority04 = a[3];
			u.Authority05 = a[4];	u.Authority06 = a[5];	u.Authority07 = a[6];	u.Authority08 = a[7];
			u.Authority09 = a[8];	u.Authority10 = a[9];	u.Authority11 = a[10];	u.Authority12 = a[11];
			u.Authority13 = a[12];	u.Authority14 = a[13];	u.Authority15 = a[14];	u.Authority16 = a[15];
			u.Authority17 = a[16];	u.Authority18 = a[17];	u.Authority19 = a[18];	u.Authority20 = a[19];
		}

		#endregion
	}
}
