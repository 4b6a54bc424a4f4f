// Stand-in for the Google Play Games plugin: real-time multiplayer (quick match). There is no game server
// here, so no opponent ever joins and a room never connects. CreateQuickGame, while signed in and with no
// room open, records the request (PlayGamesPlatform.QuickGameRequests), opens a room and reports setup
// progress (20 of 100) to the listener at once; otherwise it answers OnRoomConnected(false). LeaveRoom
// ends the open room and calls the listener's OnLeftRoom (nothing happens with no room). SendMessageToAll
// reaches nobody, as no opponent ever joins.
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);

        void OnRoomConnected(bool success);

        void OnLeftRoom();
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);

        void SendMessageToAll(bool reliable, byte[] data);

        void LeaveRoom();
    }

    internal class QuickMatchClient : IRealTimeMultiplayerClient
    {
        private const float SetupProgress = 20f;

        private readonly PlayGamesPlatform mPlatform;
        private RealTimeMultiplayerListener mRoomListener;

        internal QuickMatchClient(PlayGamesPlatform platform)
        {
            mPlatform = platform;
        }

        internal bool IsRoomOpen()
        {
            return mRoomListener != null;
        }

        internal void EndRoom()
        {
            mRoomListener = null;
        }

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            if (!mPlatform.IsAuthenticated() || mRoomListener != null)
            {
                Debug.Log("RealTime: quick game refused (not signed in, or a room is already open)");
                listener.OnRoomConnected(false);
                return;
            }
            PlayGamesPlatform.QuickGameRequests.Add(new QuickGameRequest(minOpponents, maxOpponents));
            mRoomListener = listener;
            Debug.Log("RealTime: quick game for " + minOpponents + "-" + maxOpponents + " opponents, waiting for opponents");
            listener.OnRoomSetupProgress(SetupProgress);
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            Debug.Log("RealTime: " + data.Length + " bytes sent to a room with no opponents");
        }

        public void LeaveRoom()
        {
            if (mRoomListener == null)
            {
                return;
            }
            RealTimeMultiplayerListener listener = mRoomListener;
            mRoomListener = null;
            Debug.Log("RealTime: left the room");
            listener.OnLeftRoom();
        }
    }
}
