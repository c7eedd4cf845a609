/*
 * Per-connection state for socket reads: the client socket, a 1024-byte receive buffer allocated
 * once per object, and a StringBuilder for accumulating received text.
 */
using System.Net.Sockets;
using System.Text;

namespace RDService
{
    public class StateObject
    {
        public const int BufferSize = 1024;
        // Client socket.
        public Socket workSocket = null;

        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
    }
}
