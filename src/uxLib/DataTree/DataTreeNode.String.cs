/*
 * Adds String accessors to DataTreeNode with the same Get/GetAs/Set/SetAs split as the other
 * types, plus AddString for appending to a list node.
 */
using System;

namespace uxLib.DataTree {
    public sealed partial class DataTreeNode {
        public DataTreeNode(string value) {
            _nodeType = DataTreeNodeType.String;
            _value = value;
        }

        public string GetString() {
            // Exact type only: on an Int32 node holding 42 this throws InvalidCastException, while
            // GetAsString returns "42".
            return GetValue((string)null, DataTreeNodeType.String, FLAGS_GET);
        }

        public string GetString(string defautValue) {
            return GetValue(defautValue, DataTreeNodeType.String, FLAGS_GET_DEF);
        }

        public string GetAsString() {
            return GetValue((string)null, DataTreeNodeType.String, FLAGS_GET_AS);
        }

        public string GetAsString(string defautValue) {
            return GetValue(defautValue, DataTreeNodeType.String, FLAGS_GET_AS_DEF);
        }

        public void SetString(string value) {
            SetValue(value, DataTreeNodeType.String, FLAGS_SET);
        }

        /// <summary>
        /// Keeps the node's type. On a Boolean node the text is parsed leniently: " Yes " stores
        /// true, null stores false, and "maybe" throws InvalidCastException.
        /// </summary>
        public void SetAsString(string value) {
            SetValue(value, DataTreeNodeType.String, FLAGS_SET_UPDATE);
        }

        public string AsString {
            get { return GetValue((string)null, DataTreeNodeType.String, FLAGS_GET_AS); }
            set { SetValue(value, DataTreeNodeType.String, FLAGS_SET_UPDATE); }
        }

        public static explicit operator string(DataTreeNode node) {
            return node.GetValue((string)null, DataTreeNodeType.String, FLAGS_GET_AS);
        }

        /// <summary>
        /// Default flags are None, so an Undefined node or a list node holding null becomes a list
        /// and any other type fails.
        /// </summary>
        public void AddString(string value, DataTreeFlags flags = DataTreeFlags.None) {
            System.Collections.Generic.List<DataTreeNode> lst = GetListValue(flags);
            if (lst != null)
                lst.Add(new DataTreeNode(value));
        }

    }
}
