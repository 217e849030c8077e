/*
 * Writes command frames to a client over an outbound-only named pipe. Start creates the server
 * stream and Restart waits asynchronously for a client; Send writes nothing until a client is
 * connected. Every frame is the four-byte marker, a four-byte command code, a four-byte payload
 * length inserted after the payload is built, and then a command-specific payload. The PACKET,
 * PACKETS and SEND_DATA payloads also carry the owner's identity, a CRC32 hash and a packet
 * serialized with BinaryFormatter. Stop and Dispose disconnect the client, close the stream and
 * raise Stopped.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Security.Principal;

namespace TalsaRa
{
    public class ServerPipeOutPacketManager : PacketManager
    {
        private const int packetLength = 4;
        private const int commandLength = 4;
        private const int timeLength = 8;
        /// <summary>
        /// Stays null until Start runs and is shared with the asynchronous callbacks. Restart,
        /// Disconnect and Send use it without a null check, so Start must run first.
        /// </summary>
        private NamedPipeServerStream pipeServer;

        public override event PacketEventHandler Started;
        public override event PacketEventHandler Stopped;
        public override event PacketEventHandler Sent;
        private byte[] buffer = new byte[(int)Math.Pow(2, 20D)];
        private List<byte> receivedBytes = new List<byte>();
        private CRC32 crc32 = new CRC32();
        /// <summary>
        /// Every frame begins with this marker. The payload length is inserted right after it and
        /// the four-byte command, at offset idBytes.Length + 4.
        /// </summary>
        private readonly byte[] idBytes = { 0xF8, 0xF9, 0xFA, 0xFB };
        
        /// <summary>
        ///  наименование именнованного канала
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// возвращает текущее состояние подключенности
        /// </summary>
		public bool IsConnected { 
            get{ 
                // Returns false before Start, because pipeServer is still null then.
                return pipeServer != null && pipeServer.IsConnected;
            } 
		}
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="pipeName"></param>
        public ServerPipeOutPacketManager(string pipeName, int maxNumberOfServerInstances)
        {
            Name = pipeName;
            this.maxNumberOfServerInstances = maxNumberOfServerInstances;
        }

        /// <summary>
        /// Passed to NamedPipeServerStream in Start as the limit on server instances for this pipe
        /// name.
        /// </summary>
        int maxNumberOfServerInstances;

        /// <summary>
        /// запуск (подключение клиента)
        /// </summary>
        public override void Start()
        { 
		   // The stream is Out-only, so this side only writes. PipeOptions.Asynchronous lets
		   // BeginWaitForConnection and BeginWrite use asynchronous I/O.
		   pipeServer = new NamedPipeServerStream(Name, PipeDirection.Out, maxNumberOfServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

            Restart();
        }

        /// <summary>
        /// перезапуск (ожидание подключения)
        /// </summary>
        public override void Restart()
        { 
            
            // Drops any current client first, because a server stream that is still connected
            // cannot wait for a new connection. Started is raised before the wait begins, not when
            // a client arrives.
            Disconnect();
            if (Started != null) Started(this, new PacketEventArgs());
            pipeServer.BeginWaitForConnection(ClientConnect, null);
        }
    
        private void ClientConnect(IAsyncResult result)
        {
            // Runs on a thread-pool thread when the wait ends. EndWaitForConnection rethrows any
            // error that happened during the wait; after Stop the pipe is closed and the wait ends there.
            try
            {
                pipeServer.EndWaitForConnection(result);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            if (!pipeServer.IsConnected) pipeServer.Close();
        }

        /// <summary>
        /// прервать соединение
        /// </summary>
        public void Disconnect()
        {
            // Acts only on an existing connection, also a broken one that IsConnected no longer
            // counts, so calling it while idle or waiting does nothing.
            try { pipeServer.Disconnect(); } catch (InvalidOperationException) { }
        }
        /// <summary>
        /// остановка
        /// </summary>
        public override void Stop()
        {
            // Each step checks for null, so Stop can run before Start, and Stopped is raised even
            // then.
            if (pipeServer != null && pipeServer.IsConnected) pipeServer.Disconnect();
            if (pipeServer != null) pipeServer.Close();
            if (Stopped != null) Stopped(this, new PacketEventArgs());
        }

        /// <summary>
        /// освобождение объекта
        /// </summary>
        public void Dispose() 
        { 
            Stop();
        }

        /// <summary>
        /// отправить команды на выполнение
        /// </summary>
        /// <param name="packets"></param>
        public override void Send(PacketItem[] packets)
        {
            // While no client is connected, frames are dropped rather than queued, and Sent is not
            // raised.
            if (!pipeServer.IsConnected) return;

            IFormatter bf = new BinaryFormatter();

            //отсылаемые байты

            List<byte> bytesToSend = new List<byte>();

            // Two or more packets always become one PACKETS frame, whatever each item's own
            // command is. An empty array throws IndexOutOfRangeException here.
            PipeCommand allCommand = (packets.Length > 1)? PipeCommand.PACKETS: packets[0].PipeCommand;


            // добавление ключа
            bytesToSend.AddRange(idBytes);
            //добавление команды
            bytesToSend.AddRange(BitConverter.GetBytes((int)allCommand));

            PacketItem packet;



            // CLOSE_PROGRAM, and any command without a case, sends an empty payload, giving a
            // 12-byte frame whose length field is 0.
            switch (allCommand)
            {

                case PipeCommand.START_PROGRAM:
                    packet = packets[0];

                    string[] ipAddressFields = (packet.Object[0] as string).Split('.');
                    bytesToSend.AddRange(new byte[] { Byte.Parse(ipAddressFields[0]), Byte.Parse(ipAddressFields[1]), Byte.Parse(ipAddressFields[2]), Byte.Parse(ipAddressFields[3]) });
                    break;

                case PipeCommand.CLOSE_DOC:
                    packet = packets[0];

                    byte[] fileName1 = Encoding.ASCII.GetBytes(packet.Object[0] as string);
                    // The length prefix is a single byte, so in the default unchecked context a
                    // 300-byte name would be written with prefix 44 (300 mod 256). Encoding.ASCII
                    // turns any non-ASCII character into '?'.
                    bytesToSend.Add((byte)fileName1.Length);
                    bytesToSend.AddRange(fileName1);

                    break;


                case PipeCommand.REMOVE_PAGE:
                    packet = packets[0];

                    byte[] fileName2 = Encoding.ASCII.GetBytes(packet.Object[0] as string);
                    bytesToSend.Add((byte)fileName2.Length);
                    bytesToSend.AddRange(fileName2);


                    // The page name is framed the same way and follows the file name.
                    byte[] pageName2 = Encoding.ASCII.GetBytes(packet.Object[1] as string);
                    bytesToSend.Add((byte)pageName2.Length);
                    bytesToSend.AddRange(pageName2);

                    break;

                case PipeCommand.PACKET:
                case PipeCommand.PACKETS:

                    // EIN is written without a length prefix, unlike the name that follows it.
                    bytesToSend.AddRange(Encoding.ASCII.GetBytes(Controller.GetController().Owner.EIN));
                    byte[] vBoardName = Encoding.ASCII.GetBytes(Controller.GetController().Owner.Name);
                    bytesToSend.Add((byte)vBoardName.Length);
                    bytesToSend.AddRange(vBoardName);


                    packet = packets[0];
                    // нужно время не по Now, а по отосланному пакету
                    bytesToSend.AddRange(BitConverter.GetBytes(packet.TimeStamp.Ticks));

                    // Object[0] of the first packet must be an ActionRecord. For PACKETS, only the
                    // first item supplies the time and the document id, while the whole array is
                    // serialized below.
                    byte[] docIDBytes = Encoding.ASCII.GetBytes((packet.Object[0] as ActionRecord).DocID);
                    bytesToSend.Add((byte)docIDBytes.Length);
                    bytesToSend.AddRange(docIDBytes);
                

                

                byte[] byteArray = new byte[0];

                using (MemoryStream ms = new MemoryStream())
                {
                    if(allCommand == PipeCommand.PACKET)
                        bf.Serialize(ms, packet);
                    else
                        bf.Serialize(ms, packets);

                    // byteArray is the stream's internal array returned by GetBuffer. The hash,
                    // the length field and the appended bytes below all use this same array.
                    byteArray = ms.GetBuffer();
                }

                // In this branch the hash comes before the length. SEND_DATA writes the length
                // first and then the hash, so the reader must follow the order of each command.
                bytesToSend.AddRange(crc32.ComputeHash(byteArray));

                //добавление длины массива
                bytesToSend.AddRange(BitConverter.GetBytes(byteArray.Length));
                bytesToSend.AddRange(byteArray);
                break;

                case PipeCommand.GET_CHANGES:
                    packet = packets[0];
                    // Object[0] must be a boxed long; a boxed int would throw InvalidCastException
                    // on unboxing. It is written as 8 bytes.
                    bytesToSend.AddRange(BitConverter.GetBytes((long)packet.Object[0]));
                    break;

                case PipeCommand.IS_CHANGES:
                    packet = packets[0];
                    bytesToSend.AddRange(BitConverter.GetBytes((long)packet.Object[0]));
                    break;

                case PipeCommand.SEND_DATA:
                    packet = packets[0];

                    byteArray = new byte[0];
                    using (MemoryStream ms = new MemoryStream())
                    {
                        bf.Serialize(ms, packet);
                        byteArray = ms.GetBuffer();
                    }
                                    
                    // Unlike PACKET, this branch writes the length, then the hash, then the owner
                    // identity, and only then the serialized bytes.
                    bytesToSend.AddRange(BitConverter.GetBytes(byteArray.Length));//длина массива

                    bytesToSend.AddRange(crc32.ComputeHash(byteArray));

                   
                    bytesToSend.AddRange(Encoding.ASCII.GetBytes(Controller.GetController().Owner.EIN));
                    byte[] vBoardName3 = Encoding.ASCII.GetBytes(Controller.GetController().Owner.Name);
                    bytesToSend.Add((byte)vBoardName3.Length);
                    bytesToSend.AddRange(vBoardName3);

                    bytesToSend.AddRange(byteArray);
                    break;

                    // send new language to documents
                case PipeCommand.LANGUAGE:
                    packet = packets[0];

                    byte[] langName = Encoding.ASCII.GetBytes(packet.Object[0] as string);
                    bytesToSend.Add((byte)langName.Length);
                    bytesToSend.AddRange(langName);
                    break;
                 case PipeCommand.IMAGE:
                     packet = packets[0];

                     byte[] imageDocIDBytes = Encoding.ASCII.GetBytes(packet.Object[0] as string);
                     bytesToSend.Add((byte)imageDocIDBytes.Length);
                     bytesToSend.AddRange(imageDocIDBytes);


                     byte[] imagePageIDBytes = Encoding.ASCII.GetBytes(packet.Object[1] as string);
                     bytesToSend.Add((byte)imagePageIDBytes.Length);
                     bytesToSend.AddRange(imagePageIDBytes);

                     // Object[2] and Object[3] must be boxed ints and Object[4] a boxed byte,
                     // because unboxing requires the exact type.
                     int width = (int) packet.Object[2];
                     bytesToSend.AddRange(BitConverter.GetBytes(width));

                     int height = (int)packet.Object[3];
                     bytesToSend.AddRange(BitConverter.GetBytes(height));


                     bytesToSend.Add((byte)packet.Object[4]);

                     // Object[5] is appended raw, with no length prefix. Its size can only be
                     // found from the frame length minus the fields before it.
                     bytesToSend.AddRange((byte[])packet.Object[5]);
                    break;
                case PipeCommand.CLOSE_PROGRAM:
                    break;
            }
                                                          
            // Inserts, at index 8, the number of payload bytes, not counting the length field
            // itself. For LANGUAGE with "en", the payload is 1 + 2 = 3 bytes, the list holds 11
            // bytes, 11 - 8 = 3 is written, and the final frame is 15 bytes.
            bytesToSend.InsertRange(idBytes.Length + commandLength, BitConverter.GetBytes(bytesToSend.Count - idBytes.Length - commandLength));

            // The write is asynchronous, so Sent below fires once the write has started, not when
            // it has finished.
            if (pipeServer.IsConnected) pipeServer.BeginWrite(bytesToSend.ToArray(), 0, bytesToSend.Count, ServerSendCallback, null);

            if (Sent != null) Sent(this, new PacketEventArgs());
        }

        /// <summary>
        /// обработка события окончания отправки сообщения клиенту
        /// </summary>
        /// <param name="result"></param>
        private void ServerSendCallback(IAsyncResult result) 
        {
            // Runs on a callback thread. EndWrite completes the write and rethrows any I/O error
            // from it, such as a client that broke off; the frame is then lost, as one sent with no client.
            try
            {
                pipeServer.EndWrite(result);
            }
            catch (IOException)
            {
            }
        }
    }
}
