namespace uxLib {
    /// <summary>
    /// Compile-time constants are copied into calling assemblies, so those must be rebuilt after a
    /// change.
    /// </summary>
    public static class uxConst {
        public const string FrameworkName          = "uxLib";
        public const string FrameworkFullname      = "Unity Extension Framework";
        public const string FrameworkDeveloper     = "velnoVik community";
        public const string FrameworkCopyrigths    = "(©) 2014-2015 velnoVik community";
        public const string FrameworkVersion       = "0.1.2";
    }
}
