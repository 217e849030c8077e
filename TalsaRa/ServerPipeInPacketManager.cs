/*
 * Receives framed commands from one client at a time over an inbound named pipe and turns them
 * into PacketItem arrays raised through the Received event. Start creates the pipe and Restart
 * waits for a client. ClientConnect then begins an asynchronous read into a 1 MiB buffer. Each
 * completed read in ServerReceiveCallback appends its bytes to receivedBytes and calls Receive
 * until no whole frame is left. Receive keeps the current command and body length in fields across
 * calls, so a frame split over several reads is finished on a later read. A read of zero bytes
 * makes Restart wait for the next client, and Stop closes the pipe and raises Stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using DrawLib;

namespace TalsaRa
{
    /// <summary>
    /// The next BeginRead is issued only after the previous bytes are parsed, so receivedBytes and
    /// the parse-state fields are used by one read callback at a time.
    /// </summary>
    public class ServerPipeInPacketManager : PacketManager, IDisposable
    {
        /// <summary>
        /// Holds the bytes of one read only, 2^20 = 1,048,576 bytes, which are copied into
        /// receivedBytes before the next read reuses the buffer.
        /// </summary>
        private byte[] buffer = new byte[(int)Math.Pow(2.0, 20.0)];
        /// <summary>
        /// Bytes received but not yet parsed; Receive removes each field from the front as it reads
        /// it, so index 0 is the next unread byte.
        /// </summary>
        private List<byte> receivedBytes = new List<byte>();
        private CRC32 crc32 = new CRC32();
        /// <summary>
        /// Only its length is used, when Receive strips a frame's header.
        /// </summary>
        private readonly byte[] idBytes = new byte[] { 0xF8, 0xF9, 0xFA, 0xFB };
        /// <summary>
        /// Field sizes in bytes: a header is marker, command and body length, 4 + 4 + 4 = 12 bytes.
        /// </summary>
        private const int packetLength = 4;
        private const int einLength = 4;
        private const int crcLength = 4;
        private const int commandLength = 4;
        private const int timeLength = 8;

        private NamedPipeServerStream pipeServer;
        public override event PacketEventHandler Started;
        public override event PacketEventHandler Stopped;
        public override event PacketEventHandler Received;
        private int maxNumberOfServerInstances;
        /// <summary>
        /// Body length from the current frame's header; Receive waits until this many bytes follow
        /// the header, and discards this many for a command it has no case for.
        /// </summary>
        private int curLength;
        /// <summary>
        /// True between reading a frame's header and parsing its body, so the next Receive call
        /// does not read the body's start as a new header.
        /// </summary>
        private bool isContinueReceive = false;
        private string ein, name;
        PipeCommand pipeCommand;

        /// <summary>
        /// Only stores settings; the pipe itself is created by Start.
        /// </summary>
        public ServerPipeInPacketManager(string pipeName, int maxNumberOfServerInstances)
        {
            Name = pipeName;
            this.maxNumberOfServerInstances = maxNumberOfServerInstances;
        }

        public string Name { get; private set; }
        /// <summary>
        /// False before Start has created the pipe.
        /// </summary>
        public bool IsConnected { get { return pipeServer != null && pipeServer.IsConnected; } }

        public override void Start()
        {
            // Asynchronous lets the Begin calls below complete on callbacks, and the pipe is
            // reused for each later client.
            pipeServer = new NamedPipeServerStream(Name, PipeDirection.In, maxNumberOfServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            Restart();
        }

        public override void Restart()
        {
            // Drops any earlier client, since a server pipe must be disconnected before it can
            // wait for another connection.
            Disconnect();

            if (Started != null)
                Started(this, new PacketEventArgs());
            // Returns at once; ClientConnect runs when a client connects.
            pipeServer.BeginWaitForConnection(new AsyncCallback(ClientConnect), null);
        }

        private void ClientConnect(IAsyncResult result)
        {
            try
            {
                pipeServer.EndWaitForConnection(result);
            }
            catch (ObjectDisposedException)
            {
                // Stop closed the pipe while it waited for a client.
                return;
            }

            // If the wait ended without a client, the pipe is closed and nothing more is read
            // until Start runs again.
            if (!pipeServer.IsConnected)
            {
                pipeServer.Close();
                return;
            }

            // Starts the read chain: each completed read parses its bytes and issues the next
            // read.
            pipeServer.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ServerReceiveCallback), null);
        }

        public override void Stop()
        {
            if (pipeServer != null && pipeServer.IsConnected)
                pipeServer.Disconnect();

            if (pipeServer != null)
                pipeServer.Close();

            if (Stopped != null)
                Stopped(this, new PacketEventArgs());
        }

        public void Dispose() { Stop(); }

        public void Disconnect()
        {
            // Also a client that broke off, which IsConnected no longer counts; without a client there is none to drop.
            try { pipeServer.Disconnect(); }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Parses at most one frame from the front of receivedBytes, returning its packets, or null
        /// when the frame is incomplete or carries no packets. For example, with a header length of
        /// 20 the 12 header bytes are removed first, and the body is parsed only once at least 20
        /// bytes remain.
        /// </summary>
        public override PacketItem[] Receive()
        {
            if (receivedBytes.Count == 0)
                return null;
            else if (isContinueReceive == false && receivedBytes.Count >= (idBytes.Length + commandLength + packetLength))
            {
                // The marker bytes are removed without being read.
                receivedBytes.RemoveRange(0, idBytes.Length);
                // BitConverter reads command and length in the machine's byte order; a value with
                // no case below is skipped at the end.
                pipeCommand = (PipeCommand)Enum.ToObject(typeof(PipeCommand), BitConverter.ToInt32(receivedBytes.GetRange(0, commandLength).ToArray(), 0));
                receivedBytes.RemoveRange(0, commandLength);

                curLength = 0;
                isContinueReceive = true;
                curLength = BitConverter.ToInt32(receivedBytes.GetRange(0, packetLength).ToArray(), 0);
                receivedBytes.RemoveRange(0, packetLength);
            }

            // The flag is cleared before parsing, so the next call expects a new header.
            if (isContinueReceive && receivedBytes.Count >= curLength)
                isContinueReceive = false;
            else
                return null;

            switch (pipeCommand)
            {
                case PipeCommand.PACKET:
                case PipeCommand.PACKETS:
                case PipeCommand.SEND_DATA:
            
                    // Data-command body: 4 ASCII EIN bytes, a one-byte name length and the name,
                    // then for PACKET and PACKETS an 8-byte time and a length-prefixed agent name
                    // that are skipped, then 4 CRC bytes, a 4-byte data length and the serialized
                    // data.
                    ein = Encoding.ASCII.GetString(receivedBytes.GetRange(0, einLength).ToArray());
                    receivedBytes.RemoveRange(0, einLength);
                    int numberOfNameBytes = receivedBytes[0];
                    receivedBytes.RemoveAt(0);
                    name = Encoding.ASCII.GetString(receivedBytes.GetRange(0, numberOfNameBytes).ToArray());
                    receivedBytes.RemoveRange(0, numberOfNameBytes);

                    if (pipeCommand == PipeCommand.PACKET || pipeCommand == PipeCommand.PACKETS)
                    {
                        receivedBytes.RemoveRange(0, timeLength);
                        int numberOfAgentNameBytes = receivedBytes[0];
                        receivedBytes.RemoveAt(0);
                        receivedBytes.RemoveRange(0, numberOfAgentNameBytes);
                    }

                    byte[] crc32RecievedHash;
                    crc32RecievedHash = receivedBytes.GetRange(0, crcLength).ToArray(); receivedBytes.RemoveRange(0, crcLength);

                    int dataLength = BitConverter.ToInt32(receivedBytes.GetRange(0, sizeof(int)).ToArray(), 0);
                    receivedBytes.RemoveRange(0, sizeof(int));
                    byte[] data = receivedBytes.GetRange(0, dataLength).ToArray();
                    receivedBytes.RemoveRange(0, dataLength);
                    crc32.ComputeHash(data);
                    MemoryStream memoryStream = new MemoryStream(data);
                    // The data is read with a BinaryFormatter whose binder is a DrawBinder built
                    // from the assembly that defines PacketItem.
                    IFormatter formatter = new BinaryFormatter() { Binder = new DrawBinder(typeof(PacketItem).Assembly) };
                    List<PacketItem> packets = new List<PacketItem>();
                    try
                    {
                        // PACKET and SEND_DATA carry one serialized PacketItem, PACKETS an array
                        // of them.
                        if (pipeCommand == PipeCommand.PACKET || pipeCommand == PipeCommand.SEND_DATA)
                            packets.Add((PacketItem)formatter.Deserialize(memoryStream));
                        else if (pipeCommand == PipeCommand.PACKETS)
                            packets.AddRange((PacketItem[])formatter.Deserialize(memoryStream));

                        // Each item is marked PACKET, whatever command carried it, and gets an
                        // Owner built from the EIN and name read above.
                        foreach (PacketItem item in packets)
                        {
                            item.PipeCommand = PipeCommand.PACKET;
                            item.Owner = new DocOrg.Owner(ein, name);
                        }
                    }
                    finally { memoryStream.Close(); }

                    return packets.ToArray();

                case PipeCommand.GET_CHANGES:
                    // The body is one 8-byte tick count, returned as the payload of a GET_CHANGES
                    // item.
                    long changesTicks = BitConverter.ToInt64(receivedBytes.GetRange(0, sizeof(long)).ToArray(), 0);
                    receivedBytes.RemoveRange(0, sizeof(long));
                    return new PacketItem[] { new PacketItem(PipeCommand.GET_CHANGES, PacketCommand.PACKET_NONE, DateTime.Now, changesTicks) };

                case PipeCommand.IS_CHANGES:
                    // sizeof(bool) is 1, so one byte is dropped; this and the next four commands
                    // consume their body and return no packets.
                    receivedBytes.RemoveRange(0, sizeof(bool));
                    return null;

                case PipeCommand.CLOSE_DOC:
                    // The body is one length-prefixed string: a length byte and that many bytes, 1
                    // + length in all.
                    byte length = receivedBytes[0];
                    receivedBytes.RemoveRange(0, 1 + length);
                    return null;

                case PipeCommand.REMOVE_PAGE:
                    // Two length-prefixed strings, each dropped with its length byte.
                    byte doc_id_length = receivedBytes[0];
                    receivedBytes.RemoveRange(0, 1 + doc_id_length);
                    byte page_name_length = receivedBytes[0];
                    receivedBytes.RemoveRange(0, 1 + page_name_length);
                    return null;

                case PipeCommand.CLOSE_PROGRAM:
                    return null;

                case PipeCommand.START_PROGRAM:
                    receivedBytes.RemoveRange(0, sizeof(int));
                    return null;

                case PipeCommand.LANGUAGE:
                    // The body is a length-prefixed ASCII language name, returned as the item's
                    // payload.
                    byte languageLength = receivedBytes[0];
                    receivedBytes.RemoveRange(0, sizeof(byte));
                    string language = Encoding.ASCII.GetString(receivedBytes.GetRange(0, languageLength).ToArray());
                    receivedBytes.RemoveRange(0, languageLength);
                    return new PacketItem[] { new PacketItem(PipeCommand.LANGUAGE, PacketCommand.PACKET_NONE, DateTime.Now, language) };

                case PipeCommand.IMAGE:
                    // IMAGE body: two length-prefixed ASCII IDs, 4-byte width, 4-byte height, one
                    // bpp byte, then the pixels.
                    byte imageDocIDLength = receivedBytes[0];
                    receivedBytes.RemoveRange(0, sizeof(byte));
                    string imageDocID = Encoding.ASCII.GetString(receivedBytes.GetRange(0, imageDocIDLength).ToArray());
                    receivedBytes.RemoveRange(0, imageDocIDLength);

                    byte imagePageIDLength = receivedBytes[0];
                    receivedBytes.RemoveRange(0, sizeof(byte));
                    string imagePageID = Encoding.ASCII.GetString(receivedBytes.GetRange(0, imagePageIDLength).ToArray());
                    receivedBytes.RemoveRange(0, imagePageIDLength);

                    int width = BitConverter.ToInt32(receivedBytes.GetRange(0, sizeof(int)).ToArray(), 0);
                    receivedBytes.RemoveRange(0, sizeof(int));

                    int height = BitConverter.ToInt32(receivedBytes.GetRange(0, sizeof(int)).ToArray(), 0);
                    receivedBytes.RemoveRange(0, sizeof(int));

                    int bpp = receivedBytes[0];
                    receivedBytes.RemoveRange(0, sizeof(byte));

                    // Pixel byte count uses integer division; for example 100 x 50 at 24 bpp gives
                    // 100 * 50 * 3 = 15,000 bytes.
                    byte[] imageData = receivedBytes.GetRange(0, width * height * (bpp / 8)).ToArray();
                    receivedBytes.RemoveRange(0, width * height * (bpp / 8));

                    return new PacketItem[] { new PacketItem(PipeCommand.IMAGE, PacketCommand.PACKET_NONE, DateTime.Now, imageDocID, imagePageID, width, height, bpp, imageData) };
            }
            
            // Reached only for a command with no case above; its whole body of curLength bytes is
            // discarded.
            receivedBytes.RemoveRange(0, curLength);

            return null;
        }

        /// <summary>
        /// Completion callback of each BeginRead: it parses what arrived, then issues the next
        /// read, restarts on a closed client, or stops on an error.
        /// </summary>
        private void ServerReceiveCallback(IAsyncResult result)
        {
            int read;
            try
            {
                read = pipeServer.EndRead(result);
            }
            catch (Exception)
            {
                // Stop disconnected and closed the pipe while the read waited.
                return;
            }
            // Zero bytes means the client closed its end, and the else branch waits for a new
            // client.
            if (read != 0)
            {
                try 
                {
                    byte[] tmpData = new byte[read];
                    // Only the bytes this read filled are copied, since the rest of buffer holds
                    // older data.
                    Array.Copy(buffer, 0, tmpData, 0, read);

                    receivedBytes.AddRange(tmpData);

                    while (receivedBytes.Count > 0)
                    {
                        int count = receivedBytes.Count;
                        PacketItem[] packets = Receive();
                        // A command that returns no packets goes on to the next one; an incomplete packet waits for more bytes.
                        if (isContinueReceive || receivedBytes.Count == count) break;

                        // One event is raised from this callback for each frame that produced
                        // packets.
                        if (Received != null && packets != null)
                        {
                            PacketEventArgs eventArgs = new PacketEventArgs();
                            eventArgs.Packets = packets;
                            Received(this, eventArgs);
                        }
                    }
                    
                    // The next read is issued only after all whole frames are parsed, so reading
                    // and parsing never overlap.
                    pipeServer.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ServerReceiveCallback), null);
                }
                catch (Exception e)
                {
                    // An error while parsing or in a Received handler shows the exception and
                    // stops the server, and no further read is issued.
                    MessageBox.Show("Receive exception: " + e.ToString());
                    Stop();
                }
            }
            else
                Restart();
        }
    }
}
