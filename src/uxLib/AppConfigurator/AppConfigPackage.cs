/*
 * Wraps one entry of the config's package list. Service name, package name, local version and
 * remote version are read and written directly on the wrapped node, so changes land in the shared
 * config tree. NeedToUpdate compares the two versions.
 */
using NiceJson;

namespace uxLib.AppConfigurator {
    public class AppConfigPackage {
        internal static string JSON_SERVICE_NAME = "svc";
        internal static string JSON_PACKAGE_NAME = "name";
        internal static string JSON_LOCAL_VERSION = "lv";
        internal static string JSON_REMOTE_VERSION = "rv";

        private JsonNode _json;

        public AppConfigPackage(JsonNode json) {
            _json = json;
        }

        public JsonNode ToJson() {
            return _json;
        }

        public string ServiceName {
            get { return (string)_json[JSON_SERVICE_NAME]; }
            set { _json[JSON_SERVICE_NAME] = value; }
        }

        public string PackageName {
            get { return (string)_json[JSON_PACKAGE_NAME]; }
            set { _json[JSON_PACKAGE_NAME] = value; }
        }

        public int LocalVersion {
            // Reads the local version with 0 passed as the fallback, so an entry with no recorded
            // local version counts as 0.
            get { return _json.GetInt(JSON_LOCAL_VERSION, 0); }
            set { _json[JSON_LOCAL_VERSION] = value; }
        }

        public int RemoteVersion {
            get { return (int)_json[JSON_REMOTE_VERSION]; }
            set { _json[JSON_REMOTE_VERSION] = value; }
        }

        public bool NeedToUpdate {
            // Example: local 2 and remote 3 gives true; 3 and 3 gives false.
            get { return LocalVersion < RemoteVersion; }
        }
    }
}
