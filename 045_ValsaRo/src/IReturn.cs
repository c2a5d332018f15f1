namespace ValsaRo
{
    /// <summary>
    /// A view that handles the back key while it is the last one registered with ResponseReturn.
    /// </summary>
    interface IReturn
    {
        void OnReturn();
    }
}
