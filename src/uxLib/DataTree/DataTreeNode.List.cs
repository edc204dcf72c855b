/*
 * Adds list handling to DataTreeNode: typed access to a DataTreeList value plus element
 * operations. Writers (Add, SetNode and the Add* helpers) go through GetListValue, which creates
 * the list on demand. Readers (GetNode, Remove) go through GetValue and never create one. Indexes
 * are checked here only when DisableExceptions is set; otherwise a bad index goes straight to the
 * list.
 */
using System.Collections.Generic;

namespace uxLib.DataTree {
    public sealed partial class DataTreeNode {
        public DataTreeNode(DataTreeList value) {
            _nodeType = DataTreeNodeType.List;
            _value = value;
        }

        public DataTreeList GetList(DataTreeList defaultValue, DataTreeFlags flags = DataTreeFlags.DisableTypeCasting | DataTreeFlags.DisableExceptions) {
            return GetValue(defaultValue, DataTreeNodeType.List, flags);
        }

        public DataTreeList GetList() {
            // Exact type only; a List node with no list yet returns null rather than failing.
            return GetValue((DataTreeList)null, DataTreeNodeType.List, FLAGS_GET);
        }

        public DataTreeList GetAsList(DataTreeList defaultValue) {
            return GetValue(defaultValue, DataTreeNodeType.List, FLAGS_GET_AS_DEF);
        }
        public DataTreeList GetAsList() {
            return GetValue((DataTreeList)null, DataTreeNodeType.List, FLAGS_GET_AS);
        }

        public void SetList(DataTreeList value, DataTreeFlags flags = FLAGS_SET) {
            SetValue(value, DataTreeNodeType.List, flags);
        }

        public void UpdateList(DataTreeList value) {
            SetValue(value, DataTreeNodeType.List, FLAGS_SET_UPDATE);
        }

        public DataTreeList AsList {
            get { return GetValue((DataTreeList)null, DataTreeNodeType.List, FLAGS_GET_AS); }
            set { SetValue(value, DataTreeNodeType.List, FLAGS_SET_UPDATE); }
        }

        public static explicit operator DataTreeList(DataTreeNode node) {
            return node.GetValue((DataTreeList)null, DataTreeNodeType.List, FLAGS_GET_AS);
        }

        /// <summary>
        /// Creates a new list when the node is Undefined, when it is a List holding null, or when
        /// ChangeType is set and the node holds another type, discarding the old value. Example: an
        /// Int32 node holding 5 becomes an empty list with ChangeType. Without it the call throws
        /// InvalidCastException, or with DisableExceptions logs a warning and returns null.
        /// </summary>
        private DataTreeList GetListValue(DataTreeFlags flags) {
            if (_nodeType == DataTreeNodeType.Undefined || (_nodeType == DataTreeNodeType.List && IsEmpty) || ((flags & DataTreeFlags.ChangeType) != 0 && _nodeType != DataTreeNodeType.List)) {
                _value = new DataTreeList();
                _nodeType = DataTreeNodeType.List;
            }
            if (_nodeType != DataTreeNodeType.List) {
                RaiseCastingException(_nodeType, DataTreeNodeType.List, false, (flags & DataTreeFlags.DisableExceptions) == 0);
                return null;
            }
            return (DataTreeList)_value;
        }

        /// <summary>
        /// An Undefined node becomes a list on its first Add, so a tree can be built without
        /// declaring types first.
        /// </summary>
        public void Add(DataTreeNode node, DataTreeFlags flags = DataTreeFlags.None) {
            DataTreeList lst = GetListValue(flags);
            if (lst != null)
                lst.Add(node);
        }

        public bool Remove(DataTreeNode node, DataTreeFlags flags = DataTreeFlags.None) {
            // Reading through GetValue never creates a list. A non-list node throws
            // InvalidCastException unless DisableExceptions is set, in which case Remove returns
            // false.
            DataTreeList lst = GetValue((DataTreeList)null, DataTreeNodeType.List, flags);
            return lst != null ? lst.Remove(node) : false;
        }

        public bool Remove(int index, DataTreeFlags flags = DataTreeFlags.None) {
            DataTreeList lst = GetValue((DataTreeList)null, DataTreeNodeType.List, flags);
            if (lst != null) {
                // With DisableExceptions the index is checked first: on a 2-element list,
                // Remove(5, DisableExceptions) returns false, while Remove(5) passes 5 on to the
                // list's RemoveAt.
                if ((flags & DataTreeFlags.DisableExceptions) == 0 || (index >= 0 && index < lst.Count)) {
                    lst.RemoveAt(index);
                    return true;
                }
            }
            return false;
        }

        public DataTreeNode GetNode(int index, DataTreeFlags flags = DataTreeFlags.None) {
            DataTreeNode resNode = null;
            DataTreeList lst = GetValue((DataTreeList)null, DataTreeNodeType.List, flags);
            if (lst != null) {
                // Same rule as Remove: with DisableExceptions an out-of-range index or a non-list
                // node yields null.
                if ((flags & DataTreeFlags.DisableExceptions) == 0 || (index >= 0 && index < lst.Count))
                    resNode = lst[index];
            }
            return resNode;
        }

        public bool SetNode(int index, DataTreeNode value, DataTreeFlags flags = DataTreeFlags.None) {
            // Goes through GetListValue, so an Undefined node first gets an empty list, on which
            // no index is in range.
            DataTreeList lst = GetListValue(flags);
            if (lst != null) {
                if ((flags & DataTreeFlags.DisableExceptions) == 0 || (index >= 0 && index < lst.Count)) {
                    lst[index] = value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses no flags, so a wrong node type throws and indexes are not checked here.
        /// </summary>
        public DataTreeNode this[int index] {
            get { return GetNode(index, DataTreeFlags.None); }
            set { SetNode(index, value, DataTreeFlags.None); }
        }

        /// <summary>
        /// Wraps the given list in a new node, so it is added as one nested element, not merged
        /// element by element.
        /// </summary>
        public void Add(DataTreeList value, DataTreeFlags flags = DataTreeFlags.None) {
            DataTreeList lst = GetListValue(flags);
            if (lst != null)
                lst.Add(new DataTreeNode(value));
        }
    }
}
