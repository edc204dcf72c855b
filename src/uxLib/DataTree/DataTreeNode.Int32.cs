/*
 * Adds Int32 accessors to DataTreeNode with the same Get/GetAs/Set/Update split, plus AddInt32 to
 * append a new Int32 node to this node's list.
 */
using System;

namespace uxLib.DataTree {
    public sealed partial class DataTreeNode {
        public DataTreeNode(int value) {
            _nodeType = DataTreeNodeType.Int32;
            _value = value;
        }

        /// <summary>
        /// Unlike GetInt32(), this overload takes flags. It defaults to exact type with a warning
        /// instead of an exception, so on a String node holding "7" it returns defaultValue.
        /// </summary>
        public int GetInt32(int defaultValue, DataTreeFlags flags = DataTreeFlags.DisableTypeCasting | DataTreeFlags.DisableExceptions) {
            return GetValue(defaultValue, DataTreeNodeType.Int32, flags);
        }

        public int GetInt32() {
            return GetValue(0, DataTreeNodeType.Int32, FLAGS_GET);
        }

        public int GetAsInt32(int defaultValue) {
            return GetValue(defaultValue, DataTreeNodeType.Int32, FLAGS_GET_AS_DEF);
        }
        public int GetAsInt32() {
            // Converts through Convert.ChangeType: Double 2.7 gives 3 and String "12" gives 12,
            // while Int64 5000000000 throws OverflowException.
            return GetValue(0, DataTreeNodeType.Int32, FLAGS_GET_AS);
        }

        public void SetInt32(int value, DataTreeFlags flags = FLAGS_SET) {
            SetValue(value, DataTreeNodeType.Int32, flags);
        }

        /// <summary>
        /// Keeps the node's type: on a String node, 5 is stored as "5"; on a List node it throws
        /// InvalidCastException.
        /// </summary>
        public void UpdateInt32(int value) {
            SetValue(value, DataTreeNodeType.Int32, FLAGS_SET_UPDATE);
        }

        public int AsInt32 {
            get { return GetValue(0, DataTreeNodeType.Int32, FLAGS_GET_AS); }
            set { SetValue(value, DataTreeNodeType.Int32, FLAGS_SET_UPDATE); }
        }

        public static explicit operator int(DataTreeNode node) {
            return node.GetValue(0, DataTreeNodeType.Int32, FLAGS_GET_AS);
        }

        /// <summary>
        /// An Undefined node, or a list node holding null, becomes an empty list first. Passing
        /// ChangeType replaces any non-list value with a new list.
        /// </summary>
        public void AddInt32(int value, DataTreeFlags flags = FLAGS_SET_UPDATE) {
            System.Collections.Generic.List<DataTreeNode> lst = GetListValue(flags);
            if (lst != null)
                lst.Add(new DataTreeNode(value));
        }

        public int GetInt32(string key) {
            return 0;
        }

        public int GetAsInt32(string key, int defaultValue) {
            return defaultValue;
        }
    }
}
