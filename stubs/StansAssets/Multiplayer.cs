// Stand-in for the Stan's Assets real-time multiplayer services (GooglePlayRTM and the GP_ types
// on Android, GameCenter_RTM and the GK_ types on iOS). Plain: finding a match makes a room that
// holds only this player, and no opponent ever arrives; data sent goes nowhere. A test hands in an
// opponent's packet with GooglePlayRTM.Deliver. Game Center does not exist on this device.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public enum GP_GamesStatusCodes
{
    STATUS_OK = 0
}

public enum GP_RTM_RoomStatus
{
    Unknown,
    Joined,
    ReadyStartGame
}

public enum GP_RTM_PackageType
{
    Reliable
}

public class GP_Participant
{
    internal GP_Participant(string id, string playerId, string displayName)
    {
        this.id = id;
        this.playerId = playerId;
        DisplayName = displayName;
    }

    public string id { get; }
    public string playerId { get; }
    public string DisplayName { get; }
    public Texture2D BigPhoto { get; private set; }

    /// <summary>Participants here have no photo: a blank one is set.</summary>
    public void LoadBigPhoto()
    {
        if (BigPhoto == null) BigPhoto = new Texture2D(4, 4) { name = "participant_photo" };
    }
}

public class GP_RTM_Room
{
    public GP_RTM_RoomStatus status { get; internal set; } = GP_RTM_RoomStatus.Unknown;
    public List<GP_Participant> participants { get; } = new List<GP_Participant>();
}

public class GP_RTM_Result
{
    internal GP_RTM_Result(GP_GamesStatusCodes status) { this.status = status; }

    public GP_GamesStatusCodes status { get; }
}

public class GP_RTM_Network_Package
{
    internal GP_RTM_Network_Package(string participantId, byte[] buffer)
    {
        this.participantId = participantId;
        this.buffer = buffer;
    }

    public string participantId { get; }
    public byte[] buffer { get; }
}

public class GooglePlayRTM : Singleton<GooglePlayRTM>
{
    public static Action<GP_GamesStatusCodes> ActionRoomCreated;
    public static Action<GP_GamesStatusCodes> ActionRoomConnected;
    public static Action<GP_GamesStatusCodes> ActionJoinedRoom;
    public static Action<GP_RTM_Result> ActionLeftRoom;
    public static Action<string[]> ActionPeersConnected;
    public static Action<string[]> ActionPeersDisconnected;
    public static Action<GP_RTM_Room> ActionRoomUpdated;
    public static Action ActionRoomAutomatching;
    public static event Action<GP_RTM_Network_Package> ActionDataRecieved;

    int variant;

    public GP_RTM_Room currentRoom { get; private set; } = new GP_RTM_Room();

    /// <summary>Hands in a packet as an opponent's would arrive.</summary>
    public static void Deliver(byte[] buffer, string participantId) =>
        ActionDataRecieved?.Invoke(new GP_RTM_Network_Package(participantId, buffer));

    /// <summary>The player's id is made from the player's name (hex digits, so never "-1").</summary>
    static string PlayerId(string name)
    {
        uint hash = 2166136261;
        foreach (char c in name) hash = (hash ^ c) * 16777619;
        return "g" + hash.ToString("x8");
    }

    public void SetVariant(int variant) { this.variant = variant; }

    public void FindMatch(int minPlayers, int maxPlayers)
    {
        GP_RTM_Room room = new GP_RTM_Room { status = GP_RTM_RoomStatus.Joined };
        string name = GooglePlayManager.Instance.player.name;
        room.participants.Add(new GP_Participant("p_1", PlayerId(name), name));
        currentRoom = room;
        ActionRoomCreated?.Invoke(GP_GamesStatusCodes.STATUS_OK);
        ActionRoomUpdated?.Invoke(room);
        ActionJoinedRoom?.Invoke(GP_GamesStatusCodes.STATUS_OK);
    }

    public void LeaveRoom() => ActionLeftRoom?.Invoke(new GP_RTM_Result(GP_GamesStatusCodes.STATUS_OK));

    public void RoomInit() { currentRoom = new GP_RTM_Room(); }

    /// <summary>No opponent is in the room, so nothing is sent anywhere.</summary>
    public void SendDataToAll(byte[] data, GP_RTM_PackageType sendType) { }
}

public enum GK_PlayerConnectionState
{
    StateUnknown,
    StateConnected,
    StateDisconnected
}

public enum GK_MatchType
{
    FriendsList
}

public class GK_Invite
{
    internal GK_Invite() { }
}

public class GK_Player
{
    internal GK_Player(string id, string alias)
    {
        Id = id;
        Alias = alias;
    }

    public string Id { get; }
    public string Alias { get; }
    public Texture2D BigPhoto { get; } = new Texture2D(4, 4) { name = "player_photo" };
}

public class GK_RTM_Match
{
    public int ExpectedPlayerCount { get; internal set; }
    public List<GK_Player> Players { get; } = new List<GK_Player>();
}

public class GK_RTM_MatchStartedResult : Result
{
    internal GK_RTM_MatchStartedResult(GK_RTM_Match match, Error error) : base(error) { Match = match; }

    public GK_RTM_Match Match { get; }
}

public class GK_UserPhotoLoadResult : Result
{
    internal GK_UserPhotoLoadResult(Error error) : base(error) { }
}

public static class GameCenterManager
{
    static GK_Player player;

    public static GK_Player Player
    {
        get
        {
            if (player == null)
            {
                string name = StubSettings.Get("STUB_PLAYER_NAME", "Player");
                player = new GK_Player("G:" + name, name);
            }
            return player;
        }
    }
}

/// <summary>This is not an iOS device: Game Center makes no match.</summary>
public class GameCenter_RTM : Singleton<GameCenter_RTM>
{
    public void StartMatchWithInvite(GK_Invite invite) => Debug.Log("Game Center is not available: no match with the invite");

    public void FindMatchWithNativeUI(int minPlayers, int maxPlayers, string message, string[] playersToInvite) =>
        Debug.Log("Game Center is not available: no match found");
}
