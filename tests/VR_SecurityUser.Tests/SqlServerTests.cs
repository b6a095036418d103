using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace VR_SecurityUser.Tests
{
    [Collection("database")]
    public class SqlServerTests
    {
        [Fact]
        public void Smoke()
        {
            CSqlServer db = DatabaseFixture.Open();
            DataTable dt = new DataTable();
            Assert.True(db.ExecFill("SELECT * FROM [VR-700-Setting]..[t_Setting]", ref dt), db.ErrorMessage);
            Assert.Equal(9, dt.Rows.Count);
            object count = null;
            Assert.True(db.ExecScalar("SELECT COUNT(*) FROM [VR-700-Setting]..[t_User]", ref count), db.ErrorMessage);
            Assert.IsType<int>(count);
            db.SqlClose(true);
        }
    }
}
