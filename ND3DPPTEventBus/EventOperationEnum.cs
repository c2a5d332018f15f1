namespace ND3DPPTEventBus
{
    /// <summary>
    /// What an event on the editor's event bus asks or answers.
    /// </summary>
    public enum EventOperationEnum
    {
        RequestHideItem,
        AnswerHideItem,
    }
}
