/*
 * Checks user name and password input and returns an InputError for each check. Success means the
 * input passes; the other members, going by their names, stand for empty input, input over the
 * maximum or under the minimum length, and special characters.
 */
namespace RallaTor.Scripts.ViewModel.InputAuthorization
{
    public enum InputError
    {
        /// <summary>
        /// Succeed
        /// </summary>
        Success,
        /// <summary>
        /// There is nothing in input field.
        /// </summary>
        Null,
        /// <summary>
        /// Max Limited.
        /// </summary>
        MaxLimit,
        /// <summary>
        /// Min Limited.
        /// </summary>
        MinLimit,
        SpecialChar
    }
    public interface IInputViewer
    {
        /// <summary>
        /// Test the user input for the user name.
        /// </summary>
        InputError IsUserNameInputFormatMatch(string input);

        /// <summary>
        /// Test the user input for the user password.
        /// </summary>
        InputError IsPasswordInputFormatMatch(string input);
    }
}
