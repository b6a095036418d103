// Part of the SQL Server stand-in: the databases on SQLite, the T-SQL that the tool sends, the
// logins and the recorder system's three stored procedures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal enum ColumnType { SmallInt, Int, BigInt, Bit, DateTime, VarBinary, NVarChar }

    internal class Column
    {
        public string Name;
        public ColumnType Type;
    }

    /// <summary>A result set (Columns and Rows) or, with Columns null, a count of rows affected.</summary>
    internal class Result
    {
        public List<Column> Columns;
        public List<object[]> Rows = new List<object[]>();
        public int RowsAffected = -1;
    }

    /// <summary>An error that goes to the client as a SQL Server error.</summary>
    internal class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;
        public SqlError(int number, byte errorClass, string message) : base(message)
        {
            Number = number;
            Class = errorClass;
        }
    }

    /// <summary>
    /// The data folder: settings.db holds the settings database, master.db the logins and the
    /// password history. Both are in WAL mode, so readers never wait for a writer, and the history
    /// lies apart so that it can be written while an import holds the settings database.
    /// </summary>
    internal class Database
    {
        /// <summary>The settings database, the only one with tables; master holds the server's own.</summary>
        public const string SettingsName = "VR-700-Setting";

        private readonly string _folder;

        public Database(string folder)
        {
            _folder = folder;
        }

        public string SettingsFile { get { return Path.Combine(_folder, "settings.db"); } }
        public string MasterFile { get { return Path.Combine(_folder, "master.db"); } }

        /// <summary>Runs the database script when the data folder has no database yet.</summary>
        public void Create()
        {
            if (File.Exists(SettingsFile)) return;
            Directory.CreateDirectory(_folder);
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CreateDatabase.sql"));
            using (Session session = Open(null))
            {
                session.RunScript(script);
            }
        }

        public Session Open(string login)
        {
            return new Session(this, login);
        }

        /// <summary>Whether a login may name the database as its Initial Catalog.</summary>
        public static bool Exists(string name)
        {
            // Only the settings database and master are accepted, unlike SQL Server, which also
            // has tempdb, model and msdb.
            return IsSettings(name) || string.Equals(name, "master", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSettings(string name)
        {
            return string.Equals(name, SettingsName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>One client's connection to the databases, with its own transaction.</summary>
    internal class Session : IDisposable
    {
        private const RegexOptions IC = RegexOptions.IgnoreCase;
        private static readonly Regex BEGIN = new Regex(@"^BEGIN\s+TRAN(SACTION)?\b", IC);
        private static readonly Regex COMMIT = new Regex(@"^COMMIT(\s+TRAN(SACTION)?)?\b", IC);
        private static readonly Regex ROLLBACK = new Regex(@"^ROLLBACK(\s+TRAN(SACTION)?)?\b", IC);
        private static readonly Regex LOGIN = new Regex(
            @"^(CREATE|ALTER)\s+LOGIN\s+\[((?:[^\]]|\]\])+)\]\s+WITH\s+PASSWORD\s*=\s*N?'((?:[^']|'')*)'(?:\s*,?\s*OLD_PASSWORD\s*=\s*N?'((?:[^']|'')*)')?", IC);
        private static readonly Regex GRANT = new Regex(@"^GRANT\s+ALTER\s+ANY\s+LOGIN\s+TO\s+\[((?:[^\]]|\]\])+)\]", IC);
        private static readonly Regex PREFIX = new Regex(@"\[([^\]]*)\]\.\.(?=\[?([^\]\s]*))");
        /// <summary>
        /// Statements matched here return an empty result and change nothing, unlike SQL Server,
        /// which runs them. A GRANT from a client session also lands here and is silently accepted.
        /// </summary>
        private static readonly Regex IGNORED = new Regex(
            @"^(USE|SET|GRANT|CREATE\s+(DATABASE|TYPE|USER|PROCEDURE)|ALTER\s+ROLE)\b", IC);

        private readonly SqliteConnection _db;
        private readonly SqliteConnection _master;
        private readonly string _login;
        private int _tranCount;

        public Session(Database database, string login)
        {
            _login = login;
            _db = OpenFile(database.SettingsFile);
            _master = OpenFile(database.MasterFile);
        }

        private static SqliteConnection OpenFile(string file)
        {
            // the journal mode is set at each open, so it must be given here
            SqliteConnection conn = new SqliteConnection("Data Source=" + file + ";Journal Mode=Wal");
            conn.Open();
            Run(conn, "PRAGMA busy_timeout=10000", null);
            return conn;
        }

        /// <summary>A connection taken again from the client's pool starts without a transaction.</summary>
        public void Reset()
        {
            if (_tranCount > 0) Run(_db, "ROLLBACK", null);
            _tranCount = 0;
        }

        public void Dispose()
        {
            Reset();
            _db.Dispose();
            _master.Dispose();
        }

        public string LoginPassword(string user)
        {
            object value = Scalar(_master, "SELECT Password FROM Logins WHERE Name = @n", Args("@n", user));
            return value as string;
        }

        #region Statements

        /// <summary>The server's own tables (logins, password history), then the database script.</summary>
        public void RunScript(string script)
        {
            Run(_master, "CREATE TABLE Logins (Name TEXT PRIMARY KEY COLLATE NOCASE, Password TEXT NOT NULL, AlterAny INTEGER NOT NULL DEFAULT 0)", null);
            Run(_master, "CREATE TABLE PasswordHistory (Seq INTEGER PRIMARY KEY AUTOINCREMENT, UserCode TEXT NOT NULL, Password BLOB NOT NULL)", null);
            string text = Regex.Replace(script, @"^\s*(GO|--.*)\s*$", "", RegexOptions.Multiline | IC);
            foreach (string statement in Split(text)) Execute(statement, null);
        }

        public List<Result> ExecuteBatch(string sql)
        {
            return ExecuteAll(sql, null);
        }

        private List<Result> ExecuteAll(string sql, Dictionary<string, object> parameters)
        {
            List<Result> results = new List<Result>();
            foreach (string statement in Split(sql)) results.Add(Execute(statement, parameters));
            if (results.Count == 0) results.Add(new Result());
            return results;
        }

        private Result Execute(string statement, Dictionary<string, object> parameters)
        {
            string sql = statement.Trim();
            if (BEGIN.IsMatch(sql))
            {
                // BEGIN IMMEDIATE takes SQLite's write lock on the whole settings file, so one
                // open transaction holds off every other writer. SQL Server locks only what the
                // statements touch. Waiting writers give up after the ten-second busy_timeout.
                if (_tranCount++ == 0) Run(_db, "BEGIN IMMEDIATE", null);
                return new Result();
            }
            if (COMMIT.IsMatch(sql))
            {
                if (_tranCount == 0)
                    throw new SqlError(3902, 16, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                if (--_tranCount == 0) Run(_db, "COMMIT", null);
                return new Result();
            }
            if (ROLLBACK.IsMatch(sql))
            {
                if (_tranCount == 0)
                    throw new SqlError(3903, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                Reset();
                return new Result();
            }
            Match login = LOGIN.Match(sql);
            if (login.Success)
            {
                ChangeLogin(login);
                return new Result();
            }
            Match grant = GRANT.Match(sql);
            if (grant.Success && _login == null)
            {
                Run(_master, "UPDATE Logins SET AlterAny = 1 WHERE Name = @n", Args("@n", grant.Groups[1].Value.Replace("]]", "]")));
                return new Result();
            }
            if (IGNORED.IsMatch(sql)) return new Result();
            return Run(_db, Translate(sql), parameters);
        }

        /// <summary>
        /// CREATE LOGIN (the script); ALTER LOGIN with OLD_PASSWORD for the session's own login when
        /// the old password is right; without it only for a login granted ALTER ANY LOGIN.
        /// </summary>
        private void ChangeLogin(Match m)
        {
            string name = m.Groups[2].Value.Replace("]]", "]");
            string password = m.Groups[3].Value.Replace("''", "'");
            bool create = m.Groups[1].Value.Equals("CREATE", StringComparison.OrdinalIgnoreCase);
            string current = LoginPassword(name);
            bool allowed;
            // CREATE LOGIN is allowed only from the session with no login, unlike SQL Server,
            // where any login holding ALTER ANY LOGIN may create logins.
            if (create) allowed = _login == null && current == null;
            else if (m.Groups[4].Success)
                allowed = current != null && string.Equals(name, _login, StringComparison.OrdinalIgnoreCase)
                          && current == m.Groups[4].Value.Replace("''", "'");
            else allowed = current != null && _login != null && CanAlterAnyLogin(_login);
            if (!allowed)
                throw new SqlError(15151, 16, string.Format("Cannot alter the login '{0}', because it does not exist or you do not have permission.", name));
            if (create) Run(_master, "INSERT INTO Logins (Name, Password) VALUES (@n, @p)", Args("@n", name, "@p", password));
            else Run(_master, "UPDATE Logins SET Password = @p WHERE Name = @n", Args("@n", name, "@p", password));
        }

        /// <summary>The master login: the script grants it ALTER ANY LOGIN.</summary>
        private bool CanAlterAnyLogin(string login)
        {
            return Convert.ToInt64(Scalar(_master, "SELECT AlterAny FROM Logins WHERE Name = @n", Args("@n", login)) ?? 0L) == 1;
        }

        #endregion

        #region Procedures

        public List<Result> ExecuteRpc(string name, List<KeyValuePair<string, object>> parameters, out int status)
        {
            status = 0;
            Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            string procedure = Regex.Match(name, @"\[?([^\[\].]+)\]?\s*$").Groups[1].Value.ToLowerInvariant();
            Match prefix = PREFIX.Match(name);
            if (prefix.Success && !Database.IsSettings(prefix.Groups[1].Value)) procedure = null;
            if (procedure == "sp_executesql")
            {
                // The statement text is parameter 0 and the values start at 2. The declaration
                // list in parameter 1 is never read, so the values keep their client types, unlike
                // SQL Server, which converts them to the declared types.
                for (int i = 2; i < parameters.Count; i++) args[parameters[i].Key] = parameters[i].Value;
                return ExecuteAll((string)parameters[0].Value, args);
            }
            foreach (KeyValuePair<string, object> p in parameters) args[p.Key] = p.Value;
            List<Result> results = new List<Result>();
            switch (procedure)
            {
                case "checkpassword":
                    status = CheckPassword((string)args["@UserCode"], (byte[])args["@Password"]);
                    break;
                case "resetpassword":
                    Run(_master, "DELETE FROM PasswordHistory WHERE UserCode = @u", Args("@u", args["@UserCode"]));
                    Run(_master, "INSERT INTO PasswordHistory (UserCode, Password) VALUES (@u, @p)", Args("@u", args["@UserCode"], "@p", args["@Password"]));
                    break;
                case "sel_phonenumingroup":
                    results.Add(PhoneNumInGroup(args["@GroupCodes"] as List<object[]>));
                    break;
                default:
                    throw new SqlError(2812, 16, string.Format("Could not find stored procedure '{0}'.", name));
            }
            return results;
        }

        /// <summary>-1 when the password is among the user's last PasswordGeneration ones, else 0 and recorded.</summary>
        private int CheckPassword(string userCode, byte[] password)
        {
            object generation = Scalar(_db, "SELECT KeyValue FROM t_Setting WHERE Section = @s AND KeyName = @k", Args("@s", "PasswordPolicy", "@k", "PasswordGeneration"));
            Dictionary<string, object> args = Args("@u", userCode, "@p", password, "@n", int.Parse(generation.ToString()));
            object found = Scalar(_master, "SELECT COUNT(*) FROM (SELECT Password FROM PasswordHistory WHERE UserCode = @u ORDER BY Seq DESC LIMIT @n) WHERE Password = @p", args);
            if (Convert.ToInt64(found) > 0) return -1;
            Run(_master, "INSERT INTO PasswordHistory (UserCode, Password) VALUES (@u, @p)", args);
            return 0;
        }

        /// <summary>The numbers of any of the groups, once each, by code.</summary>
        private Result PhoneNumInGroup(List<object[]> groups)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            List<string> names = new List<string>();
            foreach (object[] row in groups ?? new List<object[]>())
            {
                names.Add("@g" + names.Count);
                args[names[names.Count - 1]] = row[0];
            }
            return Run(_db, "SELECT [PhoneNumCode], [PhoneNum], [DisplayName], [OperatorId], [Note] FROM [t_PhoneNum]" +
                " WHERE [PhoneNumCode] IN (SELECT [PhoneNumCode] FROM [t_PhoneGroup_PhoneNum] WHERE [GroupCode] IN (" +
                string.Join(", ", names.ToArray()) + ")) ORDER BY [PhoneNumCode]", args);
        }

        #endregion

        #region SQLite

        private static Dictionary<string, object> Args(params object[] pairs)
        {
            Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < pairs.Length; i += 2) args[(string)pairs[i]] = pairs[i + 1];
            return args;
        }

        private static object Scalar(SqliteConnection conn, string sql, Dictionary<string, object> args)
        {
            Result result = Run(conn, sql, args);
            return result.Rows.Count > 0 ? result.Rows[0][0] : null;
        }

        /// <summary>Runs one statement; the parameters that it names are bound.</summary>
        private static Result Run(SqliteConnection conn, string sql, Dictionary<string, object> args)
        {
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                if (args != null)
                {
                    foreach (Match m in Regex.Matches(sql, @"@\w+"))
                    {
                        object value;
                        if (!cmd.Parameters.Contains(m.Value) && args.TryGetValue(m.Value, out value))
                            cmd.Parameters.Add(new SqliteParameter(m.Value, ToSqlite(value)));
                    }
                }
                try
                {
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        Result result = new Result();
                        if (reader.FieldCount == 0)
                        {
                            result.RowsAffected = reader.RecordsAffected;
                            return result;
                        }
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            result.Rows.Add(row);
                        }
                        result.Columns = new List<Column>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            result.Columns.Add(new Column { Name = reader.GetName(i), Type = TypeOf(reader.GetDataTypeName(i), result.Rows, i) });
                        }
                        return result;
                    }
                }
                catch (SqliteException e)
                {
                    // Every SQLite constraint failure becomes 2627, where SQL Server gives 515 for
                    // a NULL, 547 for a foreign key or check, and 2627 only for a primary key or
                    // unique constraint. Any other failure becomes 50000 rather than SQL Server's
                    // own number.
                    throw new SqlError(e.Message.IndexOf("constraint", StringComparison.OrdinalIgnoreCase) >= 0 ? 2627 : 50000, 16, e.Message);
                }
            }
        }

        private static object ToSqlite(object value)
        {
            // Milliseconds are kept exactly as given, whereas a SQL Server datetime rounds them to
            // steps of .000, .003 or .007 seconds.
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (value is bool) return (bool)value ? 1 : 0;
            return value;
        }

        /// <summary>
        /// The declared column type decides (smallint arrives as Int16); an expression takes its
        /// type from its values (COUNT as Int32).
        /// </summary>
        private static ColumnType TypeOf(string declared, List<object[]> rows, int column)
        {
            switch ((declared ?? "").Split('(')[0].Trim().ToLowerInvariant())
            {
                case "smallint": return ColumnType.SmallInt;
                case "int": return ColumnType.Int;
                case "bigint": return ColumnType.BigInt;
                case "bit": return ColumnType.Bit;
                case "datetime": return ColumnType.DateTime;
                case "varbinary": case "binary": return ColumnType.VarBinary;
                case "nvarchar": case "nchar": case "varchar": case "char": return ColumnType.NVarChar;
            }
            ColumnType type = ColumnType.NVarChar;
            foreach (object[] row in rows)
            {
                object v = row[column];
                if (v is DBNull) continue;
                if (v is long || v is int || v is short)
                {
                    long n = Convert.ToInt64(v);
                    if (n < int.MinValue || n > int.MaxValue) return ColumnType.BigInt;
                    type = ColumnType.Int;
                }
                else if (v is DateTime) return ColumnType.DateTime;
                else if (v is byte[]) return ColumnType.VarBinary;
                else if (v is bool) return ColumnType.Bit;
                else return ColumnType.NVarChar;
            }
            return rows.Count == 0 && declared != null && declared.ToLowerInvariant() == "integer" ? ColumnType.Int : type;
        }

        #endregion

        #region T-SQL

        /// <summary>
        /// [db]..[table] becomes [table] (another database than the settings database is an invalid
        /// object name), ISNULL IFNULL, N'..' '..', and an ORDER BY that names a select-list column
        /// takes its position, as SQL Server resolves it.
        /// </summary>
        private static string Translate(string sql)
        {
            sql = PREFIX.Replace(sql, prefix =>
            {
                // A table named through master or any other database gives 208 here, while SQL
                // Server would look it up in that database.
                if (!Database.IsSettings(prefix.Groups[1].Value))
                    throw new SqlError(208, 16, string.Format("Invalid object name '{0}..{1}'.", prefix.Groups[1].Value, prefix.Groups[2].Value));
                return "";
            });
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", IC);
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            return ResolveOrderBy(sql);
        }

        private static string ResolveOrderBy(string sql)
        {
            string mask = Mask(sql);
            Match order = Regex.Match(mask, @"\bORDER\s+BY\b", IC | RegexOptions.RightToLeft);
            Match select = Regex.Match(mask, @"^\s*SELECT\b(\s+DISTINCT\b)?", IC);
            if (!order.Success || !select.Success) return sql;
            int listStart = select.Index + select.Length;
            Match from = new Regex(@"\bFROM\b", IC).Match(mask, listStart);
            if (!from.Success || from.Index > order.Index) return sql;

            List<string> names = new List<string>();
            foreach (string item in SplitTop(sql, mask, listStart, from.Index))
            {
                Match name = Regex.Match(item, @"(?:\[([^\]]+)\]|(\w+))\s*$");
                names.Add(name.Success ? (name.Groups[1].Success ? name.Groups[1].Value : name.Groups[2].Value) : "");
            }
            List<string> keys = new List<string>();
            foreach (string item in SplitTop(sql, mask, order.Index + order.Length, sql.Length))
            {
                Match key = Regex.Match(item, @"^\s*(?:\[([^\]]+)\]|(\w+))(\s+(ASC|DESC))?\s*$", IC);
                int index = key.Success ? names.FindIndex(n => string.Equals(n, key.Groups[1].Success ? key.Groups[1].Value : key.Groups[2].Value, StringComparison.OrdinalIgnoreCase)) : -1;
                keys.Add(index >= 0 ? (index + 1) + key.Groups[3].Value : item);
            }
            return sql.Substring(0, order.Index + order.Length) + " " + string.Join(",", keys.ToArray());
        }

        /// <summary>The text with quotes, brackets and parentheses blanked out: the top level only.</summary>
        private static string Mask(string sql)
        {
            char[] mask = sql.ToCharArray();
            int depth = 0;
            char close = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (close != '\0')
                {
                    if (c == close)
                    {
                        if (i + 1 < sql.Length && sql[i + 1] == close) mask[i++] = ' ';
                        else close = '\0';
                    }
                    mask[i] = ' ';
                    continue;
                }
                if (c == '\'') close = '\'';
                else if (c == '[') close = ']';
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                if (depth > 0 || c == '\'' || c == '[' || c == ')') mask[i] = ' ';
            }
            return new string(mask);
        }

        private static List<string> SplitTop(string sql, string mask, int start, int end)
        {
            List<string> parts = new List<string>();
            int from = start;
            for (int i = start; i <= end; i++)
            {
                if (i == end || mask[i] == ',')
                {
                    parts.Add(sql.Substring(from, i - from));
                    from = i + 1;
                }
            }
            return parts;
        }

        /// <summary>Statements split at top-level semicolons; empty ones dropped.</summary>
        private static List<string> Split(string sql)
        {
            string mask = Mask(sql);
            List<string> statements = new List<string>();
            foreach (string part in SplitTop(sql, mask.Replace(',', ' ').Replace(';', ','), 0, sql.Length))
            {
                if (part.Trim().Length > 0) statements.Add(part);
            }
            return statements;
        }

        #endregion
    }
}
