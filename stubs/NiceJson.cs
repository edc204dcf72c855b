// Replacement for the NiceJson library, which no package registry serves: the members that uxLib's
// AppConfigurator calls, over a tree of System.Text.Json nodes that parses and writes the JSON.
using Nodes = System.Text.Json.Nodes;

namespace NiceJson {
    public class JsonNode {
        internal readonly Nodes.JsonNode Node;

        internal JsonNode(Nodes.JsonNode node) {
            Node = node;
        }

        internal static JsonNode Wrap(Nodes.JsonNode node) {
            if (node == null)
                return null;
            if (node is Nodes.JsonObject)
                return new JsonObject((Nodes.JsonObject)node);
            return new JsonNode(node);
        }

        public static JsonNode ParseJsonString(string json) {
            return Wrap(Nodes.JsonNode.Parse(json));
        }

        public int Count {
            get {
                Nodes.JsonArray array = Node as Nodes.JsonArray;
                return array != null ? array.Count : Node.AsObject().Count;
            }
        }

        public JsonNode this[int index] {
            get { return Wrap(Node[index]); }
        }

        public JsonNode this[string key] {
            get { return Wrap(Node[key]); }
            set { Node[key] = value == null ? null : value.Node; }
        }

        public int GetInt(string key, int defaultValue) {
            JsonNode value = this[key];
            return value != null ? (int)value : defaultValue;
        }

        public override string ToString() {
            return Node.ToJsonString();
        }

        public static implicit operator JsonNode(string value) {
            return Wrap(Nodes.JsonValue.Create(value));
        }

        public static implicit operator JsonNode(int value) {
            return Wrap(Nodes.JsonValue.Create(value));
        }

        public static explicit operator string(JsonNode node) {
            return node == null ? null : node.Node.GetValue<string>();
        }

        public static explicit operator int(JsonNode node) {
            return node.Node.GetValue<int>();
        }
    }

    public class JsonObject : JsonNode {
        public JsonObject() : base(new Nodes.JsonObject()) {
        }

        internal JsonObject(Nodes.JsonObject node) : base(node) {
        }

        public bool TryGetValue(string key, out JsonNode value) {
            Nodes.JsonNode node;
            bool found = Node.AsObject().TryGetPropertyValue(key, out node);
            value = Wrap(node);
            return found;
        }
    }
}
