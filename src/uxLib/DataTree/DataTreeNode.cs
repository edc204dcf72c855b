/*
 * Holds one value of a dynamically typed tree: a type tag plus a boxed scalar, a string or a list.
 * The typed accessors in the other partial files all funnel into two private routines. GetValue
 * returns the stored object when the tag matches; otherwise, unless casting is disabled, it
 * converts between scalar types with Convert.ChangeType and a lenient string-to-bool parser.
 * SetValue either replaces value and tag, or converts the incoming value into the node's current
 * type and keeps the tag. Failed conversions go through RaiseCastingException, which throws, or
 * only logs a Unity warning when DisableExceptions is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace uxLib.DataTree {
    public enum DataTreeNodeType : byte {
        Undefined,
        Dictionary,
        List,
        Boolean,
        Byte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Single,
        Double,
        String
    }

    /// <summary>
    /// Bits combine: DisableTypeCasting | DisableExceptions (value 3) means exact type only, with a
    /// logged warning and the default on mismatch.
    /// </summary>
    [Flags]
    public enum DataTreeFlags : byte {
        None = 0,
        DisableExceptions = 1,
        DisableTypeCasting = 2,
        ChangeType = 4
    }

    [System.Diagnostics.DebuggerDisplay("Value = {_value}, NodeType = {_nodeType}")]
    public sealed partial class DataTreeNode {
        /// <summary>
        /// Holds a boxed scalar, a string or a DataTreeList; null under any tag means the node is
        /// empty.
        /// </summary>
        private object _value;
        /// <summary>
        /// The type tag decides how _value is cast and converted, and it can be set while _value is
        /// still null.
        /// </summary>
        private DataTreeNodeType _nodeType;


        /// <summary>
        /// Maps scalar tags to CLR types; Undefined, Dictionary and List map to null.
        /// </summary>
        public static Type GetType(DataTreeNodeType nodeType) {
            switch (nodeType) {
                case DataTreeNodeType.Boolean: return typeof(bool);
                case DataTreeNodeType.Byte: return typeof(byte);
                case DataTreeNodeType.Int16: return typeof(short);
                case DataTreeNodeType.UInt16: return typeof(ushort);
                case DataTreeNodeType.Int32: return typeof(int);
                case DataTreeNodeType.UInt32: return typeof(uint);
                case DataTreeNodeType.Int64: return typeof(long);
                case DataTreeNodeType.UInt64: return typeof(ulong);
                case DataTreeNodeType.Single: return typeof(float);
                case DataTreeNodeType.Double: return typeof(double);
                case DataTreeNodeType.String: return typeof(string);
                default: return null;
            }
        }

        public DataTreeNode() {
            _nodeType = DataTreeNodeType.Undefined;
            _value = null;
        }

        /// <summary>
        /// Typed but empty: a List node made here gets its list created on the first Add.
        /// </summary>
        public DataTreeNode(DataTreeNodeType type) {
            _nodeType = type;
            _value = null;
        }

        //========================================================================
        public DataTreeNodeType NodeType {
            get { return _nodeType; }
        }

        public bool IsEmpty {
            get { return _value == null; }
        }

        public bool IsUndefined {
            get { return _nodeType == DataTreeNodeType.Undefined; }
        }

        /// <summary>
        /// Boolean and String are not counted as numeric.
        /// </summary>
        public bool IsNumeric {
            get {
                return _nodeType == DataTreeNodeType.Byte ||
                    _nodeType == DataTreeNodeType.Int16 ||
                    _nodeType == DataTreeNodeType.UInt16 ||
                    _nodeType == DataTreeNodeType.Int32 ||
                    _nodeType == DataTreeNodeType.UInt32 ||
                    _nodeType == DataTreeNodeType.Int64 ||
                    _nodeType == DataTreeNodeType.UInt64 ||
                    _nodeType == DataTreeNodeType.Single ||
                    _nodeType == DataTreeNodeType.Double;
            }
        }

        public bool IsList {
            get {
                return _nodeType == DataTreeNodeType.List;
            }
        }

        public bool IsDictionary {
            get {
                return _nodeType == DataTreeNodeType.Dictionary;
            }
        }

        //========================================================================
        public void Clear() {
            // Leaves the node like a freshly constructed one: Undefined with a null value.
            SetValue(null, DataTreeNodeType.Undefined, DataTreeFlags.ChangeType);
            _value = null;
            _nodeType = DataTreeNodeType.Undefined;
        }

        /// <summary>
        /// Falls back to defaultValue only when exceptions are disabled; otherwise a failed read
        /// has already thrown.
        /// </summary>
        private T GetValue<T>(T defaultValue, DataTreeNodeType reqNodeType, DataTreeFlags flags) {
            T retval;
            if (!GetValue(out retval, reqNodeType, flags))
                retval = defaultValue;
            return retval;
        }

        private bool GetValue<T>(out T value, DataTreeNodeType reqNodeType, DataTreeFlags flags) {
            // A matching tag returns the stored object as is, with no conversion.
            if (_nodeType == reqNodeType) {
                value = (T)_value;
                return true;
            }
            // With casting disabled any tag mismatch fails, e.g. an Int32 node read as Int64.
            if ((flags & DataTreeFlags.DisableTypeCasting) != 0) {
                RaiseCastingException(_nodeType, reqNodeType, false, (flags & DataTreeFlags.DisableExceptions) == 0);
                value = default(T);
                return false;
            }
            object retobj = null;
            bool result = false;
            bool overflow = false;
            // Conversion is tried only for a present value between two scalar types. An empty
            // node, or a list or dictionary on either side, falls through as an invalid cast.
            if (!IsEmpty && _nodeType != DataTreeNodeType.Dictionary && _nodeType != DataTreeNodeType.List && reqNodeType != DataTreeNodeType.Dictionary && reqNodeType != DataTreeNodeType.List) {
                // String to Boolean uses TryParseBoolean, so "yes", "no", "1" and "0" are accepted
                // alongside "true" and "false".
                if (_nodeType == DataTreeNodeType.String && reqNodeType == DataTreeNodeType.Boolean) {
                    bool blVal;
                    if (TryParseBoolean((string)_value, out blVal)) {
                        retobj = blVal;
                        result = true;
                    }
                } else
                    {
                    try {
                        // Other pairs use Convert.ChangeType: Double 2.7 to Int32 gives 3. String
                        // "abc" to Int32 throws FormatException and becomes an invalid cast, and
                        // Int64 5000000000 to Int32 is flagged as overflow.
                        retobj = Convert.ChangeType(_value, typeof(T));
                        result = true;
                    } catch (Exception ex) {
                        overflow = ex is OverflowException;
                    }
                }
            }
            if (result)
                value = (T)retobj;
            else {
                value = default(T);
                // default(T) is set before raising, so with exceptions disabled the caller gets
                // false plus a logged warning.
                RaiseCastingException(_nodeType, reqNodeType, overflow, (flags & DataTreeFlags.DisableExceptions) == 0);
            }
            return result;
        }

        private bool SetValue(object value, DataTreeNodeType valNodeType, DataTreeFlags flags) {
            // Value and tag are replaced outright when the node is Undefined, when ChangeType is
            // set, or when the tags already match.
            if (_nodeType == DataTreeNodeType.Undefined || (flags & DataTreeFlags.ChangeType) > 0 || _nodeType == valNodeType) {
                _value = value;
                _nodeType = valNodeType;
                return true;
            }
            object retobj = null;
            bool result = false;
            bool overflow = false;
            // Otherwise the tag is kept and the incoming value is converted to the node's type:
            // Int32 7 into a Double node stores 7.0, and true into an Int32 node stores 1.
            if (_nodeType != DataTreeNodeType.Dictionary && _nodeType != DataTreeNodeType.List && valNodeType != DataTreeNodeType.Dictionary && valNodeType != DataTreeNodeType.List) {
                if (valNodeType == DataTreeNodeType.String && _nodeType == DataTreeNodeType.Boolean) {
                    bool blVal;
                    if (TryParseBoolean((string)value, out blVal)) {
                        retobj = blVal;
                        result = true;
                    }
                } else {
                    try {
                        // GetType cannot return null here: Undefined was handled above, and List
                        // and Dictionary are excluded.
                        retobj = Convert.ChangeType(value, GetType(_nodeType));
                        result = true;
                    } catch (Exception ex) {
                        overflow = ex is OverflowException;
                    }
                }
            }
            if (result)
                _value = retobj;
            else {
                // Reported as a cast from the incoming type to the node's type; on failure the
                // stored value is left unchanged.
                RaiseCastingException(valNodeType, _nodeType, overflow, (flags & DataTreeFlags.DisableExceptions) == 0);
            }
            return result;
        }

        /// <summary>
        /// Null counts as false and succeeds. Other text is trimmed and lowercased before matching,
        /// so " TRUE " and "Yes" are true and "No" is false. Anything else is left to
        /// Convert.ChangeType, and false is returned if that throws.
        /// </summary>
        private bool TryParseBoolean(string s, out bool value) {
            if (s == null) {
                value = false;
                return true;
            }
            s = s.Trim().ToLower();
            if (s == "true" || s == "yes" || s == "1") {
                value = true;
                return true;
            }
            if (s == "false" || s == "no" || s == "0") {
                value = false;
                return true;
            }
            try {
                value = (bool)Convert.ChangeType(s, typeof(bool));
                return true;
            } catch {
            }
            value = false;
            return false;
        }

        /// <summary>
        /// Throws OverflowException or InvalidCastException when throwException is set; otherwise
        /// it only logs the same message as a Unity warning.
        /// </summary>
        private void RaiseCastingException(DataTreeNodeType from, DataTreeNodeType to, bool overflow, bool throwException) {
            string msg;
            if (overflow) {
                msg = string.Format("Overflow in cast form type '{0}' to type '{1}'", from, to);
                if (throwException)
                    throw new OverflowException(msg);
            } else {
                msg = string.Format("Invalid cast form type '{0}' to type '{1}'", from, to);
                if (throwException)
                    throw new InvalidCastException(msg);
            }
            Debug.LogWarning(msg);
        }

        //========================================================================
        public int Count {
            get {
                if (_nodeType == DataTreeNodeType.List) {
                    if (IsEmpty)
                        return 0;
                    return GetListValue(DataTreeFlags.None).Count;
                } else if (_nodeType == DataTreeNodeType.Dictionary) {
                    if (IsEmpty)
                        return 0;
                    throw new NotSupportedException(string.Format("Node of type '{0}' is not support Count property", _nodeType.ToString()));
                } else
                    throw new NotSupportedException(string.Format("Node of type '{0}' is not support Count property", _nodeType.ToString()));
            }
        }
    }
}
