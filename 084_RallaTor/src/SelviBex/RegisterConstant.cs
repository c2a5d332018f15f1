/*
 * Holds the string keys used by a registration flow, so callers share one spelling of each key
 * instead of repeating literals. Because these are const, each value is copied into the assemblies
 * that use it, so a change here only takes effect in those assemblies after they are rebuilt.
 */
namespace SelviBex
{
	public static class RegisterConstant
	{
		/// <summary>
		/// These two keys carry a regist_ prefix, unlike the plain lower-case keys below.
		/// </summary>
		public const string Protocol_Agree = "regist_protocolAgree";
		public const string Protocol_ContentPath = "regist_protocolContentPath";

		public const string Sure = "sure";
		public const string EMAIL_ADDRESS = "email_address";
		public const string ENTER_PASSWORD = "enter_password";
		public const string ENTER_CONFIRM_PASSWORD = "enter_confirm_password";
		public const string REGISTERNOW = "register_now";
		public const string RETURN = "return";
		public const string REGISTER_SUCCESS = "register_success";

		public const string EMAIL_CANNOT_BE_EMPTY = "email_cannot_be_empty";
		public const string PASSWORD_LENGTH_LESS_THAN_6 = "password_length_less_than_6";
		public const string PASSWORD_INCORRECT = "password_incorrect";

		/// <summary>
		/// Keys for registering by mobile number, with separate send and resend entries for the SMS
		/// code.
		/// </summary>
		public const string ENTER_MOBILE = "enter_mobile";
		public const string PICTURE_VERIFICATION_CODE = "picture_verification_code";
		public const string SMS_VERIFICATION_CODE = "sms_verification_code";
		public const string MOBILE_CANNOT_BE_EMPTY = "mobile_cannot_be_empty";
		public const string SMS_SEND = "sms_send";
		public const string SMS_RESEND = "sms_resend";
		
		/// <summary>
		/// Values in this group use an upper-case UC/ prefix with a slash, a different shape from
		/// the keys above.
		/// </summary>
		public const string UC_EMAIL_FORMAT_INVALID = "UC/EMAIL_FORMAT_INVALID";
		public const string UC_EMAIL_HAS_REGISTER = "UC/EMAIL_HAS_REGISTER";
		public const string UC_REGISTER_OVER_SUM = "UC/REGISTER_OVER_SUM";
		public const string UC_PHONE_NUMBER_FORMAT_INVALID = "UC/PHONE_NUMBER_FORMAT_INVALID";
		public const string UC_PHONE_HAS_REGISTER = "UC/PHONE_HAS_REGISTER";
		public const string UC_SMS_SEND_FAILURE = "UC/SMS_SEND_FAILURE";
		public const string UC_SMS_OVER_SUM = "UC/SMS_OVER_SUM";
		public const string UC_SMS_OVER_FREQUENT = "UC/SMS_OVER_FREQUENT";
		public const string UC_SMS_EXPIRED = "UC/SMS_EXPIRED";
		public const string UC_SMS_INVALID = "UC/SMS_INVALID";

		public const string UC_SMSCODE_ERROR_OVER_SUM = "UC/SMSCODE_ERROR_OVER_SUM";
	}
}
