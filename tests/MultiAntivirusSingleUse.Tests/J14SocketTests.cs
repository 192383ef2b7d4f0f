using System.IO;
using System.Net;
using System.Net.Sockets;
using Pelmevel.Base;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    public class J14SocketTests
    {
        [Fact]
        public void J14_FirewallSocketTalksToLocalListener()
        {
            // Port 0 lets the system pick a free port. The listener stays open so the connect in
            // FirewallSocket's constructor is queued and accepted.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            FirewallSocket socket = new FirewallSocket("127.0.0.1", port);
            using (TcpClient server = listener.AcceptTcpClient())
            {
                Assert.True(socket.isConnected());
                Assert.Equal(port, socket.getPort());
                socket.setSoTimeout(500);
                Assert.Equal(500, socket.getSoTimeout());
                socket.setSendBufferSize(16384);
                socket.setReceiveBufferSize(16384);
                // The system may round buffer sizes up, so only a lower bound is checked.
                Assert.True(socket.getSendBufferSize() >= 16384);
                Assert.True(socket.getReceiveBufferSize() >= 16384);
                socket.getOutputStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                byte[] got = new byte[3];
                // On loopback the three written bytes arrive in one read.
                Assert.Equal(3, server.GetStream().Read(got, 0, 3));
                Assert.Equal(new byte[] { 1, 2, 3 }, got);
                server.GetStream().Write(new byte[] { 9 }, 0, 1);
                // The single byte the server wrote arrives before the 500 ms timeout.
                Assert.Equal(9, socket.getInputStream().ReadByte());
                // Nothing more comes: the read times out.
                Assert.ThrowsAny<IOException>(() => socket.getInputStream().ReadByte());
                socket.close();
                Assert.True(socket.isClosed());
            }
            listener.Stop();
        }
    }
}
