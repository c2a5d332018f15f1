namespace PriviZo.TcpModule
{
    /// <summary>
    /// One subject tool of the phone's tool bar: its id and whether it is offered.
    /// </summary>
    public class SubjectToolPackage
    {
        public int ToolId;
        public bool IsOpen;

        public SubjectToolPackage(int toolId, bool isOpen)
        {
            ToolId = toolId;
            IsOpen = isOpen;
        }
    }
}
