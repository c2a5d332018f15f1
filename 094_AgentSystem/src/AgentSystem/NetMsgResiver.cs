/*
 * Declares networking contracts: a notifier that receives connection open, close and raw message
 * events and is given callbacks for sending bytes, IP lookup and kicking out. It also declares
 * tags for message, replication and property types, and structs that pair a type tag with a value
 * or a one-byte head with payload bytes.
 */
using System;

namespace AgentSystem
{
    public interface IPerProcessProtocol
    {
        byte[] ToBytes();
    }

    internal enum ReplicateType : byte
    {
        NONE,
        RPC,
        PROPERTY,
        BARRIER,
    }

    public interface INetMsgNotifyer
    {
        void OnOpen();
        void OnClose();
        void OnMessage(byte[] msg);
        void RegisterSend(Action<byte[]> sender);
        void RegisterGetIp(GetIPAddress getIp);
        void RegisterKickout(Action kickOut);
    }

    /// <summary>
    /// Backed by byte, so each tag fits in a single byte.
    /// </summary>
    public enum MessaegType : byte
    {
        NONE,
        CREATE,
        RPC_CLIENT,
        RPC_SERVER,
        RPC_BROADCAST,
        PROPERTY,
    }

    public enum PROPERTY_TYPE
    {
        None,
        BOOL,
        INT32,
        DOUBLE,
        STRING,
        SINGLE,
        LUATABLE,
        AGENT,
        VECTOR3,
        QUAT
    }

    public struct arg
    {
        public PROPERTY_TYPE type;
        public object value;
    }

    public struct Packet
    {
        public byte head;
        public byte[] data;
    }
}
