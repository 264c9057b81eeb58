/*
 * Stores per-user string values and sticker package rows in one SQLite file, opening a new
 * connection in every public method and disposing it on return. Open is the single way in: the
 * first time this process sees a path, it creates the folder and runs the table script, then
 * records the path in a shared concurrent dictionary so later calls skip both steps. Writes go
 * through Execute, which binds named $ parameters and sends null as SQL NULL; reads map NULL or
 * missing values back to empty strings or zero.
 */
using System.Collections.Concurrent;
using Microsoft.Data.Sqlite;
using VoipLiteUtilities;
using VoipLiteUtilities.Models;

namespace DBAPI
{
    /// <summary>One sticker package (category) as the store keeps it.</summary>
    public class StickerPackageDataAdt
    {
        /// <summary>
        /// With iPkgType this forms the row key (pkg_id, pkg_type); SetStickerPackage and
        /// RemoveStickerPackage send a null id as an empty string.
        /// </summary>
        public string strPkgID;
        /// <summary>
        /// Stored as SQL NULL when null and read back as "", so null and "" come back alike;
        /// strLastUpdate and strDetails behave the same.
        /// </summary>
        public string strVersion;
        public string strLastUpdate;
        public string strDetails;
        public int iPkgType;
        public int iService;
        /// <summary>
        /// First sort key of GetStickerPackageList; rows with equal values are then ordered by
        /// pkg_type, then pkg_id.
        /// </summary>
        public int iSortIndex;
    }

    /// <summary>
    /// The program's local store: per-user meta values and the sticker packages, in the SQLite file
    /// DatabaseParam.DEFAULT_DB_FILENAME under the program's data folder.
    /// </summary>
    public static class StoreHelperAdapter
    {
        /// <summary>
        /// Both statements run in one Execute call, and IF NOT EXISTS lets the script run again on
        /// a file that already has the tables; the composite primary keys are what the upsert and
        /// INSERT OR REPLACE below match on.
        /// </summary>
        private const string Schema =
            "CREATE TABLE IF NOT EXISTS user_meta (user_no INTEGER NOT NULL, meta_key TEXT NOT NULL, meta_value TEXT NOT NULL, PRIMARY KEY (user_no, meta_key));" +
            "CREATE TABLE IF NOT EXISTS sticker_package (pkg_id TEXT NOT NULL, pkg_type INTEGER NOT NULL, version TEXT, last_update TEXT, service INTEGER, sort_index INTEGER, details TEXT, PRIMARY KEY (pkg_id, pkg_type));";

        private static string DatabasePath => Path.Combine(Utilities.GetDataRootDir(), DatabaseParam.DEFAULT_DB_FILENAME);

        /// <summary>The store files whose folder and tables this process has already made (the data folder follows the service type).</summary>
        private static readonly ConcurrentDictionary<string, bool> s_preparedPaths = new();

        /// <summary>Opens the store, creating the file and its tables on first use.</summary>
        private static SqliteConnection Open()
        {
            string path = DatabasePath;
            // Checking and marking are separate steps, so two threads may both prepare the same
            // new path; CreateDirectory and IF NOT EXISTS tolerate that.
            bool prepared = s_preparedPaths.ContainsKey(path);
            if (!prepared)
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
            if (!prepared)
            {
                Execute(connection, Schema);
                // Marked only after Schema succeeded; if it throws, the path stays unmarked and
                // the next Open runs the script again.
                s_preparedPaths[path] = true;
            }
            return connection;
        }

        private static int Execute(SqliteConnection connection, string sql, params (string name, object value)[] parameters)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return command.ExecuteNonQuery();
        }

        /// <summary>The value stored for the user under the key; empty when there is none.</summary>
        public static string GetUserMeta(long userNo, string key)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT meta_value FROM user_meta WHERE user_no = $user AND meta_key = $key";
            command.Parameters.AddWithValue("$user", userNo);
            command.Parameters.AddWithValue("$key", key);
            // ExecuteScalar gives null when no row matches, which becomes ""; since SetUserMeta
            // stores null as "", an absent key and an empty value read the same.
            return command.ExecuteScalar() as string ?? "";
        }

        /// <summary>
        /// Upsert on (user_no, meta_key): a later call for the same pair overwrites meta_value;
        /// null is stored as "" because the column is NOT NULL.
        /// </summary>
        public static void SetUserMeta(long userNo, string key, string value)
        {
            using var connection = Open();
            Execute(connection,
                "INSERT INTO user_meta (user_no, meta_key, meta_value) VALUES ($user, $key, $value) " +
                "ON CONFLICT (user_no, meta_key) DO UPDATE SET meta_value = excluded.meta_value",
                ("$user", userNo), ("$key", key), ("$value", value ?? ""));
        }

        /// <summary>Stores the package, replacing the one with the same id and type.</summary>
        public static void SetStickerPackage(StickerPackageDataAdt package)
        {
            // INSERT OR REPLACE removes any row with the same (pkg_id, pkg_type) and inserts a new
            // one, so every column takes the package's values.
            using var connection = Open();
            Execute(connection,
                "INSERT OR REPLACE INTO sticker_package (pkg_id, pkg_type, version, last_update, service, sort_index, details) " +
                "VALUES ($id, $type, $version, $update, $service, $sort, $details)",
                ("$id", package.strPkgID ?? ""), ("$type", package.iPkgType), ("$version", package.strVersion),
                ("$update", package.strLastUpdate), ("$service", package.iService), ("$sort", package.iSortIndex),
                ("$details", package.strDetails));
        }

        /// <summary>Every stored package, in sort order.</summary>
        public static void GetStickerPackageList(out List<StickerPackageDataAdt> packages)
        {
            // Assigned before Open, so the caller's variable already holds an empty list if
            // opening or reading throws.
            packages = new List<StickerPackageDataAdt>();
            using var connection = Open();
            using var command = connection.CreateCommand();
            // Example: rows (sort 1, type 2, "b"), (1, 1, "z") and (0, 5, "a") come back as (0, 5,
            // "a"), (1, 1, "z"), (1, 2, "b").
            command.CommandText = "SELECT pkg_id, pkg_type, version, last_update, service, sort_index, details FROM sticker_package ORDER BY sort_index, pkg_type, pkg_id";
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                packages.Add(new StickerPackageDataAdt
                {
                    strPkgID = reader.GetString(0),
                    iPkgType = reader.GetInt32(1),
                    strVersion = reader.IsDBNull(2) ? "" : reader.GetString(2),
                    strLastUpdate = reader.IsDBNull(3) ? "" : reader.GetString(3),
                    iService = reader.IsDBNull(4) ? 0 : reader.GetInt32(4),
                    iSortIndex = reader.IsDBNull(5) ? 0 : reader.GetInt32(5),
                    strDetails = reader.IsDBNull(6) ? "" : reader.GetString(6),
                });
            }
        }

        /// <summary>
        /// Removes at most one row, and no match is not an error; null id is sent as "" like
        /// SetStickerPackage does, so a package saved with a null id is removed by passing null.
        /// </summary>
        public static void RemoveStickerPackage(string pkgId, int pkgType)
        {
            using var connection = Open();
            Execute(connection, "DELETE FROM sticker_package WHERE pkg_id = $id AND pkg_type = $type", ("$id", pkgId ?? ""), ("$type", pkgType));
        }
    }
}
