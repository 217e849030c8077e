/*
 * Declares the pipe command codes, the packet command kinds and the delegate for handlers that
 * receive PacketEventArgs; both enums are marked Serializable so their values can be serialized.
 */
namespace TalsaRa
{
    #region Using Directives
    
    using System;

    using DocOrg;
    using ScanLib;
    
    using ToolkitLib;

    #endregion

    #region Enumerators

    /// <summary>
    /// Pipe command.
    /// </summary>
    [Serializable( )]
    public enum PipeCommand
    {
        START_PROGRAM = 0,
        CLOSE_PROGRAM = 1,
        PACKET = 2,
        PACKETS = 3,
        GET_CHANGES = 4,
        IS_CHANGES = 5,
        LANGUAGE = 6,
        IMAGE = 7,
        CLOSE_DOC = 8,
        REMOVE_PAGE = 9,
        /// <summary>
        /// SEND_DATA sits at 255, the largest byte value, apart from the other codes at 0 through
        /// 9.
        /// </summary>
        SEND_DATA = 255
    }

    /// <summary>
    /// Packet command.
    /// </summary>
    [Serializable( )]
    public enum PacketCommand
    {
        PACKET_NORMAL = 0,
        PACKET_UNDO = 3,
        PACKET_REDO = 4,
        /// <summary>
        /// PACKET_NONE has no explicit value, so it takes 5, one past PACKET_REDO.
        /// </summary>
        PACKET_NONE
    }

    #endregion

    #region Delegate : PacketEventHandler

    public delegate void PacketEventHandler( object sender, PacketEventArgs e );

    #endregion
}
