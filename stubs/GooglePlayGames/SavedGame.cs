// Stand-in for the Google Play Games plugin: saved games. The cloud is replaced by a folder,
// Path.Combine(Application.persistentDataPath, "cloud"); a slot is a file there named by the slot's file
// name, holding the committed bytes. Every call answers an authentication error while signed out.
// OpenWithAutomaticConflictResolution opens a slot, creating an empty file when there is none (one device,
// so there is never a conflict to resolve); CommitUpdate writes the bytes (the description and played
// time of the update are accepted, not kept). ShowSelectSavedGameUI has no screen: its "user" picks the
// most recently written slot, or, when there is none, asks for a new slot named "save".
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        AuthenticationError = -3
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    internal class SlotMetadata : ISavedGameMetadata
    {
        private readonly string mFilename;

        internal SlotMetadata(string filename)
        {
            mFilename = filename;
        }

        public string Filename
        {
            get { return mFilename; }
        }
    }

    internal class FileSavedGameClient : ISavedGameClient
    {
        private const string NewSlotName = "save";

        private readonly PlayGamesPlatform mPlatform;

        internal FileSavedGameClient(PlayGamesPlatform platform)
        {
            mPlatform = platform;
        }

        private static string CloudFolder()
        {
            return Path.Combine(Application.persistentDataPath, "cloud");
        }

        public void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!mPlatform.IsAuthenticated())
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            Directory.CreateDirectory(CloudFolder());
            string path = Path.Combine(CloudFolder(), filename);
            if (!File.Exists(path))
            {
                File.WriteAllBytes(path, new byte[0]);
            }
            callback(SavedGameRequestStatus.Success, new SlotMetadata(filename));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!mPlatform.IsAuthenticated())
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            Directory.CreateDirectory(CloudFolder());
            File.WriteAllBytes(Path.Combine(CloudFolder(), metadata.Filename), updatedBinaryData);
            callback(SavedGameRequestStatus.Success, new SlotMetadata(metadata.Filename));
        }

        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            if (!mPlatform.IsAuthenticated())
            {
                callback(SelectUIStatus.AuthenticationError, null);
                return;
            }
            string picked = NewSlotName;
            if (Directory.Exists(CloudFolder()))
            {
                DateTime newest = DateTime.MinValue;
                foreach (string path in Directory.GetFiles(CloudFolder()))
                {
                    DateTime written = File.GetLastWriteTimeUtc(path);
                    if (written > newest)
                    {
                        newest = written;
                        picked = Path.GetFileName(path);
                    }
                }
            }
            Debug.Log("SavedGame: \"" + uiTitle + "\" picked slot " + picked);
            callback(SelectUIStatus.SavedGameSelected, new SlotMetadata(picked));
        }
    }
}
