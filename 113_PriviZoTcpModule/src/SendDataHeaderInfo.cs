/*
 * Holds, as public fields with no logic, a command, identifiers, type codes, a sequence number and
 * a byte payload.
 */
namespace PriviZo.TcpModule
{
    public partial class SendDataHeaderInfo
    {
        public RoomServerCommand command;
        public string pptID;
        public uint pptShellType;
        public string controllerID;
        public uint controllerType;
        public byte[] dataContent;
        public uint msgSeqID;
    }
}
