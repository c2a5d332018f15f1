namespace AgentSystem
{
    /// <summary>
    /// A control message's second flag, beside ControlChannel.ControlType: the server's reply that made the control
    /// channel (carrying the player id), and the client's notice that an agent channel is made (CREATE_SUCCESS).
    /// </summary>
    public enum ControlMessageType : byte
    {
        C2C_REQ_NEWAGENT = ControlChannel.ControlType.CREATE_SUCCESS,
        C2C_ACK_CREATECHANNEL = 5,
    }
}
