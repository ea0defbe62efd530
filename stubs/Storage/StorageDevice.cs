// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage.StorageDevice: the selector completes at once
// and hands back a device whose containers are folders <RootDirectory>/<displayName>/.
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private static string rootDirectory;

        /// <summary>Where containers live: set here (tests), else $BEFUDDLED_SAVE_DIR, else the user's local application data folder.</summary>
        public static string RootDirectory
        {
            get
            {
                if (!string.IsNullOrEmpty(rootDirectory)) return rootDirectory;
                string env = Environment.GetEnvironmentVariable("BEFUDDLED_SAVE_DIR");
                return !string.IsNullOrEmpty(env) ? env : Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            }
            set { rootDirectory = value; }
        }

        /// <summary>Test hook: while true every device reports itself disconnected.</summary>
        public static bool SimulateDisconnected { get; set; }

        public bool IsConnected { get { return !SimulateDisconnected; } }

        private StorageDevice() { }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            // Completes at once and runs the callback inside this call, with no selector shown,
            // unlike XNA, where the selector can show UI and complete later; each call hands back
            // a new device.
            return CompletedResult.Complete(new StorageDevice(), callback, state);
        }

        /// <summary>
        /// The player argument is ignored here, while XNA uses it to choose whose selector to show.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new StorageContainer(Path.Combine(RootDirectory, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }

        /// <summary>An IAsyncResult that is already complete, carrying what End... hands back.</summary>
        private sealed class CompletedResult : IAsyncResult
        {
            private ManualResetEvent handle;
            public object Value;

            public static CompletedResult Complete(object value, AsyncCallback callback, object state)
            {
                CompletedResult result = new CompletedResult { Value = value, AsyncState = state };
                if (callback != null) callback(result);
                return result;
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return handle ?? (handle = new ManualResetEvent(true)); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
