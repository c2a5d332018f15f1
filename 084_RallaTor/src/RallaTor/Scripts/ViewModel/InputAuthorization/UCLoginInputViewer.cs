/*
 * Checks login input. The password check and the user name check both return InputError.Null for a
 * null or empty string and InputError.Success for anything else; no other format rule is applied.
 */
using Autofac;
using RallaTor.Scripts.Settings;




namespace RallaTor.Scripts.ViewModel.InputAuthorization
{
    [Register]
    public class UCLoginInputViewer : IInputViewer
    { 

        public InputError IsPasswordInputFormatMatch(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return InputError.Null;
            }
            return InputError.Success;
        }

        public InputError IsUserNameInputFormatMatch(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return InputError.Null;
            }
            return InputError.Success;
        }
     
    }
}
