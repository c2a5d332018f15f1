namespace ValsaRo
{
    /// <summary>
    /// One of the services AppManager starts in order with its temporary folder and releases in reverse.
    /// </summary>
    interface IComponent
    {
        void Init(string tempDirctory);

        void Release();
    }
}
