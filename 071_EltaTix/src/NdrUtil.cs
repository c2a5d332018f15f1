/*
 * Turns a resource directory or link plus an integer media type into something a CEF browser can
 * load. Url chooses by NdrType: course and word-card types get the player page under the package
 * directory, while Swf and custom types pass the parameter through unchanged. ResUrl, used only
 * for word cards, reads metadata.json from the resource directory, builds an ampersand-separated
 * key=value link, converts it into a JSON payload with SplitToJson and wraps that in a JavaScript
 * player.addTool call. SetPackageDir must run before any path is built, or every path starts at
 * "/".
 */
using UnityEngine;
using System;
using System.IO;
using LitJson;

class NdrUtil
{
    /// <summary>
    /// Package directory shared by every static method here; it stays empty until SetPackageDir is
    /// called.
    /// </summary>
    static string _moduleDir = string.Empty;
    public static void SetPackageDir(string moduleDir)
    {
        _moduleDir = moduleDir;
    }

    /// <summary>
    /// Returns the play url by local directory for an specified media type.
    /// </summary>
    /// <param name="param">ndr resource local directory or link url.</param>
    /// <param name="mediaType">media type value.</param>
   /// <returns> url to play by cef.</returns>
    public static string Url(string param, int mediaType)
    {
        string playUrl = string.Empty;
        NdrType ndrType = MediaTypeToNdrType(mediaType);
        // MediaTypeToNdrType returns only these four values, so one case always assigns; for
        // example 74 gives CoursePlay and a player page whose main parameter points at param.
        switch (ndrType)
        {
            case NdrType.CoursePlay:
            case NdrType.WordCard:
                playUrl = NdrUrl(param, ndrType);
                break;
            case NdrType.Swf:
            case NdrType.CustomUrl:
                playUrl = param;
                break;
        }
        return playUrl;
    }

    /// <summary>
    /// Construct ndr url link with the specified MediaType.
    /// </summary>
    /// <param name="localdir">Physical Path( Absolute Path ) of resource.</param>
    /// Only word resources produce a link.
    public static string ResUrl(string localdir, int mediaType)
    {
        string resLink = string.Empty;
        NdrType ndrType = MediaTypeToNdrType(mediaType);
        // Only media type 73 maps to WordCard; every other type returns an empty string. The
        // key=value link is built first, then turned into the addTool script.
        if (ndrType == NdrType.WordCard )
        {
            resLink = GetWordCardPlayerPath(GetWordCardLinkByPhycisPath(localdir));
        }
        
        return resLink;
    }

    public static NdrType MediaTypeToNdrType(int mediaType)
    {
        // 70 and any unlisted value give CustomUrl, 71 gives Swf, 72 and 74 give CoursePlay, and
        // 73 gives WordCard.
        if (mediaType == 70)
            return NdrType.CustomUrl;
        else if (mediaType == 71)
            return NdrType.Swf;
        else if (mediaType == 74 || mediaType == 72)
            return NdrType.CoursePlay;
        else if (mediaType == 73)
            return NdrType.WordCard;
        else
            return NdrType.CustomUrl;
    }

    /// <summary>
    /// get the tools directory under application installation directory.
    /// </summary>
    /// <returns>the directory contain all ndr tools like exercise tools etc.</returns>
    public static string GetPackageDir()
    {
        // The slash is always appended, so callers add relative paths without a leading slash;
        // with no directory set the result is just "/".
        return _moduleDir + @"/";
    }

    static private string NdrUrl(string localdir, NdrType type)
    {
        string playUrl = string.Empty;
        // Both player types load the same index.html and differ only in the query string.
        string ndrPath = GetPackageDir() + "nodejs/app/player/index.html";
        switch (type)
        {
            case NdrType.CoursePlay:
                // localdir goes after "main=/" so the player loads main.xml from inside that
                // resource directory.
                playUrl = ndrPath + "?main=/" + localdir + "/main.xml&sys=pptshell&hidePage=footer&_lang_=zh_CN&loadSendQuestion=false";
                break;
            case NdrType.WordCard:
                // The word-card page ignores localdir; the resource itself reaches the player
                // through the addTool script built by ResUrl.
                playUrl = ndrPath + "?sys=pptshell&transparent=true&loadconfig=true&hide_toolbar=truer&_lang_=zh_CN";
                break;
        }
        return playUrl;
    }

    static private string GetWordCardPlayerPath(string linkpath)
    {
        LogHelper.Log("--------------GetWordCardPlayerPath: "+ linkpath, LogHelper.LogType.Info);
        string Path=string.Empty;
        // A null or empty link returns an empty string, so the caller gets no script.
        if (!string.IsNullOrEmpty(linkpath))
        {
            JsonData data = new JsonData();
            // For "eventName=ShowWordCard&identify=X&resourceRoot=D&content=JuniorGrade" this
            // yields four pairs: eventName lands at the top level and the other three under
            // eventData.
            string[] pairs = linkpath.Split('&');
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] keyvalue = pairs[i].Split('=');//there may be "=" in resourcepath
                SplitToJson(data, keyvalue[0], keyvalue[1]);
            }
            // Set after parsing, so it overrides any scene value that came from the link.
            data["eventData"]["scene"] = "InClass";
            string json = data.ToJson();
            string toolpath = GetPackageDir() + "nodejs/app/player/configuration/../ref/modules/ChineseWordCard/tool.xml";
            // The JSON object is embedded as a literal argument of addTool; the done callback
            // calls CoursePlayer.invokeMethodPPT only when CoursePlayer is defined on the page.
            Path = "player.addTool('file:///" + toolpath + "'," + json + ").done(function(tool){if(typeof CoursePlayer == 'object'){CoursePlayer.invokeMethodPPT('','');}});";
        }
        return Path;
    }

    static private void SplitToJson(JsonData data, string key, string value)
    {
        // eventName is the only top-level key; every other key is nested under eventData, which is
        // created on first use.
        if (key == "eventName")
        {
            data[key] = value;
        }
        else
        {
            if (key == "resourceRoot")
            {
                value = value.Replace("\\", "/");
                value = "file:///" + value;
            }
            if (!data.ContainsKey("eventData"))
            {
                data["eventData"] = new JsonData();
            }
            data["eventData"][key] = value;
        }
    }

    static private string GetWordCardLinkByPhycisPath(string physicPath)
    {
        string szPath = string.Empty;
        string link = string.Empty;
        string metadataInfo = string.Empty;
        try
        {
            // metadata.json must sit directly inside the resource directory.
            string metadataPath = physicPath + "/metadata.json";
            StreamReader mataFile = new StreamReader(metadataPath);
            string contents = string.Empty;
            // Lines are joined without newlines; the loop ends after ReadLine returns null at end
            // of file.
            while (contents != null)
            {
                contents = mataFile.ReadLine();
                metadataInfo += contents;
            }
            mataFile.Close();

            JsonData dJson = JsonMapper.ToObject(metadataInfo);
            if (dJson.ContainsKey("preview"))
            {
                if (dJson["preview"].Count > 0)
                {
                     szPath = dJson["preview"][0].ToString();
                     // The first preview entry has its ${ref-path} placeholder removed and is
                     // placed under the directory's _ref folder.
                     szPath = szPath.Replace("${ref-path}", string.Empty);
                     szPath = physicPath + "/_ref" + szPath;
                }
            }

            string identify = string.Empty;
            if (dJson.ContainsKey("identifier"))
            {
                identify = dJson["identifier"].ToString();
            }

            // eventName and content are fixed, identify is empty when the metadata has no
            // identifier, and resourceRoot is the raw physical path that SplitToJson later turns
            // into a file URL.
            link = string.Format("eventName=ShowWordCard&identify={0}&resourceRoot={1}&content=JuniorGrade", identify, physicPath);

        }
        catch (Exception)
        {

        }
        // If reading or parsing fails, link stays empty and GetWordCardPlayerPath then returns an
        // empty script.
        return link;
    }
}
