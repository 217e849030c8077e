using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Pipes;
using System.Windows.Forms;
using DocOrg;
using DrawLib;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;

namespace TalsaRa
{
    /// <summary>
    /// ClientPipeInPacketManager is client pipe for input packets.
    /// </summary>
    public class ClientPipeInPacketManager : PacketManager, IDisposable
    {
        /// <summary>
        /// Length of packet in bytes.
        /// </summary>
        private const int packetLength = sizeof(int);
        
        /// <summary>
        /// Length of EIN Controller in bytes.
        /// </summary>
        private const int einLength = sizeof(int);
        
        /// <summary>
        /// Length of CRC32 value in bytes.
        /// </summary>
        private const int crcLength = sizeof(int);
        
        /// <summary>
        /// Length of command in bytes.
        /// </summary>
        private const int commandLength = sizeof(int);
        
        /// <summary>
        /// Length of time in bytes.
        /// </summary>
        private const int timeLength = sizeof(long);

        /// <summary>
        /// Pipe client.
        /// </summary>
        private NamedPipeClientStream pipeClient = null;

        /// <summary>
        /// Length of the packet currently being received.
        /// </summary>
        private int curLength;

        /// <summary>
        /// Value indicating that the body of a packet is still awaited.
        /// </summary>
        private bool isContinueReceive;

        /// <summary>
        /// EIN of the sender.
        /// </summary>
        private string ein;

        /// <summary>
        /// Name of the sender.
        /// </summary>
        private string name;

        /// <summary>
        /// Command of the packet currently being received.
        /// </summary>
        private PipeCommand pipeCommand;

        /// <summary>
        /// Buffer with count of length = 2^20 bytes.
        /// </summary>
        private byte[] buffer = new byte[(int)Math.Pow(2.0f, 20.0f)];

        /// <summary>
        /// List of recieved bytes over pipe.
        /// </summary>
        private List<byte> receivedBytes = new List<byte>();

        /// <summary>
        /// Array of bytes of system message.
        /// </summary>
        private readonly byte[] idBytes = new byte[] { 0xf8, 0xf9, 0xfa, 0xfb };

        /// <summary>
        /// CRC32 provider.
        /// </summary>
        private CRC32 crc32 = new CRC32();

        /// <summary>
        /// Occurs when packet manager is started.
        /// </summary>
        public override event PacketEventHandler Started;

        /// <summary>
        /// Occurs when packet manager is stopped.
        /// </summary>
        public override event PacketEventHandler Stopped;

        /// <summary>
        /// Occurs when received packet over pipe.
        /// </summary>
        public override event PacketEventHandler Received;

        #region Coонstructors

        /// <summary>
        /// Initializes a new instance of <see cref="ClientPipeInPacketManager"/> class.
        /// </summary>
        /// <param name="serverName">Server name of pipe server.</param>
        /// <param name="pipeName">Pipe name.</param>
        public ClientPipeInPacketManager(string serverName, string pipeName)
        {
            this.ServerName = serverName;
            this.Name = pipeName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets Server name.
        /// </summary>
        public string ServerName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets name of pipe for comminication with server name.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets value indicating that pipe is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (pipeClient != null && pipeClient.IsConnected)
                    return true;

                return false;
            }
        }

        #endregion

        /// <summary>
        /// Starts packet manager.
        /// </summary>
        public override void Start()
        {
            this.Restart();
        }

        /// <summary>
        /// Starts packet manager.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait for the server to connect before throwing a System.TimeoutException. 
        /// Specify System.Threading.Timeout.Infinite to wait indefinitely.</param>
        public void Start(int timeout)
        {
            this.Restart(timeout);
        }

        /// <summary>
        /// Restarts packet manager.
        /// </summary>
        public override void Restart()
        {
            // A stopped pipe cannot connect again: each start connects a new one.
            pipeClient = new NamedPipeClientStream(ServerName, Name, PipeDirection.In, PipeOptions.Asynchronous);

            if (Started != null)
                Started(this, new PacketEventArgs());

            pipeClient.Connect();
            
            if (!pipeClient.IsConnected)
            {
                pipeClient.Close();
                return;
            }

            pipeClient.BeginRead(buffer, 0, buffer.Length, ClientReceiveCallback, null);
        }

        /// <summary>
        /// Restarts packet manager.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait for the server to connect before throwing a System.TimeoutException. 
        /// Specify System.Threading.Timeout.Infinite to wait indefinitely.</param>
        public void Restart(int timeout)
        {
            pipeClient = new NamedPipeClientStream(ServerName, Name, PipeDirection.In, PipeOptions.Asynchronous);

            if (Started != null)
                Started(this, new PacketEventArgs());

            pipeClient.Connect(timeout);
            
            if (!pipeClient.IsConnected)
            {
                pipeClient.Close();
                return;
            }

            pipeClient.BeginRead(buffer, 0, buffer.Length, ClientReceiveCallback, null);
        }

        /// <summary>
        /// Stops packet manager.
        /// </summary>
        public override void Stop()
        {            
            if (pipeClient != null)
                pipeClient.Close();

            if (Stopped != null)
                Stopped(this, new PacketEventArgs());
        }

        /// <summary>
        /// Dispose packet manager.
        /// </summary>
        public void Dispose()
        {
            this.Stop();
        }

        #region Receive packets

        /// <summary>
        /// Receives packets over pipe.
        /// </summary>
        /// <returns>Received packets.</returns>
        public override PacketItem[] Receive()
        {
            // Check for buffer length
            if (receivedBytes.Count > 0)
            {
                // For the first asynchronous pass.
                if (!isContinueReceive && receivedBytes.Count >= idBytes.Length + commandLength + packetLength)
                {
                    // Remove identification message.
                    receivedBytes.RemoveRange(0, idBytes.Length);

                    // Extract command.
                    pipeCommand = (PipeCommand)Enum.ToObject(typeof(PipeCommand), BitConverter.ToInt32(receivedBytes.GetRange(0, commandLength).ToArray(), 0));
                    receivedBytes.RemoveRange(0, commandLength);

                    // Clear current packet length.
                    curLength = 0;

                    // Set flag for asynchronous continue reading over pipe.
                    isContinueReceive = true;

                    // Extract length of packet.
                    curLength = BitConverter.ToInt32(receivedBytes.GetRange(0, packetLength).ToArray(), 0);

                    // Remove length identification.
                    receivedBytes.RemoveRange(0, packetLength);
                }

                if (isContinueReceive && receivedBytes.Count >= curLength)
                {
                    isContinueReceive = false;

                    switch (pipeCommand)
                    {
                        // Command for putting packets to controller
                        case PipeCommand.PACKET:
                        case PipeCommand.PACKETS:
                        case PipeCommand.SEND_DATA:
                            // Extract EIN of sender.
                            this.ein = Encoding.ASCII.GetString(receivedBytes.GetRange(0, einLength).ToArray());
                            receivedBytes.RemoveRange(0, einLength);

                            // Extract sender name length.
                            int nameLength = receivedBytes[0];
                            receivedBytes.RemoveAt(0);

                            // Extract sender name.
                            this.name = Encoding.ASCII.GetString(receivedBytes.GetRange(0, nameLength).ToArray());
                            receivedBytes.RemoveRange(0, nameLength);

                            // Extract CRC32 of packets.
                            byte[] packetCRC32 = receivedBytes.GetRange(0, crcLength).ToArray();
                            receivedBytes.RemoveRange(0, crcLength);

                            // Extract length of serialized packets.
                            int serializedPacketsLength = BitConverter.ToInt32(receivedBytes.GetRange(0, packetLength).ToArray(), 0);
                            receivedBytes.RemoveRange(0, packetLength);

                            // Extract serialized packets.
                            byte[] serializedPackets = receivedBytes.GetRange(0, serializedPacketsLength).ToArray();
                            receivedBytes.RemoveRange(0, serializedPacketsLength);

                            // Calculate obtained packets's crc32.
                            crc32.ComputeHash(serializedPackets);

                            // Deserialize packets.
                            MemoryStream memory = new MemoryStream(serializedPackets);
                            IFormatter formatter = new BinaryFormatter() { Binder = new DrawBinder(typeof(PacketItem).Assembly) };
                            List<PacketItem> packets = new List<PacketItem>();

                            try
                            {
                                if (pipeCommand == PipeCommand.PACKET || pipeCommand == PipeCommand.SEND_DATA)
                                    packets.Add((PacketItem)formatter.Deserialize(memory));
                                else if (pipeCommand == PipeCommand.PACKETS)
                                    packets.AddRange((PacketItem[])formatter.Deserialize(memory));
                            
                                // Setting pipe command and making header string.
                                foreach (PacketItem packetItem in packets)
                                {
                                    packetItem.PipeCommand = PipeCommand.PACKET;
                                    packetItem.Owner = new Owner(ein, name);
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                memory.Close();
                            }

                            return packets.ToArray();

                        case PipeCommand.GET_CHANGES:
                            long changesTime = BitConverter.ToInt64(receivedBytes.GetRange(0, timeLength).ToArray(), 0);
                            receivedBytes.RemoveRange(0, timeLength);

                            return new PacketItem[] { new PacketItem(PipeCommand.GET_CHANGES, PacketCommand.PACKET_NONE, DateTime.Now, changesTime) };
                        case PipeCommand.IS_CHANGES:
                            long isChangesTime = BitConverter.ToInt64(receivedBytes.GetRange(0, timeLength).ToArray(), 0);
                            receivedBytes.RemoveRange(0, timeLength);

                            return new PacketItem[] { new PacketItem(PipeCommand.IS_CHANGES, PacketCommand.PACKET_NONE, DateTime.Now, isChangesTime) };
                        case PipeCommand.CLOSE_DOC:
                            byte closeDocIDLength = receivedBytes[0];
                            receivedBytes.RemoveRange(0, 1 + closeDocIDLength);
                            break;
                        case PipeCommand.CLOSE_PROGRAM:
                            return new PacketItem[] { new PacketItem(PipeCommand.CLOSE_PROGRAM, PacketCommand.PACKET_NONE, DateTime.Now, null) };
                        case PipeCommand.REMOVE_PAGE:
                            byte docIDLength = receivedBytes[0];
                            receivedBytes.RemoveRange(0, 1 + docIDLength);

                            byte pageIDLength = receivedBytes[0];
                            receivedBytes.RemoveRange(0, 1 + pageIDLength);
                            break;
                        case PipeCommand.START_PROGRAM:
                            receivedBytes.RemoveRange(0, einLength);
                            break;
                        case PipeCommand.LANGUAGE:
                            byte length = receivedBytes[0];
                            receivedBytes.RemoveRange(0, 1);
                            string language = Encoding.ASCII.GetString(receivedBytes.GetRange(0, length).ToArray());
                            receivedBytes.RemoveRange(0, length);
                            return new PacketItem[] { new PacketItem(PipeCommand.LANGUAGE, PacketCommand.PACKET_NONE, DateTime.Now, language) };
                        case PipeCommand.IMAGE:
                            byte docIDIMGLength = receivedBytes[0];
                            receivedBytes.RemoveRange(0, 1);

                            string docIDIMG = Encoding.ASCII.GetString(receivedBytes.GetRange(0, docIDIMGLength).ToArray());
                            receivedBytes.RemoveRange(0, docIDIMGLength);

                            byte pageIDIMGLength = receivedBytes[0];
                            receivedBytes.RemoveRange(0, 1);

                            string pageIDIMG = Encoding.ASCII.GetString(receivedBytes.GetRange(0, pageIDIMGLength).ToArray());
                            receivedBytes.RemoveRange(0, pageIDIMGLength);

                            // Extract image as byte array
                            int widthIMG = BitConverter.ToInt32(receivedBytes.GetRange(0, 4).ToArray(), 0);
                            receivedBytes.RemoveRange(0, 4);
                            int heightIMG = BitConverter.ToInt32(receivedBytes.GetRange(0, 4).ToArray(), 0);
                            receivedBytes.RemoveRange(0, 4);
                            int bitPerPixel = receivedBytes[0];
                            receivedBytes.RemoveRange(0, 1);

                            byte[] imageByteArray = receivedBytes.GetRange(0, widthIMG * heightIMG * (bitPerPixel / 8)).ToArray();
                            receivedBytes.RemoveRange(0, widthIMG * heightIMG * (bitPerPixel / 8));

                            return new PacketItem[] { new PacketItem(PipeCommand.IMAGE, PacketCommand.PACKET_NONE, DateTime.Now,
                                                      docIDIMG, pageIDIMG, widthIMG, heightIMG, bitPerPixel, imageByteArray) };
                        default:
                            receivedBytes.RemoveRange(0, curLength);
                            break;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Asynchronous reading callback

        /// <summary>
        /// Is used for asynchronous reading over pipes.
        /// </summary>
        /// <param name="result">AsyncResult object.</param>
        private void ClientReceiveCallback(IAsyncResult result)
        {
            int bytesCount;

            try
            {
                bytesCount = pipeClient.EndRead(result);
            }
            catch (ObjectDisposedException)
            {
                // Stop or Dispose closed the pipe while the read waited.
                return;
            }
            catch (IOException)
            {
                // The pipe broke while the read waited: it has ended.
                bytesCount = 0;
            }

            if (bytesCount != 0)
            {
                try
                {
                    byte[] bytes = new byte[bytesCount];

                    Array.Copy(buffer, 0, bytes, 0, bytesCount);

                    receivedBytes.AddRange(bytes);

                    while (receivedBytes.Count > 0)
                    {
                        int count = receivedBytes.Count;
                        PacketItem[] packets = Receive();

                        // A command that returns no packets goes on to the next one; an incomplete packet waits for more bytes.
                        if (isContinueReceive || receivedBytes.Count == count)
                            break;

                        if (Received != null && packets != null)
                        {
                            PacketEventArgs e = new PacketEventArgs();

                            e.Packets = packets;

                            Received(this, e);
                        }
                    }

                    pipeClient.BeginRead(buffer, 0, buffer.Length, ClientReceiveCallback, null);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Receive exception: " + ex.ToString());
                    this.Stop();
                }
            }
            else
            {
                this.Stop();
            }
        }

        #endregion
    }
}
