/*
 * Reads and writes rows of the phone-number table in the settings database through a CSqlServer
 * instance. Each SQL statement is built by formatting database, table and column names from
 * CSqlServer constants into fixed templates, while row values travel as @pNN parameters. Read
 * methods either fill a caller's DataTable or copy one row into an st_PhoneNum through
 * CastPhoneNumList. Write methods hand their parameter block straight to ExecNonQuery, whereas the
 * parameterised reads assign it to _db.ParameterInfo before calling ExecFill. Each method returns
 * the CSqlServer call's bool, turned to false when a single-row read finds no row.
 */
using System;
using System.Data;

namespace VR_SecurityUser
{
    /// <summary>
    /// Every query targets the database named by CSqlServer.DB_VR700_SETTING through the three-part
    /// [db]..[table] form, so the connection need not be opened on that database.
    /// </summary>
    public class CSqlTable_PhoneNum
    {

        #region private定数

        //SQL文
        private const string SQL_SELECT_PHONENUM = @"SELECT [{2}], [{3}], [{4}], [{5}], [{6}], [{7}] FROM [{0}]..[{1}] WHERE [{2}] = @p01";
        /// <summary>
        /// Lists every phone number with the number of rows that reference its code in the
        /// group-link table {2}. The subquery counts per code, and the LEFT JOIN with ISNULL turns
        /// a missing count into 0: a code linked from three group rows gets 3, an unlinked code
        /// gets 0. Results are sorted by {8} and then by code; the code column is qualified with
        /// {1} because both sides of the join carry it.
        /// </summary>
        private const string SQL_SELECT_PHONENUM_LIST = @"SELECT [{1}].[{3}], [{4}], [{5}], [{6}], [{7}], [{8}], ISNULL([{9}], 0) AS [{9}] FROM [{0}]..[{1}] LEFT JOIN ( SELECT [{3}], COUNT([{3}]) AS [{9}] FROM [{0}]..[{2}] GROUP BY [{3}] ) AS [{2}] ON [{1}].[{3}] = [{2}].[{3}] ORDER BY [{8}], [{1}].[{3}]";
        /// <summary>
        /// DISTINCT collapses repeated note values into one row each; with no ORDER BY, the row
        /// order is left to the server.
        /// </summary>
        private const string SQL_SELECT_NOTE_LIST = @"SELECT DISTINCT [{2}] FROM [{0}]..[{1}] ";
        private const string SQL_INSERT_PHONENUM = @"INSERT INTO [{0}]..[{1}] ( [{2}], [{3}], [{4}], [{5}], [{6}], [{7}] ) VALUES ( @p01, @p02, @p03, @p04, @p05, @p06 )";
        private const string SQL_UPDATE_PHONENUM = @"UPDATE [{0}]..[{1}] SET [{3}] = @p02, [{4}] = @p03, [{5}] = @p04, [{6}] = @p05, [{7}] = @p06 WHERE [{2}] = @p01";
        private const string SQL_DELETE_PHONENUM = @"DELETE FROM [{0}]..[{1}] WHERE [{2}] = @p01";
        /// <summary>
        /// Marks each phone number with 1 when the link table holds a row for it whose {10} column
        /// equals {11}, and with 0 otherwise. The value {11} is formatted into the SQL text rather
        /// than bound as a parameter.
        /// </summary>
        private const string SQL_SELECT_GROUP_PHONENUM = @"SELECT [{1}].[{3}], [{4}], [{5}], [{6}], [{7}], ISNULL([{9}], 0) AS [{9}] FROM [{0}]..[{1}] LEFT JOIN ( SELECT [{3}], 1 AS [{9}] FROM [{0}]..[{2}] WHERE [{2}].[{10}] = {11} ) AS [{2}] ON [{1}].[{3}] = [{2}].[{3}] ORDER BY [{8}], [{1}].[{3}]";
        /// <summary>
        /// Unfiltered counterpart of SQL_SELECT_NOTE_SEL: same columns and same sort order, with no
        /// WHERE clause.
        /// </summary>
        private const string SQL_SELECT_NOTE_ALL = @"SELECT [{2}], [{3}], [{4}], [{5}], [{6}], [{7}] FROM [{0}]..[{1}] ORDER BY [{7}], [{2}]";
        private const string SQL_SELECT_NOTE_SEL = @"SELECT [{2}], [{3}], [{4}], [{5}], [{6}], [{7}] FROM [{0}]..[{1}] WHERE [{6}] = @p01 ORDER BY [{7}], [{2}]";

        #endregion

        #region enum定義
        public struct st_PhoneNum
        {
            public Int16 PhoneNumCode;
            public string PhoneNum;
            public string DisplayName;
            public string OperatorId;
            public string Note;
            public Int16 Seq;
        }
        /// <summary>
        /// Same fields as st_PhoneNum plus GroupCount, for rows that come from the list query.
        /// </summary>
        public struct st_PhoneNumList
        {
            public Int16 PhoneNumCode;
            public string PhoneNum;
            public string DisplayName;
            public string OperatorId;
            public string Note;
            public Int16 Seq;
            /// <summary>
            /// Number of group-link rows referencing this code; it is 0 for a code that no group
            /// uses, because of the ISNULL in the list query.
            /// </summary>
            public int GroupCount;
        }

        #endregion

        #region private変数
        //VR-700-Setting
        private CSqlServer _db;
        #endregion

        #region SqlTable_PhoneNum初期化
        /// <summary>
        /// Keeps the passed CSqlServer; every method in this class runs its SQL and its casts
        /// through it.
        /// </summary>
        public CSqlTable_PhoneNum(CSqlServer db)
        {
            _db = db;
        }
        #endregion

        #region 電話番号グループ一覧結果取得
        public bool ReadPhoneNumList(ref DataTable phoneNumList)
        {
            string sql = string.Format(SQL_SELECT_PHONENUM_LIST, CSqlServer.DB_VR700_SETTING
                                                        , CSqlServer.t_PhoneNum
                                                        , CSqlServer.t_PhoneGroup_PhoneNum
                                                        , CSqlServer.col_PhoneNumCode
                                                        , CSqlServer.col_PhoneNum
                                                        , CSqlServer.col_DisplayName
                                                        , CSqlServer.col_OperatorID
                                                        , CSqlServer.col_Note
                                                        , CSqlServer.col_Seq
                                                        , CSqlServer.col_GroupCount
                                                        );

            // The DataTable's columns follow the select list, so GroupCount appears under the name
            // held in col_GroupCount.
            return _db.ExecFill(sql, ref phoneNumList);
        }
        #endregion

        #region 電話番号結果取得
        /// <summary>
        /// Returns true only if the query succeeds and yields at least one row. On false,
        /// phoneNumInfo is left as the caller passed it.
        /// </summary>
        public bool ReadPhoneNum(Int16 phoneNumCode, ref st_PhoneNum phoneNumInfo)
        {
            string sql = string.Format(SQL_SELECT_PHONENUM, CSqlServer.DB_VR700_SETTING
                                                        , CSqlServer.t_PhoneNum
                                                        , CSqlServer.col_PhoneNumCode
                                                        , CSqlServer.col_Seq
                                                        , CSqlServer.col_PhoneNum
                                                        , CSqlServer.col_DisplayName
                                                        , CSqlServer.col_OperatorID
                                                        , CSqlServer.col_Note
                                                        );

            // Size 0 is passed for the fixed-width Int16 parameter; only the string parameters in
            // this class carry lengths.
            CSqlServer.stParameter parameterInfo = new CSqlServer.stParameter();
            parameterInfo.Type = new DbType[] {DbType.Int16};
            parameterInfo.Size = new int[] { 0 };
            parameterInfo.Direction = new ParameterDirection[] { ParameterDirection.Input };
            parameterInfo.Value = new object[] { phoneNumCode };
            parameterInfo.Count = 1;
            // The block is stored on the CSqlServer object rather than passed to ExecFill, so it
            // must be assigned before the fill below.
            _db.ParameterInfo = parameterInfo;

            DataTable dt = new DataTable();
            bool ret = _db.ExecFill(sql, ref dt);
            if (ret)
            {
                // Only the first row is copied, even if the query returns several.
                if (dt.Rows.Count > 0)
                {
                    CastPhoneNumList(dt.Rows[0], ref phoneNumInfo);
                }
                else
                {
                    // A successful query with no matching code is reported the same way as a
                    // failed query.
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// 備考一覧結果取得
        /// </summary>
        /// <param name="noteList"></param>
        /// <returns></returns>
        public bool ReadNote(ref DataTable noteList)
        {
            // Takes only the note column name; the template has no parameters, so ParameterInfo is
            // not touched.
            string sql = String.Format(SQL_SELECT_NOTE_LIST, CSqlServer.DB_VR700_SETTING
                                                            , CSqlServer.t_PhoneNum
                                                            , CSqlServer.col_Note
                                                            );

            return _db.ExecFill(sql, ref noteList);
        }
        #endregion

        #region 電話番号情報キャスト
       /// <summary>
        /// 電話番号情報へキャスト
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="phoneNum">電話番号</param>
        public void CastPhoneNumList(DataRow dr, ref st_PhoneNum phoneNum)
       {
           // Columns are looked up by literal names rather than CSqlServer constants, so the row
           // must carry exactly these column names or the indexer throws.
           _db.Cast(ref phoneNum.PhoneNumCode, dr["PhoneNumCode"]);
           _db.Cast(ref phoneNum.PhoneNum, dr["PhoneNum"]);
           _db.Cast(ref phoneNum.DisplayName, dr["DisplayName"]);
           _db.Cast(ref phoneNum.OperatorId, dr["OperatorId"]);
           _db.Cast(ref phoneNum.Note, dr["Note"]);
           _db.Cast(ref phoneNum.Seq, dr["Seq"]);
        }
        /// <summary>
        /// Overload for list rows. Besides the six base columns it needs a GroupCount column, which
        /// the list query supplies through its alias.
        /// </summary>
        public void CastPhoneNumList(DataRow dr, ref st_PhoneNumList phoneNum)
        {
            _db.Cast(ref phoneNum.PhoneNumCode, dr["PhoneNumCode"]);
            _db.Cast(ref phoneNum.PhoneNum, dr["PhoneNum"]);
            _db.Cast(ref phoneNum.DisplayName, dr["DisplayName"]);
            _db.Cast(ref phoneNum.OperatorId, dr["OperatorId"]);
            _db.Cast(ref phoneNum.Note, dr["Note"]);
            _db.Cast(ref phoneNum.Seq, dr["Seq"]);
            // GroupCount is cast into an int, while code and sequence go into Int16 fields.
            _db.Cast(ref phoneNum.GroupCount, dr["GroupCount"]);
        }
        #endregion

        #region 電話番号追加/更新
        /// <summary>
        /// Only RowEditMode.AddNew inserts. Every other mode runs the UPDATE keyed on PhoneNumCode.
        /// </summary>
        public bool RegistPhoneNum(RowEditMode mode, st_PhoneNum phoneNumInfo)
        {
            string createSql = string.Empty;

            // Both templates use the same placeholder numbering, so one string.Format call below
            // serves either mode.
            if (mode == RowEditMode.AddNew)
            {
                createSql = SQL_INSERT_PHONENUM;
            }
            else
            {
                createSql = SQL_UPDATE_PHONENUM;
            }

            // SQL文作成
            string sql = string.Format(createSql, CSqlServer.DB_VR700_SETTING
                                            , CSqlServer.t_PhoneNum
                                            , CSqlServer.col_PhoneNumCode
                                            , CSqlServer.col_PhoneNum
                                            , CSqlServer.col_DisplayName
                                            , CSqlServer.col_OperatorID
                                            , CSqlServer.col_Note
                                            , CSqlServer.col_Seq
                                            );
            // パラメータ設定
            CSqlServer.stParameter parameterInfo = new CSqlServer.stParameter();
            // The Type, Size, Direction and Value arrays are parallel: index 0 binds to @p01,
            // index 5 to @p06.
            parameterInfo.Type = new DbType[] {DbType.Int16,
                                               DbType.String, 
                                               DbType.String, 
                                               DbType.String, 
                                               DbType.String, 
                                               DbType.Int16}; 
            // Lengths 30, 30, 32 and 30 apply to PhoneNum, DisplayName, OperatorId and Note in
            // that order; the two Int16 slots take 0.
            parameterInfo.Size = new int[] { 0, 30, 30, 32, 30, 0  };
            parameterInfo.Direction = new ParameterDirection[] { ParameterDirection.Input             // PhoneNumCode
                                                                 , ParameterDirection.Input           // PhoneNum
                                                                 , ParameterDirection.Input           // DisplayName
                                                                 , ParameterDirection.Input           // OperatorId
                                                                 , ParameterDirection.Input           // Note
                                                                 , ParameterDirection.Input           // Seq
                                                                 };
            // The order PhoneNumCode, PhoneNum, DisplayName, OperatorId, Note, Seq must stay
            // aligned with the column list passed to string.Format above.
            parameterInfo.Value = new object[] { phoneNumInfo.PhoneNumCode
                                                , phoneNumInfo.PhoneNum
                                                , phoneNumInfo.DisplayName
                                                , phoneNumInfo.OperatorId
                                                , phoneNumInfo.Note
                                                , phoneNumInfo.Seq
                                                    };

            // Here the parameter block goes to ExecNonQuery as an argument instead of through
            // _db.ParameterInfo.
            return _db.ExecNonQuery(sql,parameterInfo);

        }
        #endregion

        #region 電話番号削除
        /// <summary>
        /// Deletes by PhoneNumCode only. Rows in the group-link table that reference the code are
        /// not touched by this statement.
        /// </summary>
        public bool DeletePhoneNum(Int16 phoneNumCode)
        {
            string sql = String.Format(SQL_DELETE_PHONENUM, CSqlServer.DB_VR700_SETTING
                                                           , CSqlServer.t_PhoneNum
                                                           , CSqlServer.col_PhoneNumCode
                                                           );

            // パラメータ設定
            CSqlServer.stParameter parameterInfo = new CSqlServer.stParameter();
            parameterInfo.Type = new DbType[] { DbType.Int16 };
            parameterInfo.Size = new int[] { 0 };
            parameterInfo.Direction = new ParameterDirection[] { ParameterDirection.Input };
            // The single value binds to @p01 in the WHERE clause.
            parameterInfo.Value = new object[] { phoneNumCode };

            return _db.ExecNonQuery(sql, parameterInfo);
        }
        #endregion

        #region 備考指定の電話番号情報取得
        /// <summary>
        /// A null noteValue selects every row. Any non-null value, including an empty string, takes
        /// the filtered branch and matches the note column by equality.
        /// </summary>
        public bool ReadPhoneNumSelect(string noteValue, ref DataTable phoneNumList)
        {
            string sql = string.Empty;

            // SQL文作成
            if (noteValue == null)
            {
                // The unfiltered branch sets no ParameterInfo, since its template has no @p
                // placeholders.
                sql = String.Format(SQL_SELECT_NOTE_ALL, CSqlServer.DB_VR700_SETTING
                                                                 , CSqlServer.t_PhoneNum
                                                                 , CSqlServer.col_PhoneNumCode
                                                                 , CSqlServer.col_PhoneNum
                                                                 , CSqlServer.col_DisplayName
                                                                 , CSqlServer.col_OperatorID
                                                                 , CSqlServer.col_Note
                                                                 , CSqlServer.col_Seq
                                                                 );
            }
            else
            {
                // Uses the same column arguments as the unfiltered branch, so both return
                // identical columns in the same order.
                sql = string.Format(SQL_SELECT_NOTE_SEL, CSqlServer.DB_VR700_SETTING
                                                             , CSqlServer.t_PhoneNum
                                                             , CSqlServer.col_PhoneNumCode
                                                             , CSqlServer.col_PhoneNum
                                                             , CSqlServer.col_DisplayName
                                                             , CSqlServer.col_OperatorID
                                                             , CSqlServer.col_Note
                                                             , CSqlServer.col_Seq
                                                             );

                // パラメータ設定
                CSqlServer.stParameter parameterInfo = new CSqlServer.stParameter();
                // One string parameter of length 30, matching the size RegistPhoneNum uses for
                // Note.
                parameterInfo.Type = new DbType[] { DbType.String };
                parameterInfo.Size = new int[] { 30 };
                parameterInfo.Direction = new ParameterDirection[] { ParameterDirection.Input // Note
                                                                 };
                parameterInfo.Value = new object[] { noteValue
                                                    };
                parameterInfo.Count = 1;
                // Must be assigned before ExecFill below, because the fill reads its parameters
                // from _db.ParameterInfo.
                _db.ParameterInfo = parameterInfo;
            }

            // Both branches end in the same ExecFill; only the SQL text and the parameters set on
            // _db differ.
            return _db.ExecFill(sql, ref phoneNumList);
        }
        #endregion

    }
}
