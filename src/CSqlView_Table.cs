/*
 * Reads the import and export column list of one table from t_TableInfo. The class is itself a
 * CSqlServer, so it calls ExecFill, Cast and SqlOpen on its own connection. ExecFill(ref
 * DataTable) opens nothing itself, while GetColumnInfo opens and closes a connection around its
 * single lookup. Both templates get their names from FormatSql.
 */
using System;
using System.Data;

namespace VR_SecurityUser
{
	/// <summary>
	/// テーブルの列情報（インポート・エクスポート対象項目）を取得するクラス
	/// </summary>
	/// <remarks>
	/// 列情報は設定データベースの t_TableInfo に保持されています。
	/// Import が 0 の列（t_User.PasswordAge）は一覧に含めず、GetColumnInfo でのみ取得できます。
	/// </remarks>
	public class CSqlView_Table : CSqlServer
	{
		#region 定数
		private const string SQL_SELECT_TABLE_INFO =
			"SELECT [{2}], [{3}], [{4}], [{5}], [{6}] FROM [{0}]..[{1}] WHERE [{7}] = @p01 AND [{8}] = 1 ORDER BY [{6}], [{9}]";

		private const string SQL_SELECT_COLUMN_INFO =
			"SELECT [{2}], [{3}], [{4}], [{5}], [{6}] FROM [{0}]..[{1}] WHERE [{7}] = @p01 AND [{2}] = @p02";
		#endregion

		#region 列情報型定義構造体
		/// <summary>
		/// 列情報型定義
		/// </summary>
		public struct st_TableInfo
		{
			public string	ColumnName;
			public DbType	Type;
			public short	Length;			//Shift_JIS でのバイト数
			public string	ColumnNotes;	//表示名
			public short	Seq;			//同じ値の列は組で扱う
		};
		#endregion

		private string _TableName;

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="tableName">列情報を取得するテーブル名</param>
		public CSqlView_Table(string tableName)
		{
			_TableName = tableName;
		}
		#endregion

		#region 列情報取得
		/// <summary>
		/// インポート・エクスポート対象の列情報を順番に取得します。
		/// </summary>
		/// <param name="tableInfo">列情報</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool ExecFill(ref DataTable tableInfo)
		{
			ParameterInfo = CreateParameter(new DbType[]{ DbType.String }, new int[]{ 30 }, new object[]{ _TableName });
			return ExecFill(FormatSql(SQL_SELECT_TABLE_INFO), ref tableInfo);
		}

		/// <summary>
		/// 検索結果を列情報構造体に格納します。
		/// </summary>
		/// <param name="dr">検索データロウ</param>
		/// <param name="info">列情報</param>
		public void CastTableInfo(DataRow dr, ref st_TableInfo info)
		{
			string type = string.Empty;
			Cast(ref info.ColumnName, dr["ColumnName"]);
			Cast(ref type, dr["Type"]);
			// The Type column must hold a DbType member name such as String, because Enum.Parse
			// throws ArgumentException for any other text.
			info.Type = (DbType)Enum.Parse(typeof(DbType), type);
			Cast(ref info.Length, dr["Length"]);
			Cast(ref info.ColumnNotes, dr["ColumnNotes"]);
			Cast(ref info.Seq, dr["Seq"]);
		}

		/// <summary>
		/// 指定した列の情報を取得します。（接続は内部で行います）
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="info">列情報</param>
		/// <param name="msg">エラーメッセージ</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool GetColumnInfo(string columnName, ref st_TableInfo info, ref string msg)
		{
			if (!SqlOpen())
			{
				msg = string.Format("列情報取得時のデータベース接続に失敗しました。({0})", ErrorMessage);
				return false;
			}

			DataTable dt = new DataTable();
			ParameterInfo = CreateParameter(new DbType[]{ DbType.String, DbType.String }, new int[]{ 30, 30 },
				new object[]{ _TableName, columnName });
			// A successful query with no rows is reported as an invalid column name, and a failed
			// query reports ErrorMessage. Both return false.
			bool ret = ExecFill(FormatSql(SQL_SELECT_COLUMN_INFO), ref dt);
			if (ret && dt.Rows.Count > 0)
			{
				CastTableInfo(dt.Rows[0], ref info);
			}
			else
			{
				msg = ret ? "列名が不正です。(" + columnName + ")"
						  : string.Format("列情報の取得に失敗しました。({0})", ErrorMessage);
				ret = false;
			}
			// Reached on every path past SqlOpen, so the connection is always closed.
			SqlClose(true);

			return ret;
		}
		#endregion

		private static string FormatSql(string sql)
		{
			return string.Format(sql, new object[]{
				DB_VR700_SETTING,
				"t_TableInfo",
				"ColumnName",
				"ColumnNotes",
				"Type",
				"Length",
				"Seq",
				"TableName",
				"Import",
				"ColumnNo",
			});
		}
	}
}
