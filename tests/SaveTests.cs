using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The progress between levels: PermanentInfo writes it through WIPSaveGame to hive.dat and reads it back.
    public class SaveTests
    {
        static PermanentInfo MakePermanentObject()
        {
            var go = new GameObject("PermanentObject", typeof(WIPSaveGame), typeof(PermanentInfo));
            return go.GetComponent<PermanentInfo>();
        }

        [Fact]
        public void PermanentProgress_IsWrittenToHiveDatAndReadBackOnTheNextStart()
        {
            EngineLoop.Reset();
            string dir = Path.Combine(Path.GetTempPath(), "rts-test-" + Path.GetRandomFileName());
            Application.persistentDataPath = dir;
            PermanentInfo info = MakePermanentObject();
            info.currentAttackLvl = 2;
            info.gameComplete = true;
            info.SaveToFile("map03", null);
            Assert.True(File.Exists(Path.Combine(dir, "hive.dat")));

            EngineLoop.Reset();
            PermanentInfo again = MakePermanentObject();
            Assert.Equal("map03", again.savedLevel);
            Assert.Equal(2, again.currentAttackLvl);
            Assert.True(again.gameComplete);
            Assert.True(again.LevelNum(again.savedLevel, out int level));
            Assert.Equal(3, level);
        }
    }
}
