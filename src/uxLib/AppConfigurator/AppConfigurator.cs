/*
 * Loads the application config once, starts the registered services, then keeps the config in step
 * with a remote package list in a Unity coroutine cycle. Each run downloads packages.json from Url
 * and merges it into the local package list. It then hands each package whose remote version is
 * ahead to the service named in its entry, saves, and schedules the next check. _requestingUpdates
 * is set while a run is active, and _autoupdatingRoutine holds the timer for the next run.
 * RequestUpdates stops the pending timer before starting a run, and every run that gets past the
 * download, failed or not, starts a fresh timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace uxLib.AppConfigurator {
    public abstract class AppConfigurator : MonoBehaviour {
        public abstract string Url { get; }

        /// <summary>
        /// Registered services, searched by name in registration order; AddService keeps names
        /// unique.
        /// </summary>
        protected List<AppConfigService> _services = new List<AppConfigService>();
        protected AppConfig _config;
        private Coroutine _requestingUpdates;
        private Coroutine _autoupdatingRoutine;
        /// <summary>
        /// Guards Load so that loading, service startup and the first update happen once per
        /// component.
        /// </summary>
        private bool _loaded = false;

        protected abstract AppConfig LoadDefaultConfig();
        protected abstract AppConfig LoadConfig();
        protected abstract void SaveConfig(AppConfig config);
        protected abstract void RegisterServices();

        public AppConfig Config {
            get { return _config; }
        }

        public void AddService(AppConfigService service) {
            if (service == null)
                throw new NullReferenceException("Service can't be null");
            // Rejects a second service with the same ServiceName, since FindService would only
            // ever return the first.
            if (FindService(service.ServiceName) != null)
                throw new ArgumentException(string.Format("A service with name {0} is already exists", service.ServiceName));
            _services.Add(service);
        }

        public AppConfigService FindService(string name) {
            for (int i = 0; i < _services.Count; i++)
                if (_services[i].ServiceName == name)
                    return _services[i];
            return null;
        }

        public void Load() {
            if (_loaded) return;
            _loaded = true;
            // Takes the first source that yields a config: an already set _config, then
            // LoadConfig, then LoadDefaultConfig, then a new empty AppConfig.
            if (_config == null) {
                _config = LoadConfig();
                if (_config == null) {
                    _config = LoadDefaultConfig();
                    if (_config == null) {
                        _config = new AppConfig();
                        Debug.Log("AppConfig file is not found. The empty config was created.");
                    } else
                        Debug.Log("AppConfig file is not found. The default config was loaded.");
                }
            }
            // Services are registered after the config exists, so StartService can read Config.
            RegisterServices();
            for (int i = 0; i < _services.Count; i++) {
                // Each start is isolated: an exception is logged and the remaining services still
                // start.
                try {
                    _services[i].StartServiceInternal(this);
                } catch (Exception ex) {
                    Debug.LogErrorFormat("An error has occurred while starting AppConfig service '{0}': {1}", _services[i].ServiceName, ex.Message);
                }
            }
            RequestUpdates();
        }

        public bool IsUpdatingInProgress {
            get { return _requestingUpdates != null; }
        }

        public void RequestUpdates() {
            // A run already in progress wins; the call is only logged.
            if (_requestingUpdates != null) {
                Debug.Log("AppConfig updating is already in progress");
                return;
            }
            // The pending timer is stopped so it cannot fire while this run is active.
            if (_autoupdatingRoutine != null) {
                StopCoroutine(_autoupdatingRoutine);
                _autoupdatingRoutine = null;
            }
            _requestingUpdates = StartCoroutine(RequestUpdatesRoutine());
        }

        private IEnumerator RequestUpdatesRoutine() {
            using (WWW www = new WWW(Url + "/packages.json")) {
                yield return www;
                // On a download error the run ends and a retry is scheduled in 60 * 2 = 120
                // seconds. The local config is left unchanged and is not saved.
                if (www.error != null) {
                    Debug.LogWarningFormat("AppConfig remote service is not respond");
                    _requestingUpdates = null;
                    _autoupdatingRoutine = StartCoroutine(AutoupdatingRoutine(60 * 2));
                    yield break;
                }
                IEnumerator iter = null;
                // Merge's body, including parsing the downloaded text, is deferred until the first
                // MoveNext, so parse errors surface in the loop below rather than in this try.
                try {
                    iter = _config.Packages.Merge(www.text);
                } catch (Exception ex) {
                    Debug.LogErrorFormat("An error has occurred while merging packages config: {0}", ex.Message);
                }
                if (iter != null) {
                    bool b = true;
                    // The iterator is stepped by hand because C# forbids yield return inside a try
                    // block with a catch clause. An exception in any step is logged and ends the
                    // loop.
                    while (b) {
                        try {
                            b = iter.MoveNext();
                        } catch (Exception ex) {
                            b = false;
                            Debug.LogErrorFormat("An error has occurred while merging packages config: {0}", ex.Message);
                        }
                        // A finished or failed iterator yields one extra null frame before the
                        // loop exits.
                        if (b)
                            yield return iter.Current;
                        else
                            yield return null;
                    }
                }
            }
            // Chosen after the merge, so lv values carried over from the old list decide which
            // packages are stale.
            AppConfigPackage[] packages = _config.Packages.GetPackagesForUpdate();
            for (int i = 0; i < packages.Length; i++) {
                AppConfigPackage package = packages[i];
                AppConfigService svc = FindService(package.ServiceName);
                // A package with no registered service is skipped; its local version stays behind,
                // so it is selected again next run.
                if (svc == null) {
                    Debug.Log(string.Format("AppConfig service '{0}' is not found", package.ServiceName));
                    yield return null;
                    continue;
                }
                IEnumerator iter = null;
                try {
                    // Same stepping as the merge: a failing update is logged and the next package
                    // proceeds. The local version changes only if the service calls
                    // SetPackageIsUpdated.
                    iter = svc.UpdatePackageInternal(this, package);
                } catch (Exception ex) {
                    Debug.LogErrorFormat("An error has occurred while updating package '{0}': {1}", package.PackageName, ex.Message);
                }
                if (iter != null) {
                    bool b = true;
                    while (b) {
                        try {
                            b = iter.MoveNext();
                        } catch (Exception ex) {
                            b = false;
                            Debug.LogErrorFormat("An error has occurred while updating package '{0}': {1}", package.PackageName, ex.Message);
                        }
                        if (b)
                            yield return iter.Current;
                        else
                            yield return null;
                    }
                }
            }
            // Saved even when merging or updates failed; the next check is then scheduled 60 * 5 =
            // 300 seconds out.
            SaveConfig(_config);
            _requestingUpdates = null;
            _autoupdatingRoutine = StartCoroutine(AutoupdatingRoutine(60 * 5));
            Debug.Log("AppConfig updating is done");
        }

        /// <summary>
        /// Loops until stopped by RequestUpdates; delay is in seconds, e.g. 120 after a failed
        /// download or 300 after a run.
        /// </summary>
        private IEnumerator AutoupdatingRoutine(float delay) {
            while (true) {
                yield return new WaitForSeconds(delay);
                // If a run is still active the tick is skipped and the loop waits another delay.
                if (!IsUpdatingInProgress)
                    RequestUpdates();
            }
        }
    }
}
