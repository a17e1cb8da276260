using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The realtime socket to the server, on the "SocketClient" object. It connects to the socket address
/// of the login reply and hands the friendly-invite messages to the GameManager on the main thread.
/// </summary>
public class SocketClient : MonoBehaviour
{
    // One connection for the whole run: a scene load finds a new SocketClient, whose
    // InitialiseSocket replaces it.
    static ClientWebSocket socket;
    static CancellationTokenSource cancel;
    // Messages arrive on a background thread and are handed on in Update.
    static readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();

    GameManager gm;

    public void InitialiseSocket(GameManager gm, Clan clan, float timeout)
    {
        this.gm = gm;
        SendDisconnectionCommand();

        string address = PlayerPrefs.GetString("ASDFLKJASFD2321-S06zkasf22");
        string customerID = PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk");
        Uri uri;
        if (!Uri.TryCreate("ws://" + address + "/socket?cid=" + Uri.EscapeDataString(customerID), UriKind.Absolute, out uri)) {
            Util.DebugLog("SocketClient: no socket address (" + address + ")");
            return;
        }

        socket = new ClientWebSocket();
        cancel = new CancellationTokenSource();
        Task.Run(() => Receive(socket, uri, timeout, cancel.Token));
    }

    /// <summary>
    /// Closes the connection; one still connecting is given up.
    /// </summary>
    public void SendDisconnectionCommand()
    {
        if (socket == null) {
            return;
        }
        if (socket.State == WebSocketState.Open) {
            socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "disconnect", CancellationToken.None);
            // The server has two seconds to answer the close.
            cancel.CancelAfter(2000);
        }
        else {
            cancel.Cancel();
        }
        socket = null;
    }

    static async Task Receive(ClientWebSocket ws, Uri uri, float timeout, CancellationToken token)
    {
        try {
            using (CancellationTokenSource connectTimeout = CancellationTokenSource.CreateLinkedTokenSource(token)) {
                connectTimeout.CancelAfter(TimeSpan.FromSeconds(timeout));
                await ws.ConnectAsync(uri, connectTimeout.Token);
            }
        }
        catch (Exception e) {
            // A connection given up by SendDisconnectionCommand is not a failure.
            if (!token.IsCancellationRequested) {
                Util.DebugLog("SocketClient: could not connect to " + uri + ": " + e.Message);
            }
            return;
        }
        Util.DebugLog("SocketClient: connected to " + uri);

        byte[] buffer = new byte[4096];
        MemoryStream message = new MemoryStream();
        try {
            while (ws.State == WebSocketState.Open) {
                WebSocketReceiveResult part = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                if (part.MessageType == WebSocketMessageType.Close) {
                    break;
                }
                message.Write(buffer, 0, part.Count);
                if (part.EndOfMessage) {
                    received.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
        }
        catch (Exception e) {
            if (!token.IsCancellationRequested) {
                Util.DebugLog("SocketClient: connection lost: " + e.Message);
            }
        }
        ws.Dispose();
    }

    void Update()
    {
        if (gm == null) {
            return;
        }
        string json;
        while (received.TryDequeue(out json)) {
            string type = JSON.Parse(json)["type"].Value;
            if (type == "directFriendly") {
                gm.DirectFriendlyHandler(json);
            }
            else if (type == "cancelDirectFriendly") {
                gm.CancelDirectFriendlyHandler(json);
            }
            else if (type == "rejectDirectFriendly") {
                gm.RejectDirectFriendlyHandler(json);
            }
            else {
                Util.DebugLog("SocketClient: unhandled message " + json);
            }
        }
    }
}
