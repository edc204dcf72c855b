// Stand-in for the Unity engine, which does not run here: only the UnityEngine members that uxLib calls,
// plus the host's two calls: MonoBehaviour.PlayFrame plays one frame of the engine, and Resources.Store
// keeps an asset in memory under a Resources path, as the editor's asset would be.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
    public class Object {
        public string name { get; set; }
    }

    public class ScriptableObject : Object {
        public static ScriptableObject CreateInstance(Type type) {
            return (ScriptableObject)Activator.CreateInstance(type);
        }
    }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute {
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message) {
            Console.WriteLine(message);
        }

        public static void LogWarningFormat(string format, params object[] args) {
            Console.WriteLine(format, args);
        }

        public static void LogErrorFormat(string format, params object[] args) {
            Console.Error.WriteLine(format, args);
        }
    }

    public static class Resources {
        private static Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object {
            Object asset;
            _assets.TryGetValue(path, out asset);
            return asset as T;
        }

        public static void Store(string path, Object asset) {
            _assets[path] = asset;
        }
    }

    public sealed class WaitForSeconds {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) {
            Seconds = seconds;
        }
    }

    public class WWW : IDisposable {
        private Task<string> _fetch;

        public WWW(string url) {
            _fetch = Task.Run(() => Fetch(new Uri(url)));
        }

        private static async Task<string> Fetch(Uri uri) {
            if (uri.IsFile)
                return await File.ReadAllTextAsync(uri.LocalPath);
            using (HttpClient client = new HttpClient())
                return await client.GetStringAsync(uri);
        }

        internal bool isDone {
            get { return _fetch.IsCompleted; }
        }

        public string error {
            get { return _fetch.IsFaulted ? _fetch.Exception.InnerException.Message : null; }
        }

        public string text {
            get { return _fetch.IsCompletedSuccessfully ? _fetch.Result : ""; }
        }

        /// <summary>
        /// Does nothing in this stub, so the fetch runs on after disposal; Unity's Dispose aborts
        /// the download and frees it.
        /// </summary>
        public void Dispose() {
        }
    }

    public sealed class Coroutine {
        internal readonly IEnumerator Routine;
        internal bool Stopped;
        private float _wakeTime;

        internal Coroutine(IEnumerator routine) {
            Routine = routine;
        }

        // Runs the routine up to its next yield; false once it has ended or was stopped.
        internal bool Step(float time) {
            try {
                if (!Routine.MoveNext() || Stopped)
                    return false;
            } catch (Exception ex) {
                Debug.LogErrorFormat("{0}", ex);
                return false;
            }
            WaitForSeconds wait = Routine.Current as WaitForSeconds;
            _wakeTime = wait != null ? time + wait.Seconds : time;
            return true;
        }

        internal bool IsReady(float time) {
            WWW www = Routine.Current as WWW;
            // Only WWW and WaitForSeconds are waited on here; any other yielded value, a Coroutine
            // included, resumes on the next frame, whereas Unity waits for a yielded Coroutine to
            // finish.
            return www != null ? www.isDone : time >= _wakeTime;
        }
    }

    public class MonoBehaviour : Object {
        private static float _time;
        private static List<Coroutine> _running = new List<Coroutine>();

        /// <summary>
        /// Unity runs coroutines only on an active behaviour attached to a GameObject; here any
        /// instance runs them, even one made with new.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine(routine);
            if (coroutine.Step(_time))
                _running.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) {
            coroutine.Stopped = true;
            _running.Remove(coroutine);
        }

        // Host call: advances the engine's clock by the given seconds and resumes once every running
        // coroutine whose yield is over; routines started during the frame wait for the next one.
        public static void PlayFrame(float seconds) {
            _time += seconds;
            Coroutine[] frame = _running.ToArray();
            for (int i = 0; i < frame.Length; i++) {
                Coroutine coroutine = frame[i];
                if (!coroutine.Stopped && coroutine.IsReady(_time) && !coroutine.Step(_time))
                    _running.Remove(coroutine);
            }
        }
    }
}
