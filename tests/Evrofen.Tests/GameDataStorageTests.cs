/*
 * Checks that GameDataStorage saves and loads a settings object in both plain and encrypted modes,
 * one mode per pass of the loop, and that loading from an empty store returns null. Each pass
 * starts a fresh app and sets UseEncryption through the settings database. It then reads the
 * database file as raw bytes to see whether the saved JSON is readable.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class GameDataStorageTests
    {
        [Fact]
        public void GameDataStorage_SavesAndLoadsThroughSQLitePlainAndEncryptedAndAMissingDatabaseStartsEmpty()
        {
            foreach (var encrypted in new[] { false, true })
            {
                ServiceFixture.FreshApp();
                // The key is the device id, read once from Android's secure settings.
                typeof(MelriRa.Utils.Security).GetField("_deviceId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                AndroidJavaObject.AnswerForHost("android.provider.Settings$Secure", "getString", args => "device-42");
                using (var host = new DiagramHost())
                {
                    ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "UseEncryption", encrypted.ToString()));
                    host.Run();
                    var storage = GameDataStorage.Instance;
                    // Nothing has been saved yet in this fresh app, so Load must return null.
                    Assert.Null(storage.Load<GameApp.GameSettingStorage>());

                    new GameApp.GameSettingStorage { LanguageId = 3, Music = false }.Save();
                    var loaded = storage.Load<GameApp.GameSettingStorage>();
                    Assert.Equal(3, loaded.LanguageId);
                    Assert.False(loaded.Music);
                    // Sound is never set before the save, so it should come back with its default
                    // of true.
                    Assert.True(loaded.Sound);

                    var file = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(MelriRa.Utils.Path.Data, "GameDataStorage.db")));
                    // In plain mode the file holds the JSON text as written; in encrypted mode it
                    // must not.
                    Assert.Equal(!encrypted, file.Contains("\"LanguageId\":3"));
                }
            }
        }
    }
}
