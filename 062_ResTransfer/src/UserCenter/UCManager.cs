/*
 * Holds the signed-in user's session for the user center. The single static instance logs in
 * through UcClient, keeps the returned UcMacToken and a UcUser built from it, and supplies the
 * token when SecurityTaldanexApiClient signs requests. A successful login also seeds NetworkTime
 * with the server's clock, so nonces and Now follow server time. The constructor initializes
 * BestHTTP and sets the process-wide ServicePointManager certificate validation callback, which
 * then applies to every HttpWebRequest in the process.
 */
using System;
using System.Linq.Expressions;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

namespace ResTransfer.UserCenter
{
    public class UCManager
    {
        /// <summary>
        /// Created eagerly when the class is first used, so the global setup in the constructor
        /// runs once, at that moment.
        /// </summary>
        public static UCManager Instance = new UCManager
        {
            UcClient = new UcClient()
        };

        /// <summary>
        /// Receives the user on success. On failure it receives null with an error text:
        /// LoginErrorCode when no token came back, otherwise the token's Code.
        /// </summary>
        public delegate void LoginFinished(UcUser ucUser, string error);

        public delegate void LoginResult(int code);

        //UC-Client
	    protected UcClient UcClient { get; set; }

		private UcMacToken macToken ;
        private UcUser ucUser;

	    private const string LoginErrorCode = "Login_Fail_Info";

        private readonly object syncObj = new object();

		protected UCManager()
		{
		    UcRealm = "taldanex.nd";
            HTTPManager.Setup();
            ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
		}

	    public void Init()
	    {
	        
        }
		/// <summary>
		/// A name mismatch or a missing certificate is always rejected. For other errors, each
		/// chain status other than RevocationStatusUnknown triggers a rebuild of the chain with
		/// online revocation checking that ignores unknown revocation states, and any failed
		/// rebuild rejects the certificate.
		/// </summary>
		public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			bool isOk = true;
			if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
			{
				return false;
			}
			// If there are errors in the certificate chain, look at each error to determine the cause.
			if (sslPolicyErrors != SslPolicyErrors.None)
			{
				for (int i = 0; i < chain.ChainStatus.Length; i++)
				{
					if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
					{
						chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
						chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
						chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
						chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreEndRevocationUnknown | X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown | X509VerificationFlags.IgnoreRootRevocationUnknown;
						bool chainIsValid = chain.Build((X509Certificate2)certificate);
						if (!chainIsValid)
						{
							isOk = false;
						}
					}
				}
			}
			return isOk;
		}

		public string UcRealm { get; set; }

		public void Login(string loginName, string password, string orgName=null, string imei=null, string deviceType=null, string deviceDesc=null,  LoginFinished finished=null)
		{
			// Only spaces are trimmed from the login name; tabs and other whitespace remain.
			loginName = loginName.Trim(new[] { ' ' });
		    UcClient.Login(loginName, password, orgName, imei, deviceType, deviceDesc, ((UcMacToken ucToken) =>
		    {
		        if (ucToken == null)
		        {
                    if (finished != null)
                    {
                        finished(null, LoginErrorCode);
                    }
		            return ;
		        }
		        // A token carrying a non-empty Code is treated as a refusal and is not stored.
		        if (!string.IsNullOrEmpty(ucToken.Code))
		        {
                    if (finished != null)
                    {
                        finished(null, ucToken.Code);
                    }
		            return;
		        }
                // State changes only after both checks pass, so a failed login keeps the previous
                // token and user.
                macToken = ucToken;
                NetworkTime.Init(macToken.ServerTime);
                ucUser = new UcUser { UserId = ucToken.UserId };
                if (finished != null)
		                {
		                    var user = new UcUser
		                    {
		                        UserId = ucToken.UserId,
		                    };
                            finished(user, "");
		                }

		    }));
		}




        public UcUser CurrentUser
        {
            get { return ucUser; }
        }



        /// <summary>
        /// Returns the stored token whatever hasInit is; it is null until a login succeeds or
        /// SetUcMacToken runs.
        /// </summary>
        public UcMacToken GetMacToken( bool hasInit = true)
        {
            return macToken;
        }

        public void SetUcMacToken(UcMacToken token)
        {
            macToken = token;
        }
	    
		public DateTime Now { get { return NetworkTime.Now; } }


        /// <summary>
        /// Blocks on UcClient.RefreshTokenSync with the token's RefreshToken and returns null if
        /// that call fails.
        /// </summary>
        protected virtual UcMacToken RefreshToken(UcMacToken token)
		{
			return UcClient.RefreshTokenSync((token.RefreshToken));        
		}

		/// <summary>
		/// True when two hours or less remain by server time, expired tokens included. Example:
		/// ExpiresAt 1.5 hours after Now gives 1.5 &lt;= 2, so the result is true.
		/// </summary>
		protected virtual bool ShouldRefreshToken(UcMacToken token)
		{
			return (token.ExpiresAt - Now).TotalHours <= 2;
		}
    }
}
