// Stand-in for Photon PUN on one client with an in-process lobby: connecting joins the lobby;
// JoinRandomRoom finds no other player's room; CreateRoom/JoinOrCreateRoom make a room holding this
// player; LeaveRoom goes back to the lobby. Callbacks go, like PUN's, to every active MonoBehaviour
// that has the method, one queued callback a frame. A second player never arrives: no game server.
using System.Collections.Generic;
using UnityEngine;

public class RoomOptions
{
    public byte MaxPlayers;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
}

public class TypedLobby
{
}

public class Room
{
    public string Name { get; internal set; }
    public int PlayerCount { get; internal set; }
    public int MaxPlayers { get; internal set; }
    public bool IsOpen { get; set; }
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; }
}

public static class PhotonNetwork
{
    private static readonly Queue<(string callback, object[] args)> pending = new Queue<(string, object[])>();
    private static int roomCount;

    public static bool connected { get; private set; }
    public static bool automaticallySyncScene { get; set; }
    public static Room room { get; private set; }

    public static bool isMasterClient
    {
        get { return room != null; }
    }

    public static int countOfPlayers
    {
        get { return connected ? 1 : 0; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected)
        {
            return false;
        }
        connected = true;
        JoinLobby();
        return true;
    }

    public static bool JoinRandomRoom()
    {
        pending.Enqueue(("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } }));
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        room = new Room
        {
            Name = roomName ?? "room-" + (++roomCount),
            PlayerCount = 1,
            MaxPlayers = roomOptions.MaxPlayers,
            IsOpen = true,
            CustomProperties = roomOptions.CustomRoomProperties ?? new ExitGames.Client.Photon.Hashtable()
        };
        pending.Enqueue(("OnLeftLobby", new object[0]));
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return CreateRoom(roomName, roomOptions, typedLobby);
    }

    public static bool LeaveRoom()
    {
        room = null;
        pending.Enqueue(("OnLeftRoom", new object[0]));
        JoinLobby();
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    private static void JoinLobby()
    {
        pending.Enqueue(("OnJoinedLobby", new object[0]));
    }

    /// <summary>Delivers the oldest queued callback; the engine calls it at the start of each frame.</summary>
    public static void DeliverPending()
    {
        if (pending.Count > 0)
        {
            (string callback, object[] args) = pending.Dequeue();
            Engine.Broadcast(callback, args);
        }
    }

    public static void Reset()
    {
        pending.Clear();
        connected = false;
        room = null;
        roomCount = 0;
    }
}

namespace Photon
{
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
    }
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}
