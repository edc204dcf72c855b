// The host's part of a game that uses uxLib: what Unity and the game's own scripts do.
// Usage: example <url of the packages server> <config file>
using System;
using System.Collections;
using System.IO;
using System.Threading;
using uxLib.AppConfigurator;
using uxLib.Assemblies;
using UnityEngine;

namespace uxLib.Example {
    /// <summary>
    /// Empty concrete subclass; Main passes its type to uxAssemblyBase.CreateAssembly, which
    /// returns an instance of it.
    /// </summary>
    public class GameAssembly : uxAssemblyBase {
    }

    public class ContentService : AppConfigService {
        public override string ServiceName {
            get { return "content"; }
        }

        protected override void StartService(AppConfigurator.AppConfigurator configurator) {
        }

        protected override IEnumerator UpdatePackage(AppConfigurator.AppConfigurator configurator, AppConfigPackage package) {
            using (WWW www = new WWW(string.Format("{0}/{1}.json", configurator.Url, package.PackageName))) {
                yield return www;
                // Throwing here ends the coroutine before SetPackageIsUpdated, so a failed
                // download leaves the package unmarked.
                if (www.error != null)
                    throw new IOException(www.error);
                configurator.Config.GetNode(package.PackageName).Json = www.text;
                SetPackageIsUpdated(package);
            }
        }
    }

    /// <summary>
    /// Keeps the config in a JSON file at the path from the second argument, and takes the server
    /// URL from the first.
    /// </summary>
    public class GameConfigurator : AppConfigurator.AppConfigurator {
        private string _url;
        private string _configFile;

        public GameConfigurator(string url, string configFile) {
            _url = url;
            _configFile = configFile;
        }

        public override string Url {
            get { return _url; }
        }

        protected override AppConfig LoadConfig() {
            // A missing file, as on a first run, gives null rather than an empty config.
            return File.Exists(_configFile) ? new AppConfig(File.ReadAllText(_configFile)) : null;
        }

        protected override AppConfig LoadDefaultConfig() {
            return null;
        }

        protected override void SaveConfig(AppConfig config) {
            // Rewrites the whole file with the config's JSON on each save.
            File.WriteAllText(_configFile, config.ToJson().ToString());
        }

        protected override void RegisterServices() {
            AddService(new ContentService());
        }
    }

    public static class Program {
        public static int Main(string[] args) {
            // Exit codes: 2 for wrong usage, 1 if updating is still in progress after the frame
            // limit, 0 otherwise.
            if (args.Length != 2) {
                Console.Error.WriteLine("Usage: example <url of the packages server> <config file>");
                return 2;
            }

            uxAssemblyBase asm = uxAssemblyBase.CreateAssembly(typeof(GameAssembly), uxAssemblyTarget.Standalone);
            asm.AssemblyName = "uxLib Example";
            // Stores the asset under the path that uxAssemblyBase.Instance reads, so this must
            // come before the Instance call below, which throws UnityException without it.
            Resources.Store(uxAssemblyBase.InstanceFilename, asm);
            Console.WriteLine("Assembly: {0} ({1})", uxAssemblyBase.Instance.GetAssemblyNameOrId(), uxAssemblyBase.Instance.AssemblyTarget);

            GameConfigurator configurator = new GameConfigurator(args[0], Path.GetFullPath(args[1]));
            configurator.Load();
            // At most 3000 frames, each adding 1/60 s of engine time (50 s in all) and sleeping 10
            // ms (30 s in all) so that background downloads can finish between frames.
            for (int frame = 0; frame < 3000 && configurator.IsUpdatingInProgress; frame++) {
                MonoBehaviour.PlayFrame(1f / 60f);
                Thread.Sleep(10);
            }

            AppConfigPackages packages = configurator.Config.Packages;
            for (int i = 0; i < packages.Count; i++)
                Console.WriteLine("{0}: local {1}, remote {2}", packages[i].PackageName, packages[i].LocalVersion, packages[i].RemoteVersion);
            return configurator.IsUpdatingInProgress ? 1 : 0;
        }
    }
}
