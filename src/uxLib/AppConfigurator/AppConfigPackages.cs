/*
 * Presents the config's package array as indexed AppConfigPackage wrappers, with filters by
 * service name and by pending update. Merge adopts a freshly fetched remote list while keeping
 * each package's recorded local version. Merge is an iterator: nothing runs until it is
 * enumerated, and it swaps the list into the parent object only at the end.
 */
using NiceJson;
using System.Collections;
using System.Collections.Generic;

namespace uxLib.AppConfigurator {
    public class AppConfigPackages : AppConfigNode {
        internal AppConfigPackages(JsonObject parent, string nodeName)
            : base(parent, nodeName) {
        }

        public int Count {
            get {
                // A missing packages entry counts as 0, so the loops below do nothing on a fresh
                // config.
                return Json != null ? Json.Count : 0;
            }
        }

        public AppConfigPackage this[int index] {
            get {
                return new AppConfigPackage(Json[index]);
            }
        }

        public AppConfigPackage[] GetPackagesByServiceName(string name) {
            List<AppConfigPackage> lst = new List<AppConfigPackage>();
            for (int i = 0; i < Count; i++) {
                JsonNode json = Json[i];
                if ((string)json[AppConfigPackage.JSON_SERVICE_NAME] == name)
                    lst.Add(new AppConfigPackage(json));
            }
            return lst.ToArray();
        }

        public AppConfigPackage[] GetPackagesForUpdate() {
            List<AppConfigPackage> lst = new List<AppConfigPackage>();
            for (int i = 0; i < Count; i++) {
                JsonNode json = Json[i];
                // Same test as NeedToUpdate on the raw node: lv 2 with rv 3 is selected, and so is
                // a missing lv with rv 1, since lv reads as 0.
                if (json.GetInt(AppConfigPackage.JSON_LOCAL_VERSION, 0) < (int)json[AppConfigPackage.JSON_REMOTE_VERSION])
                    lst.Add(new AppConfigPackage(json));
            }
            return lst.ToArray();
        }

        internal IEnumerator Merge(string remoteJson) {
            // Parsing runs on the first MoveNext, not when Merge is called, because the whole body
            // is an iterator.
            JsonNode rjson = JsonNode.ParseJsonString(remoteJson);
            for (int i = 0; i < Count; i++) {
                JsonNode json = Json[i];
                string name = (string)json[AppConfigPackage.JSON_PACKAGE_NAME];
                int lver = json.GetInt(AppConfigPackage.JSON_LOCAL_VERSION, 0);
                int cnt = rjson.Count;
                for (int j = 0; j < cnt; j++) {
                    JsonNode jremote = rjson[j];
                    // Every remote entry with a matching name receives this local version, so
                    // installed versions carry over.
                    if ((string)jremote[AppConfigPackage.JSON_PACKAGE_NAME] == name)
                        jremote[AppConfigPackage.JSON_LOCAL_VERSION] = lver;
                }
                // Yields one frame per local package.
                yield return null;
            }
            // Replaces the list only after all local packages are visited. Entries missing
            // remotely are dropped, and new remote entries have no lv, so they read as 0.
            Json = rjson;
        }
    }
}
