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
            _data = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            _server = new StandInServer(_data, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CreateDatabase.sql"));
            Port = _server.Start(0);
            Program.ServerName = "127.0.0.1," + Port;
            Program.WindowsAuthentication = false;
            LogIn(Program.MasterUserName, MasterPassword);
        }

        public int Port { get; private set; }

        public static void LogIn(string user, string password)
        {
            Program.UserName = user;
            Program.Password = password;
        }

        public static CSqlServer Open()
        {
            CSqlServer db = new CSqlServer();
            Assert.True(db.SqlOpen(), db.ErrorMessage);
            return db;
        }

        public void Dispose()
        {
            _server.Stop();
            try { Directory.Delete(_data, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
