/*
 * Lists every logger whose Delete flag is 0, with a Selected flag of 1 on those linked to a given
 * user, by filling names into a format template and running it through the shared CSqlServer with
 * the user code as @p01.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace VR_SecurityUser
{
	/// <summary>
	/// 指定した利用者が利用可能な記録機情報操作のためのクラス
	/// </summary>
	public class CSqlTable_Logger
	{
		//--- メンバ変数 ---
		private const string SQL_SELECT_USER_LOGGER =
			"SELECT [{3}], [{5}], ISNULL([{6}], 0) AS [{6}]" +
			" FROM [{0}]..[{1}] LEFT JOIN ( SELECT [{4}], 1 AS [{6}] FROM [{0}]..[{1}] INNER JOIN [{0}]..[{2}]" +
			" ON [{3}] = [{4}] WHERE [{7}] = @p01 ) AS [{2}] ON [{3}] = [{4}] WHERE [{8}] = 0 ORDER BY [{3}]";

		private CSqlServer _db;
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="db">データベースオブジェクト</param>
		public CSqlTable_Logger(CSqlServer db)
		{
			_db = db;
		}
		#endregion
		#region データ取得
		/// <summary>
		/// 指定した利用者が利用可能な記録機情報を戻します。
		/// </summary>
		/// <param name="userCode">利用者コード</param>
		/// <param name="loggerList">記録機情報（一覧）</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ReadUserLogger(string userCode, ref DataTable loggerList)
		{
			//SQL文作成
			string sqlText = string.Format(SQL_SELECT_USER_LOGGER, new object[]{
				"VR-700-Setting",
				"t_Logger",
				"t_User_Logger",
				"ID",
				"LoggerCode",
				"LoggerName",
				"Selected",
				"UserCode",
				"Delete",
			});

			//パラメータ設定
			CSqlServer.stParameter paramInfo = new CSqlServer.stParameter();
			paramInfo.Count = 1;
			paramInfo.Type = new DbType[]{ DbType.String };
			paramInfo.Size = new int[]{ 0 };
			paramInfo.Direction = new ParameterDirection[]{ ParameterDirection.Input };
			paramInfo.Value = new object[]{ userCode ?? string.Empty };
			// Count is set by hand because ParameterInfo is assigned directly; ExecFill turns the
			// set into @p01 and then clears it, and a null user code goes as an empty string.
			_db.ParameterInfo = paramInfo;

			return _db.ExecFill(sqlText, ref loggerList);
		}
		#endregion
	}
}
