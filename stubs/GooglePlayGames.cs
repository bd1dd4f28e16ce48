// Stand-in for the Google Play Games plugin (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): a local player, in-memory scores and achievements, saved games as files under persistentDataPath/savedgames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    internal sealed class MultiplayerPlaceholder
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    // The game always enables saved games, the one setting there is.
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        InternalError = -2
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
        TimeSpan TotalTimePlayed { get; }
    }

    // The description is shown in the phone's saved-game list only; the played time is kept with the file.
    public struct SavedGameMetadataUpdate
    {
        internal TimeSpan PlayedTime;

        public struct Builder
        {
            private TimeSpan playedTime;

            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { PlayedTime = playedTime };
            }
        }
    }

    // The played time is kept in a file beside the saved game's, in ticks.
    internal sealed class SavedGameMetadata : ISavedGameMetadata
    {
        internal SavedGameMetadata(string path)
        {
            Path = path;
        }

        internal string Path { get; private set; }

        public TimeSpan TotalTimePlayed
        {
            get { return File.Exists(Path + ".time") ? TimeSpan.FromTicks(long.Parse(File.ReadAllText(Path + ".time"))) : TimeSpan.Zero; }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }

    // Saved games are files named after the game, in a folder under persistentDataPath. The game
    // opens one only while signed in, and reads or writes only what it opened.
    internal sealed class FileSavedGameClient : ISavedGameClient
    {
        private static string Folder
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "savedgames"); }
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // Always reports Success, without any sign-in check and whatever source or strategy is
            // passed. It only pairs the file name with a path in the savedgames folder; nothing on
            // disk is touched until a commit or read.
            callback(SavedGameRequestStatus.Success, new SavedGameMetadata(System.IO.Path.Combine(Folder, filename)));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameMetadata game = (SavedGameMetadata)metadata;
            try
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(game.Path, updatedBinaryData);
                File.WriteAllText(game.Path + ".time", updateForMetadata.PlayedTime.Ticks.ToString());
            }
            catch (IOException e)
            {
                Debug.LogError("[play games] commit failed: " + e.Message);
                callback(SavedGameRequestStatus.InternalError, metadata);
                return;
            }
            callback(SavedGameRequestStatus.Success, game);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameMetadata game = (SavedGameMetadata)metadata;
            byte[] data;
            try
            {
                // A game that was never committed reads back as an empty array with Success.
                data = File.Exists(game.Path) ? File.ReadAllBytes(game.Path) : new byte[0];
            }
            catch (IOException e)
            {
                Debug.LogError("[play games] read failed: " + e.Message);
                completedCallback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            completedCallback(SavedGameRequestStatus.Success, data);
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        internal static void Forget()
        {
            instance = null;
        }

        private readonly LocalSocialService service = new LocalSocialService(DefinedAchievements());
        private readonly ISavedGameClient savedGameClient = new FileSavedGameClient();

        // The achievements defined for the game: the achievement_* ids of the game's games-ids
        // resource (res/values/games-ids.xml, which the plugin's setup writes from the Play Console).
        private static IEnumerable<string> DefinedAchievements()
        {
            TextAsset ids = Resources.Load<TextAsset>("GooglePlayGames/games-ids");
            return XDocument.Parse(ids.text).Root.Elements("string")
                .Where(e => ((string)e.Attribute("name") ?? "").StartsWith("achievement_"))
                .Select(e => e.Value.Trim())
                .ToList();
        }

        private PlayGamesPlatform()
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>
        /// The configuration is ignored here, because the body is empty; the real plugin keeps it
        /// for the client it creates.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGameClient; }
        }

        public void SignOut()
        {
            service.player.authenticated = false;
        }

        // The Social API reaches the platform through ISocialPlatform only.
        ILocalUser ISocialPlatform.localUser
        {
            get { return service.player; }
        }

        void ISocialPlatform.ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            service.ReportProgress(achievementID, progress, callback);
        }

        void ISocialPlatform.ReportScore(long score, string board, Action<bool> callback)
        {
            service.ReportScore(score, board, callback);
        }

        void ISocialPlatform.LoadAchievements(Action<IAchievement[]> callback)
        {
            service.LoadAchievements(callback);
        }

        void ISocialPlatform.ShowAchievementsUI()
        {
            service.ShowAchievementsUI();
        }

        void ISocialPlatform.ShowLeaderboardUI()
        {
            service.ShowLeaderboardUI();
        }
    }
}
