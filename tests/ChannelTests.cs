/*
 * Tests the DALVETO named-pipe channel from both sides. The board's client pipe managers run
 * against pipe servers the test plays as the host. The server managers run against client pipes
 * the test plays as the board. It also covers the Controller's own channel start and what
 * Controller.Receive does with images and a peer's records. Frames are built and parsed by hand
 * with WriteFrame and ReadFrame, so the tests pin the wire layout of marker, command, body length
 * and body. The two tests that touch the shared Controller undo their changes in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DocOrg;
using DrawLib;
using TalsaRa;
using Xunit;

namespace Tests
{
    // Alone: the tests share the Controller, and its documents, with the other test classes.
    [CollectionDefinition("Channel", DisableParallelization = true)]
    public class ChannelCollection { }

    // The DALVETO channel: frames over the named pipes, and what Controller.Receive applies.
    [Collection("Channel")]
    public class ChannelTests
    {
        /// <summary>
        /// Sender EIN that forward writes into every PACKET it passes back; read as ASCII it is the
        /// same string as the peer Owner's EIN in the Receive test.
        /// </summary>
        static readonly byte[] ein = { 127, 0, 0, 9 };

        /// <summary>
        /// Reads exactly length bytes. A pipe read may return fewer bytes than asked, so it loops.
        /// A read of 0 means the other end closed, which ends the test with EndOfStreamException
        /// instead of spinning.
        /// </summary>
        static byte[] Read(Stream stream, int length)
        {
            byte[] bytes = new byte[length];
            for (int done = 0, n; done < length; done += n)
                if ((n = stream.Read(bytes, done, length - done)) == 0)
                    throw new EndOfStreamException();
            return bytes;
        }

        // One frame: F8 F9 FA FB, command, length of the body, body.
        static Tuple<PipeCommand, byte[]> ReadFrame(Stream stream)
        {
            byte[] head = Read(stream, 12);
            // A wrong marker means the reader is out of step with the frame boundaries, so the
            // test fails here instead of parsing what follows.
            Assert.Equal(new byte[] { 0xf8, 0xf9, 0xfa, 0xfb }, head.Take(4));
            // Command and length are read with BitConverter in the machine's byte order, the same
            // order WriteFrame uses; a zero length reads an empty body.
            return Tuple.Create((PipeCommand)BitConverter.ToInt32(head, 4), Read(stream, BitConverter.ToInt32(head, 8)));
        }

        /// <summary>
        /// Runs a blocking pipe read on its own thread and fails the test after 30 seconds, so a
        /// frame that never comes fails instead of hanging the run; an exception from the work
        /// surfaces through Result.
        /// </summary>
        static T Within<T>(Func<T> work)
        {
            Task<T> task = Task.Factory.StartNew(work, TaskCreationOptions.LongRunning);
            Assert.True(task.Wait(30000));
            return task.Result;
        }

        static void WriteFrame(Stream stream, PipeCommand command, byte[] body)
        {
            // Builds the whole frame first so it goes out in one Write, and Flush pushes it to the
            // reader at once.
            byte[] frame = new byte[] { 0xf8, 0xf9, 0xfa, 0xfb }.Concat(BitConverter.GetBytes((int)command)).Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        // A close-document frame, which hands on no packet, and a language frame: one write, read at once.
        static byte[] CloseDocAndLanguage(string language)
        {
            var frames = new MemoryStream();
            // Both bodies are a one-byte length followed by ASCII text: "d" gives 1 then d, and
            // German gives 6 then its six letters.
            WriteFrame(frames, PipeCommand.CLOSE_DOC, new byte[] { 1, (byte)'d' });
            WriteFrame(frames, PipeCommand.LANGUAGE, new[] { (byte)language.Length }.Concat(Encoding.ASCII.GetBytes(language)).ToArray());
            return frames.ToArray();
        }

        [Fact]
        public void FramesTheBoardWritesAreReadBackByTheBoardAsTheHostPassesThemOn()
        {
            // A fresh pipe name per run keeps other or earlier runs from connecting to these
            // pipes.
            string name = "ChannelTests" + Guid.NewGuid().ToString("N");
            // The host reads what the board's output manager writes on the Out pipe and writes
            // frames back to the board's input manager on the In pipe.
            using (var host = new NamedPipeServerStream(name + "Out", PipeDirection.In))
            using (var back = new NamedPipeServerStream(name + "In", PipeDirection.Out))
            {
                var output = new ClientPipeOutPacketManager(".", name + "Out");
                var input = new ClientPipeInPacketManager(".", name + "In");
                var received = new BlockingCollection<PacketItem>();
                input.Received += (sender, e) => Array.ForEach(e.Packets, received.Add);
                // WaitForConnection blocks, so both waits run on a task started before the
                // managers connect.
                Task accepted = Task.Factory.StartNew(() => { host.WaitForConnection(); back.WaitForConnection(); }, TaskCreationOptions.LongRunning);
                output.Start(5000);
                input.Start(5000);
                Assert.True(accepted.Wait(5000));
                // Sends one packet through the board's output, reads the frame the board wrote and
                // writes it back as the host would pass it on.
                Action<PacketItem> forward = sent =>
                {
                    output.Send(new[] { sent });
                    var frame = ReadFrame(host);
                    byte[] body = frame.Item2;
                    if (frame.Item1 == PipeCommand.PACKET)
                    {
                        // The host sends a PACKET on with the sender's EIN and name in place of its time and document.
                        int at = 9 + body[8];
                        Assert.Equal("doc", Encoding.ASCII.GetString(body, 9, body[8]));
                        Assert.Equal(new CRC32().ComputeHash(body.Skip(at + 8).ToArray()), body.Skip(at).Take(4));
                        // The host keeps everything from at onward and puts the four-byte EIN, the
                        // name length 4 and the name in front of it; the board reads these back as
                        // the packet's Owner.
                        body = ein.Concat(new byte[] { 4 }).Concat(Encoding.ASCII.GetBytes("Anna")).Concat(body.Skip(at)).ToArray();
                    }
                    // Every other command is passed back unchanged.
                    WriteFrame(back, frame.Item1, body);
                };
                // Forwards the packet and waits up to 5 seconds for the input manager to raise
                // Received, so a packet that is dropped or fails to build shows as a failed
                // TryTake.
                Func<PacketItem, PacketItem> pass = sent =>
                {
                    forward(sent);
                    PacketItem item;
                    Assert.True(received.TryTake(out item, 5000));
                    return item;
                };

                // An edit adding one line object, checking that a drawing object survives the
                // round trip and is rebuilt as a DrawLine.
                var record = new ActionRecord("doc", "page", DateTime.Now, new[] { ActionCommand.Add, ActionCommand.Object }, new object[] { new DrawObject[] { new DrawLine(Point.Empty, new Point(5, 5)) } });
                PacketItem packet = pass(new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_UNDO, record.TimeStamp, record));
                Assert.Equal(PipeCommand.PACKET, packet.PipeCommand);
                Assert.Equal(PacketCommand.PACKET_UNDO, packet.Command);
                Assert.Equal(new Owner(Encoding.ASCII.GetString(ein), "Anna"), packet.Owner);
                Assert.Equal("page", ((ActionRecord)packet.Object[0]).PageID);
                Assert.IsType<DrawLine>(((DrawObject[])((ActionRecord)packet.Object[0]).Objects[0])[0]);

                // 3 by 2 pixels at 32 bits take 3 * 2 * 4 = 24 bytes, filled with 0 to 23 so a
                // shuffled buffer would not compare equal.
                byte[] pixels = Enumerable.Range(0, 24).Select(i => (byte)i).ToArray();
                packet = pass(new PacketItem(PipeCommand.IMAGE, PacketCommand.PACKET_NONE, DateTime.Now, "d", "p", 3, 2, (byte)32, pixels));
                Assert.Equal(new object[] { "d", "p", 3, 2, 32, pixels }, packet.Object);
                Assert.Equal("Russian", pass(new PacketItem(PipeCommand.LANGUAGE, PacketCommand.PACKET_NONE, DateTime.Now, "Russian")).Object[0]);
                // The time of a GET_CHANGES is carried as its ticks, which come back as the long
                // 1234.
                Assert.Equal(1234L, pass(new PacketItem(PipeCommand.GET_CHANGES, PacketCommand.PACKET_NONE, new DateTime(1234), null)).Object[0]);
                Assert.Equal(PipeCommand.CLOSE_PROGRAM, pass(new PacketItem(PipeCommand.CLOSE_PROGRAM, PacketCommand.PACKET_NONE, DateTime.Now, null)).PipeCommand);

                // A packet that holds another type than the board's is dropped, not built.
                forward(new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_NORMAL, record.TimeStamp, record, new Version(1, 0)));
                // Had the dropped packet been built, this TryTake would get it instead of the
                // language packet and the check would fail.
                Assert.Equal("English", pass(new PacketItem(PipeCommand.LANGUAGE, PacketCommand.PACKET_NONE, DateTime.Now, "English")).Object[0]);

                // A command that hands on no packet does not hold back the next one read with it.
                byte[] frames = CloseDocAndLanguage("German");
                // Written straight to the board's input, not through forward, so both frames
                // arrive in one write.
                back.Write(frames, 0, frames.Length);
                PacketItem language;
                Assert.True(received.TryTake(out language, 5000));
                Assert.Equal("German", language.Object[0]);

                // Stopped, the ends connect again.
                input.Stop();
                output.Stop();
                // Disconnect frees the server ends to accept the restarted managers, and a fresh
                // task waits for both again.
                host.Disconnect();
                back.Disconnect();
                accepted = Task.Factory.StartNew(() => { host.WaitForConnection(); back.WaitForConnection(); }, TaskCreationOptions.LongRunning);
                output.Restart(5000);
                input.Restart(5000);
                Assert.True(accepted.Wait(5000));
                // One more round trip proves the restarted managers carry packets.
                Assert.Equal("Russian", pass(new PacketItem(PipeCommand.LANGUAGE, PacketCommand.PACKET_NONE, DateTime.Now, "Russian")).Object[0]);
                output.Stop();
            }
        }

        [Fact]
        public void ServerEndsReadEveryCommandAndTakeANewBoardAfterABrokenOne()
        {
            // Here the roles flip: the managers are the server ends, and the test plays the board
            // with client pipes on the same Out and In names.
            string name = "ChannelTests" + Guid.NewGuid().ToString("N");
            var input = new ServerPipeInPacketManager(name + "Out", 10);
            var output = new ServerPipeOutPacketManager(name + "In", 10);
            var received = new BlockingCollection<PacketItem>();
            input.Received += (sender, e) => Array.ForEach(e.Packets, received.Add);
            input.Start();
            output.Start();
            using (var board = new NamedPipeClientStream(".", name + "Out", PipeDirection.Out))
            {
                board.Connect(5000);
                // A command that hands on no packet does not hold back the next one read with it.
                byte[] frames = CloseDocAndLanguage("German");
                board.Write(frames, 0, frames.Length);
                PacketItem language;
                Assert.True(received.TryTake(out language, 5000));
                Assert.Equal("German", language.Object[0]);
            }

            // A board that broke off while the end wrote to it makes way for the next one.
            var sent = new[] { new PacketItem(PipeCommand.LANGUAGE, PacketCommand.PACKET_NONE, DateTime.Now, "Russian") };
            using (var board = new NamedPipeClientStream(".", name + "In", PipeDirection.In))
            {
                board.Connect(5000);
                // IsConnected is polled because the server accepts on its own thread; leaving the
                // using block then closes this board while the end still holds it.
                Assert.True(SpinWait.SpinUntil(() => output.IsConnected, 5000));
            }
            // The write to the closed board fails, and the end reports it by dropping IsConnected.
            output.Send(sent);
            Assert.True(SpinWait.SpinUntil(() => !output.IsConnected, 5000));
            // Restart puts the end back to waiting for a board, which the next client then
            // connects to.
            output.Restart();
            using (var board = new NamedPipeClientStream(".", name + "In", PipeDirection.In))
            {
                board.Connect(5000);
                Assert.True(SpinWait.SpinUntil(() => output.IsConnected, 5000));
                output.Send(sent);
                // Within bounds the read, so a Send that never reaches the new board fails the
                // test after 30 seconds.
                Assert.Equal(PipeCommand.LANGUAGE, Within(() => ReadFrame(board)).Item1);
            }

            output.Stop();
            input.Stop();
        }

        [Fact]
        public void StartChannelAnnouncesTheBoardSendsItsEditsAndAnswersTheHost()
        {
            // The Controller is the process-wide one, and its channel uses the fixed pipe names
            // TalsaRaOutPipe and TalsaRaInPipe, which the test creates before StartChannel.
            Controller contr = Controller.GetController();
            // The pipe names are machine-wide: test runs take turns through a port held while the test runs.
            var turn = new TcpListener(IPAddress.Loopback, 47611);
            // Up to 600 tries 100 ms apart wait about a minute for another run to release the
            // port; disposing turn.Server at the end of the using releases it.
            for (int i = 0; i < 600; i++)
                try { turn.Start(); break; } catch (SocketException) { Thread.Sleep(100); }
            using (turn.Server)
            using (var host = new NamedPipeServerStream("TalsaRaOutPipe", PipeDirection.In))
            using (var back = new NamedPipeServerStream("TalsaRaInPipe", PipeDirection.Out))
            {
                Task accepted = Task.Factory.StartNew(() => { host.WaitForConnection(); back.WaitForConnection(); }, TaskCreationOptions.LongRunning);
                contr.StartChannel();
                ClientPipeOutPacketManager output = contr.ClientPipeOutManager;
                try
                {
                    Assert.True(accepted.Wait(5000));
                    // The first frame the board writes on starting must be START_PROGRAM.
                    var frame = Within(() => ReadFrame(host));
                    Assert.Equal(PipeCommand.START_PROGRAM, frame.Item1);
                    Assert.Equal(new byte[] { 127, 0, 0, 1 }, frame.Item2);
                    // Answers are sent while the received packet is handled.
                    WriteFrame(back, PipeCommand.IS_CHANGES, BitConverter.GetBytes(0L));
                    // Frames the board writes meanwhile are skipped until the IS_CHANGES answer,
                    // whose body is one byte.
                    frame = Within(() => { var f = ReadFrame(host); while (f.Item1 != PipeCommand.IS_CHANGES) f = ReadFrame(host); return f; });
                    Assert.Single(frame.Item2);
                    // An edit the board logs reaches the host.
                    new ActionLog().AddAction(new ActionRecord("drawn", "page", DateTime.Now, new[] { ActionCommand.Add, ActionCommand.Object }, new object[] { new DrawObject[] { new DrawLine(Point.Empty, new Point(5, 5)) } }), true);
                    // Frames are skipped until a PACKET whose document name, with its length at
                    // byte 8 and its text from byte 9, is drawn.
                    Within(() => { var f = ReadFrame(host); while (f.Item1 != PipeCommand.PACKET || Encoding.ASCII.GetString(f.Item2, 9, f.Item2[8]) != "drawn") f = ReadFrame(host); return f; });
                }
                finally
                {
                    // Detaches the managers from the shared Controller before the pipes are
                    // disposed, so later tests find no channel set.
                    contr.ClientPipeOutManager = null;
                    contr.ClientPipeInManager = null;
                    output.Stop();
                }
            }
        }

        [Fact]
        public void ReceiveAddsOrReplacesAnImageAndAppliesAPeersRecords()
        {
            Controller contr = Controller.GetController();
            // Builds an IMAGE packet of width by height pixels at 4 bytes each. With empty
            // document and page IDs, Receive adds a document holding the image.
            Func<int, int, PacketItem> image = (width, height) => new PacketItem(PipeCommand.IMAGE, PacketCommand.PACKET_NONE, DateTime.Now, "", "", width, height, 32, new byte[width * height * 4]);
            contr.Receive(image(7, 2));
            // Last takes the newest document whose first page holds one 7 by 2 object, and throws
            // if Receive added none.
            DrawDoc doc = contr.Application.Documents.OfType<DrawDoc>().Last(d => d.Pages[0].Objects.Count == 1 && d.Pages[0].Objects[0].Size == new SizeF(7, 2));
            // The same EIN string as the ein bytes, used here as a peer.
            var peer = new Owner("\u007f\0\0\u0009", "Anna");
            DrawDoc peerDoc = new DrawDoc(new Size(50, 50), Color.White);
            try
            {
                // The same kind of packet carrying the new document's and page's IDs replaces the
                // image in place: the page count stays 1 and the only object takes the new 3 by 5
                // size.
                PacketItem replace = image(3, 5);
                replace.Object[0] = doc.ID;
                replace.Object[1] = doc.Pages[0].ID;
                contr.Receive(replace);
                Assert.Single(doc.Pages);
                Assert.Equal(new SizeF(3, 5), ((DrawImage)doc.Pages[0].Objects.Single()).Size);

                DrawLine line = new DrawLine(new Point(1, 1), new Point(9, 9));
                // Both records come in one call, in this order: first the opening of peerDoc, then
                // the addition of a line to its first page.
                contr.Receive(new[] {
                    new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_NORMAL, DateTime.Now, new ActionRecord(peerDoc.ID, null, DateTime.Now, new[] { ActionCommand.Open, ActionCommand.Document }, new object[] { peerDoc })) { Owner = peer },
                    new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_NORMAL, DateTime.Now, new ActionRecord(peerDoc.ID, peerDoc.Pages[0].ID, DateTime.Now, new[] { ActionCommand.Add, ActionCommand.Object }, new object[] { new DrawObject[] { line } })) { Owner = peer } });
                // Receive keeps the sent instances: the opened document and the added line are the
                // same objects, and the document takes the packets' Owner.
                Assert.Same(peerDoc, contr.Application.Documents[peerDoc.ID]);
                Assert.Equal(peer, peerDoc.Owner);
                Assert.Same(line, peerDoc.Pages[0].Objects.Single());
            }
            finally
            {
                // The shared Controller would otherwise keep both documents, and later searches
                // such as the Last above could find them.
                contr.Application.Documents.Remove(doc);
                contr.Application.Documents.Remove(peerDoc);
            }
        }
    }
}
