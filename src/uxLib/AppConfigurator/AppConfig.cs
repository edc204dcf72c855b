/*
 * Wraps a JSON object as the application config, either new and empty or parsed from text. The
 * "packages" entry is exposed through an AppConfigPackages view that reads and writes that same
 * object. GetNode views any other top-level key, and ToJson returns the live object held in the
 * field.
 */
using NiceJson;

namespace uxLib.AppConfigurator {
    public class AppConfig {
        internal static string JSON_PACKAGES = "packages";

        private JsonObject _json;
        private AppConfigPackages _packages;


        public AppConfig() {
            _json = new JsonObject();
            _packages = new AppConfigPackages(_json, JSON_PACKAGES);
        }

        public AppConfig(string json) {
            // The cast throws InvalidCastException if the parsed root is not a JSON object.
            _json = (JsonObject)JsonObject.ParseJsonString(json);
            _packages = new AppConfigPackages(_json, JSON_PACKAGES);
        }

        public AppConfigPackages Packages {
            get { return _packages; }
        }

        public AppConfigNode GetNode(string name) {
            return new AppConfigNode(_json, name);
        }

        public JsonNode ToJson() {
            return _json;
        }
    }
}
