using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Solvelia.SSLVPN.Cloud.EventArguments;
using Solvelia.SSLVPN.Cloud.Extensions;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.WebSockets
{
    /// <summary>
    /// Implements functionality of a websocket client
    /// </summary>
    internal class WsClient : IWsClient
    {
        // Fields
        private readonly ClientWebSocket _clientWebSocket;
        /// <summary>
        /// One token source serves connect, receive and send; once cancelled it stays cancelled, so
        /// this instance cannot connect again.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        /// <summary>
        /// Holds the latest receive result, shared by the disconnect and data events; it stays null
        /// if no message was ever received.
        /// </summary>
        private WebSocketReceiveResult _webSocketResult;
        private readonly Uri _endpoint;
        private readonly byte[] _buffer = new byte[2048];
        /// <summary>
        /// Reused for every message and cleared before each one, so handlers must copy the contents
        /// if they need them after the event returns.
        /// </summary>
        private readonly StringBuilder _data = new StringBuilder();

        // Properties
        public WebSocketState WsState => _clientWebSocket.State;

        /// <summary>
        /// Creates a ws client instance based on the given endpoint
        /// </summary>
        /// <param name="endpoint"></param>
        public WsClient(string endpoint)
        {
            _endpoint = endpoint.ConvertToWsUri();
            _clientWebSocket = new ClientWebSocket();
            _cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Is called when the client instance gets connected to the server
        /// </summary>
        /// <returns></returns>
        private async Task OnConnected()
        {
            // The connected event is raised before reading starts, so handlers see it before any
            // data event.
            WsConnectedEvent?.Invoke(this, new WsConnectedArgs(_endpoint.ToString(), DateTime.Now));
            // Awaiting here means ConnectAsync does not complete until the read loop ends.
            await BeginRead();
        }

        /// <summary>
        /// Is called when the clientWebsocket gets disconnected
        /// </summary>
        private void OnDisconnected()
        {
            // The disconnect event is raised in every state, even if the socket never opened.
            WsDisconnectedEvent?.Invoke(this, new WsDisconnectedArgs(_endpoint.ToString(), _webSocketResult, DateTime.Now));
        }

        /// <summary>
        /// Is called when data receives
        /// </summary>
        /// <param name="data">The read data</param>
        private void OnDataReceived(StringBuilder data)
        {
            WsDataReceivedEvent?.Invoke(this, new WsDataReceivedArgs(_webSocketResult, data));
        }

        /// <summary>
        /// Call this if an error occurs
        /// </summary>
        private void OnErrorEvent(Exception ex)
        {
            WsErrorEvent?.Invoke(this, new WsErrorArgs(_endpoint.ToString(), ex));
        }

        /// <summary>
        /// Handles the read action of the ws client asynchronously
        /// </summary>
        /// <exception cref="WebSocketException">Gets thrown when a close frame gets received</exception>
        private async Task BeginReadAsync()
        {
            // The loop stops once cancellation is requested or the socket leaves Open, for example
            // after a close handshake started by CloseAsync.
            while (!_cts.IsCancellationRequested && _clientWebSocket.State == WebSocketState.Open)
            {
                // create a memory stream for storing a whole message
                using var ms = new MemoryStream();

                // A single receive can return only part of a message when it exceeds the 2048-byte
                // buffer, so fragments are accumulated until EndOfMessage; a 5000-byte message
                // arrives as 2048 + 2048 + 904.
                do
                {
                    // read into buffer
                    _webSocketResult = await _clientWebSocket.ReceiveAsync(new ArraySegment<byte>(_buffer), _cts.Token);
                    // add the bytes to the memory stream
                    await ms.WriteAsync(_buffer.AsMemory(0, _webSocketResult.Count), _cts.Token);
                } 
                // do reading until the endofmessage property is true
                while (!_webSocketResult.EndOfMessage);
           
                // prepare the data string for callback
                _data.Clear();
                // set new data to handle
                _data.Append(Encoding.UTF8.GetString(ms.ToArray()));

                // check for close message
                if (_webSocketResult.CloseStatus != null)
                {
                    // A close frame ends the loop through an exception, so BeginRead reports it
                    // via the error event rather than the data event; the close frame's payload is
                    // decoded but never delivered.
                    throw new WebSocketException($"WebSocket close received: '{_webSocketResult.CloseStatus}'");
                }

                // Raise receiving event
                OnDataReceived(_data);
            }
        }

        /// <summary>
        /// Starts the read action of the ws process in a try and catch block.
        /// </summary>
        private async Task BeginRead()
        {
            // Errors from the read loop are turned into the error event and never thrown to the
            // caller.
            try
            {
                await BeginReadAsync();
            }
            // Catch if an exception has occured
            catch (Exception ex)
            {
                OnErrorEvent(ex);
            }
        }

        /// <summary>
        /// Calls the cancellation token to kill the current process. Calls the message callback on any error that is occurred.
        /// </summary>
        /// <param name="msgCallback">The message callback.</param>
        private void SafeCtsCancel(Action<string> msgCallback)
        {
            try
            {
                _cts.Cancel();
            }
            catch (Exception ex)
            {
                msgCallback?.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Closes the client asynchronously.
        /// </summary>
        /// <param name="msgCallback">The message callback on any error that is occurred.</param>
        private async Task CloseClientAsync(Action<string> msgCallback)
        {
            try
            {
                // CancellationToken.None keeps the close handshake from being aborted when _cts is
                // already cancelled.
                await _clientWebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "closing", CancellationToken.None);
            }
            catch (Exception ex)
            {
                msgCallback?.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Closes the ws client.
        /// </summary>
        /// <param name="msgCallback"></param>
        /// <returns></returns>
        private async Task WsClose(Action<string> msgCallback)
        {
            // Cancel current progress
            if (_clientWebSocket.State == WebSocketState.Connecting)
            {
                // Cancelling only matters while connecting; an open socket is closed with a proper
                // handshake instead.
                SafeCtsCancel(msgCallback);
            }

            // Close the websocket when it is already open
            if (_clientWebSocket.State == WebSocketState.Open)
            {
                await CloseClientAsync(msgCallback);
            }

            // Do disconnect process
            OnDisconnected();
        }


        /// <summary>
        /// Connects the ws client to the server endpoint.
        /// </summary>
        /// <param name="wsHeaders">All standard ws headers requires to be able to authenticate against the cloud instance.</param>
        /// <param name="token">The access token to authenticate the user</param>
        /// <param name="msgCallback">The message callback</param>
        public async Task ConnectAsync(WsHeaders wsHeaders, AccessToken token, Action<string> msgCallback)
        {
            // WebSocketException and other exceptions take the same path, so every failure reaches
            // subscribers as an error event.
            try
            {
                // Add keep alive time span
                _clientWebSocket.Options.KeepAliveInterval = TimeSpan.FromSeconds(30);

                // Add headers to client instance
                _clientWebSocket.AddRequiredHeaders(wsHeaders, token);

                // Connect to the endpoint
                await _clientWebSocket.ConnectAsync(_endpoint, _cts.Token);

                // Start task reading incoming traffic
                await OnConnected();
            }
            // Catch exception from ws protocol and trigger the error event
            catch (WebSocketException ex)
            {
                OnErrorEvent(ex);
            }
            // Catch any other exception and trigger the error event
            catch (Exception ex)
            {
                OnErrorEvent(ex);
            }
            // Show ws state at last
            finally
            {
                // Runs on success and failure alike, so the caller always gets the final socket
                // state.
                msgCallback?.Invoke($"WS-STATE: {_clientWebSocket.State}");
            }
        }

        /// <summary>
        /// Sends the given message to the server endpoint.
        /// </summary>
        /// <param name="message">The message to send</param>
        public async Task SendAsync(string message)
        {
            // Wraps everything inside a try catch block
            try
            {
                // Transform text to raw data
                var buffer = Encoding.UTF8.GetBytes(message);

                // Set data to sending buffer
                var segment = new ArraySegment<byte>(buffer);

                // Send the text to the server
                await _clientWebSocket.SendAsync(segment, WebSocketMessageType.Text, true, _cts.Token);
            }
            // Catch any exception and trigger the error event
            catch (Exception ex)
            {
                // Send failures go to the error event; the caller's task completes normally.
                OnErrorEvent(ex);
            }
        }

        /// <summary>
        /// Closes the ws client and triggers the disconnect event afterwards.
        /// </summary>
        public async Task CloseAsync(Action<string> msgCallback)
        {
            await WsClose(msgCallback);
        }


        /// <summary>
        /// Disposes the ws client.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            // The socket is left unclosed here; call CloseAsync first for a normal close
            // handshake.
            _cts.Dispose();
            _clientWebSocket?.Dispose();

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Raises when the client instance gets connected to the server.
        /// </summary>
        public event EventHandler<WsConnectedArgs> WsConnectedEvent;
        /// <summary>
        /// Raises when the client instance gets disconnected from the server given by the endpoint.
        /// </summary>
        public event EventHandler<WsDisconnectedArgs> WsDisconnectedEvent;
        /// <summary>
        /// Raises when the client instance receives data.
        /// </summary>
        public event EventHandler<WsDataReceivedArgs> WsDataReceivedEvent;
        /// <summary>
        /// Raises when the client instance gets an unexpected exception while handling an action.
        /// </summary>
        public event EventHandler<WsErrorArgs> WsErrorEvent;
    }
}
