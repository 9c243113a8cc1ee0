/*
 * Checks the save layer across restarts and the gzip string helper. The first test saves a
 * DataTable whose maxPower is an ObscuredInt, finds a key built from the table name and id in
 * PlayerPrefs.json, then opens a new Session on the same folder and reads the single row back. The
 * second test round-trips a JSON map text through ZipHelper.
 */
using System.Collections;
using System.IO;
using Xunit;

namespace DarkHero.Tests
{
    public class StorageTests
    {
        [Fact]
        public void SavedTableWithObscuredIntsSurvivesARestart()
        {
            string folder = Session.NewFolder();
            int id;
            using (var first = new Session(folder))
            {
                // Init runs in each session before any Sava or GetTableList call.
                first.Call("DBManager", "Init", new string[0]);
                object table = System.Activator.CreateInstance(first.GetType("DataTable"));
                var obscured = first.GetType("CodeStage.AntiCheat.ObscuredTypes.ObscuredInt");
                // The field is given an ObscuredInt made through its implicit conversion from int,
                // as Session.Set does.
                table.GetType().GetField("maxPower").SetValue(table, obscured.GetMethod("op_Implicit", new[] { typeof(int) }).Invoke(null, new object[] { 1234 }));
                first.Call("DBManager", "Sava", new[] { "DataTable" }, table);
                // The id is read after saving and forms part of the stored key.
                id = (int)table.GetType().GetField("id").GetValue(table);
            }
            Assert.Contains("TABLEMAPKEY_DataTable_" + id, File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));

            using var restarted = new Session(folder);
            restarted.Call("DBManager", "Init", new string[0]);
            var list = (IList)restarted.Call("DBManager", "GetTableList", new[] { "DataTable" }, "DataTable");
            Assert.Single(list);
            // ToString on the loaded ObscuredInt must give back 1234.
            Assert.Equal("1234", list[0].GetType().GetField("maxPower").GetValue(list[0]).ToString());
        }

        [Fact]
        public void ZipHelperCompressesAMapTextAndBack()
        {
            string map = "{\"id\":1,\"sysId\":3,\"name\":\"地图3\",\"tiles\":[{\"id\":0,\"t\":1,\"g\":1}]}";
            string zipped = ZipHelper.GZipCompressString(map);
            Assert.NotEqual(map, zipped);
            Assert.Equal(map, ZipHelper.GZipDecompressString(zipped));
        }
    }
}
