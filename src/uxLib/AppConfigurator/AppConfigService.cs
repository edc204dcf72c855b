/*
 * Base for a service that handles packages whose svc value equals its ServiceName. The
 * configurator starts it through the internal wrappers and steps UpdatePackage as a coroutine. A
 * subclass calls SetPackageIsUpdated once a package is applied, which records the remote version
 * as the local one.
 */
using System.Collections;

namespace uxLib.AppConfigurator {
    public abstract class AppConfigService {
        public abstract string ServiceName { get; }
        protected abstract void StartService(AppConfigurator configurator);
        protected abstract IEnumerator UpdatePackage(AppConfigurator configurator, AppConfigPackage package);

        protected void SetPackageIsUpdated(AppConfigPackage package) {
            package.LocalVersion = package.RemoteVersion;
        }

        internal void StartServiceInternal(AppConfigurator configurator) {
            StartService(configurator);
        }

        internal IEnumerator UpdatePackageInternal(AppConfigurator configurator, AppConfigPackage package) {
            return UpdatePackage(configurator, package);
        }
    }
}
