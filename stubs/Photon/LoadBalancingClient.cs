// Stand-in for the Photon Realtime client (Photon.Realtime) and the Photon cloud behind it. The rooms live in this
// process: a room is made by whoever joins it first, no other player ever joins, and events reach nobody. Web RPCs
// are forwarded, as the cloud does, to the game's web service: the backend at WebServiceUrl.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

namespace Photon.Realtime
{
	public class Room
	{
		public string Name { get; }
		public int PlayerCount { get; internal set; }
		internal Room(string name) { Name = name; }
		// What the room keeps for a player who rejoins, as the clients sent it: the contents of the events
		// raised to its cache, in order, and its custom properties.
		public List<object> EventCache { get; } = new List<object>();
		public Dictionary<string, object> CustomProperties { get; } = new Dictionary<string, object>();
	}

	public class LoadBalancingClient
	{
		// The cloud's rooms, by name. A room left inactive stays, so its player can rejoin it.
		static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

		// The application's web service on the cloud: this machine's backend.
		public static string WebServiceUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
		// Web RPC answers waiting for Service().
		readonly ConcurrentQueue<Action> answers = new ConcurrentQueue<Action>();

		public bool IsConnected { get; private set; }
		// The user the cloud knows this client as (the game's customer id).
		public string UserId { get; set; }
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

		// Matchmaking for a ranked match: the cloud asks the web service whom the user meets (web RPC
		// "matchopponent" with the properties the client expects) and opens a new room for that match; in
		// Service() the client is in it and hears the opponent, a club the engine plays. No opponent, no room.
		public bool OpJoinRandomRoom(Dictionary<string, string> expectedProperties, Action<string> joined)
		{
			if (InRoom) return false;
			return OpWebRpc("matchopponent", expectedProperties, opponent => {
				if (opponent == null || opponent == "{}") {
					Debug.Log("[Photon] no match found");
					return;
				}
				OpJoinOrCreateRoom(Guid.NewGuid().ToString("N"));
				joined(opponent);
			});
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

		public bool OpRaiseEvent(byte eventCode, object content, bool addToRoomCache = false)
		{
			if (!InRoom) return false;
			if (addToRoomCache) CurrentRoom.EventCache.Add(content);
			Debug.Log("[Photon] event " + eventCode + " to room " + CurrentRoom.Name + " (no other player)");
			return true;
		}

		// A web RPC: the cloud posts the call to the web service as its action, with the user and the
		// parameters; the answer (null when none came) is handed back in Service().
		public bool OpWebRpc(string uriPath, Dictionary<string, string> parameters, Action<string> answered)
		{
			if (!IsConnected) return false;
			var form = new Dictionary<string, string>(parameters) { ["postaction"] = uriPath, ["customerid"] = UserId };
			Debug.Log("[Photon] web RPC " + uriPath);
			Http.Run(() => new HttpRequestMessage(HttpMethod.Post, WebServiceUrl) { Content = new FormUrlEncodedContent(form) },
				(code, body, reason) => answers.Enqueue(() => answered(code == 200 ? System.Text.Encoding.UTF8.GetString(body) : null)));
			return true;
		}

		// Dispatches what has come in from the cloud (the game calls it every frame).
		public void Service()
		{
			while (answers.TryDequeue(out Action answer)) answer();
		}

		// A disconnection leaves the room inactive, as the cloud keeps a dropped player's place.
		public void Disconnect()
		{
			if (InRoom) OpLeaveRoom(true);
			IsConnected = false;
		}
	}
}
