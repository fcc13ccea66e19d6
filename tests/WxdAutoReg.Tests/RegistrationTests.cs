/*
 * Tests the registration form end to end: each test writes a registration file to a fixed path and
 * loads the form. It then checks the rows in the settings database and whether the file was
 * removed.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WxdAutoReg.Tests
{
    public class RegistrationTests
    {
        private const string RegFile = "C:\\wxdreg.txt";

        /// <summary>
        /// Removes the database once before any test runs, so row counts start from zero; a missing
        /// file is not an error.
        /// </summary>
        static RegistrationTests()
        {
            File.Delete(Path.Combine(ConfigBll.GetAppPath(), "wxsf.db"));
        }

        // Writes the registration file in a fresh current folder and runs the form's Load as the program does.
        private static void Register(string content)
        {
            // A new empty folder becomes the current directory for each call, so nothing left
            // there by an earlier run is seen.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            File.WriteAllText(RegFile, content);
            // Showing the form raises its Load handler; disposing it closes the form again.
            using (FrmWxdAutoReg form = new FrmWxdAutoReg())
            {
                form.Show();
            }
        }

        [Fact]
        public void RegistrationWritesOneRowAndDeletesTheFile()
        {
            // The spaces after the commas must be trimmed, since the lookup below uses the
            // database name without them.
            Register("127.0.0.1, 1433, shop_new, SQL1, hbposev9, a, b");

            DataTable dt = ConfigBll.SelectCfg("127.0.0.1", "SQL1", "shop_new");
            Assert.Equal(1, dt.Rows.Count);
            DataRow row = dt.Rows[0];
            // None of these expected values appear in the registration line, so the user name,
            // active flag and 32-character code come from the form itself.
            Assert.Equal("hbv7", row["db_uid"]);
            Assert.NotEqual("", row["db_pwd"]);
            Assert.NotEqual("<db-password>", row["db_pwd"]);
            Assert.Equal(32, ((string)row["auth_code"]).Length);
            Assert.Equal("0", row["active"]);
            Assert.Equal("hbposev9", row["evmetor_prod_type"]);
            Assert.False(File.Exists(RegFile));
        }

        [Fact]
        public void SameDatabaseAgainKeepsOneRowAndDeletesTheFile()
        {
            Register("127.0.0.1,1433,shop_again,SQL1,hbposepro,a,b");
            // InsertCfg adds a row on every call, so a single row proves that the second load did
            // not insert again.
            Register("127.0.0.1,1433,shop_again,SQL1,hbposepro,a,b");

            Assert.Equal(1, ConfigBll.SelectCfg("127.0.0.1", "SQL1", "shop_again").Rows.Count);
            Assert.False(File.Exists(RegFile));
        }

        /// <summary>
        /// Blank content, six fields, a blank product type and an unlisted product type must each
        /// leave the database and the file untouched.
        /// </summary>
        [Theory]
        [InlineData(" ", "shop_blank")]
        [InlineData("127.0.0.1,1433,shop_six,SQL1,hbposev9,a", "shop_six")]
        [InlineData("127.0.0.1,1433,shop_noversion,SQL1, ,a,b", "shop_noversion")]
        [InlineData("127.0.0.1,1433,shop_unlisted,SQL1,hbposev99,a,b", "shop_unlisted")]
        public void RejectedFileWritesNoRowAndStays(string content, string database)
        {
            Register(content);

            Assert.Equal(0, ConfigBll.SelectCfg("127.0.0.1", "SQL1", database).Rows.Count);
            Assert.True(File.Exists(RegFile));
        }
    }
}
