/*
 * Serializable shapes of the login configuration JSON that ConfigManager reads: a root holding
 * third-party login entries, the location list and general login settings. Each third-party entry
 * shares display fields from an abstract base and maps itself to a LoginModule.ThirdPlatformType
 * through GetTpType, so callers can treat all platforms alike. OrganizationConfig names the
 * organization a login targets, and its isVOrg flag makes UcThirdPartyLogin use VLoginModule
 * instead of LoginModule.
 */
using System;
using System.Collections.Generic;
using PriviZo.Network.Login;
using UnityEngine;

namespace RallaTor.Scripts.Data
{
    [System.Serializable]
    public class ConfigData
    {
        public ThirdPlatLogin ThirdPlatLogin;

        public RallaTor.Scripts.Location.LocationListModel Location;

        public LoginGeneral loginGeneral;
    }

    [System.Serializable]
    public class LoginGeneral
    {
        public string language_code;
    }

    [Serializable]
    public class OrganizationConfig
    {
        public string org_name;
        public string org_id;
        public bool useConfig;
        public bool isVOrg = false;
        /// <summary>
        /// Declaring the name constructor removes the implicit parameterless one, so this empty one
        /// is written out to keep new OrganizationConfig() available.
        /// </summary>
        public OrganizationConfig()
        {
        }

        public OrganizationConfig(string org_name)
        {
            this.org_name = org_name;
        }
    }

    [Serializable]
    public class ThirdPlatLogin
    {
        public FacebookConfig facebook;
        public WeiboConfig weibo;
        public WeChatConfig wechat;
        public QQConfig qq;
        public EdmodoConfig edmodo;
    }


    [Serializable]
    public abstract class ThirdPlatLoginBaseData
    {
        public string name;
        public string icon_normal;
        public string icon_hover;
        public string icon_press;
        public string icon_disable;
        public string tip;

        /// <summary>
        /// Each subclass returns a fixed platform type, except WeChat, whose result depends on
        /// useLocal.
        /// </summary>
        public abstract LoginModule.ThirdPlatformType GetTpType();
    }

    [Serializable]
    public class FacebookConfig : ThirdPlatLoginBaseData
    {
        public string client_id;
        public string redirect_uri;
        public string state;
        public string org_name;


        public override LoginModule.ThirdPlatformType GetTpType()
        {
            return LoginModule.ThirdPlatformType.FACEBOOK;
        }
    }

    [Serializable]
    public class WeiboConfig : ThirdPlatLoginBaseData
    {
        public override LoginModule.ThirdPlatformType GetTpType()
        {
            return LoginModule.ThirdPlatformType.SINAWB;
        }
    }

    [Serializable]
    public class WeChatConfig : ThirdPlatLoginBaseData
    {
        public string app_id;
        public string app_secret;
        public string redirect_uri;
        public string state;
        public bool useLocal;
        public string org_name;
        public override LoginModule.ThirdPlatformType GetTpType()
        {
            // useLocal picks the client-side WEIXIN type; when it is false, or absent from the
            // JSON and so left at false, WEIXINSERVER is returned.
            if (useLocal)
            {
                return LoginModule.ThirdPlatformType.WEIXIN;
            }
            return LoginModule.ThirdPlatformType.WEIXINSERVER;
        }
    }

    [Serializable]
    public class QQConfig : ThirdPlatLoginBaseData
    {
        public override LoginModule.ThirdPlatformType GetTpType()
        {
            return LoginModule.ThirdPlatformType.QQ;
        }
    }

    [Serializable]
    public class EdmodoConfig : ThirdPlatLoginBaseData
    {
        public string org_name;
        public override LoginModule.ThirdPlatformType GetTpType()
        {
            return LoginModule.ThirdPlatformType.EDMODO;
        }
    }
    
    [Serializable]
    public class CountryCodesConfig
    {
        /// <summary>
        /// Per-location list, referenced from LocationModel.CountryCodesConfig.
        /// </summary>
        public List<CountryCodeData> CountryCodes;
    }
    
    [Serializable]
    public class CountryCodeData
    {
        public string CountryCodeId;
        public string CountryName;
        public string CountryText;
        public string CountryCode;
    }
}
