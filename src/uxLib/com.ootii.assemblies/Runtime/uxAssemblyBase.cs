/*
 * Holds per-build metadata (platform target, generated id, timestamp and product naming) as a
 * Unity ScriptableObject asset. CreateAssembly builds an instance of a concrete subclass for a
 * given target. Instance loads a single shared asset named by InstanceFilename from Resources on
 * first use and caches it in a static field. The id is made lazily on first read and stored in a
 * serialized field.
 */
using System;
using UnityEngine;

namespace uxLib.Assemblies
{
    public enum uxAssemblyTarget
    {
        Unspecified = 0,
        Ios = 1,
        GooglePlay = 2,
        Amazon = 3,
        UniversalWindowsPlatform = 4,
        Standalone = 5
    }

    public abstract class uxAssemblyBase : ScriptableObject
    {
        public const string InstanceFilename = "uxAssembly";
        private static uxAssemblyBase _instance = null;

        [SerializeField]
        [HideInInspector]
        private uxAssemblyTarget _assemblyTarget = uxAssemblyTarget.Unspecified;

        [SerializeField]
        [HideInInspector]
        private string _assemblyId = null;

        [SerializeField]
        [HideInInspector]
        private long _assemblyTimestamp = 0L;

        [HideInInspector]
        public string AssemblyName = null;

        [HideInInspector]
        public string CompanyName = null;

        [HideInInspector]
        public string ProductName = null;

        [HideInInspector]
        public string ProductVersion = null;

        [HideInInspector]
        public string BundleId = null;

        public static uxAssemblyBase CreateAssembly(Type type, uxAssemblyTarget target)
        {
            // If type does not derive from uxAssemblyBase, the cast yields null and the next line
            // throws.
            uxAssemblyBase asm = ScriptableObject.CreateInstance(type) as uxAssemblyBase;
            asm._assemblyTarget = target;
            // For example, target Ios gives the name "Ios - Player Data".
            asm.name = string.Format("{0} - Player Data", asm.AssemblyTarget.ToString());
            return asm;
        }

        public static uxAssemblyBase Instance
        {
            get
            {
                // Unity's null check is also true for a destroyed object, so the asset is reloaded
                // in that case as well as on first access.
                if (_instance == null)
                {
                    _instance = Resources.Load<uxAssemblyBase>(InstanceFilename);
                }

                // Throws instead of returning null, so an asset with this name must exist in a
                // Resources folder.
                if (_instance == null)
                {
                    throw new UnityException("uxAssembly instance is not found");
                }

                return _instance;
            }
        }

        public uxAssemblyTarget AssemblyTarget
        {
            get
            {
                return _assemblyTarget;
            }
        }

        public long AssemblyTimestamp
        {
            get
            {
                return _assemblyTimestamp;
            }
            set
            {
                _assemblyTimestamp = value;
            }
        }

        public string AssemblyId
        {
            get
            {
                // A new GUID is written to the serialized field, so later reads on this object
                // return the same id.
                if (string.IsNullOrEmpty(_assemblyId))
                {
                    _assemblyId = System.Guid.NewGuid().ToString();
                }
                return _assemblyId;
            }
        }

        public string GetAssemblyNameOrId()
        {
            // A null or empty name falls back to the id, which may generate it.
            if (string.IsNullOrEmpty(AssemblyName))
            {
                return AssemblyId;
            }

            return AssemblyName;
        }
    }
}
