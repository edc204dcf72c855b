using UnityEngine;

namespace uxLib.Assemblies
{
    public abstract class uxAssemblyExtension
    {
        /// <summary>
        /// Serialized so the value persists, and there is no setter, so it changes only through
        /// serialized data; new instances start disabled.
        /// </summary>
        [SerializeField]
        private bool _enabled = false;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
        }

        /// <summary>
        /// Override to configure compiler #define ('Scripting Define Symbol' in player settings).
        /// Use comma-delimited string to specify multiple definitions (e.g. "OOTII_RELEASE, OOTII_ADS").
        /// </summary>
        public virtual string ExtensionPreprocessorDirectives
        {
            // Base returns null; subclasses adding no symbols need not override.
            get { return null; }
        }

        /// <summary>
        /// Override to show name as you would like it to appear in the Unity Editor window.
        /// </summary>
        public virtual string ExtensionDisplayName
        {
            get { return null; }
        }
    }
}
