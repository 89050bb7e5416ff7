/*
 * Keeps one lazily created instance per type argument T and lets callers attach startup and
 * shutdown handlers to it through static events. Initialize invokes the startup handlers on that
 * instance, and disposing the instance invokes the shutdown handlers once. Handler lists are
 * updated with a compare-exchange loop, so concurrent adds and removes do not lose each other's
 * changes. The instance is created under double-checked locking on a volatile field.
 */
using System;
using System.Threading;

namespace Weldelix.AudioFramework.Playback
{
    internal class AudioPlaybackDevice<T> : IDisposable
    {
        #region Singleton

        /// <summary>
        /// One lock and one instance exist per closed type T, since static fields of a generic
        /// class are not shared across type arguments.
        /// </summary>
        private static readonly object _syncLock = new object ();
        private static volatile AudioPlaybackDevice<T> _singleton;

        #endregion

        internal delegate void PlaybackDeviceEventHandler ();

        private bool _disposed;

        /// <summary>
        /// Starts as an empty delegate, so Initialize and Dispose can invoke it when nobody has
        /// subscribed.
        /// </summary>
        private PlaybackDeviceEventHandler _startup = delegate {
        };

        private PlaybackDeviceEventHandler _shutdown = delegate {
        };

        /// <summary>
        /// Subscribing through this static event creates the instance if needed and forwards to its
        /// private event.
        /// </summary>
        internal static event PlaybackDeviceEventHandler Startup {
            add {
                Instance.InstanceStartup += value;
            }
            remove {
                Instance.InstanceStartup -= value;
            }
        }

        internal static event PlaybackDeviceEventHandler Shutdown {
            add {
                Instance.InstanceShutdown += value;
            }
            remove {
                Instance.InstanceShutdown -= value;
            }
        }

        private event PlaybackDeviceEventHandler InstanceStartup {
            add {
                // Combines onto a snapshot and publishes the result only if _startup still holds
                // that snapshot, otherwise retries with the newer value. If two threads adding A
                // and B both read X, one stores X+A, and the other gets X+A back and retries to
                // store X+A+B.
                PlaybackDeviceEventHandler currentHandler = _startup;
                PlaybackDeviceEventHandler previousHandler;
                do {
                    previousHandler = currentHandler;
                    var combinedHandler = (PlaybackDeviceEventHandler)Delegate.Combine (previousHandler, value);
                    currentHandler = Interlocked.CompareExchange (ref _startup, combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove {
                PlaybackDeviceEventHandler currentHandler = _startup;
                PlaybackDeviceEventHandler previousHandler;
                do {
                    previousHandler = currentHandler;
                    // Removal uses the same retry loop; removing a handler that is not present
                    // leaves the list unchanged.
                    var remainingHandler = (PlaybackDeviceEventHandler)Delegate.Remove (previousHandler, value);
                    currentHandler = Interlocked.CompareExchange (ref _startup, remainingHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        private event PlaybackDeviceEventHandler InstanceShutdown {
            add {
                // Same compare-exchange add as the startup event, applied to _shutdown.
                PlaybackDeviceEventHandler currentHandler = _shutdown;
                PlaybackDeviceEventHandler previousHandler;
                do {
                    previousHandler = currentHandler;
                    var combinedHandler = (PlaybackDeviceEventHandler)Delegate.Combine (previousHandler, value);
                    currentHandler = Interlocked.CompareExchange (ref _shutdown, combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove {
                PlaybackDeviceEventHandler currentHandler = _shutdown;
                PlaybackDeviceEventHandler previousHandler;
                do {
                    previousHandler = currentHandler;
                    var remainingHandler = (PlaybackDeviceEventHandler)Delegate.Remove (previousHandler, value);
                    currentHandler = Interlocked.CompareExchange (ref _shutdown, remainingHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        #region Singleton

        private AudioPlaybackDevice ()
        {
        }

        #endregion

        /// <summary>
        /// Each call runs all startup handlers again.
        /// </summary>
        public static void Initialize ()
        {
            Instance._startup ();
        }

        #region IDisposable Members

        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        /// <summary>
        /// Shutdown handlers run only on the first dispose, whatever the disposing flag says.
        /// </summary>
        protected virtual void Dispose (bool disposing)
        {
            if (!_disposed) {
                _shutdown ();
            }
            _disposed = true;
        }

        #endregion

        #region Singleton

        private static AudioPlaybackDevice<T> Instance {
            get {
                // The outer check skips the lock once the instance exists; the inner check stops
                // two threads that both saw null from each creating one, and volatile makes the
                // stored reference visible to other threads.
                if (_singleton == null) {
                    lock (_syncLock) {
                        if (_singleton == null) {
                            _singleton = new AudioPlaybackDevice<T> ();
                        }
                    }
                }
                return _singleton;
            }
        }

        #endregion
    }
}
