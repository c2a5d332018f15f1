/*
 * Two values, normal and QuestionResponse, fixed as 0 and 1.
 */
namespace AIAssistant
{
    public enum SpeakType
    {
        normal = 0,
        QuestionResponse = 1
    }
}
