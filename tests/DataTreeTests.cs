/*
 * Checks DataTreeNode's accessor families: strict Get and Set calls that read only the node's own
 * type or replace it, GetAs, As and SetAs calls that convert, and Update calls that convert to the
 * current type. It also covers list calls with their DataTreeFlags, and Clear.
 */
using System;
using uxLib.DataTree;
using Xunit;

namespace uxLib.Tests {
    public class DataTreeTests {
        [Fact]
        public void StrictGetReadsOnlyTheNodeType() {
            DataTreeNode node = new DataTreeNode(5);
            Assert.Equal(5, node.GetInt32());
            // Strict getters do not convert: the wrong type throws InvalidCastException unless a
            // default is given.
            Assert.Throws<InvalidCastException>(() => node.GetString());
            Assert.Equal("none", node.GetString("none"));
            // The string "true" is not read as a boolean, so the default false comes back.
            Assert.False(new DataTreeNode("true").GetBoolean(false));
        }

        [Fact]
        public void CastingGetConvertsOrFails() {
            Assert.Equal(42, new DataTreeNode("42").GetAsInt32());
            Assert.Equal("5", new DataTreeNode(5).AsString);
            Assert.True(new DataTreeNode("yes").GetAsBoolean());
            // Here " No ", with spaces and a capital, converts to false.
            Assert.False((bool)new DataTreeNode(" No "));
            Assert.Throws<InvalidCastException>(() => new DataTreeNode("abc").GetAsInt32());
            Assert.Equal(7, new DataTreeNode("abc").GetAsInt32(7));
            // 99999999999 exceeds Int32.MaxValue (2147483647), so the conversion overflows instead
            // of failing to parse.
            Assert.Throws<OverflowException>(() => new DataTreeNode("99999999999").GetAsInt32());
            Assert.Throws<InvalidCastException>(() => new DataTreeNode(new DataTreeList()).GetAsString());
        }

        [Fact]
        public void SetChangesTypeWhileUpdateConvertsToTheNodeType() {
            DataTreeNode node = new DataTreeNode(5);
            // SetAsString converts to the node's Int32 type instead of changing it; a failed
            // conversion throws and leaves 42 in place.
            node.SetAsString("42");
            Assert.Equal(DataTreeNodeType.Int32, node.NodeType);
            Assert.Equal(42, node.GetInt32());
            Assert.Throws<InvalidCastException>(() => node.SetAsString("abc"));
            Assert.Equal(42, node.GetInt32());

            node.SetString("abc");
            Assert.Equal(DataTreeNodeType.String, node.NodeType);
            // UpdateInt32 on a String node stores the text "3".
            node.UpdateInt32(3);
            Assert.Equal("3", node.GetString());

            DataTreeNode flag = new DataTreeNode(false);
            flag.AsString = "yes";
            Assert.True(flag.GetBoolean());
        }

        [Fact]
        public void ListCallsAndCount() {
            DataTreeNode node = new DataTreeNode();
            node.AddInt32(1);
            node.AddString("two");
            node.Add(new DataTreeNode(true));
            Assert.Equal(DataTreeNodeType.List, node.NodeType);
            Assert.Equal(3, node.Count);
            Assert.Equal("two", node[1].GetString());

            node[1] = new DataTreeNode(2);
            Assert.Equal(2, node.GetNode(1).GetInt32());
            Assert.True(node.Remove(0));
            Assert.Equal(2, node.Count);
            // DisableExceptions turns an out-of-range index into null or false instead of
            // ArgumentOutOfRangeException.
            Assert.Null(node.GetNode(5, DataTreeFlags.DisableExceptions));
            Assert.False(node.Remove(5, DataTreeFlags.DisableExceptions));
            Assert.Throws<ArgumentOutOfRangeException>(() => node.GetNode(5));

            DataTreeNode value = new DataTreeNode(1);
            Assert.Throws<NotSupportedException>(() => value.Count);
            Assert.Throws<InvalidCastException>(() => value.AddString("x"));
            // ChangeType lets the Int32 node become a list; the count of 1 shows the old value is
            // not kept as an item.
            value.AddString("x", DataTreeFlags.ChangeType);
            Assert.Equal(1, value.Count);
        }

        [Fact]
        public void ClearLeavesAnUndefinedEmptyNode() {
            DataTreeNode node = new DataTreeNode("text");
            node.Clear();
            Assert.True(node.IsUndefined);
            Assert.True(node.IsEmpty);
            // On an undefined node, an update takes the given type.
            node.UpdateInt32(4);
            Assert.Equal(DataTreeNodeType.Int32, node.NodeType);
        }
    }
}
