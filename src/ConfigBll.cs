/*
 * Stores registration settings in a SQLite file next to the executable, in one table of text
 * columns. Each public method opens its own connection through Open, which also creates the table
 * if needed. Columns drives both the schema and the insert, and InsertCfg reads the model's values
 * by reflection.
 */
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace WxdAutoReg
{
    /// <summary>
    /// 本地配置库 wxsf.db
    /// </summary>
    public class ConfigBll
    {
        /// <summary>
        /// Each name must equal a wxsfcfg property name exactly, because InsertCfg looks them up by
        /// name; a mismatch makes GetProperty return null and the insert throws.
        /// </summary>
        private static readonly string[] Columns = { "shop_user_id", "shop_id", "shop_pwd", "db_ip", "db_port", "db_name", "db_inst", "db_uid", "db_pwd", "evmetor_prod_type", "active", "auth_code", "communicatetype" };

        public static string GetAppPath()
        {
            // The application base directory, not the current directory, so changing the working
            // folder does not move the database or logs.
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        private static SqliteConnection Open()
        {
            // The connection is returned open and the caller owns disposing it.
            SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(GetAppPath(), "wxsf.db"));
            conn.Open();
            // The join yields "shop_user_id TEXT, shop_id TEXT, ... communicatetype TEXT", so
            // every column is untyped text.
            using (SqliteCommand cmd = new SqliteCommand("CREATE TABLE IF NOT EXISTS wxsfcfg (" + string.Join(" TEXT, ", Columns) + " TEXT)", conn))
            {
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        /// <summary>
        /// Rows match only when all three values are equal, so a NULL stored in any of those
        /// columns never matches.
        /// </summary>
        public static DataTable SelectCfg(string db_ip, string db_inst, string db_name)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = new SqliteCommand("SELECT * FROM wxsfcfg WHERE db_ip = @db_ip AND db_inst = @db_inst AND db_name = @db_name", conn))
            {
                cmd.Parameters.AddWithValue("@db_ip", db_ip);
                cmd.Parameters.AddWithValue("@db_inst", db_inst);
                cmd.Parameters.AddWithValue("@db_name", db_name);
                DataTable dt = new DataTable();
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    // The table is filled while the reader is still open; the connection is closed
                    // only after the rows are copied.
                    dt.Load(reader);
                }
                return dt;
            }
        }

        /// <summary>
        /// The table has no unique key and nothing here checks for an existing row, so calling this
        /// twice stores two rows.
        /// </summary>
        public static void InsertCfg(wxsfcfg model)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = new SqliteCommand("INSERT INTO wxsfcfg (" + string.Join(", ", Columns) + ") VALUES (@" + string.Join(", @", Columns) + ")", conn))
            {
                foreach (string col in Columns)
                {
                    cmd.Parameters.AddWithValue("@" + col, typeof(wxsfcfg).GetProperty(col).GetValue(model));
                }
                cmd.ExecuteNonQuery();
            }
        }
    }
}
