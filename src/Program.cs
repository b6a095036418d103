/*
 * Runs the login dialog, then the settings read, then the main menu, and stops if either of the
 * first two steps fails. The static fields are shared state that the forms read. ConnectionString
 * is rebuilt from ServerName, WindowsAuthentication, UserName and Password on every read, so a
 * change to any of them applies to the next connection opened. It also provides Shift_JIS length,
 * quote escaping and CSV splitting helpers.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using VR_SecurityUser.Properties;

namespace VR_SecurityUser
{
	/// <summary>
	/// アプリケーションの開始点と共有情報
	/// </summary>
	public static class Program
	{
		#region 定数
		/// <summary>
		/// 日付の下限（開始日の指定なし）と上限（終了日の指定なし）
		/// </summary>
		public static readonly DateTime DATETIME_MINVALUE = new DateTime(2000, 1, 1);
		public static readonly DateTime DATETIME_MAXVALUE = new DateTime(2099, 12, 31);

		/// <summary>
		/// SQL Server のログイン名（マスタユーザー・デフォルトユーザー）
		/// </summary>
		public const string MasterUserName = "SecurityMaster";
		public const string DefaultUserName = "SecurityUser";

		/// <summary>
		/// 一覧の偶数行・奇数行の背景色
		/// </summary>
		public static readonly Color LISTVIEW_EVENROW_COLOR = Color.White;
		public static readonly Color LISTVIEW_ODDROW_COLOR = Color.FromArgb(235, 245, 255);

		/// <summary>
		/// 設定画面専用なので、コミット時にログイン状態を更新する
		/// </summary>
		public static readonly bool IsClientApplication = false;
		#endregion

		#region 設定情報（t_Setting, t_Security）
		/// <summary>
		/// frmListGroup derives its group capacity as GROUP_CODE_MAX - GROUP_CODE_MIN + 1, which is
		/// 300 with these initial values.
		/// </summary>
		public static int USER_MAX_COUNT = 0;
		public static short GROUP_CODE_MIN = 1;
		public static short GROUP_CODE_MAX = 300;
		public static short PHONENUM_CODE_MIN = 1;
		public static short PHONENUM_CODE_MAX = 3000;
		public static bool PASSWORD_CHANGE = false;
		public static bool COMPLEXITY_REQUIRE = false;
		public static int PASSWORD_MIN_LENGTH = 0;
		public static int PASSWORD_GENERATION = 0;
		public static int Authentication = 0;
		#endregion

		#region 接続情報
		/// <summary>
		/// Used only for SQL Server authentication. ConnectionString skips them when
		/// WindowsAuthentication is true.
		/// </summary>
		public static string UserName = string.Empty;
		public static string Password = string.Empty;

		/// <summary>
		/// Backed by user-scoped Settings.Default, so the setter changes only the in-memory value
		/// until Settings.Default.Save runs.
		/// </summary>
		public static string ServerName
		{
			get { return Settings.Default.ServerName; }
			set { Settings.Default.ServerName = value; }
		}

		public static bool WindowsAuthentication
		{
			get { return Settings.Default.AuthenWin; }
			set { Settings.Default.AuthenWin = value; }
		}

		/// <summary>
		/// 設定データベースへの接続文字列
		/// </summary>
		public static string ConnectionString
		{
			get
			{
				// The builder assembles the key-value string, so a server name or password
				// containing ; or = is quoted instead of breaking the string.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
				builder.DataSource = ServerName;
				builder.InitialCatalog = CSqlServer.DB_VR700_SETTING;
				builder.IntegratedSecurity = WindowsAuthentication;
				if (!WindowsAuthentication)
				{
					builder.UserID = UserName;
					builder.Password = Password;
				}
				return builder.ConnectionString;
			}
		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			//ログイン（キャンセルで終了）
			using (frmLogin login = new frmLogin())
			{
				// Any result other than OK ends the process before any database connection is
				// made.
				if (login.ShowDialog() != DialogResult.OK)
				{
					return;
				}
			}

			//設定情報の取得
			string message = string.Empty;
			// Settings are read before the main menu opens, so every form starts with the loaded
			// values.
			if (!ReadSetting(ref message))
			{
				MessageBox.Show(message, "設定情報", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			//メインメニュー
			Application.Run(new frmMainMenu());
		}

		/// <summary>
		/// 設定情報（t_Setting）を読み込み、共有情報に設定します。
		/// </summary>
		/// <param name="message">失敗時のメッセージ</param>
		/// <returns>成功:true/失敗:false</returns>
		private static bool ReadSetting(ref string message)
		{
			CSqlServer db = new CSqlServer();
			if (!db.SqlOpen())
			{
				message = db.ErrorMessage;
				return false;
			}
			bool ret = new CSqlTable_Setting(db).ReadSetting();
			if (!ret)
			{
				message = string.Format("設定情報の取得に失敗しました。\n{0}", db.ErrorMessage);
			}
			// The connection is closed on both outcomes of the settings read.
			db.SqlClose(true);
			return ret;
		}

		#region 共通関数
		/// <summary>
		/// Shift_JIS でのバイト数を返します。（全角は２バイト）
		/// </summary>
		public static int LenB(string value)
		{
			// For example, "AB" followed by one full-width character counts 1 + 1 + 2 = 4 bytes.
			return Encoding.GetEncoding("Shift_JIS").GetByteCount(value);
		}

		/// <summary>
		/// SQL の文字列リテラル（'...'）に埋め込む値をエスケープします。
		/// </summary>
		public static string EditEscapeSequence(string value)
		{
			// Doubling each quote turns O'Neil into O''Neil, which SQL reads back as the original
			// text inside '...'.
			return value.Replace("'", "''");
		}

		/// <summary>
		/// CSV の１行を項目ごとに分割します。
		/// </summary>
		/// <remarks>
		/// ダブルクォートで囲まれた項目はカンマを含むことができ、"" は " になります。
		/// </remarks>
		public static ArrayList CsvToArrayList(string line)
		{
			// Traced on a,"b,""c""",d this yields a, then b,"c", then d. A quote also opens
			// quoting in the middle of a field, and the quote characters themselves are dropped.
			// An unclosed quote keeps commas as text to the end of the line.
			ArrayList al = new ArrayList();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted)
				{
					if (c != '"')
					{
						field.Append(c);
					}
					else if (i + 1 < line.Length && line[i + 1] == '"')
					{
						//２重のダブルクォート
						field.Append(c);
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else if (c == ',')
				{
					al.Add(field.ToString());
					field.Length = 0;
				}
				else
				{
					field.Append(c);
				}
			}
			// The last field is always added, so an empty line gives one empty item and n commas
			// outside quotes give n + 1 items.
			al.Add(field.ToString());
			return al;
		}
		#endregion
	}
}
