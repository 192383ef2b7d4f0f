/*
 * Wraps a TCP Socket behind Java-style calls such as connect, getInputStream, setSoTimeout and
 * close, and forwards each one to the underlying socket. An instance either adopts an existing
 * socket or parses an IP address and connects to it. The register hooks run at construction, and
 * Remove runs on close. The option accessors and close are synchronized on the instance.
 */
using System.Net.Sockets;
using System.Net;
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace Pelmevel.Base
{
    /// <summary>
    /// Base classes
    /// </summary> 
    public class FirewallSocket
    {
        /// <summary>
        /// The wrapped socket, which receives every forwarded call.
        /// </summary>
        private Socket primitive;
        /// <summary>
        /// Set only by close().
        /// </summary>
        private bool closed = false;
        private void AddAsSocketServer()
        {

        }
        private void AddAsSocketClient()
        {

        }
        private void Remove()
        {

        }

        /// <summary>
        /// Adopts a socket created elsewhere and registers it through the server hook.
        /// </summary>
        public FirewallSocket(Socket s)
        {
            primitive = s;
            AddAsSocketServer();
        }

        public FirewallSocket(string host, int port)
        {
            // The host must be a literal IP address. The socket uses that address's family, so an
            // IPv6 address gets an IPv6 socket.
            IPAddress ipAdd = IPAddress.Parse(host);
            IPEndPoint remoteEP = new IPEndPoint(ipAdd, port);
            primitive = new Socket(ipAdd.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                connect(remoteEP);
            }
            catch
            {
                // The socket that failed to connect is released before the error goes on.
                primitive.Close();
                throw;
            }
            AddAsSocketClient();
        }

        public void connect(EndPoint endpoint)
        {
            primitive.Connect(endpoint);
        }

        public void connect(IPAddress endpoint, int port)
        {
            primitive.Connect(endpoint, port);
        }

        public void bind(EndPoint bindpoint)
        {
            primitive.Bind(bindpoint);
        }

        public EndPoint getRemoteAddress()
        {
            return primitive.RemoteEndPoint;
        }

        public EndPoint getLocalAddress()
        {
            return primitive.LocalEndPoint;
        }

        /// <summary>
        /// Returns the remote port. Before a connection RemoteEndPoint is null, and reading Port
        /// then throws.
        /// </summary>
        public int getPort()
        {
            return ((IPEndPoint)primitive.RemoteEndPoint).Port;
        }

        public int getLocalPort()
        {
            return ((IPEndPoint)primitive.LocalEndPoint).Port;
        }

        public IPAddress getRemoteSocketAddress()
        {
            return ((IPEndPoint)primitive.RemoteEndPoint).Address;
        }

        public IPAddress getLocalSocketAddress()
        {
            return ((IPEndPoint)primitive.LocalEndPoint).Address;
        }

        public Stream getInputStream()
        {
            // Each call builds a new NetworkStream over the same socket, so the input and output
            // streams share it. Disposing a stream created this way leaves the socket open.
            return new NetworkStream(primitive);
        }

        public Stream getOutputStream()
        {
            return new NetworkStream(primitive);
        }

        /// <summary>
        /// Synchronized locks on the instance, so these accessors and close do not overlap each
        /// other; unmarked methods are not covered.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void setSoTimeout(int timeout)
        {
            // The timeout is in milliseconds, and 0 means receives wait without limit.
            primitive.ReceiveTimeout = timeout;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public int getSoTimeout()
        {
            return primitive.ReceiveTimeout;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void setSendBufferSize(int size)
        {
            primitive.SendBufferSize = size;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public int getSendBufferSize()
        {
            return primitive.SendBufferSize;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void setReceiveBufferSize(int size)
        {
            primitive.ReceiveBufferSize = size;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public int getReceiveBufferSize()
        {
            return primitive.ReceiveBufferSize;
        }

        public void setKeepAlive(bool on)
        {

        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void close()
        {
            // The hook runs first, then the socket is closed, and the flag is set only if Close
            // did not throw.
            Remove();
            primitive.Close();
            closed = true;
        }

        public String toString()
        {
            return primitive.ToString();
        }

        public bool isConnected()
        {
            // Socket.Connected reflects the state as of the last I/O operation, not the live link.
            return primitive.Connected;
        }

        public bool isBound()
        {
            return primitive.IsBound;
        }

        public bool isClosed()
        {
            // Closed by close(), not merely unconnected.
            return closed;
        }
    }
}
