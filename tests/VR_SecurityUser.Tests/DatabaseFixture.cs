/*
 * Starts a StandInServer on a port the server picks, points Program's static connection settings
 * at it, and signs in as the master login, so every class in the "database" collection shares one
 * server for the whole run. Program's settings are static, so a test that logs in as another user
 * must put the master login back when it is done. Ui runs a form's handler while a timer answers
 * each message box it raises and collects the box texts. Sql wraps CSqlServer calls so that a
 * failed call fails the test with CSqlServer's ErrorMessage.
 */
using System;
using System.IO;
using SqlServerStandIn;
using Xunit;

namespace VR_SecurityUser.Tests
{
    /// <summary>
    /// Hosts the SQL Server stand-in on a free loopback port with a fresh data folder, and logs the
    /// program in to it as the master login.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        public const string MasterPassword = "Master#2026";
        public const string DefaultPassword = "User#2026";
        private readonly StandInServer _server;
        private readonly string _data;

        public DatabaseFixture()
        {
            // A new GUID in "N" form gives each fixture its own empty folder under the temp path,
            // so no data from an earlier run is picked up.
            _data = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            _server = new StandInServer(_data);
            // Start is given port zero and returns the port it actually bound; that number goes
            // into the server name below.
            Port = _server.Start(0);
            Program.ServerName = "127.0.0.1," + Port;
            // SQL authentication is needed so that the UserName and Password set by LogIn are the
            // credentials used.
            Program.WindowsAuthentication = false;
            LogIn(Program.MasterUserName, MasterPassword);
        }

        public int Port { get; private set; }

        /// <summary>
        /// LogIn only sets Program's static credentials and opens nothing; the tests rely on every
        /// CSqlServer and form created afterwards reading these values.
        /// </summary>
        public static void LogIn(string user, string password)
        {
            Program.UserName = user;
            Program.Password = password;
        }

        /// <summary>
        /// A failed open fails the test with CSqlServer's ErrorMessage; the caller owns the
        /// returned connection and ends it with SqlClose.
        /// </summary>
        public static CSqlServer Open()
        {
            CSqlServer db = new CSqlServer();
            Assert.True(db.SqlOpen(), db.ErrorMessage);
            return db;
        }

        public void Dispose()
        {
            // The server is stopped before its folder is deleted, and an IOException from the
            // delete is swallowed so teardown never fails the run.
            _server.Stop();
            try { Directory.Delete(_data, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Every class tagged [Collection("database")] shares this one fixture instance, and classes in
    /// one collection run one after another.
    /// </summary>
    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}

namespace VR_SecurityUser.Tests
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Runs a form's own handler as a click would, answering each message box that it shows
    /// (Yes where it asks) and keeping their texts.
    /// </summary>
    public static class Ui
    {
        public static List<string> Run(object target, string method, params object[] args)
        {
            // The handler is found by name, private ones included, and called with args, e.g.
            // (form, EventArgs.Empty) as a click would pass.
            return Run(() => Method(target, method).Invoke(target, args));
        }

        public static List<string> Run(System.Action action)
        {
            List<string> shown = new List<string>();
            // A Windows Forms timer ticks on the thread that runs action, so its ticks come only
            // while that thread pumps messages, as it does while a modal box is open.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    // The open forms are copied into a list first because closing a box can change
                    // Application.OpenForms while the loop runs.
                    foreach (Form form in new List<Form>(Forms()))
                    {
                        if (form.GetType().Name == "MessageBoxForm" && form.Visible)
                        {
                            // The box's text and buttons are read from its private fields through
                            // Field, and the text is kept in the order the boxes appear.
                            shown.Add((string)Field(form, "msgbox_text"));
                            MessageBoxButtons buttons = (MessageBoxButtons)Field(form, "msgbox_buttons");
                            // A YesNo box gets Yes so that confirmations go ahead; any other box
                            // gets OK, and setting DialogResult closes the modal box.
                            form.DialogResult = buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
                        }
                    }
                };
                timer.Start();
                try
                {
                    action();
                }
                finally
                {
                    // The timer is stopped in finally so that a throwing action does not leave
                    // ticks answering boxes raised by later code.
                    timer.Stop();
                }
            }
            // One text per box, so a test can assert an empty list for a silent success or a
            // single entry for one error.
            return shown;
        }

        public static MethodInfo Method(object target, string name)
        {
            // These flags find public and non-public, instance and static methods on the target's
            // type; GetMethod returns null when the name is absent.
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        }

        public static object Field(object target, string name)
        {
            // GetField does not return private fields declared on a base class, so each base type
            // is tried in turn; null comes back when none has the field.
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f.GetValue(target);
            }
            return null;
        }

        private static IEnumerable<Form> Forms()
        {
            // Application.OpenForms is a non-generic collection; this yields it as Form items so
            // it can be copied into a List.
            foreach (Form f in Application.OpenForms) yield return f;
        }
    }
}

namespace VR_SecurityUser.Tests
{
    using System.Data;

    /// <summary>
    /// Runs SQL through CSqlServer with positional values and turns any false result into a failed
    /// assertion carrying ErrorMessage.
    /// </summary>
    public static class Sql
    {
        /// <summary>The values as parameters @p01, @p02, ... of CSqlServer.</summary>
        private static CSqlServer.stParameter Parameters(object[] values)
        {
            DbType[] types = new DbType[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // The DbType follows the value's CLR type: short gives Int16, int gives Int32,
                // byte[] gives Binary, and anything else, null included, is sent as String; e.g.
                // (short)61 goes as Int16.
                types[i] = values[i] is short ? DbType.Int16 : values[i] is int ? DbType.Int32
                         : values[i] is byte[] ? DbType.Binary : DbType.String;
            }
            // Every value gets a zero size in the size array passed to CreateParameter.
            return CSqlServer.CreateParameter(types, new int[values.Length], values);
        }

        public static void Exec(CSqlServer db, string sql, params object[] values)
        {
            // With no values the overload without parameters is used, so no empty parameter set is
            // built.
            Xunit.Assert.True(values.Length == 0 ? db.ExecNonQuery(sql) : db.ExecNonQuery(sql, Parameters(values)), db.ErrorMessage);
        }

        public static object Scalar(CSqlServer db, string sql, params object[] values)
        {
            // ExecScalar writes its result into this variable by ref; for COUNT(*) it is a boxed
            // int, which is why callers compare it with int literals.
            object result = null;
            Xunit.Assert.True(values.Length == 0 ? db.ExecScalar(sql, ref result) : db.ExecScalar(sql, Parameters(values), ref result), db.ErrorMessage);
            return result;
        }
    }
}
