/*
 * Applies the password rules held in Program settings: a minimum length, and an optional test that
 * requires three of four character classes. Also checks and resets password history through stored
 * procedures in the VR-700-Setting database. Each history method opens its own connection through
 * the nested CSqlServer subclass, runs one procedure and closes with SqlClose(true). It then
 * reports the procedure's return value as a PasswordHistoryResult code. A failure to open,
 * execute, read the return value or close is turned into DatabaseError.
 */
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace VR_SecurityUser
{
    public class CPasswordPolicy
    {
        #region *** 定数 ***
        // storedProcedure
        private const string SQL_STORED_PROCEDURE = "[{0}]..[{1}]";
        #endregion

        #region コンストラクタ
        /// <summary>
        /// CPasswordPolicyの新しいインスタンスを初期化します。
        /// </summary>
        public CPasswordPolicy()
        {
        }
        #endregion

        /// <summary>
        /// 要求事項を満たしているか
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool CheckComplexity(string password)
        {
            // 文字数は指定されているか
            if (Program.PASSWORD_MIN_LENGTH > Program.LenB(password))
            {
                // Length is measured with Program.LenB rather than password.Length; anything
                // shorter than PASSWORD_MIN_LENGTH fails before any class test runs.
                return false;
            }

            // 複雑さは要求されているか
            if (!Program.COMPLEXITY_REQUIRE)
            {
                // With complexity not required, length alone decides.
                return true;
            }

            // 要求事項のカウント
            int complex = 0;

            // 1.大文字(A ～ Z ) が1 つ以上入力されている
            if (Regex.Match(password, @"[A-Z]").Success)
            {
                // Each class counts at most once, however many such characters appear. E.g.
                // "Abc123" scores upper, lower and digit for 3 and passes, while "abc123" scores 2
                // and fails.
                complex++;
            }

            // 2.小文字(a ～ z ) が1 つ以上入力されている
            if (Regex.Match(password, @"[a-z]").Success)
            {
                complex++;
            }

            // 3.数字(0 ～ 9) が1 つ以上入力されている
            if (Regex.Match(password, @"[0-9]").Success)
            {
                complex++;
            }

            // 4.記号(!, _, . など) が1 つ以上入力されている
            if (Regex.Match(password, @"[ -/:-@[-`{-~]").Success)
            {
                // The set covers the ASCII ranges space to '/', ':' to '@', '[' to '`' and '{' to
                // '~', so a space also counts as a symbol.
                complex++;
            }

            // 3つ以上満たしていなければ false
            return (3 <= complex);
        }

        /// <summary>
        /// パスワード履歴管理機能のチェック 戻り値は、 CPasswordPolicy.PasswordHistoryResult の列挙型を参照
        /// </summary>
        /// <param name="userCode"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public int CheckPasswordHistory(string userCode, byte[] password)
        {
            bool success = false;
            // Starts as DatabaseError so that a failed SqlOpen returns it without the procedure
            // being called.
            int result = (int)PasswordHistoryResult.DatabaseError;

            CSqlProcedure sqlProcedure = new CSqlProcedure();
            if (sqlProcedure.SqlOpen())
            {
                result = sqlProcedure.CheckPasswordHistory(userCode, password);
                // The close result decides success, so even a Success returned by the procedure
                // becomes DatabaseError if closing fails.
                success = sqlProcedure.SqlClose(true);
            }
            if (!success)
            {
                result = (int)PasswordHistoryResult.DatabaseError;
            }
            return result;
        }

        /// <summary>
        /// パスワード履歴管理機能のリセット 戻り値は、 CPasswordPolicy.PasswordHistoryResult の列挙型を参照
        /// </summary>
        /// <param name="userCode"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public int ResetPasswordHistory(string userCode, byte[] password)
        {
            bool success = false;
            int result = (int)PasswordHistoryResult.DatabaseError;

            CSqlProcedure sqlProcedure = new CSqlProcedure();
            if (sqlProcedure.SqlOpen())
            {
                result = sqlProcedure.ResetPasswordHistory(userCode, password);
                // As in CheckPasswordHistory, a failed close overrides whatever the procedure
                // returned.
                success = sqlProcedure.SqlClose(true);
            }
            if (!success)
            {
                result = (int)PasswordHistoryResult.DatabaseError;
            }
            return result;
        }

        /// <summary>
        /// SqlProcedures object to execute stored procedures.
        /// 登録ストアド呼び出し用クラス。
        /// </summary>
        private class CSqlProcedure : CSqlServer
        {
            /// <summary>
            /// checkPassword（履歴優先方式）を実行し、直近何回分に同じパスワードが無いかを確認する
            /// </summary>
            /// <param name="userCode">ユーザーコード</param>
            /// <param name="password">パスワード</param>
            /// <returns>
            /// 0:成功、-1:履歴エラー、-2:処理エラー
            /// </returns>
            public int CheckPasswordHistory(string userCode, byte[] password)
            {
                // -2:処理エラー。
                int result = (int)PasswordHistoryResult.DatabaseError;
                // storedProcedure
                SqlCommand cmd = new SqlCommand();
                // Runs the CheckPassword procedure with the user code and password bytes as
                // arguments; its verdict comes back as the procedure's return value, not as a
                // result set.
                cmd.CommandText = string.Format(SQL_STORED_PROCEDURE, "VR-700-Setting", "CheckPassword");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@UserCode", System.Data.SqlDbType.NVarChar).Value = userCode;
                cmd.Parameters.AddWithValue("@Password", System.Data.SqlDbType.Binary).Value = password;
                // A ReturnValue-direction parameter receives the procedure's RETURN code rather
                // than binding to a named argument.
                SqlParameter paramResult = cmd.Parameters.AddWithValue("Result", System.Data.SqlDbType.Int);
                paramResult.Direction = System.Data.ParameterDirection.ReturnValue;

                if (ExecStoredProcedure(cmd))
                {
                    // A return value that does not parse as an integer is reported as
                    // DatabaseError.
                    if (!int.TryParse(paramResult.Value.ToString(), out result))
                    {
                        result = (int)PasswordHistoryResult.DatabaseError;
                    }
                }
                else
                {
                    result = (int)PasswordHistoryResult.DatabaseError;
                }
                return result;
            }

            /// <summary>
            /// ResetPasswordHistory を実行し、直近何回分の履歴を消去し、リセットする
            /// </summary>
            /// <param name="userCode">ユーザーコード</param>
            /// <param name="password">パスワード</param>
            /// <returns>
            /// 0:成功、-1:履歴エラー、-2:処理エラー
            /// </returns>
            public int ResetPasswordHistory(string userCode, byte[] password)
            {
                // -2:処理エラー。
                int result = (int)PasswordHistoryResult.DatabaseError;
                // storedProcedure
                SqlCommand cmd = new SqlCommand();
                // Same shape as CheckPasswordHistory, but calls the ResetPassword procedure.
                cmd.CommandText = string.Format(SQL_STORED_PROCEDURE, "VR-700-Setting", "ResetPassword");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@UserCode", System.Data.SqlDbType.NVarChar).Value = userCode;
                cmd.Parameters.AddWithValue("@Password", System.Data.SqlDbType.Binary).Value = password;
                SqlParameter paramResult = cmd.Parameters.AddWithValue("Result", System.Data.SqlDbType.Int);
                paramResult.Direction = System.Data.ParameterDirection.ReturnValue;

                if (ExecStoredProcedure(cmd))
                {
                    if (!int.TryParse(paramResult.Value.ToString(), out result))
                    {
                        result = (int)PasswordHistoryResult.DatabaseError;
                    }
                }
                else
                {
                    result = (int)PasswordHistoryResult.DatabaseError;
                }
                return result;
            }

        }

        #region *** PasswordHistoryResult ***
        /// <summary>
        /// Codes match the procedures' return values: 0 success, -1 history error, and -2 for a
        /// failure inside the procedure or on the client side.
        /// </summary>
        public enum PasswordHistoryResult
        {
            Success = 0,
            HistroyError = -1,
            DatabaseError = -2
        }
        #endregion
    }
}
