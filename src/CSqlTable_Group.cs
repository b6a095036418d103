/*
 * Builds SQL for phone groups and their links to phone numbers and users by filling table and
 * column names into format templates, then runs it through the CSqlServer instance given to the
 * constructor. Reads come back as DataTables from ExecFill or as st_Group values through the Cast
 * helpers, while writes pass values as @p01 and @p02 parameters. The link-registration methods
 * replace a group's or a number's links by deleting the existing rows first and then inserting one
 * row per code, stopping at the first failed insert.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace VR_SecurityUser
{
	/// <summary>
	/// 電話グループ情報テーブル操作のためのクラス
	/// </summary>
	public class CSqlTable_Group
	{
		#region メンバ変数
		/// <summary>
		/// Slots are {0} database, {1} table, {2} key column, {3} name column and {4} the group
		/// code, written into the text as a number.
		/// </summary>
		private const string SQL_SELECT_GROUP =
			"SELECT [{2}], [{3}] FROM [{0}]..[{1}] WHERE [{2}] = {4}";

		/// <summary>
		/// Each group appears once with the count of its linked phone numbers; the LEFT JOIN keeps
		/// groups without numbers, and COUNT skips their NULL codes, so they show 0.
		/// </summary>
		private const string SQL_SELECT_GROUP_LIST =
			"SELECT [{1}].[{3}], [{4}], COUNT([{5}]) AS [{6}] FROM [{0}]..[{1}] LEFT JOIN [{0}]..[{2}]" +
			" ON [{1}].[{3}] = [{2}].[{3}] GROUP BY [{1}].[{3}], [{4}] ORDER BY [{1}].[{3}]";

		private const string SQL_INSERT_GROUP =
			"INSERT INTO [{0}]..[{1}] ( [{2}], [{3}] ) VALUES ( @p01, @p02 )";

		private const string SQL_UPDATE_GROUP =
			"UPDATE [{0}]..[{1}] SET [{3}] = @p02 WHERE [{2}] = @p01";

		/// <summary>
		/// Removes every row whose {2} column equals {3}; used for the group table and both link
		/// tables.
		/// </summary>
		private const string SQL_DELETE_GROUP =
			"DELETE FROM [{0}]..[{1}] WHERE [{2}] = {3}";

		private const string SQL_SELECT_USER_GROUP =
			"SELECT [{1}].[{3}], [{4}], ISNULL([{6}], 0) AS [{6}] FROM [{0}]..[{1}]" +
			" LEFT JOIN ( SELECT [{3}], 1 AS [{6}] FROM [{0}]..[{2}] WHERE [{5}] = @p01 ) AS [{2}]" +
			" ON [{1}].[{3}] = [{2}].[{3}] ORDER BY [{3}]";

		/// <summary>
		/// Same shape as the user query, with the phone number code written into {7} instead of
		/// passed as a parameter.
		/// </summary>
		private const string SQL_SELECT_PHONENUM_GROUP =
			"SELECT [{1}].[{3}], [{4}], ISNULL([{6}], 0) AS [{6}] FROM [{0}]..[{1}]" +
			" LEFT JOIN ( SELECT [{3}], 1 AS [{6}] FROM [{0}]..[{2}] WHERE [{5}] = {7} ) AS [{2}]" +
			" ON [{1}].[{3}] = [{2}].[{3}] ORDER BY [{3}]";

		/// <summary>
		/// All commands share this object's connection, pending parameters and error state.
		/// </summary>
		private CSqlServer _db;
		#endregion

		#region グループ情報型定義構造体
		/// <summary>
		/// グループ情報型定義
		/// </summary>
		public struct st_Group
		{
			public short	GroupCode;
			public string	GroupName;
		};

		/// <summary>
		/// グループ情報型定義（データグリッドのリスト作成用）
		/// </summary>
		public struct st_GroupList
		{
			public short	GroupCode;
			public string	GroupName;
			/// <summary>
			/// Filled from the PhoneNumCount column of the list query.
			/// </summary>
			public int		PhoneNumCount;
		};
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="db">データベースオブジェクト</param>
		public CSqlTable_Group(CSqlServer db)
		{
			_db = db;
		}
		#endregion

		#region 一覧取得
		/// <summary>
		/// DataTableに全グループ情報を格納します。
		/// </summary>
		/// <param name="groupList">グループ情報（全グループ）</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ReadGroupList(ref DataTable groupList)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_SELECT_GROUP_LIST, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup",
				"t_PhoneGroup_PhoneNum",
				"GroupCode",
				"GroupName",
				"PhoneNumCode",
				"PhoneNumCount",
			});

			//グループ情報を取得
			return _db.ExecFill(sqlText, ref groupList);
		}

		/// <summary>
		/// 指定グループの情報を取得します。
		/// </summary>
		/// <param name="groupCode">グループコード</param>
		/// <param name="groupInfo">グループ情報（検索結果）</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ReadGroup(short groupCode, ref st_Group groupInfo)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_SELECT_GROUP, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup",
				"GroupCode",
				"GroupName",
				groupCode,
			});

			//グループ情報を取得
			DataTable retTable = new DataTable();
			bool ret = _db.ExecFill(sqlText, ref retTable);
			if (ret){
				// ExecFill returns true for an empty result, so that case becomes false here and
				// groupInfo is left untouched.
				if (retTable.Rows.Count > 0){
					// Cast rethrows conversion errors, so a bad value surfaces as an exception
					// rather than a false return.
					_db.Cast(ref groupInfo.GroupCode, retTable.Rows[0]["GroupCode"]);
					_db.Cast(ref groupInfo.GroupName, retTable.Rows[0]["GroupName"]);
				} else{
					ret = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// 検索結果をグループ情報（一覧用）構造体に格納します。
		/// </summary>
		/// <param name="dr">検索データロウ</param>
		/// <param name="group">グループ情報（一覧用）</param>
		public void CastGroupList(DataRow dr, ref st_GroupList group)
		{
			_db.Cast(ref group.GroupCode, dr["GroupCode"]);
			_db.Cast(ref group.GroupName, dr["GroupName"]);
			_db.Cast(ref group.PhoneNumCount, dr["PhoneNumCount"]);
		}
		#endregion

		#region 登録
		/// <summary>
		/// 指定したグループの情報を登録します。
		/// </summary>
		/// <param name="mode">登録モード</param>
		/// <param name="groupInfo">グループ情報</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool RegistGroup(RowEditMode mode, st_Group groupInfo)
		{
			//SQL文作成
			string work;
			// Any mode other than Regist is treated as an update of an existing group code.
			if (mode == RowEditMode.Regist){
				work = SQL_INSERT_GROUP;
			} else{
				work = SQL_UPDATE_GROUP;
			}
			string sqlText = string.Format(work, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup",
				"GroupCode",
				"GroupName",
			});

			//パラメータ設定
			CSqlServer.stParameter paramInfo = new CSqlServer.stParameter();
			paramInfo.Type = new DbType[]{
				DbType.Int16,
				DbType.String,
			};
			// 30 is the NVarChar length sent for the name; Size takes effect only for String
			// parameters.
			paramInfo.Size = new int[]{
				0,
				30,
			};
			paramInfo.Direction = new ParameterDirection[]{
				ParameterDirection.Input,
				ParameterDirection.Input,
			};
			// Array order sets the names: GroupCode becomes @p01 and GroupName @p02.
			paramInfo.Value = new object[]{
				groupInfo.GroupCode,
				groupInfo.GroupName,
			};

			//SQL命令実行
			return _db.ExecNonQuery(sqlText, paramInfo);
		}

		/// <summary>
		/// 指定したグループの電話番号を登録します。
		/// </summary>
		/// <param name="phoneNumCodes">登録する電話番号コード</param>
		/// <param name="groupCode">グループコード</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool RegistGroupPhoneNum(short[] phoneNumCodes, short groupCode)
		{
			//このグループの情報をすべて削除する。
			if (!DeleteGroupPhoneNum("GroupCode", groupCode)){
				// If the delete fails nothing is inserted, and the error fields already hold the
				// cause.
				return false;
			}

			//SQL文作成
			string sqlText = string.Format(SQL_INSERT_GROUP, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup_PhoneNum",
				"GroupCode",
				"PhoneNumCode",
				"@p01",
				"@p02",
			});

			//パラメータ設定
			CSqlServer.stParameter paramInfo = new CSqlServer.stParameter();
			paramInfo.Type = new DbType[]{
				DbType.Int16,
				DbType.Int16,
			};
			paramInfo.Size = new int[]{
				0,
				0,
			};
			paramInfo.Direction = new ParameterDirection[]{
				ParameterDirection.Input,
				ParameterDirection.Input,
			};

			//登録する電話番号の数だけ繰り返し
			bool ret = true;
			// An empty array leaves the group with no numbers and returns true; after a failed
			// insert, earlier rows stay inserted unless an enclosing transaction is rolled back.
			for(int i = 0; i < phoneNumCodes.Length; i++){
				// A new Value array on each pass; the two-argument ExecNonQuery resets Count from
				// it, so one struct serves every row.
				paramInfo.Value = new object[]{
					groupCode,
					phoneNumCodes[i]
				};

				//SQL命令実行
				ret = _db.ExecNonQuery(sqlText, paramInfo);
				if (!ret){
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// 指定したグループの利用者コードを登録します。
		/// </summary>
		/// <param name="userCodes">登録する利用者コード</param>
		/// <param name="groupCode">グループコード</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool RegistUserGroup(string[] userCodes, short groupCode)
		{
			//このグループの情報をすべて削除する。
			if (!DeleteUserGroup(groupCode)){
				return false;
			}

			//SQL文作成
			string sqlText = string.Format(SQL_INSERT_GROUP, new object[]{
				"VR-700-Setting",
				"t_User_PhoneGroup",
				"UserCode",
				"GroupCode",
				"@p01",
				"@p02",
			});

			//パラメータ設定
			CSqlServer.stParameter paramInfo = new CSqlServer.stParameter();
			paramInfo.Type = new DbType[]{
				DbType.String,
				DbType.Int16,
			};
			// 20 is the NVarChar length sent for user codes.
			paramInfo.Size = new int[]{
				20,
				0,
			};
			paramInfo.Direction = new ParameterDirection[]{
				ParameterDirection.Input,
				ParameterDirection.Input,
			};

			//登録する利用者コードの数だけ繰り返し
			bool ret = true;
			for(int i = 0; i < userCodes.Length; i++){
				paramInfo.Value = new object[]{
					userCodes[i],
					groupCode
				};

				//SQL命令実行
				ret = _db.ExecNonQuery(sqlText, paramInfo);
				if (!ret){
					break;
				}
			}

			return ret;
		}
		#endregion

		#region 削除
		/// <summary>
		/// 指定したグループを削除します。
		/// </summary>
		/// <param name="groupCode">グループコード</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool DeleteGroup(short groupCode)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_DELETE_GROUP, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup",
				"GroupCode",
				groupCode,
			});

			//SQL命令実行
			return _db.ExecNonQuery(sqlText);
		}

		/// <summary>
		/// 指定したグループの電話番号を削除します。
		/// </summary>
		/// <remarks>
		/// これを実行してから登録すると電話番号を全削除して登録できます。
		/// </remarks>
		/// <returns>成功:true/失敗:false</returns>
		private bool DeleteGroupPhoneNum(string keyName, short keyValue)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_DELETE_GROUP, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup_PhoneNum",
				keyName,
				keyValue,
			});

			//SQL命令実行
			return _db.ExecNonQuery(sqlText);
		}

		/// <summary>
		/// 指定したグループの利用者を削除します。
		/// </summary>
		/// <remarks>
		/// これを実行してから登録すると利用者を全削除して登録できます。
		/// </remarks>
		/// <returns>成功:true/失敗:false</returns>
		private bool DeleteUserGroup(short groupCode)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_DELETE_GROUP, new object[]{
				"VR-700-Setting",
				"t_User_PhoneGroup",
				"GroupCode",
				groupCode,
			});

			//SQL命令実行
			return _db.ExecNonQuery(sqlText);
		}
		#endregion

		#region 所属グループを含めた一覧
		/// <summary>
		/// 指定したユーザーのグループ設定を含めた一覧を戻します。
		/// </summary>
		/// <param name="userCode">ユーザーコード</param>
		/// <param name="groupList">一覧</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ReadUserPhoneGroup(string userCode, ref DataTable groupList)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_SELECT_USER_GROUP, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup",
				"t_User_PhoneGroup",
				"GroupCode",
				"GroupName",
				"UserCode",
				"Selected",
			});

			//パラメータ設定
			CSqlServer.stParameter paramInfo = new CSqlServer.stParameter();
			// ParameterInfo is assigned directly, so Count has to be filled in by hand; ExecFill
			// consumes and clears the set.
			paramInfo.Count = 1;
			paramInfo.Type = new DbType[]{ DbType.String };
			paramInfo.Size = new int[]{ 0 };
			paramInfo.Direction = new ParameterDirection[]{ ParameterDirection.Input };
			// A null user code is sent as an empty string, so the parameter always carries a
			// value.
			paramInfo.Value = new object[]{ userCode ?? string.Empty };
			_db.ParameterInfo = paramInfo;

			return _db.ExecFill(sqlText, ref groupList);
		}

		/// <summary>
		/// 指定した電話番号のグループ設定を含めた一覧を戻します。
		/// </summary>
		/// <param name="phoneNumCode">電話番号コード</param>
		/// <param name="groupList">一覧</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ReadPhoneNumGroup(short phoneNumCode, ref DataTable groupList)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_SELECT_PHONENUM_GROUP, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup",
				"t_PhoneGroup_PhoneNum",
				"GroupCode",
				"GroupName",
				"PhoneNumCode",
				"Selected",
				phoneNumCode,
			});

			// Every group is returned, with Selected 1 on those already linked to this number.
			return _db.ExecFill(sqlText, ref groupList);
		}

		/// <summary>
		/// 指定した電話番号の所属するグループを登録する。
		/// </summary>
		/// <param name="phoneNumCode">電話番号コード</param>
		/// <param name="groupCodes">グループコード</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool RegistGroupPhoneNum(short phoneNumCode, short[] groupCodes)
		{
			//この電話番号の情報をすべて削除する。
			if (!DeleteGroupPhoneNum("PhoneNumCode", phoneNumCode)){
				return false;
			}

			//SQL文作成
			string sqlText = string.Format(SQL_INSERT_GROUP, new object[]{
				"VR-700-Setting",
				"t_PhoneGroup_PhoneNum",
				"GroupCode",
				"PhoneNumCode",
				"@p01",
				"@p02",
			});

			//パラメータ設定
			CSqlServer.stParameter paramInfo = new CSqlServer.stParameter();
			paramInfo.Type = new DbType[]{
				DbType.Int16,
				DbType.Int16,
			};
			paramInfo.Size = new int[]{
				0,
				0,
			};
			paramInfo.Direction = new ParameterDirection[]{
				ParameterDirection.Input,
				ParameterDirection.Input,
			};

			//登録対象の指定テーブルのすべてのレコードを登録する。
			bool ret = true;
			// Same delete-then-insert pattern keyed on the phone number: each group code becomes
			// @p01 and the number @p02.
			for(int i = 0; i < groupCodes.Length; i++){
				paramInfo.Value = new object[]{
					groupCodes[i],
					phoneNumCode,
				};

				//SQL命令実行
				ret = _db.ExecNonQuery(sqlText, paramInfo);
				if (!ret){
					break;
				}
			}

			return ret;
		}
		#endregion
	}
}
