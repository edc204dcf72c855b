/*
 * A list of DataTreeNode items, adding nothing to List.
 */
using System.Collections.Generic;

namespace uxLib.DataTree {
    public class DataTreeList : List<DataTreeNode> {
    }
}
