using System;
namespace BelbeNix.Connections.New.TcpChannel
{
    /// <summary>
    /// remarks: all exceptions in TCP are defined here.
    /// </summary>
    #region Exceptions
    public class ChannelException : Exception
    {
        /// <summary>
        /// Thrown when a request cannot be sent because no active connection exists.
        /// </summary>
        public ChannelException(string msg) : base (msg) {}
    }
    #endregion
}
