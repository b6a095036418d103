/*
 * Builds and runs read-only queries against one table in the VR-700-Setting database: a row count,
 * and a select of given columns. Both use the same table-specific WHERE filter. Table and column
 * names are bracket-quoted after EscapeName, and execution goes through the inherited ExecScalar
 * and ExecFill.
 */
using System;
using System.Text;
using System.Data.SqlClient;

namespace VR_SecurityUser
{
    public class CSqlExport : CSqlServer
    {
        #region -----  クラス変数  -----
        private string _TableName;
        private string[] _Columns;
        #endregion

        #region ◆コンストラクタ◆
        public CSqlExport(string tableName, string[] columns)
        {
            _TableName = tableName;
            _Columns = columns;
        }
        #endregion

        #region ◇GetCountメソッド◇
        /// <summary>
        /// テーブルのレコード数を取得します。
        /// また、カウント数が返却されます。
        /// また、エラーメッセージが設定されます。
        /// </summary>
        /// <return>
        /// 成功した場合は、true。
        /// </return>
        public bool GetCount(ref object count)
        {
            // SQL文字列作成
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SELECT COUNT(*) FROM [{0}]..[{1}]", "VR-700-Setting", EscapeName(_TableName));
            // GetCount and GetSelect use the same filter, so the count covers the same rows the
            // select returns.
            sb.Append(AppendWhereSection());

            // SELECT
            return ExecScalar(sb.ToString(), ref count);
        }
        #endregion

        #region ◇GetSelectメソッド◇
        /// <summary>
        /// テーブルのレコードを取得します。
        /// また、結果が返却されます。
        /// また、エラーメッセージが設定されます。
        /// </summary>
        /// <return>
        /// 成功した場合は、true。
        /// </return>
        public bool GetSelect(ref System.Data.DataTable dt)
        {
            // SQL文字列作成
            StringBuilder sb = new StringBuilder("SELECT");
            // The first column has no leading comma and the rest are prefixed with ", ", so
            // _Columns needs at least one entry. E.g. {"A","B"} gives "SELECT [A], [B] FROM
            // [VR-700-Setting]..[t]".
            sb.AppendFormat(" [{0}]", EscapeName(_Columns[0]));
            for (int i = 1; i < _Columns.Length; i++)
            {
                sb.AppendFormat(", [{0}]", EscapeName(_Columns[i]));
            }
            sb.AppendFormat(" FROM [{0}]..[{1}] ", "VR-700-Setting", EscapeName(_TableName));
            sb.Append(AppendWhereSection());

            // SELECT
            return ExecFill(sb.ToString(), ref dt);
        }
        #endregion

        #region ◇AppendWhereSectionメソッド◇
        /// <summary>
        /// テーブルのWHERE句を追加します。
        /// </summary>
        /// <return>
        /// WHERE句の文字列を返します。
        /// </return>
        private string AppendWhereSection()
        {
            // Matching is exact and case-sensitive. t_PhoneNum and t_PhoneGroup are limited to
            // code ranges from Program settings, and any other table name gets no WHERE clause.
            switch (_TableName)
            {
                case "t_User":
                    return string.Empty;
                case "t_PhoneNum":
                    return string.Format(" WHERE [{0}] BETWEEN {1} AND {2}",
                        "PhoneNumCode", Program.PHONENUM_CODE_MIN, Program.PHONENUM_CODE_MAX);
                case "t_PhoneGroup":
                    return string.Format(" WHERE [{0}] BETWEEN {1} AND {2}",
                        "GroupCode", Program.GROUP_CODE_MIN, Program.GROUP_CODE_MAX);
                default:
                    break;
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 角括弧で囲む名前の閉じ括弧をエスケープします。
        /// </summary>
        private static string EscapeName(string name)
        {
            // Doubling a closing bracket keeps it inside the brackets, e.g. "a]b" becomes "a]]b";
            // null passes through unchanged.
            return (null == name) ? null : name.Replace("]", "]]");
        }

    }
}
