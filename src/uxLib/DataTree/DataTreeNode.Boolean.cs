/*
 * Gives DataTreeNode its Boolean accessors and defines the flag sets the typed accessor families
 * share. Get* reads the exact type only, and GetAs* converts from other scalar types. The
 * default-taking overloads log a warning and return the default instead of throwing. Set* replaces
 * both value and type, while SetAs* and the As properties convert the value into whatever type the
 * node already holds.
 */
using System;

namespace uxLib.DataTree {
    public sealed partial class DataTreeNode {
        private const DataTreeFlags FLAGS_GET              = DataTreeFlags.DisableTypeCasting;
        private const DataTreeFlags FLAGS_GET_DEF          = DataTreeFlags.DisableTypeCasting | DataTreeFlags.DisableExceptions;
        private const DataTreeFlags FLAGS_GET_AS           = DataTreeFlags.None;
        private const DataTreeFlags FLAGS_GET_AS_DEF       = DataTreeFlags.DisableExceptions;
        private const DataTreeFlags FLAGS_SET              = DataTreeFlags.ChangeType;
        private const DataTreeFlags FLAGS_SET_UPDATE       = DataTreeFlags.None;


        public DataTreeNode(bool value) {
            _nodeType = DataTreeNodeType.Boolean;
            _value = value;
        }

        public bool GetBoolean() {
            // On a String node holding "yes" this throws InvalidCastException, while GetAsBoolean
            // returns true.
            return GetValue(false, DataTreeNodeType.Boolean, FLAGS_GET);
        }

        public bool GetBoolean(bool defautValue) {
            return GetValue(defautValue, DataTreeNodeType.Boolean, FLAGS_GET_DEF);
        }

        public bool GetAsBoolean() {
            return GetValue(false, DataTreeNodeType.Boolean, FLAGS_GET_AS);
        }

        public bool GetAsBoolean(bool defautValue) {
            return GetValue(defautValue, DataTreeNodeType.Boolean, FLAGS_GET_AS_DEF);
        }

        public void SetBoolean(bool value) {
            SetValue(value, DataTreeNodeType.Boolean, FLAGS_SET);
        }

        public void SetAsBoolean(bool value) {
            // The type is kept: on an Int32 node, true is stored as 1.
            SetValue(value, DataTreeNodeType.Boolean, FLAGS_SET_UPDATE);
        }

        public bool AsBoolean {
            get { return GetValue(false, DataTreeNodeType.Boolean, FLAGS_GET_AS); }
            set { SetValue(value, DataTreeNodeType.Boolean, FLAGS_SET_UPDATE); }
        }

        /// <summary>
        /// Converting read; a failed conversion throws rather than returning false.
        /// </summary>
        public static explicit operator bool(DataTreeNode node) {
            return node.GetValue(false, DataTreeNodeType.Boolean, FLAGS_GET_AS);
        }
    }
}
