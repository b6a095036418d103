/*
 * Wraps one SqlConnection and runs every database call of the program through it, turning
 * exceptions into a false result plus ErrorCode and ErrorMessage values that callers read
 * afterwards. Callers open with SqlOpen, run text commands, scalars, fills, readers or procedures
 * on the same connection, and finish with SqlClose. Query parameters travel through the shared
 * _ParamInfo struct: the two-argument overloads or the ParameterInfo setter store it, and
 * CreateSqlCommand turns it into @p01, @p02 and so on and then clears it, so each parameter set
 * serves one command. Transactions are plain BEGIN, COMMIT and ROLLBACK statements on that
 * connection, and the Cast overloads convert fetched column values into typed fields.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace VR_SecurityUser
{
	/// <summary>
	/// SQLサーバーアクセスクラス
	/// </summary>
	public class CSqlServer
	{
		//--- 定数定義 ---
		private const int DEFAULT_TIMEOUT = 600;						//デフォルト時調整

		//--- データベース・テーブル・カラム名 ---
		public const string DB_VR700_SETTING	= "VR-700-Setting";			//設定データベース
		/// <summary>
		/// Public table and column names for building SQL text; the values must match the schema of
		/// the settings database.
		/// </summary>
		public const string t_PhoneNum			= "t_PhoneNum";
		public const string t_PhoneGroup_PhoneNum = "t_PhoneGroup_PhoneNum";
		public const string t_Setting			= "t_Setting";
		public const string t_Security			= "t_Security";
		public const string col_PhoneNumCode	= "PhoneNumCode";
		public const string col_PhoneNum		= "PhoneNum";
		public const string col_DisplayName		= "DisplayName";
		public const string col_OperatorID		= "OperatorId";
		public const string col_Note			= "Note";
		public const string col_Seq				= "Seq";
		public const string col_GroupCount		= "GroupCount";
		public const string col_Section			= "Section";
		public const string col_KeyName			= "KeyName";
		public const string col_KeyValue		= "KeyValue";
		public const string col_ID				= "ID";
		public const string col_Authentication	= "Authentication";

		/// <summary>
		/// Transactions are begun, committed and rolled back as ordinary statements through
		/// ExecNonQuery, so they cover only commands run on this same open connection.
		/// </summary>
		private const string TRAN_CMD_START_TRAN = "BEGIN TRANSACTION";	//トランザクション開始コマンド
		private const string TRAN_CMD_COMMIT	 = "COMMIT TRANSACTION";	//トランザクション終了（コミット）コマンド
		private const string TRAN_CMD_ROLLBACK	 = "ROLLBACK TRANSACTION";	//トランザクション終了（ロールバック）コマンド

		private const string SQL_LOGIN_STATE_UPDATE = "UPDATE [{0}]..[{1}] SET [{2}] = @p01";

		//--- メンバ変数 ---
		private SqlConnection	_conn		 = new SqlConnection();		//オブジェクト
		/// <summary>
		/// Left open by ExecReader and used by FetchNext and GetColumnData until CloseReader; it
		/// stays null until an ExecReader call succeeds.
		/// </summary>
		private SqlDataReader	_reader;								//DataReaderオブジェクト
		/// <summary>
		/// Seconds applied to every command this class creates or receives; starts at
		/// DEFAULT_TIMEOUT, which is 600 seconds.
		/// </summary>
		private int				_CommandTimeout = DEFAULT_TIMEOUT;		//タイムアウト値
		/// <summary>
		/// One-shot parameter set: a Count above zero makes the next ExecNonQuery, ExecScalar or
		/// ExecFill build parameters from it, after which CreateSqlCommand replaces it with an
		/// empty struct whose Count is 0.
		/// </summary>
		private stParameter		_ParamInfo;								//パラメータテーブル
		/// <summary>
		/// Holds a SqlException's ErrorCode, long.MinValue or long.MaxValue for other exceptions,
		/// or ERROR_CODE_NOT_FOUND after an empty fill; most public methods reset it to 0 when they
		/// start.
		/// </summary>
		private long			_ErrorCode		= 0;					//エラー番号
		private string			_ErrorMessage	= "";					//エラーメッセージ

		#region プロパティ
		public int CommandTimeout{
			get { return _CommandTimeout; }
			set { _CommandTimeout = value; }
		}
		/// <summary>
		/// Setting this primes the next text command with parameters; the caller must fill Count
		/// itself, unlike the two-argument overloads, which derive it from Value.Length.
		/// </summary>
		public stParameter ParameterInfo{
			get { return _ParamInfo; }
			set { _ParamInfo = value; }
		}
		/// <summary>
		/// Read after a false return, or after a true ExecFill to detect zero rows; the next method
		/// call overwrites it.
		/// </summary>
		public long ErrorCode{
			get { return _ErrorCode; }
		}
		public string ErrorMessage{
			get { return _ErrorMessage; }
		}
		#endregion

		//--- クラス内定数定義 ---
		private long ERROR_CODE_NOT_FOUND = -1403;							//データ指定無し
		/// <summary>
		/// Recorded by ExecFill when the query succeeds but returns no rows; that method still
		/// returns true in this case.
		/// </summary>
		private string ERROR_MSG_NOT_FOUND = "該当するデータが存在しません。";	//データ指定無しの時のメッセージ

		#region パブリックメソッド
		/*===========================================================================
		 * メソッド名：SQLサーバへの接続
		 * 　　　　　　SqlOpen
		 * 　　　　　　SqlClose
		 * 　　　　　　SqlDispose
		 * 　　　　　　SqlOpenTest
		 *==========================================================================*/
		/// <summary>
		/// SQLサーバに接続します。
		/// </summary>
		/// <returns>成功:true/失敗:false</returns>
		public bool SqlOpen(){

			// Stays false unless Open completes, and a false value triggers the release step
			// below.
			bool retValue = false;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				//接続情報生成
				_conn.ConnectionString = Program.ConnectionString;
				//接続
				_conn.Open();
				retValue = true;
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
			}

			//失敗の場合、リソースを開放する。
			if (retValue == false){
				// A failed open releases the shared connection's resources before false is
				// returned.
				SqlDispose();
			}
			return retValue;
		}

		/// <summary>
		/// SQLサーバの切断を行います。
		/// </summary>
		/// <param name="withDispose">trueの場合、リソースも開放します。</param>
		/// <returns>成功:true/失敗:false</returns>
		public bool SqlClose(bool withDispose)
		{
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				//DBクローズ
				_conn.Close();
				//リソース開放
				if (withDispose == true){
					// With withDispose true the connection object is also released; false only
					// closes it, so a later SqlOpen can open it again.
					SqlDispose();
				}
				return true;
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
			}
			// Reached only when Close or the dispose step threw; the error fields then describe
			// the failure.
			return false;
		}

		/// <summary>
		/// リソース開放を行います。
		/// </summary>
		public void SqlDispose()
		{
			//リソースの開放
			_conn.Dispose();
		}

		/// <summary>
		/// 指定した接続文字列でSQLサーバに接続します。
		/// </summary>
		/// <param name="ConnectString">接続文字列</param>
		/// <returns>成功:True/失敗:False</returns>
		public bool SqlOpenTest(string ConnectString)
		{

			// Starts true and is cleared by either catch, so true means Open completed.
			bool retValue = true;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			// Only checks that the given string can connect: it replaces this instance's
			// connection string, and the finally block disposes the shared connection whether or
			// not Open succeeded.
			try{
				//接続情報生成
				_conn.ConnectionString = ConnectString;
				//接続
				_conn.Open();
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				retValue = false;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				retValue = false;
			}finally{
				//リソース開放
				_conn.Dispose();
			}

			return retValue;
		}
		#endregion

		#region SQLコマンド実行メソッド
		/*==========================================================================================
		 * メソッド名：ExecNonQuery
		 * 概　　　要：SELECT文以外のSQL命令を実行します。
		 * 引　　　数：[パラメータ]
		 * 　　　　　　　 1. 実行するSQLテキスト
		 * 　　　　　　　 2. 実行するSQLテキスト
		 *  　　　　　　  　    + パラメータ情報
		 * ＜＜返＞＞　bool: 成功->true / 失敗->false
		 *========================================================================================*/
		/// <summary>
		/// 指定したSELECT文以外を実行します。
		/// </summary>
		/// <param name="SqlText">処理対象SQLステートメント</param>
		/// <returns>成功:True/失敗:False</returns>
		public bool ExecNonQuery(string SqlText)
		{

			bool retValue = true;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				//コマンド生成
				SqlCommand cmd = new SqlCommand(SqlText, _conn);
				cmd.CommandTimeout = _CommandTimeout;
				//クエリ実行
				if (_ParamInfo.Count > 0){
					// Runs only when a parameter set is pending; it adds @p01 onward to cmd and
					// clears _ParamInfo, so with nothing pending SqlText is sent as it stands.
					CreateSqlCommand(false, ref cmd);
				}
				// The affected-row count is discarded; success means only that no exception was
				// raised.
				cmd.ExecuteNonQuery();
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				retValue = false;
			}catch (Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				retValue = false;
			}

			return retValue;
		}

		/// <summary>
		/// 指定したSELECT文以外をパラメータを使用して実行します。
		/// </summary>
		/// <param name="SqlText">処理対象SQLステートメント（パラメータはp01～p99）</param>
		/// <param name="paramInfo">パラメータに対する情報</param>
		/// <returns>成功:true/失敗:false</returns>
		/// <remarks>
		/// パラメータはp01～p99を使用してください。（順番は関係ありません）
		/// パラメータ情報のカウントはパラメータ数分設定して下さい。
		/// 未設定分は自動的に処理から除外します。
		/// </remarks>
		public bool ExecNonQuery(string SqlText, stParameter paramInfo)
		{
			// The outer catch also covers a null Value array, which throws on Length before any
			// command runs.
			try{
				//パラメータ情報設定
				_ParamInfo = paramInfo;
				// Count comes from Value.Length, so Type, Size and Direction need at least that
				// many entries; CreateSqlCommand indexes all four arrays by the same position.
				_ParamInfo.Count = _ParamInfo.Value.Length;
				//非クエリ命令実行
				return ExecNonQuery(SqlText);
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				return false;
			}
		}

		/*==========================================================================================
		 * メソッド名：ExecScalar
		 * 　　　　　　ExecScalar(1)
		 * 概　　　要：SELECT文以外のSQL命令を実行します。
		 * 引　　　数：[パラメータ]
		 * 　　　　　　　 1. 実行するSQLテキスト 
		 * 　　　　　　　 2. 実行後取得した値
		 * ＜＜返＞＞　bool: 成功->true / 失敗->false
		 *========================================================================================*/
		/// <summary>
		/// 指定したSELECT文以外を実行します。
		/// </summary>
		/// <param name="SqlText">処理対象SQLステートメント</param>
		/// <param name="retValue">実行後取得した値</param>
		/// <returns>成功:True/失敗:False</returns>
		public bool ExecScalar(string SqlText, ref object retValue)
		{

			bool retFlag = true;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				//コマンド生成
				SqlCommand cmd = new SqlCommand(SqlText, _conn);
				cmd.CommandTimeout = _CommandTimeout;
				//クエリ実行
				if (_ParamInfo.Count > 0){
					CreateSqlCommand(false, ref cmd);
				}
				// Receives the first column of the first row: null when no rows come back,
				// DBNull.Value for a database NULL; on failure retValue keeps its incoming value.
				retValue = cmd.ExecuteScalar();
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				retFlag = false;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				retFlag = false;
			}

			return retFlag;
		}

		/// <summary>
		/// 指定したSELECT文以外を実行します。
		/// </summary>
		/// <param name="SqlText">処理対象SQLステートメント（パラメータはp01～p99）</param>
		/// <param name="paramInfo">パラメータに対する情報</param>
		/// <param name="retValue">実行後取得した値</param>
		/// <returns>成功:True/失敗:False</returns>
		/// <remarks>
		/// パラメータはp01～p99を使用してください。（順番に関係ありません）
		/// パラメータ情報のカウントはパラメータ数分設定して下さい。
		/// 未設定分は自動的に処理から除外します。
		/// </remarks>
		public bool ExecScalar(string SqlText, stParameter paramInfo, ref object retValue)
		{
			try{
				//パラメータ情報設定
				_ParamInfo = paramInfo;
				// Same Count rule as the ExecNonQuery overload: it follows Value.Length.
				_ParamInfo.Count = _ParamInfo.Value.Length;
				//非クエリ命令実行
				return ExecScalar(SqlText, ref retValue);
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				return false;
			}
		}
		#endregion

		#region SQLデータ取得メソッド
		/*==========================================================================================
		 * メソッド名：ExecReader
		 * 概　　　要：指定した SQL を実行して Reader を取得します。
		 * 引　　　数：[パラメータ]
		 * 　　　　　　　 1. コマンド実行用変数（クエリを格納）
		 * ＜＜返＞＞　bool: 成功->true / 失敗->false
		 *========================================================================================*/
		/// <summary>
		/// 指定した SQL を実行して Reader を取得します。
		/// </summary>
		/// <param name="cmd">コマンド生成されたオブジェクト</param>
		/// <returns>成功:True/失敗:False</returns>
		public bool ExecReader(SqlCommand cmd)
		{

			bool retValue = true;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				// The caller's command is rebound to the shared connection and timeout; pending
				// _ParamInfo is not applied here, so any parameters must already be on cmd.
				cmd.Connection = _conn;
				cmd.CommandTimeout = _CommandTimeout;
				// The reader stays open in _reader; unless the connection string enables
				// MultipleActiveResultSets, the connection cannot run another command until
				// CloseReader is called.
				_reader = cmd.ExecuteReader();
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				retValue = false;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				retValue = false;
			}
			return retValue;
		}

		/*==========================================================================================
		 * メソッド名：FetchNext
		 * 概　　　要：SqlDataReaderオブジェクトにデータがあればtrueを返却。
		 * 　　　　　　なければfalseを返却します。
		 * 引　　　数：なし
		 * ＜＜返＞＞　bool: 成功->true / 失敗->false
		 *========================================================================================*/
		/// <summary>
		/// 次のレコードを取得します。
		/// </summary>
		/// <returns>成功:True/失敗:False</returns>
		public bool FetchNext()
		{
			// True while a row is current; false both at the end of results and on error,
			// including a call before any ExecReader, so ErrorCode tells the two apart.
			bool retValue = true;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				//カレントレコードを次へ
				retValue = _reader.Read();
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				retValue = false;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MaxValue;
				_ErrorMessage = ex.Message;
				retValue = false;
			}
			return retValue;
		}

		/// <summary>
		/// 指定したカラムの値を取得します。
		/// </summary>
		/// <param name="ColumnName">カラム名</param>
		/// <returns>取得したデータの値（失敗は空文字を返却）</returns>
		public object GetColumnData(string ColumnName)
		{

			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			// A missing column name throws IndexOutOfRangeException and lands in the general
			// catch, so a failure shows only as ErrorCode long.MaxValue beside the empty string; a
			// database NULL comes back as DBNull.Value.
			try{
				//指定フィールドオブジェクトを返す
				return _reader[ColumnName];
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				return string.Empty;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MaxValue;
				_ErrorMessage = ex.Message;
				return string.Empty;
			}
		}

		/// <summary>
		/// 指定したカラムの値を取得します。
		/// </summary>
		/// <param name="ColumnIndex">列番号（0から）</param>
		/// <returns>取得したデータの値（失敗は空文字を返却）</returns>
		public object GetColumnData(int ColumnIndex)
		{
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				//指定フィールドオブジェクトを返す
				return _reader[ColumnIndex];
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				return string.Empty;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MaxValue;
				_ErrorMessage = ex.Message;
				return string.Empty;
			}
		}

		/// <summary>
		/// SqlDataReaderオブジェクトを閉じます。
		/// </summary>
		public void CloseReader(){
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				// The null check covers calls made before any ExecReader.
				if (_reader != null){
					_reader.Close();
				}
			}catch (Exception ex){
				//その他のエラー
				_ErrorCode = long.MaxValue;
				_ErrorMessage = ex.Message;
			}
		}

		/*==========================================================================================
		 * メソッド名：ExecFill
		 * 概　　　要：指定したクエリを実行しその結果をDataTableに格納します。
		 * 引　　　数：[パラメータ]
		 * 　　　　　　　 1. SQLテキスト
		 * 　　　　　　　 2. データ格納DataTable
		 * ＜＜返＞＞　bool->true / 失敗->false
		 *========================================================================================*/
		/// <summary>
		/// 指定したSELECT文を実行する。
		/// </summary>
		/// <param name="SqlText">処理対象SQLステートメント</param>
		/// <param name="SelectList">データが格納されたオブジェクト</param>
		/// <returns>成功:True/失敗:False</returns>
		public bool ExecFill(string SqlText, ref DataTable SelectList){

			bool retValue = true;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			// Declared outside the try block so that finally can dispose it on every path.
			SqlDataAdapter adapter = null;
			try{
				//データセット生成
				adapter = new SqlDataAdapter(SqlText, _conn);
				// The default SelectCommand gets the timeout here; when parameters are pending it
				// is replaced by the command built below, which sets its own timeout.
				adapter.SelectCommand.CommandTimeout = _CommandTimeout;	//conn.CommandTimeoutを設定しても反映しなかった
				//データセットに格納
				if (_ParamInfo.Count > 0){
					//パラメータ情報が入っている場合CommandオブジェクトをAdapterに設定
					SqlCommand cmd = new SqlCommand(SqlText, _conn);
					cmd.CommandTimeout = _CommandTimeout;
					CreateSqlCommand(false, ref cmd);
					adapter.SelectCommand = cmd;
				}
				// Fill appends rows to SelectList; if the shared connection is closed, Fill opens
				// it for the query and closes it again, and an open connection stays open.
				adapter.Fill(SelectList);
				//正常で１件もデータが存在しない場合
				if (SelectList.Rows.Count == 0){
					// Zero rows still returns true, so this code is the only signal; rows already
					// in SelectList before the call count too, so pass an empty table to rely on
					// it.
					_ErrorCode = ERROR_CODE_NOT_FOUND;
					_ErrorMessage = ERROR_MSG_NOT_FOUND;
				}
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				retValue = false;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				retValue = false;
			}finally{
				//リソース開放
				if (adapter != null){
					adapter.Dispose();
				}
			}

			return retValue;
		}
		#endregion

		#region ストアドプロシージャ処理メソッド
		/*==========================================================================================
		 * メソッド名：ExecStoredProcedure
		 * 概　　　要：指定したストアドプロシージャを実行します。
		 * 引　　　数：[パラメータ]
		 * 　　　　　　　 1. コマンド生成されたオブジェクト
		 * ＜＜返＞＞　bool: 成功->true / 失敗->false
		 *========================================================================================*/
		/// <summary>
		/// 指定したストアドプロシージャを実行します。
		/// </summary>
		/// <param name="cmd">コマンド生成されたオブジェクト</param>
		/// <returns>成功:True/失敗:False</returns>
		public bool ExecStoredProcedure(SqlCommand cmd)
		{
			bool retValue = true;
			//エラー情報初期化
			_ErrorCode = 0;
			_ErrorMessage = string.Empty;

			try{
				// The caller sets the procedure name, command type and parameters on cmd; this
				// method binds only connection and timeout, and output parameters can be read from
				// cmd after success.
				cmd.Connection = _conn;
				cmd.CommandTimeout = _CommandTimeout;
				//ストアドプロシージャ実行
				cmd.ExecuteNonQuery();
			}catch(SqlException ex){
				//SQLサーバ系のエラー
				_ErrorCode = ex.ErrorCode;
				_ErrorMessage = ex.Message;
				retValue = false;
			}catch(Exception ex){
				//その他のエラー
				_ErrorCode = long.MinValue;
				_ErrorMessage = ex.Message;
				retValue = false;
			}
			return retValue;
		}
		#endregion

		#region トランザクション処理
		/// <summary>
		/// トランザクション開始
		/// </summary>
		/// <returns>成功:True/失敗:False</returns>
		public bool StartTransaction()
		{
			//トランザクション開始命令実行
			return ExecNonQuery(TRAN_CMD_START_TRAN);
		}

		/// <summary>
		///	コミット
		/// </summary>
		/// <returns>成功:True/失敗:False</returns>
		/// <reamrk>
		/// 内部でログイン情報を更新している
		/// </reamrk>
		public bool Commit()
		{
			//VR-500の場合は更新しない
			bool retFlag = true;
			// Outside the client application the login-state update runs inside the open
			// transaction before COMMIT; because of the && below, COMMIT is never sent when that
			// update fails, leaving the transaction open for the caller to roll back.
			if (!Program.IsClientApplication){
				//ログイン状態更新命令実行
				string sql = string.Format(SQL_LOGIN_STATE_UPDATE, new object[]{"VR-700-Setting", "t_LoginState", "State"});
				//パラメータ情報
				stParameter paramInfo = new stParameter();
				// One Int32 input bound as @p01 with value 1; the two-argument ExecNonQuery
				// derives Count from the Value array.
				paramInfo.Type				= new DbType[]{ DbType.Int32 };
				paramInfo.Size				= new int[]{ 0 };
				paramInfo.Direction			= new ParameterDirection[]{ ParameterDirection.Input };
				paramInfo.Value				= new object[]{ 1 };
				//非クエリ命令実行
				retFlag = ExecNonQuery(sql, paramInfo);
			}

			//コミット命令実行
			return (retFlag && ExecNonQuery(TRAN_CMD_COMMIT));
		}

		/// <summary>
		///	ロールバック
		/// </summary>
		/// <returns>成功:True/失敗:False</returns>
		public bool Rollback()
		{
			//ロールバック命令実行
			return ExecNonQuery(TRAN_CMD_ROLLBACK);
		}
		#endregion

		/// <summary>
		/// 指定したタイプのSqlCommandを生成します。
		/// </summary>
		/// <param name="isProcedure">trueの場合はストアドプロシージャ、falseの場合はテキストクエリ</param>
		private void CreateSqlCommand(bool isProcedure, ref SqlCommand cmd)
		{
			if (isProcedure){
				cmd.CommandType = CommandType.StoredProcedure;
			}else{
				cmd.CommandType = CommandType.Text;
			}
			if (_ParamInfo.Count > 0){
				//パラメータ追加
				for (int i = 0; i < _ParamInfo.Count; i++){
					SqlParameter param = new SqlParameter();
					// Names come from position, not from the SQL: index 0 becomes @p01 and index
					// 11 becomes @p12, so Value order must match the placeholders in the command
					// text.
					param.ParameterName = string.Format("@p{0:D2}", (i + 1));
					param.DbType = _ParamInfo.Type[i];
					// Setting SqlDbType after DbType overrides the default mapping, so strings go
					// as NVarChar with the given Size; types not listed keep the SqlDbType derived
					// from DbType.
					if (param.DbType == DbType.String){
						param.SqlDbType = SqlDbType.NVarChar;
						param.Size = _ParamInfo.Size[i];
					}else if (param.DbType == DbType.DateTime){
						param.SqlDbType = SqlDbType.DateTime;
					}else if (param.DbType == DbType.Binary){
						param.SqlDbType = SqlDbType.VarBinary;
					}
					param.Direction = _ParamInfo.Direction[i];
					param.Value = _ParamInfo.Value[i];
					//パラメータコレクションに追加
					cmd.Parameters.Add(param);
				}
				// Resetting here consumes the set so the next command does not reuse it; an
				// exception raised in the loop above skips this reset.
				_ParamInfo = new stParameter();
			}
		}

		#region 値キャストメソッド
		/// <summary>
		/// 値のキャスト：byte
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref byte value, object val)
		{
			// On DBNull the target keeps its current value, so callers preset any default; other
			// values go through ToString and byte.Parse under the current culture.
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				value = byte.Parse(val.ToString());
			}catch(Exception ex){
				// Failures reach the caller as a plain Exception carrying only the original
				// message, and the Cast overloads leave ErrorCode untouched.
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：byte配列
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref byte[] value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				// A direct cast, so val must already be a byte array, as binary columns are
				// returned.
				value = (byte[])val;
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：bool
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref bool value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				// Needs a boxed bool, as bit columns yield; any other type throws
				// InvalidCastException, which is rethrown.
				value = (bool)val;
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：char
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref char value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				// char.Parse accepts exactly one character, so a longer string throws.
				value = char.Parse(val.ToString());
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：short
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref short value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				value = short.Parse(val.ToString());
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：int
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref int value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				// Values are parsed from text, so a column value such as 1.5 fails to parse
				// instead of being truncated.
				value = int.Parse(val.ToString());
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：long
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref long value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				value = long.Parse(val.ToString());
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：ulong
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref ulong value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					return;
				}
				// A negative value such as -1 makes ulong.Parse throw OverflowException.
				value = ulong.Parse(val.ToString());
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：string
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref string value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					// Unlike the other overloads, NULL overwrites the target, here with an empty
					// string.
					value = string.Empty;
				}else{
					value = val.ToString();
				}
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// 値のキャスト：DateTime
		/// </summary>
		/// <param name="value">キャスト先の値</param>
		/// <param name="val">キャスト元の値</param>
		public void Cast(ref DateTime value, object val)
		{
			try{
				//値チェック
				if (val == DBNull.Value){
					// NULL becomes Program.DATETIME_MINVALUE; other values round-trip through
					// ToString and DateTime.Parse under the current culture.
					value = Program.DATETIME_MINVALUE;
				}else{
					value = DateTime.Parse(val.ToString());
				}
			}catch(Exception ex){
				throw new Exception(ex.Message);
			}
		}
		#endregion

		/// <summary>
		/// 入力パラメータのパラメータ情報を作成します。
		/// </summary>
		/// <param name="types">SQL型定義</param>
		/// <param name="sizes">サイズ</param>
		/// <param name="values">パラメータの値</param>
		/// <returns>パラメータ情報</returns>
		public static stParameter CreateParameter(DbType[] types, int[] sizes, object[] values)
		{
			// Count follows values.Length and every Direction is Input; types and sizes are stored
			// as given, so each needs at least values.Length entries.
			stParameter paramInfo = new stParameter();
			paramInfo.Count = values.Length;
			paramInfo.Type = types;
			paramInfo.Size = sizes;
			paramInfo.Direction = new ParameterDirection[values.Length];
			for (int i = 0; i < values.Length; i++){
				paramInfo.Direction[i] = ParameterDirection.Input;
			}
			paramInfo.Value = values;
			return paramInfo;
		}

		/// <summary>
		/// SQL命令時必要なパラメータ情報を収容する構造体
		/// </summary>
		public struct stParameter
		{
			/// <summary>
			/// Decides how many entries CreateSqlCommand reads, and the default of 0 means no
			/// parameters; the struct is copied on assignment, but its arrays stay shared, so
			/// changing an element after handing it over changes the pending values.
			/// </summary>
			public int Count;					//パラメータ数
			public DbType[] Type;				//SQL型定義
			public int[] Size;					//サイズ  
			public ParameterDirection[] Direction;	//パラメータ情報の導入方法  
			public object[] Value;				//パラメータの値
		};
	}
}
