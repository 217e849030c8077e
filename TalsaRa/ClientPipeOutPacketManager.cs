using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Pipes;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace TalsaRa
{
    /// <summary>
    /// Describes client pipe output packet manager.
    /// </summary>
    public class ClientPipeOutPacketManager : PacketManager
    {
        /// <summary>
        /// Length of packet in bytes.
        /// </summary>
        private const int packetLength = sizeof(int);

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
        /// Occures when pakcet managed is started.
        /// </summary>
        public override event PacketEventHandler Started;

        /// <summary>
        /// Occurs when packet manager is stoped.
        /// </summary>
        public override event PacketEventHandler Stopped;

        /// <summary>
        /// Occurs when sended packet.
        /// </summary>
        public override event PacketEventHandler Sent;         

        #region Constructors

        /// <summary>
        /// Initializes a new instance <see cref="ClientPipeOutPacketManager"/> class.
        /// </summary>
        /// <param name="serverName">Server name of pipe server.</param>
        /// <param name="pipeName">Pipe name.</param>
        public ClientPipeOutPacketManager(string serverName, string pipeName)
        {
            this.ServerName = serverName;
            this.Name = pipeName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets server name.
        /// </summary>
        public string ServerName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets name of pipe related with server name.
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
        /// Restart packet manager.
        /// </summary>
        public override void Restart()
        {
            // A stopped pipe cannot connect again: each start connects a new one.
            pipeClient = new NamedPipeClientStream(ServerName, Name, PipeDirection.Out, PipeOptions.Asynchronous);

            if (Started != null)
                Started(this, new PacketEventArgs());

            pipeClient.Connect();

            if (!pipeClient.IsConnected)
            {
                pipeClient.Close();
                return;
            }
        }

        /// <summary>
        /// Restarts packet manager.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait for the server to connect before throwing a System.TimeoutException. 
        /// Specify System.Threading.Timeout.Infinite to wait indefinitely.</param>
        public void Restart(int timeout)
        {
            pipeClient = new NamedPipeClientStream(ServerName, Name, PipeDirection.Out, PipeOptions.Asynchronous);

            if (Started != null)
                Started(this, new PacketEventArgs());

            pipeClient.Connect(timeout);

            if (!pipeClient.IsConnected)
            {
                pipeClient.Close();
                return;
            }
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

        #region Send packets

        /// <summary>
        /// Sends packets over pipe.
        /// </summary>
        /// <param name="packets">Packets to sends.</param>
        public override void Send(PacketItem[] packets)
        {
            // Return if pipe isn't connected.
            if (!pipeClient.IsConnected)
                return;

            // Create buffer for sending.
            IFormatter formatter = new BinaryFormatter();
            List<byte> byteBuffer = new List<byte>();

            // Add packet header.
            PipeCommand pipeCommand = packets.Length > 1 ? PipeCommand.PACKETS : packets[0].PipeCommand;

            //   First message of packet is system message with idBytes.
            byteBuffer.AddRange(idBytes);

            //   Second message of packet is command type.
            byteBuffer.AddRange(BitConverter.GetBytes((int)pipeCommand));

            // Serialize packet according to specified command.
            switch (pipeCommand)
            {
                case PipeCommand.START_PROGRAM:
                    PacketItem startProgram = packets[0];

                    string[] ipaddress_fields = (startProgram.Object[0] as string).Split(new char[] { '.' });
                    byteBuffer.AddRange(new byte[] { byte.Parse(ipaddress_fields[0]), byte.Parse(ipaddress_fields[1]), byte.Parse(ipaddress_fields[2]), byte.Parse(ipaddress_fields[3]) });
                    break;
                case PipeCommand.CLOSE_DOC:
                    PacketItem closeDoc = packets[0];

                    byte[] closeDocIDBytes = Encoding.ASCII.GetBytes(closeDoc.Object[0] as string);
                    byteBuffer.Add((byte)closeDocIDBytes.Length);
                    byteBuffer.AddRange(closeDocIDBytes);
                    break;
                case PipeCommand.REMOVE_PAGE:
                    PacketItem removePage = packets[0];

                    byte[] docIDTB = Encoding.ASCII.GetBytes(removePage.Object[0] as string);
                    byteBuffer.Add((byte)docIDTB.Length);
                    byteBuffer.AddRange(docIDTB);

                    byte[] pageIDTB = Encoding.ASCII.GetBytes(removePage.Object[1] as string);
                    byteBuffer.Add((byte)pageIDTB.Length);
                    byteBuffer.AddRange(pageIDTB);
                    break;
                case PipeCommand.PACKET:
                case PipeCommand.PACKETS:
                    PacketItem firstPacket = packets[0];
                    //    Third message of packet is packet timestamp.
                    byteBuffer.AddRange(BitConverter.GetBytes(firstPacket.TimeStamp.Ticks));

                    //    Fourth is DocID length, and fifth message should be left....
                    byte[] docID = Encoding.ASCII.GetBytes((firstPacket.Object[0] as ActionRecord).DocID);
                    byteBuffer.Add((byte)docID.Length);
                    byteBuffer.AddRange(docID);

                    //    ... then might be several sixth types of message with length of packet...
                    byte[] serializedPackets = new byte[] { };
                    MemoryStream memoryStream = new MemoryStream();
                    try
                    {
                        if (pipeCommand == PipeCommand.PACKET)
                            formatter.Serialize(memoryStream, firstPacket);
                        else
                            formatter.Serialize(memoryStream, packets);

                        serializedPackets = memoryStream.GetBuffer();
                    }
                    finally
                    {
                        if (memoryStream != null)
                            memoryStream.Dispose();
                    }

                    byteBuffer.AddRange(crc32.ComputeHash(serializedPackets));
                    byteBuffer.AddRange(BitConverter.GetBytes(serializedPackets.Length));
                    byteBuffer.AddRange(serializedPackets);
                    break;
                case PipeCommand.GET_CHANGES:
                    PacketItem getChanges = packets[0];
                    byteBuffer.AddRange(BitConverter.GetBytes(getChanges.TimeStamp.Ticks));
                    break;
                case PipeCommand.IS_CHANGES:
                    PacketItem isChanges = packets[0];
                    byteBuffer.Add((byte)isChanges.Object[0]);
                    break;
                case PipeCommand.SEND_DATA:
                    PacketItem data = packets[0];

                    byte[] serializedCurData = new byte[] { };
                    MemoryStream memory = new MemoryStream();
                    try
                    {
                        formatter.Serialize(memory, data);
                        serializedCurData = memory.GetBuffer();
                    }
                    finally
                    {
                        if (memory != null)
                            memory.Dispose();
                    }            
          
                    byteBuffer.AddRange(BitConverter.GetBytes(serializedCurData.Length));
                    byteBuffer.AddRange(crc32.ComputeHash(serializedCurData));

                    byteBuffer.AddRange(Encoding.ASCII.GetBytes(Controller.GetController().Owner.EIN));

                    byte[] curNameBytes = Encoding.ASCII.GetBytes(Controller.GetController().Owner.Name);
                    byteBuffer.Add((byte)curNameBytes.Length);
                    byteBuffer.AddRange(curNameBytes);

                    byteBuffer.AddRange(serializedCurData);
                    break;
                case PipeCommand.LANGUAGE:
                    PacketItem language = packets[0];
                    byte[] langBytes = Encoding.ASCII.GetBytes(language.Object[0] as string);
                    byteBuffer.Add((byte)langBytes.Length);
                    byteBuffer.AddRange(langBytes);
                    break;
                case PipeCommand.IMAGE:
                    PacketItem image = packets[0];

                    byte[] imageDocIDBytes = Encoding.ASCII.GetBytes(image.Object[0] as string);
                    byteBuffer.Add((byte)imageDocIDBytes.Length);
                    byteBuffer.AddRange(imageDocIDBytes);
                    byte[] imagePageIDBytes = Encoding.ASCII.GetBytes(image.Object[1] as string);
                    byteBuffer.Add((byte)imagePageIDBytes.Length);
                    byteBuffer.AddRange(imagePageIDBytes);

                    int imageWidth = (int)image.Object[2];
                    byteBuffer.AddRange(BitConverter.GetBytes(imageWidth));
                    int imageHeight = (int)image.Object[3];
                    byteBuffer.AddRange(BitConverter.GetBytes(imageHeight));
                    byteBuffer.Add((byte)image.Object[4]);
                    byteBuffer.AddRange((byte[])image.Object[5]);
                    break;
                case PipeCommand.CLOSE_PROGRAM:
                    break;
            }

            // Third for previous types of message should be length of all packets, included packet header messages.
            byteBuffer.InsertRange(idBytes.Length + sizeof(PipeCommand), BitConverter.GetBytes(byteBuffer.Count - sizeof(PipeCommand) - idBytes.Length));

            // Send data over pipe.
            try
            {
                lock (lockObject)
                {
                    pipeClient.BeginWrite(byteBuffer.ToArray(), 0, byteBuffer.Count, ClientSendCallback, null);

                    if (Sent != null)
                        Sent(this, new PacketEventArgs());
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Occurs when data is sent.
        /// </summary>
        /// <param name="result">AsyncResult object.</param>
        private void ClientSendCallback(IAsyncResult result)
        {
            try
            {
                pipeClient.EndWrite(result);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Lock object.
        /// </summary>
        private static object lockObject = new object();

        #endregion
    }
}
