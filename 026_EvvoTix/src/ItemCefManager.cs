/*
 * Builds a login-carrying page link for a web item, but only while a user is logged in. It forms
 * an Authorization header for a GET on "/" against the login host, then appends request_uri and
 * host fields. The result is Base64-encoded and stored as uckey, and is also appended to urlPath.
 */
using PriviZo.Network.Login;
using System;
using System.Text;
using UnityEngine;

namespace EvvoTix
{
    /// <summary>
    /// 100毛币抽奖扩展解析
    /// </summary>
    public static class ItemCefManager
    {
        /// <summary>
        /// 实现抽奖跳转参数拼接
        /// </summary>
        /// <param name="itemData"></param>
        public static void CreateLotteryURL(this ItemDataCefWeb itemData)
        {
            // When not logged in, uckey and urlPath keep their old values, so fresh data keeps
            // empty strings and ItemCefWeb.Play opens nothing.
            if (LoginModule.Instance.isLogin)
            {
                string host = LoginModule.Instance.GetUCHost(); //获取UC服务器地址;
                //授权头部header
                string header = "Authorization:" + LoginModule.Instance.GetLoginHeader(BestHTTP.HTTPMethods.Get, "/", host);
                string data = header + ",request_uri=\"/\",host=\"" + host + "\"";
                string url_convert = data;
                itemData.uckey = Convert.ToBase64String(Encoding.Default.GetBytes(url_convert)); //修改URL:
                itemData.urlPath = "https://draw.example/#/login/" + itemData.uckey;
            }
        }
    }
}
