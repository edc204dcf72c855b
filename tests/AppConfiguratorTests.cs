/*
 * Runs whole AppConfigurator updates against a temporary folder, which the stub WWW reads through
 * file: URLs. The service counts its downloads, and the game keeps its saved config in a string.
 * Each test loads and then plays engine frames until IsUpdatingInProgress clears. It then checks
 * the saved JSON and the versions, and when the next update starts: 300 s after a finished update,
 * 120 s after an unreachable server.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using uxLib.AppConfigurator;
using UnityEngine;
using Xunit;

namespace uxLib.Tests {
    public class AppConfiguratorTests : IDisposable {
        private class FileService : AppConfigService {
            public int Downloads;

            public override string ServiceName {
                get { return "a"; }
            }

            protected override void StartService(AppConfigurator.AppConfigurator configurator) {
            }

            protected override IEnumerator UpdatePackage(AppConfigurator.AppConfigurator configurator, AppConfigPackage package) {
                using (WWW www = new WWW(string.Format("{0}/{1}.json", configurator.Url, package.PackageName))) {
                    yield return www;
                    Downloads++;
                    configurator.Config.GetNode(package.PackageName).Json = www.text;
                    SetPackageIsUpdated(package);
                }
            }
        }

        private class Game : AppConfigurator.AppConfigurator {
            public readonly FileService Service = new FileService();
            public string Folder;
            public string Saved;

            public override string Url {
                get { return new Uri(Folder).AbsoluteUri; }
            }

            protected override AppConfig LoadConfig() {
                // A null Saved stands for no stored config, as on a first run.
                return Saved != null ? new AppConfig(Saved) : null;
            }

            protected override AppConfig LoadDefaultConfig() {
                return null;
            }

            protected override void SaveConfig(AppConfig config) {
                Saved = config.ToJson().ToString();
            }

            protected override void RegisterServices() {
                AddService(Service);
            }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, which
        /// Dispose removes.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("uxLib").FullName;

        public void Dispose() {
            Directory.Delete(_folder, true);
        }

        private Game Update(string packagesJson, string saved) {
            File.WriteAllText(Path.Combine(_folder, "packages.json"), packagesJson);
            // The package contents are JSON strings, so a stored node holds the quotes too.
            File.WriteAllText(Path.Combine(_folder, "p1.json"), "\"one\"");
            File.WriteAllText(Path.Combine(_folder, "p2.json"), "\"two\"");
            Game game = new Game();
            game.Folder = _folder;
            game.Saved = saved;
            game.Load();
            PlayUntilDone(game);
            return game;
        }

        private static void PlayUntilDone(Game game) {
            // Zero-second frames let WWW and frame waits go on, but no engine time passes, so no
            // WaitForSeconds wait ends inside the loop; 5000 frames with about 1 ms of sleep each
            // bound it.
            for (int i = 0; i < 5000 && game.IsUpdatingInProgress; i++) {
                MonoBehaviour.PlayFrame(0f);
                Thread.Sleep(1);
            }
            Assert.False(game.IsUpdatingInProgress);
        }

        private static void AssertUpdatesAgainAfter(Game game, float seconds) {
            // Engine time moves to one second before the mark and then one second past it, e.g.
            // 299 s then 301 s for 300, so the update must start between the two.
            MonoBehaviour.PlayFrame(seconds - 1f);
            Assert.False(game.IsUpdatingInProgress);
            MonoBehaviour.PlayFrame(2f);
            Assert.True(game.IsUpdatingInProgress);
            PlayUntilDone(game);
        }

        private static AppConfigPackage Find(AppConfig config, string name) {
            for (int i = 0; i < config.Packages.Count; i++)
                if (config.Packages[i].PackageName == name)
                    return config.Packages[i];
            return null;
        }

        [Fact]
        public void UpdateFromEmptyConfigIsSavedAndCheckedAgainAfterFiveMinutes() {
            // p9 belongs to service zzz, which nothing registers, so it stays due for update and
            // nothing is downloaded for it.
            Game game = Update("[{\"svc\":\"a\",\"name\":\"p1\",\"rv\":2},{\"svc\":\"zzz\",\"name\":\"p9\",\"rv\":1}]", null);
            AppConfig saved = new AppConfig(game.Saved);
            Assert.Equal(2, Find(saved, "p1").LocalVersion);
            Assert.True(Find(saved, "p9").NeedToUpdate);
            Assert.Equal("\"one\"", (string)saved.GetNode("p1").Json);

            AssertUpdatesAgainAfter(game, 300f);
        }

        [Fact]
        public void RisenRemoteVersionIsTakenInAndLocalVersionsAreKept() {
            string first = "[{\"svc\":\"a\",\"name\":\"p1\",\"rv\":1},{\"svc\":\"a\",\"name\":\"p2\",\"rv\":1},{\"svc\":\"zzz\",\"name\":\"p9\",\"rv\":1}]";
            Game game = Update(first, null);
            // The second run starts from the first run's saved config, with only p1's remote
            // version raised from 1 to 3.
            game = Update(first.Replace("\"p1\",\"rv\":1", "\"p1\",\"rv\":3"), game.Saved);
            // Only p1 is fetched again, and p2's local version carries over from the saved config.
            Assert.Equal(1, game.Service.Downloads);
            Assert.Equal(3, Find(game.Config, "p1").LocalVersion);
            Assert.Equal(1, Find(game.Config, "p2").LocalVersion);
            Assert.Equal(0, Find(game.Config, "p9").LocalVersion);
            // When the update ends, the saved JSON equals the config in memory.
            Assert.Equal(game.Saved, game.Config.ToJson().ToString());
        }

        [Fact]
        public void UnreachableServerEndsTheUpdateAndRetriesAfterTwoMinutes() {
            Game game = new Game();
            // A folder that does not exist makes the first fetch fail.
            game.Folder = Path.Combine(_folder, "missing");
            game.Load();
            PlayUntilDone(game);
            Assert.Null(game.Saved);
            Assert.Equal(0, game.Config.Packages.Count);

            AssertUpdatesAgainAfter(game, 120f);
        }

        [Fact]
        public void ServicesMustBeGivenAndNamedOnce() {
            Game game = new Game();
            // A null service throws NullReferenceException, and a second service with the same
            // ServiceName throws ArgumentException.
            Assert.Throws<NullReferenceException>(() => game.AddService(null));
            game.AddService(new FileService());
            Assert.Throws<ArgumentException>(() => game.AddService(new FileService()));
        }
    }
}
