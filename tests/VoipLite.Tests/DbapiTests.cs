/*
 * Exercises StoreHelperAdapter against the database file under the data root. It covers user
 * metadata kept per user and key, and sticker packages stored, replaced, listed in order and
 * removed. It also checks that the internal Module1 type of the native half loads and runs. Every
 * row uses a random user number, so runs that share the database file do not see each other's
 * data.
 */
using System.Reflection;
using DBAPI;
using VoipLiteUtilities;
using VoipLiteUtilities.Models;
using Xunit;

namespace VoipLite.Tests
{
    public class DbapiTests
    {
        /// <summary>
        /// NextInt64 excludes its upper bound, so UserNo is at most long.MaxValue - 1 and the
        /// UserNo + 1 used below cannot overflow.
        /// </summary>
        private static readonly long UserNo = Random.Shared.NextInt64(1_000_000, long.MaxValue);

        [Fact]
        public void UserMeta_PerUserAndKey()
        {
            // A key never set gives "", not null.
            Assert.Equal("", StoreHelperAdapter.GetUserMeta(UserNo, "uuid.v2"));
            StoreHelperAdapter.SetUserMeta(UserNo, "uuid.v2", "abc/1.2.3");
            // A second set on the same user and key replaces the first value; the check below
            // expects "def/1.2.3".
            StoreHelperAdapter.SetUserMeta(UserNo, "uuid.v2", "def/1.2.3");
            StoreHelperAdapter.SetUserMeta(UserNo + 1, "uuid.v2", "other");
            StoreHelperAdapter.SetUserMeta(UserNo, "VOIP_ProfileInfo", "{\"UserNo\":1}");
            Assert.Equal("def/1.2.3", StoreHelperAdapter.GetUserMeta(UserNo, "uuid.v2"));
            Assert.Equal("other", StoreHelperAdapter.GetUserMeta(UserNo + 1, "uuid.v2"));
            Assert.Equal("{\"UserNo\":1}", StoreHelperAdapter.GetUserMeta(UserNo, "VOIP_ProfileInfo"));
            // A key holding quotes and SQL text is looked up as an ordinary key and, never set,
            // gives "".
            Assert.Equal("", StoreHelperAdapter.GetUserMeta(UserNo, "O'Brien\"; DROP TABLE user_meta; --"));
            Assert.True(File.Exists(Path.Combine(Utilities.GetDataRootDir(), DatabaseParam.DEFAULT_DB_FILENAME)));
        }

        [Fact]
        public void StickerPackages_StoredReplacedListedAndRemoved()
        {
            string id = "pkg-" + UserNo;
            StickerPackageDataAdt Package(string version, int type, int sort) => new()
            {
                strPkgID = id, strVersion = version, iPkgType = type, iService = 10, iSortIndex = sort,
                strLastUpdate = "20261201", strDetails = "{\"v\":\"" + version + "\"}",
            };
            StoreHelperAdapter.SetStickerPackage(Package("1", 1, -5));
            StoreHelperAdapter.SetStickerPackage(Package("2", 1, -5));
            // Same package id with type 2 makes a second row, while the two type 1 calls replace
            // each other. The test expects the list in ascending iSortIndex order, with type 2
            // (-6) ahead of type 1 (-5).
            StoreHelperAdapter.SetStickerPackage(Package("1", 2, -6));

            StoreHelperAdapter.GetStickerPackageList(out var list);
            var mine = list.Where(p => p.strPkgID == id).ToList();
            Assert.Equal(new[] { 2, 1 }, mine.Select(p => p.iPkgType));
            Assert.Equal("2", mine[1].strVersion);
            Assert.Equal("{\"v\":\"2\"}", mine[1].strDetails);
            Assert.Equal(10, mine[1].iService);

            StoreHelperAdapter.RemoveStickerPackage(id, 1);
            StoreHelperAdapter.GetStickerPackageList(out list);
            Assert.Equal(new[] { 2 }, list.Where(p => p.strPkgID == id).Select(p => p.iPkgType));
            // Removes the last row so the shared database keeps none of this test's packages.
            StoreHelperAdapter.RemoveStickerPackage(id, 2);
        }

        [Fact]
        public void Module1_LoadsAndComputes()
        {
            // The native half's Module1 (internal) must load on .NET: its helpers run.
            MethodInfo hresult = typeof(StoreHelperAdapter).Assembly.GetType("Module1", true)
                .GetMethod("HRESULT_FROM_WIN32", BindingFlags.Static | BindingFlags.NonPublic);
            // Win32 error 5 maps to 0x80070005: the code in the low 16 bits, facility 7 above it,
            // and the failure bit set. Zero stays 0, because success maps to S_OK.
            Assert.Equal(unchecked((int)0x80070005), hresult.Invoke(null, new object[] { 5u }));
            Assert.Equal(0, hresult.Invoke(null, new object[] { 0u }));
        }
    }
}
