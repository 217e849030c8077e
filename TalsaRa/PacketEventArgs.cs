using System;

namespace TalsaRa
{
    /// <summary>
    /// Аргументы события передачи пакета
    /// </summary>
    public class PacketEventArgs : EventArgs
    {
        /// <summary>
        /// Конструктор класса PacketEventArgs
        /// </summary>
        public PacketEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Пакет данных
        /// PacketItem[]
        /// </summary>
        public PacketItem[] Packets
        {
            get;
            set;
        }
    }
}
