/*
 * Declares the connection states a channel reports, the callback that passes one of them with a
 * text description, and a one-method contract for objects that take incoming messages.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using BelbeNix.Connections;

namespace BelbeNix.TcpChannel
{
    #region Tcp通道状态及通知事件定义
    /// <summary>
    /// Values count up from zero in declared order, so casting to int gives 0 to 3.
    /// </summary>
    public enum CHANNELSTATUS
    {
        CONNECTION_ESTABLISHED = 0, // 建立Tcp连接成功
        CONNECTION_LOST,     // 所有Tcp连接断开(未知原因)
        CONNECTION_DICONNECTED, // 所有Tcp连接断开(用户行为)
        CONNECTION_DISONNECTED_BECAUSE_OF_HANDSHAKING_FAILED, // 通道初始化时出现异常情况(如非法客户端企图连接)
    }

    public delegate void ChannelEventHandler(CHANNELSTATUS status, string description);
    #endregion

    #region 接口
    public interface IMessageHandler
    {
        void ProcessMessage(object msg);
    }
    #endregion
}
