/*
 * A serializable packet entry that holds a command, a timestamp and a payload array. Owner and
 * PipeCommand are kept in NonSerialized fields, so they are dropped by binary serialization and
 * come back null after deserialization.
 */
using System;
using DocOrg;

namespace TalsaRa
{
    [Serializable]
    public sealed class PacketItem
    {
        [NonSerialized] private Owner owner;
        [NonSerialized] private PipeCommand pipeCommand;

        /// <summary>
        /// The params argument lets callers pass payload values inline. With none, Object becomes
        /// an empty array.
        /// </summary>
        public PacketItem(PipeCommand pipeCommand, PacketCommand command, DateTime timeStamp, params object[] obj)
        {
            PipeCommand = pipeCommand;
            Command = command;
            TimeStamp = timeStamp;
            Object = obj;
        }

        public PacketCommand Command { get; set; }

        public object[] Object { get; set; }

        public DateTime TimeStamp { get; set; }

        public Owner Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public PipeCommand PipeCommand
        {
            get { return pipeCommand; }
            set { pipeCommand = value; }
        }
    }
}
