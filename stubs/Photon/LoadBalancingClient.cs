// Stand-in for the Photon Realtime client (Photon.Realtime) and the Photon cloud behind it. The rooms live in this
// process: a room is made by whoever joins it first, no other player ever joins, and events reach nobody.
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Realtime
{
	public class Room
	{
		public string Name { get; }
		public int PlayerCount { get; internal set; }
		internal Room(string name) { Name = name; }
	}

	public class LoadBalancingClient
	{
		// The cloud's rooms, by name. A room left inactive stays, so its player can rejoin it.
		static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

		public bool IsConnected { get; private set; }
		public Room CurrentRoom { get; private set; }
		public bool InRoom => CurrentRoom != null;

		public bool ConnectToMasterServer()
		{
			IsConnected = true;
			return true;
		}

		public bool OpJoinOrCreateRoom(string roomName)
		{
			if (!IsConnected || InRoom) return false;
			if (!rooms.TryGetValue(roomName, out Room room)) rooms[roomName] = room = new Room(roomName);
			return Enter(room);
		}

		// Only a room that is still there (left inactive) can be rejoined.
		public bool OpRejoinRoom(string roomName)
		{
			if (!IsConnected || InRoom || !rooms.TryGetValue(roomName, out Room room)) return false;
			return Enter(room);
		}

		bool Enter(Room room)
		{
			room.PlayerCount++;
			CurrentRoom = room;
			Debug.Log("[Photon] joined room " + room.Name);
			return true;
		}

		public bool OpLeaveRoom(bool becomeInactive)
		{
			if (!InRoom) return false;
			CurrentRoom.PlayerCount--;
			if (!becomeInactive && CurrentRoom.PlayerCount == 0) rooms.Remove(CurrentRoom.Name);
			Debug.Log("[Photon] left room " + CurrentRoom.Name + (becomeInactive ? " (inactive)" : ""));
			CurrentRoom = null;
			return true;
		}

		public bool OpRaiseEvent(byte eventCode, object content)
		{
			if (!InRoom) return false;
			Debug.Log("[Photon] event " + eventCode + " to room " + CurrentRoom.Name + " (no other player)");
			return true;
		}

		// A disconnection leaves the room inactive, as the cloud keeps a dropped player's place.
		public void Disconnect()
		{
			if (InRoom) OpLeaveRoom(true);
			IsConnected = false;
		}
	}
}
