// Small working replacement for the EasyStorage library (third-party, not served by any
// registry), with only what the game calls. A PlayerSaveDevice keeps its files as real files,
// one folder per container, under "Lumberjack" in the user's data directory, or under the folder
// that LUMBERJACK_SAVE_DIR names. This platform has no storage selector, so PromptForDevice picks
// that folder at once; DeviceSelectorCanceled is raised when the folder cannot be made, and
// DeviceDisconnected when it goes away while in use.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse
    {
        Nothing,
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
        public PlayerIndex PlayerToPrompt { get; set; }
    }

    public class FileActionCompletedEventArgs : EventArgs
    {
        public Exception Error { get; private set; }

        public FileActionCompletedEventArgs(Exception error)
        {
            Error = error;
        }
    }

    public class PlayerSaveDevice : GameComponent
    {
        readonly PlayerIndex player;
        string root;
        bool promptPending;
        readonly Queue<(string Container, string File, FileAction Action)> pendingSaves = new Queue<(string, string, FileAction)>();

        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event EventHandler<FileActionCompletedEventArgs> SaveCompleted;
        public event EventHandler<FileActionCompletedEventArgs> LoadCompleted;

        public PlayerSaveDevice(PlayerIndex player)
            : base(null)
        {
            this.player = player;
        }

        public bool IsReady
        {
            get { return root != null; }
        }

        public void PromptForDevice()
        {
            string folder = Environment.GetEnvironmentVariable("LUMBERJACK_SAVE_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Lumberjack");

            try
            {
                Directory.CreateDirectory(folder);
                root = folder;
            }
            catch (Exception)
            {
                root = null;
                Raise(DeviceSelectorCanceled);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(PathOf(containerName, fileName));
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string path = PathOf(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written beside the file and moved over it, so a failed write leaves the old save.
            string temporary = path + ".tmp";
            using (FileStream stream = new FileStream(temporary, FileMode.Create))
            {
                saveAction(stream);
            }
            File.Move(temporary, path, true);
        }

        /// <summary>
        /// Runs on the next Update; SaveCompleted reports the result.
        /// </summary>
        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            pendingSaves.Enqueue((containerName, fileName, saveAction));
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(PathOf(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (IsReady && !Directory.Exists(root))
            {
                root = null;
                Raise(DeviceDisconnected);
            }

            if (promptPending)
            {
                promptPending = false;
                PromptForDevice();
            }

            while (IsReady && pendingSaves.Count > 0)
            {
                var save = pendingSaves.Dequeue();
                Exception error = null;
                try
                {
                    Save(save.Container, save.File, save.Action);
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (SaveCompleted != null)
                    SaveCompleted(this, new FileActionCompletedEventArgs(error));
            }
        }

        string PathOf(string containerName, string fileName)
        {
            if (!IsReady)
                throw new InvalidOperationException("No storage device is selected.");
            return Path.Combine(root, containerName, fileName);
        }

        /// <summary>
        /// Asks the game's handler what to do; Force prompts again on the next Update.
        /// </summary>
        void Raise(EventHandler<SaveDeviceEventArgs> handler)
        {
            SaveDeviceEventArgs args = new SaveDeviceEventArgs { Response = SaveDeviceEventResponse.Nothing, PlayerToPrompt = player };
            if (handler != null)
                handler(this, args);
            if (args.Response == SaveDeviceEventResponse.Force)
                promptPending = true;
        }
    }
}
