/*
 * Views one named child of a JSON object. The child is looked up once, at construction. Setting
 * Json replaces both the cached node and the parent's entry under the same name, so later reads of
 * the parent see it.
 */
using NiceJson;

namespace uxLib.AppConfigurator {
    public class AppConfigNode {
        private JsonNode _parent;
        private JsonNode _node;
        public readonly string NodeName;

        internal AppConfigNode(JsonObject parent, string nodeName) {
            _parent = parent;
            NodeName = nodeName;
            parent.TryGetValue(nodeName, out _node);
        }

        public JsonNode Json {
            get { return _node; }
            set {
                _node = value;
                _parent[NodeName] = _node;
            }
        }
    }
}
