/*
 * Loads and saves section/key/value settings and the one-row security setting, passing the loaded
 * values into static fields on Program. ReadSetting() builds a fixed list of keys with
 * SetSettingParams and fetches each value with one scalar query per key. Only when every fetch
 * succeeds does GetSettingParams parse the values into Program's fields. Screens collect edited
 * values into an ArrayList through the SetUpdateParam overloads, then pass them as an array to
 * UpdateSetting, which issues one UPDATE per entry. ReadSecurity and UpdateSecurity handle the
 * Authentication value of the security row whose ID is 0.
 */
using System;
using System.Collections;
using System.Data;

namespace VR_SecurityUser
{
    /// <summary>
    /// All SQL runs through the CSqlServer passed to the constructor, against the database named by
    /// CSqlServer.DB_VR700_SETTING.
    /// </summary>
    public class CSqlTable_Setting
    {
        #region 定数
        /// <summary>
        /// 設定情報を取得・更新するSQL文
        /// </summary>
        private const string SQL_SELECT_SETTING = @"SELECT [{4}] FROM [{0}]..[{1}] WHERE [{2}] = @p01 AND [{3}] = @p02";
        private const string SQL_UPDATE_SETTING = @"UPDATE [{0}]..[{1}] SET [{4}] = @p03 WHERE [{2}] = @p01 AND [{3}] = @p02";

        /// <summary>
        /// セクション名
        /// </summary>
        public const string CATEGORY_SECURITY = @"Security";
        /// <summary>
        /// Section names; they must equal the values stored in the section column, because they are
        /// bound directly as query parameters.
        /// </summary>
        public const string CATEGORY_PASSWORDPOLICY = @"PasswordPolicy";

        /// <summary>
        /// Securityセクションキー名
        /// </summary>
        public const string KEY_GROUPMODE = @"GroupMode";   //０：デフォルト（６桁）　１：ユーザカウント（９桁）
        public const string KEY_MAXUSERCOUNT = @"MaxUserCount";   // 最大ユーザ登録数
        /// <summary>
        /// The min/max pairs for group and phone-number codes are parsed as Int16, so their stored
        /// values must lie between -32768 and 32767.
        /// </summary>
        public const string KEY_PHONEGROUPCODE_MIN = @"PhoneGroupCodeMin";
        public const string KEY_PHONEGROUPCODE_MAX = @"PhoneGroupCodeMax";
        public const string KEY_PHONENUMCODE_MIN = @"PhoneNumCodeMin";
        public const string KEY_PHONENUMCODE_MAX = @"PhoneNumCodeMax";
        /// <summary>
        /// Flag keys are read as integers and count as enabled only when the value is exactly 1.
        /// </summary>
        public const string KEY_CHANGE_PASSWORD = @"ChangePassword";

        /// <summary>
        /// PasswordPolicyキー名
        /// </summary>
        public const string KEY_COMPLEXITY_REQUIRE = @"ComplexityRequire";
        public const string KEY_MIN_LENGTH = @"MinLength";
        /// <summary>
        /// Parsed as an Int32 into Program.PASSWORD_GENERATION.
        /// </summary>
        public const string KEY_PASSWORD_GENERATION = @"PasswordGeneration";

        #endregion

        #region enum定義
        /// <summary>
        /// 設定情報構造体
        /// </summary>
        public struct st_Setting
        {
            /// <summary>
            /// Stored in the section column and matched there by ReadSetting and UpdateSetting.
            /// </summary>
            public string Category;
            public string KeyName;
            /// <summary>
            /// Text form of the value. ReadSetting sets it to null for the entry whose read failed.
            /// </summary>
            public string KeyValue;
        }
        #endregion

        /// <summary>
        /// セキュリティー設定情報テーブルのSQL文
        /// </summary>
        private const string SQL_SELECT_SECURITY = @"SELECT [{3}] FROM [{0}]..[{1}] WHERE [{2}] = {4}";
        private const string SQL_UPDATE_SECURITY = @"UPDATE [{0}]..[{1}] SET [{3}] = @p02 WHERE [{2}] = @p01";

        /// <summary>
        /// Shared by every read and write in this class; its parameter handling and casts are
        /// defined by CSqlServer.
        /// </summary>
        private CSqlServer _db;

        /// <summary>
        /// Keeps the passed CSqlServer; nothing is read from the database until a Read method is
        /// called.
        /// </summary>
        public CSqlTable_Setting(CSqlServer db)
        {
            _db = db;
        }

        #region 各メソッドのラッパーメソッド群
        /// <summary>
        /// 「設定情報」テーブルから設定値を取得し、
        /// スタティックな変数に値をセットする
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// メインの「設定情報」テーブルの値を取得して、
        /// 現在態のスタティックな変数にセットする
        /// </remarks>
        public bool ReadSetting()
        {
            // ArrayList gathers the keys before they are converted to a typed array, because the
            // array-based ReadSetting fills KeyValue in place.
            ArrayList al = new ArrayList();
            SetSettingParams(ref al);        // 配列へStructをセットする

            // ToArray(typeof(st_Setting)) unboxes each entry into an st_Setting[]; a
            // non-st_Setting element would make it throw.
            st_Setting[] stParams = (st_Setting[])al.ToArray(typeof(st_Setting)); // 配列へ変換
            // Passed by ref, so KeyValue is written into the entries of stParams itself.
            bool ret = ReadSetting(ref stParams);
            if (ret)
            {
                // Runs only after all nine reads succeed, so a partial read never reaches
                // Program's fields.
                GetSettingParams(stParams);
            }
            return ret;
        }
        #endregion
        /// <summary>
        /// 検索条件用の文字列設定
        /// </summary>
        /// <param name="al"></param>
        private void SetSettingParams(ref ArrayList al)
        {
            // st_Setting is a struct, so each al.Add boxes a copy. Changing KeyName afterwards
            // does not alter entries already added.
            st_Setting SerchPrm = new st_Setting();
            SerchPrm.Category = CATEGORY_SECURITY;
            SerchPrm.KeyName = KEY_MAXUSERCOUNT;
            // The first six entries share the Security section.
            al.Add(SerchPrm);
            SerchPrm.KeyName = KEY_PHONEGROUPCODE_MIN;
            al.Add(SerchPrm);
            SerchPrm.KeyName = KEY_PHONEGROUPCODE_MAX;
            al.Add(SerchPrm);
            SerchPrm.KeyName = KEY_PHONENUMCODE_MIN;
            al.Add(SerchPrm);
            SerchPrm.KeyName = KEY_PHONENUMCODE_MAX;
            al.Add(SerchPrm);
            SerchPrm.KeyName = KEY_CHANGE_PASSWORD;
            al.Add(SerchPrm);
            // Switching Category here carries over to the three PasswordPolicy keys that follow.
            SerchPrm.Category = CATEGORY_PASSWORDPOLICY;
            SerchPrm.KeyName = KEY_COMPLEXITY_REQUIRE;
            al.Add(SerchPrm);
            SerchPrm.KeyName = KEY_MIN_LENGTH;
            al.Add(SerchPrm);
            SerchPrm.KeyName = KEY_PASSWORD_GENERATION;
            al.Add(SerchPrm);

        }
        /// <summary>
        /// 取得した設定値をスタティックな変数にセットする
        /// </summary>
        /// <param name="settingList">取得済みの設定リスト</param>
        private void GetSettingParams(st_Setting[] settingList)
        {
            // Entries whose section or key matches no case are skipped without error.
            foreach (st_Setting setting in settingList)
            {
                switch (setting.Category)
                {
                    case CATEGORY_SECURITY:
                        switch (setting.KeyName)
                        {
                            case KEY_MAXUSERCOUNT:
                                // Int32.Parse throws FormatException on non-numeric text, such as
                                // a null KeyValue, and OverflowException on out-of-range text.
                                // Fields set earlier in the loop keep their new values if that
                                // happens.
                                Program.USER_MAX_COUNT = Int32.Parse(setting.KeyValue);
                                break;
                            case KEY_PHONEGROUPCODE_MIN:
                                // Int16.Parse rejects anything above 32767; a stored "40000"
                                // throws OverflowException.
                                Program.GROUP_CODE_MIN = Int16.Parse(setting.KeyValue);
                                break;
                            case KEY_PHONEGROUPCODE_MAX:
                                Program.GROUP_CODE_MAX = Int16.Parse(setting.KeyValue);
                                break;
                            case KEY_PHONENUMCODE_MIN:
                                Program.PHONENUM_CODE_MIN = Int16.Parse(setting.KeyValue);
                                break;
                            case KEY_PHONENUMCODE_MAX:
                                Program.PHONENUM_CODE_MAX = Int16.Parse(setting.KeyValue);
                                break;
                            case KEY_CHANGE_PASSWORD:
                                // "1" gives true; "0" or any other integer gives false.
                                Program.PASSWORD_CHANGE = Int32.Parse(setting.KeyValue) == 1;
                                break;
                        }
                        break;
                    case CATEGORY_PASSWORDPOLICY:
                        switch (setting.KeyName)
                        {
                            case KEY_COMPLEXITY_REQUIRE:
                                // Same rule as the password-change flag: only the integer 1
                                // enables it.
                                Program.COMPLEXITY_REQUIRE = Int32.Parse(setting.KeyValue) == 1;
                                break;
                            case KEY_MIN_LENGTH:
                                Program.PASSWORD_MIN_LENGTH = Int32.Parse(setting.KeyValue);
                                break;
                            case KEY_PASSWORD_GENERATION:
                                Program.PASSWORD_GENERATION = Int32.Parse(setting.KeyValue);
                                break;
                        }
                        break;
                }
            }
        }

        #region 共通メソッド
        /// <summary>
        /// Runs one scalar query per entry and writes each result into that entry's KeyValue. It
        /// stops at the first failed or null result, setting that entry's KeyValue to null and
        /// returning false. Earlier entries keep their values, and later ones are left as they
        /// were.
        /// </summary>
        public bool ReadSetting(ref st_Setting[] settingList)
        {
            //SQL作成
            string sql_Sel = string.Format(SQL_SELECT_SETTING, CSqlServer.DB_VR700_SETTING,        // [{0}]VR-700-Setting
                                                                      CSqlServer.t_Setting,             // [{1}]t_Setting
                                                                      CSqlServer.col_Section,           // [{2}]Section
                                                                      CSqlServer.col_KeyName,        // [{3}]KeyName 
                                                                      CSqlServer.col_KeyValue      // [{4}]KeyValue
                                                                    );

            //パラメーターセット
            CSqlServer.stParameter parameterInfo = new CSqlServer.stParameter();
            parameterInfo.Type = new DbType[] { DbType.String,      // [@p01] Category
                                                    DbType.String       // [@p02] KeyName
                                                     };
            // Both key parameters are strings of length 20.
            parameterInfo.Size = new int[] { 20, 20 };
            parameterInfo.Direction = new ParameterDirection[] { ParameterDirection.Input,    // 'Category 
                                                                     ParameterDirection.Input        // ''KeyName
                                                                    };

            //SQL実行
            for (int ii = 0; ii < settingList.Length; ii++)
            {
                // Only the Value array changes per entry; the Type, Size and Direction arrays are
                // reused for every query.
                parameterInfo.Value = new object[] { settingList[ii].Category,            // Category
                                                   settingList[ii].KeyName               // KeyName
                                                  };
                // Starts as a non-null placeholder, so a null after a successful ExecScalar means
                // the query returned no value.
                object Value = new object();
                if (_db.ExecScalar(sql_Sel, parameterInfo, ref Value))
                {
                    // A missing value is treated as an error, just like a failed query.
                    if (Value == null)
                    {
                        settingList[ii].KeyValue = null;
                        return false;
                    }
                    else
                    {
                        //値格納
                        settingList[ii].KeyValue = Value.ToString();
                    }
                }
                else
                {
                    //エラー
                    settingList[ii].KeyValue = null;
                    // Ends the loop at once, so entries after this one are not queried.
                    return false;
                }
            }
            // Reached only when every entry received a non-null value; an empty array also returns
            // true.
            return true;
        }

        /// <summary>
        /// Issues one UPDATE per entry in array order and returns false at the first one
        /// ExecNonQuery reports as failed. Updates issued earlier in the loop are not undone here.
        /// </summary>
        public bool UpdateSetting(st_Setting[] settingList)
        {
            //SQL作成
            string sql_Upd = string.Format(SQL_UPDATE_SETTING, CSqlServer.DB_VR700_SETTING,        // [{0}]VR-700-Setting
                                                                       CSqlServer.t_Setting,            // [{1}]t_Setting
                                                                       CSqlServer.col_Section,          // [{2}]Section
                                                                       CSqlServer.col_KeyName,       // [{3}]KeyName
                                                                       CSqlServer.col_KeyValue       // [{4}]KeyValue
                                                                   );
            //パラメーターセット
            CSqlServer.stParameter parameterInfo = new CSqlServer.stParameter();
            parameterInfo.Type = new DbType[] { DbType.String,              // [@p01] Category
                                                    DbType.String,              // [@p02] KeyName
                                                    DbType.String               // [@p03] KeyValue
                                                     };
            // Section and key are sized 20, and the value 256, as strings.
            parameterInfo.Size = new int[] { 20, 20, 256 };
            parameterInfo.Direction = new ParameterDirection[] { ParameterDirection.Input,    // 'Category 
                                                                     ParameterDirection.Input,    // 'KeyName
                                                                    ParameterDirection.Input        // 'KeyValue
                                                                    };

            // The SQL text and the parameter metadata are built once, outside the loop; only the
            // values change per entry.
            foreach (st_Setting setting in settingList)
            {
                parameterInfo.Value = new object[] { setting.Category,         // Category
                                                   setting.KeyName,          // KeyName
                                                   setting.KeyValue        // KeyValue
                                                  };
                // The remaining entries are skipped after the first failure.
                if (!_db.ExecNonQuery(sql_Upd, parameterInfo))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        // Setting画面で使用するメソッド。
        #region 設定情報保存情報へ値セット
        public void SetUpdateParam(string category, string keyName, bool checkValue, ref ArrayList al)
        {
            st_Setting stParams = new st_Setting();
            stParams.Category = category;                   // setion
            stParams.KeyName = keyName;                                // key
            // Stores a flag as "1" or "0", the form GetSettingParams compares against 1.
            if (checkValue)
            {
                stParams.KeyValue = "1";                                 // Value
            }
            else
            {
                stParams.KeyValue = "0";                                 // Value
            }

            al.Add(stParams);
        }

        /// <summary>
        /// The decimal is converted with ToString(), so keys that GetSettingParams parses as
        /// integers need a whole value without a fractional part, for example 8m giving "8".
        /// </summary>
        public void SetUpdateParam(string category, string keyName, decimal numberValue, ref ArrayList al)
        {
            st_Setting stParams = new st_Setting();
            stParams.Category = category;                   // setion
            stParams.KeyName = keyName;                                // key
            stParams.KeyValue = numberValue.ToString();       // Value

            al.Add(stParams);
        }

        /// <summary>
        /// Stores the string as given; null is passed through into KeyValue.
        /// </summary>
        public void SetUpdateParam(string category, string keyName, string stringValue, ref ArrayList al)
        {
            st_Setting stParams = new st_Setting();
            stParams.Category = category;                   // setion
            stParams.KeyName = keyName;                                // key
            stParams.KeyValue = stringValue;                        // Value

            al.Add(stParams);
        }
        #endregion

        #region SecurityTable操作
        /// <summary>
        /// セキュリティー設定情報テーブルを読み込み、
        /// スタティックな変数に値をセットする
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 「セキュリティー設定」テーブルの値を取得して、
        /// 現在態のスタティックな変数にセットする
        /// </remarks>
        public bool ReadSecurity()
        {
            //SQL作成
            string sql_Sel = string.Format(SQL_SELECT_SECURITY, CSqlServer.DB_VR700_SETTING,        // [{0}]VR-700-Setting
                                                                CSqlServer.t_Security,            // [{1}]t_Security
                                                                CSqlServer.col_ID,     // [{2}]ID
                                                                CSqlServer.col_Authentication, // [{3}]Authentication
                                                                0                                           // [{4}]0
                                                                );

            //ReadData
            DataTable dt = new DataTable();
            // The ID to read, 0, is formatted into the SQL text, so no ParameterInfo is set before
            // this fill.
            bool ret = _db.ExecFill(sql_Sel, ref dt);
            if (ret)
            {
                // A successful query with no ID 0 row returns false and leaves
                // Program.Authentication unchanged.
                if (dt.Rows.Count > 0)
                {
                    //値格納
                    Int32 val = new Int32();
                    // The column is looked up by the col_Authentication constant, the same name
                    // used in the select list.
                    _db.Cast(ref val, dt.Rows[0][CSqlServer.col_Authentication]);
                    Program.Authentication = val;
                }
                else
                {
                    // Treated like a failed query, matching ReadPhoneNum's handling of an empty
                    // result.
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// セキュリティー設定情報テーブルを更新する
        /// </summary>
        /// <param name="work"></param>
        /// <returns></returns>
        public bool UpdateSecurity(Int32 work)
        {
            //SQL作成
            string sql_update = string.Format(SQL_UPDATE_SECURITY, CSqlServer.DB_VR700_SETTING,        // [{0}]VR-700-Setting
                                                                   CSqlServer.t_Security,           // [{1}]t_Security
                                                                   CSqlServer.col_ID,    // [{2}]ID
                                                                   CSqlServer.col_Authentication    // [{3}]Authentication
                                                                );

            //パラメーターセット
            CSqlServer.stParameter parameterInfo = new CSqlServer.stParameter();
            // Both parameters are Int32; @p01 is the ID in the WHERE clause and @p02 the new
            // Authentication value.
            parameterInfo.Type = new DbType[] { DbType.Int32,               // [@p01] ID
                                                    DbType.Int32                // [@p02] Authentication
                                                     };
            parameterInfo.Size = new int[] { 0, 0 };
            parameterInfo.Direction = new ParameterDirection[] { ParameterDirection.Input,
                                                                     ParameterDirection.Input
                                                                    };
            // ID 0 targets the same single row that ReadSecurity reads.
            parameterInfo.Value = new object[] { 0,
                                               work
                                              };

            // Returns the result of ExecNonQuery; a successful call does not refresh
            // Program.Authentication, which changes only through ReadSecurity.
            return _db.ExecNonQuery(sql_update, parameterInfo);
        }
        #endregion
    }
}
