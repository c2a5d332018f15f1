namespace EltaTix
{
    /// <summary>
    /// Codes MobileModel hands to OnReceiveModelEvent; ModelController inserts the model for code 1.
    /// </summary>
    public enum MobileEventCode
    {
        MOBILE_GET_MODEL_CODE = 1,
    }
}
