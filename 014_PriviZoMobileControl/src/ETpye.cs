namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "type" of an EAction.AI pass-through message, as the decimal string of the value in both directions.
    /// AI and AIPosition go both ways; the phone sends AICommand, Video and AIAction; the PC sends the rest.
    /// </summary>
    public enum ETpye
    {
        /// <summary>
        /// The AI's state: "status" (EAIStatus from the phone, EHideState from the PC), "ai" (EAIExist), "x", "y".
        /// </summary>
        AI = 0,

        /// <summary>
        /// A spoken command from the phone: "semantic" intents with their "slots".
        /// </summary>
        AICommand = 1,

        /// <summary>
        /// A video command from the phone ("telecontrol", EVideo); the PC answers with the page's video:
        /// "videoid", "status" ("0" none, "1" playing, "2" paused), "isfullscreen".
        /// </summary>
        Video = 2,

        /// <summary>
        /// An AI action from the phone ("telecontrol", EAIAction).
        /// </summary>
        AIAction = 3,

        /// <summary>
        /// Where the AI stands on the screen: "x", "y" (from the top) and "islast" (EPositionReach).
        /// </summary>
        AIPosition = 4,

        /// <summary>
        /// The PC closes: "appstatus".
        /// </summary>
        AIClose = 5,

        /// <summary>
        /// The AI's size: "aiscale" (EAIScale).
        /// </summary>
        AIScale = 6,

        /// <summary>
        /// The PC's window: "windowstatus" (EWindowStatus).
        /// </summary>
        WindowStatus = 7,

        /// <summary>
        /// The result of a video command: "pcback" (EVideoOperationStatus).
        /// </summary>
        VideoOperation = 8,
    }
}
