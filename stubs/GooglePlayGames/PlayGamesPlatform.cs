// Stand-in for the Google Play Games plugin: the platform object and its local user.
// There is no Google account and no server here. A local player signs in when asked (the name is the
// environment's user) and stays signed in until SignOut. Achievements and leaderboard scores are
// recorded and succeed only while signed in; a call while signed out answers false and records nothing.
// Saved games are files (SavedGame.cs), the real-time quick match never finds an opponent (RealTime.cs).
// Test hooks (not plugin API): Reset(), UnlockedAchievements, ReportedScores, QuickGameRequests, IsRoomOpen.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform sInstance;

        // What reached the "server": accepted unlocks, posted scores, quick game requests.
        public static readonly List<string> UnlockedAchievements = new List<string>();
        public static readonly List<ReportedScore> ReportedScores = new List<ReportedScore>();
        public static readonly List<QuickGameRequest> QuickGameRequests = new List<QuickGameRequest>();

        private readonly PlayGamesLocalUser mLocalUser;
        private readonly FileSavedGameClient mSavedGameClient;
        private readonly QuickMatchClient mRealTimeClient;
        private bool mSignedIn;

        private PlayGamesPlatform()
        {
            mLocalUser = new PlayGamesLocalUser(this);
            mSavedGameClient = new FileSavedGameClient(this);
            mRealTimeClient = new QuickMatchClient(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new PlayGamesPlatform();
                }
                return sInstance;
            }
        }

        // Makes this platform the one behind Social.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        // Test hook: signed out, no room, recordings cleared.
        public static void Reset()
        {
            if (sInstance != null)
            {
                sInstance.mSignedIn = false;
                sInstance.mRealTimeClient.EndRoom();
            }
            UnlockedAchievements.Clear();
            ReportedScores.Clear();
            QuickGameRequests.Clear();
        }

        // Test hook: true from an accepted CreateQuickGame until LeaveRoom.
        public static bool IsRoomOpen
        {
            get { return sInstance != null && sInstance.mRealTimeClient.IsRoomOpen(); }
        }

        public ILocalUser localUser
        {
            get { return mLocalUser; }
        }

        public ISavedGameClient SavedGame
        {
            get { return mSavedGameClient; }
        }

        public IRealTimeMultiplayerClient RealTime
        {
            get { return mRealTimeClient; }
        }

        internal bool IsAuthenticated()
        {
            return mSignedIn;
        }

        internal void Authenticate(Action<bool> callback)
        {
            mSignedIn = true;
            Debug.Log("PlayGamesPlatform: signed in as " + Environment.UserName);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void SignOut()
        {
            mSignedIn = false;
            Debug.Log("PlayGamesPlatform: signed out");
        }

        public void UnlockAchievement(string achievementID, Action<bool> callback)
        {
            if (mSignedIn)
            {
                UnlockedAchievements.Add(achievementID);
            }
            if (callback != null)
            {
                callback(mSignedIn);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (mSignedIn)
            {
                ReportedScores.Add(new ReportedScore(score, board));
            }
            if (callback != null)
            {
                callback(mSignedIn);
            }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform mPlatform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            mPlatform = platform;
        }

        public bool authenticated
        {
            get { return mPlatform.IsAuthenticated(); }
        }

        // Empty while signed out, as the plugin answers.
        public string userName
        {
            get { return mPlatform.IsAuthenticated() ? Environment.UserName : ""; }
        }

        public void Authenticate(Action<bool> callback)
        {
            mPlatform.Authenticate(callback);
        }
    }

    // Test record of a posted leaderboard score.
    public class ReportedScore
    {
        public readonly long score;
        public readonly string board;

        public ReportedScore(long score, string board)
        {
            this.score = score;
            this.board = board;
        }
    }

    // Test record of a quick game request.
    public class QuickGameRequest
    {
        public readonly uint minOpponents;
        public readonly uint maxOpponents;

        public QuickGameRequest(uint minOpponents, uint maxOpponents)
        {
            this.minOpponents = minOpponents;
            this.maxOpponents = maxOpponents;
        }
    }
}
