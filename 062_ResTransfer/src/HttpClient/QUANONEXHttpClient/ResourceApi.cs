/*
 * Singleton helper around resource-service requests. It forwards upload and relation queries to
 * the request interface and makes blocking HTTP calls for file deletion and tag lookup. It also
 * picks usable file and preview locations from resource metadata, derives unique names, and
 * converts between the wire body types and ResourceInfoData. Asynchronous methods report through
 * optional callbacks. GetResRelationsList recurses through related resources and shares one
 * listTask list to avoid revisiting ids. The two ResourceInfoData converters add and strip the
 * ${ref-path} prefix on tech locations and encode tag lists as bracketed strings.
 */
using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using ResTransfer.Common;
using ResTransfer.Common.RequestInterface;
using UnityEngine;
using System.Threading;
using System.Text.RegularExpressions;
using ResTransfer.HttpClient.QUANONEXHttpClient.Bean;

namespace ResTransfer.HttpClient.QUANONEXHttpClient
{
    public class ResourceApi
    {
        /// <summary>
        /// Public and writable, so callers can replace the shared object. Instance creates it
        /// lazily, without locking.
        /// </summary>
        public static ResourceApi instance;
        public static ResourceApi Instance
        {
            get {
                if (instance == null) {
                    instance = new ResourceApi();
                }
                return instance;
            }
        }

        /// <summary>
        /// Base address used only by GetTags.
        /// </summary>
        private string m_strTagHost = "http://resource-tags.example/";

        public delegate void GetUploadResponceFinish(UploadResponceBody info);

        public delegate void GetDownloadResponFinished(DownloadResponceBody info);

        public ResourceApi()
        {
            // In the Windows editor only, one object of each body type is created and then
            // discarded. Nothing here is stored on the instance.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                ResCategoryBody resCategoryBody = new ResCategoryBody();
                ResCategoryItem resCategoryItem = new ResCategoryItem();
                LifeCycleItem lifecycleItem = new LifeCycleItem();
                EducationInfoItem eduInfo = new EducationInfoItem();
                CopyRightItem copRight = new CopyRightItem();
                RequirementItem reqItem = new RequirementItem();
                TechInfoItem techInfoItem = new TechInfoItem();
                CategoryItem categoryItem = new CategoryItem();
                CoverageItem coverageItem = new CoverageItem();
                CoverageInfoBody coverageBody = new CoverageInfoBody();
                RelationItem relationItem = new RelationItem();
                UploadResponceBody uploadResBody = new UploadResponceBody();
                UploadDataBody uploadData = new UploadDataBody();
                ResListBody resListBody = new ResListBody();
                ResInforBody resInforBody = new ResInforBody();
                CommonResponceBody commonResBody = new CommonResponceBody();
            }
        }

        /// <summary>
        /// 资源获取上传阶段上传信息
        /// </summary>
        /// <param name="strUuid"></param>
        /// <param name="strUserID"></param>
        /// <param name="strCoverage"></param>
        /// <param name="finished"></param>
        public void SendUploadRequest(string strUuid, string strUserID, string strCoverage, GetUploadResponceFinish finished = null)
        {
            bool bUuid = false;
            // Only the literal 'none' marks the request as having no uuid. An empty or null uuid
            // still sets bUuid to true.
            if (strUuid != "none")
            {
                bUuid = true;
            }
            // finished is optional. When it is null, the wrapper drops the response.
            QUANONEXRequestInterface.UploadRequest(strUuid, strUserID, strCoverage, bUuid, (UploadResponceBody info) =>
            {
                if (finished != null)
                {
                    finished(info);
                }
            });
        }

        /// <summary>
        /// 获取资源之间的关联
        /// </summary>
        /// <param name="listTask">异步获取列表，防止出现死循环</param>
        /// <param name="strResourceID">资源ID</param>
        /// <param name="strCoverage">coverage信息</param>
        /// <param name="strProp"></param>
        /// <param name="finished">回掉</param>
        public void GetResRelationsList(List<string> listTask, string strResourceID, string strCoverage, string strProp, GetResRelationIDsFinished finished = null)
        {
            // listTask serves as the visited set for the whole recursion. The caller's list is
            // changed as the walk proceeds.
            if (!listTask.Contains(strResourceID))
            {
                listTask.Add(strResourceID);
            }
            // Collects the direct relation ids plus the ids returned by each child that is
            // followed. An id reached through several paths can appear more than once.
            List<string> listID = new List<string>();
            // Each resource requests only the first page: offset 0, at most 100 relations.
            QUANONEXRequestInterface.GetResRelations(strResourceID, "0", "100", strCoverage, strProp, (ResListInfoData restult) =>
            {
                // With no callback, nothing is walked at all. With a callback, a null result
                // reports null.
                if (finished != null && restult != null)
                {
                    if (restult.listRes.Count > 0)
                    {
                        // The counter starts at 1 as a guard for the loop, so children that finish
                        // synchronously cannot bring it to zero before all of them have started.
                        // Example: two new children raise it to 3. Each child's report and the
                        // final decrement below bring it to 0, and finished runs once.
                        int nPending = 1;
                        for (int i = 0; i < restult.listRes.Count;i++)
                        {
                            ResourceInfoData info = restult.listRes[i];
                            listID.Add(info.ResourceID);
                            // An id that has already been visited is still recorded in listID but
                            // not followed again, which stops cycles.
                            if (!listTask.Contains(info.ResourceID))
                            {
                                listTask.Add(info.ResourceID);
                                Interlocked.Increment(ref nPending);
                                GetResRelationsList(listTask, info.ResourceID, strCoverage, strProp, (ret) =>
                                {
                                    // A child that reports null still counts down, so a failed
                                    // subtree does not block the parent's callback.
                                    if (ret != null)
                                    {
                                        // When a child subtree reports, its id leaves listTask and
                                        // its ids are appended. finished runs once, after every
                                        // followed child has reported.
                                        listTask.Remove(info.ResourceID);
                                        listID.AddRange(ret);
                                    }
                                    if (Interlocked.Decrement(ref nPending) == 0)
                                    {
                                        finished(listID);
                                    }
                                });
                            }
                        }
                        // Releases the guard taken at the start. If no child was followed, this
                        // calls finished at once.
                        if (Interlocked.Decrement(ref nPending) == 0)
                        {
                            finished(listID);
                        }
                    }
                    else
                    {
                        // A resource with no relations removes its own id from listTask and
                        // reports an empty list.
                        listTask.Remove(strResourceID);
                        finished(listID);
                    }
                }
                else if (finished != null)
                {
                    // Null tells the caller the request failed.
                    finished(null);
                }
            });
        }

        /// <summary>
        /// 发送删除文件请求，返回响应结果
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="strSession"></param>
        /// <returns></returns>
        public string DeleteFilesFromCs(string strPath, string strSession)
        {
            // strPath and the session are placed into the URL as given, without escaping. The host
            // comes from ResTransferCompontent.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("{0}/v0.1/static/{1}?&session={2}", ResTransferCompontent.Instance.GetCSHost(), strPath, strSession));
            request.ContentType = "application/json";
            request.Method = "DELETE";
            // The response wait is capped at 180000 ms (three minutes), and the call blocks the
            // current thread.
            request.Timeout = 180000;
            string strResult = "";
            try
            {
                // GetResponse throws for error status codes as well as network failures, so both
                // end up in the catch.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                using (StreamReader myStreamReader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding("utf-8")))
                {
                    strResult = myStreamReader.ReadToEnd();
                }
                response.Close();
                responseStream.Flush();
                responseStream.Close();
                responseStream.Dispose();
            }
            catch (Exception ex)
            {
                // The returned text is either the response body or an exception message.
                strResult = ex.Message;
                request.Abort();
                return strResult;
            }
            request.Abort();
            return strResult;
        }

        public void GetCategoryTags(string strCategoryID,GetTagsFinished finished = null)
        {
            Dictionary<string, List<string>> dicTags = new Dictionary<string, List<string>>();
            // Requests the first 20 categories under the given id. Inside this callback, each
            // category then triggers a blocking GetTags request.
            QUANONEXRequestInterface.GetResCategory("VT",strCategoryID,"0", "20","", (CategoryInfoData result) => {
                if(result != null)
                {
                    if (result.IsSuccess)
                    {
                        for(int i = 0; i < result.listCategory.Count; i++)
                        {
                            List<string> listTag = GetTags(result.listCategory[i].nd_code);
                            // A category whose only tag is the one fixed literal value is left out
                            // of the result.
                            if (listTag.Count == 1 && listTag[0] == "手动输入")
                            {
                            }
                            else
                            {
                                // Category titles must be distinct, because Add throws on a
                                // duplicate key.
                                dicTags.Add(result.listCategory[i].title, listTag);
                            }
                        }
                        // An empty category list still reports an empty dictionary. A failed or
                        // null result reports null.
                        if (finished != null)
                        {
                            finished(dicTags);
                        }
                    }
                    else if (finished != null)
                    {
                        finished(null);
                    }
                }
                else if (finished != null)
                {
                    finished(null);
                }
            });
        }


        /// <summary>
        /// 获取类别下的值
        /// </summary>
        /// <param name="strCategoryID"></param>
        /// <returns></returns>
        public List<string> GetTags(string strCategoryID)
        {
            List<string> listTags = new List<string>();
            // The id is inserted without escaping, and at most 100 tags are requested.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("{0}/v0.1/tags/category_rel?category_code={1}&page_size=100", m_strTagHost, strCategoryID));
            request.ContentType = "application/json";
            request.Method = "GET";
            request.Timeout = 180000;
            string strResult = "";
            try
            {
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                using (StreamReader myStreamReader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding("utf-8")))
                {
                    strResult = myStreamReader.ReadToEnd();
                }
                // Tag names are copied in response order. Any failure here, including a missing
                // items list, goes to the catch, which returns the tags gathered so far.
                TagsBody body = JsonConvert.DeserializeObject<TagsBody>(strResult);
                for(int i = 0; i < body.items.Count;i++)
                {
                    listTags.Add(body.items[i].tag_name);
                }
                response.Close();
                responseStream.Flush();
                responseStream.Close();
                responseStream.Dispose();
            }
            catch (Exception ex)
            {
                strResult = ex.Message;
                request.Abort();
                // Failures reach the caller only as a shorter or empty list.
                return listTags;
            }
            request.Abort();
            return listTags;
        }

        public string GetChildCategory(ResourceInfoData resData)
        {
            string strParentCategory = "";
            // Scans every category in every group and keeps the greatest code, by
            // string.CompareTo, among codes starting with 'RC' or '$R'. The result is empty when
            // none match. Example: 'RC01' and 'RC02' give 'RC02'.
            foreach (KeyValuePair<string, List<CategoryItem>> kvp in resData.categoryInfo)
            {
                List<CategoryItem> listCategory = kvp.Value;
                for (int i = 0; i < listCategory.Count; i++)
                {
                    CategoryItem item = listCategory[i];
                    if (item.taxoncode.StartsWith("RC"))
                    {
                        if (strParentCategory == "")
                        {
                            strParentCategory = item.taxoncode;
                        }
                        else
                        {
                            if (strParentCategory.CompareTo(item.taxoncode) < 0)
                            {
                                strParentCategory = item.taxoncode;
                            }
                        }
                    }

                    if (item.taxoncode.StartsWith("$R"))
                    {
                        if (strParentCategory == "")
                        {
                            strParentCategory = item.taxoncode;
                        }
                        else
                        {
                            if (strParentCategory.CompareTo(item.taxoncode) < 0)
                            {
                                strParentCategory = item.taxoncode;
                            }
                        }
                    }
                }
            }
            return strParentCategory;
        }

        public string GetUniqueNewName(string strResName,List<ResourceInfoData> listRes)
        {
            // Empty when no title in listRes starts with strResName, or when no title that does
            // yields a usable suffix.
            string strUniqueName = "";
            for (int i =0; i < listRes.Count; i++)
            {
                string strTitle = listRes[i].title;
                // The first qualifying title in list order decides the result, and later titles
                // are not checked. Example: titles 'Box_2' then 'Box' with name 'Box' give
                // 'Box_3'.
                if (strTitle.StartsWith(strResName))
                {
                    if (strResName == strTitle)
                    {
                        strUniqueName = strResName + "_1";
                        break;
                    }
                    else
                    {
                        // Replace removes every occurrence of the name, not only the prefix. The
                        // remainder must split on '_' into at least two parts, the last of which
                        // is an integer.
                        strTitle = strTitle.Replace(strResName, "");
                        string[] values = strTitle.Split(new char[] { '_' });
                        int nId;
                        // IsNumeric also accepts signs, decimals and empty text, so int.TryParse
                        // is the check that rejects values such as '1.5' or ''.
                        if (values.Length >= 2 && IsNumeric(values[values.Length - 1]) && int.TryParse(values[values.Length - 1], out nId))
                        {
                            nId = nId + 1;
                            strUniqueName = strResName + "_" + nId;
                            break;
                        }
                    }
                }
            }
            return strUniqueName;
        }

        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsNumeric(string value)
        {
            // The pattern allows an optional sign, digits and one optional dot, so '12', '-3',
            // '.5', '.' and '' all match.
            return Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
        }

        /// <summary>
        /// 判断路径是否有效
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public bool IsLocationEnable(string location)
        {
            // A location is usable when it is non-empty, does not contain
            // "/quanonex/resource/temp", and any last ".pkg" starts before the final five
            // characters. Example: "a/b.pkg" has ".pkg" at 3 and length 7; 3 < 2 fails, so it is
            // rejected. A path without ".pkg" gives -1 and passes.
            return !string.IsNullOrEmpty(location) && (location.LastIndexOf(".pkg") < (location.Length - 5) && (location.IndexOf("/quanonex/resource/temp") < 0));
        }

        /// <summary>
        /// 获取不为空的本地路径
        /// </summary>
        /// <param name="resInforData"></param>
        /// <param name="PlatForm"></param>
        /// <param name="strFileTag"></param>
        /// <returns></returns>
        public string GetEnableFilePath(ResourceInfoData resInforData, string PlatForm, string strFileTag)
        {
            string strKeyLocation = "";
            TechInfoItem kvpLocation;

            // The entry under strFileTag wins when its location passes IsLocationEnable. Otherwise
            // fixed keys are tried in an order that depends on the platform.
            if (resInforData.techInfoData.TryGetValue(strFileTag, out kvpLocation))
            {
                strKeyLocation = IsLocationEnable(kvpLocation.location) ? kvpLocation.location : "";
            }

            if (string.IsNullOrEmpty(strKeyLocation))
            {
                // The Android order is href, used only when its location contains '.mp3' in any
                // letter case, then android, then source.
                if (ResPlatform.ANDROID.ToString() == PlatForm)
                {
                    TechInfoItem techHref = resInforData.GetTeckInfoItemByKey("href");
                    if (techHref != null && IsLocationEnable(techHref.location))
                    {
                        string strLower = techHref.location.ToLower();
                        if (strLower.Contains(".mp3"))
                        {
                            return techHref.location;
                        }
                    }

                    TechInfoItem techAndroid = resInforData.GetTeckInfoItemByKey("android");
                    if (techAndroid != null && IsLocationEnable(techAndroid.location))
                    {
                        return techAndroid.location;
                    }

                    TechInfoItem techSource = resInforData.GetTeckInfoItemByKey("source");
                    if (techSource != null && IsLocationEnable(techSource.location))
                    {
                        return techSource.location;
                    }
                }
                else
                {
                    // Other platforms try source, href, pc, pc_LOD0 and then config, taking the
                    // first usable location.
                    TechInfoItem techSource = resInforData.GetTeckInfoItemByKey("source");
                    if (techSource != null && IsLocationEnable(techSource.location))
                    {
                        return techSource.location;
                    }

                    TechInfoItem techHref = resInforData.GetTeckInfoItemByKey("href");
                    if (techHref != null && IsLocationEnable(techHref.location))
                    {
                        return techHref.location;
                    }

                    TechInfoItem techHref_PC = resInforData.GetTeckInfoItemByKey("pc");
                    if (techHref_PC != null && IsLocationEnable(techHref_PC.location))
                    {
                        return techHref_PC.location;
                    }

                    TechInfoItem techHref_PCLOD = resInforData.GetTeckInfoItemByKey("pc_LOD0");
                    if (techHref_PCLOD != null && IsLocationEnable(techHref_PCLOD.location))
                    {
                        return techHref_PCLOD.location;
                    }

                    TechInfoItem techConfig = resInforData.GetTeckInfoItemByKey("config");
                    if (techConfig != null && IsLocationEnable(techConfig.location))
                    {
                        return techConfig.location;
                    }
                }
            }

            // Returns either the tag's own usable location or, when no fallback qualified, an
            // empty string.
            return strKeyLocation;
        }

        /// <summary>
        /// Gets the enable techinfor.
        /// </summary>
        /// <returns>The enable techinfor.</returns>
        /// <param name="resInforData">Resource info data.</param>
        /// <param name="PlatForm">Plat form.</param>
        /// <param name="strFileTag">String file tag.</param>
        public TechInfoItem GetEnableTechInfor(ResourceInfoData resInforData, string PlatForm, string strFileTag)
        {
            string strKeyLocation = "";
            Dictionary<string, TechInfoItem> techInfosData = resInforData.techInfoData;
            TechInfoItem infoItem = null;

            // Follows the same search order as GetEnableFilePath but returns the item rather than
            // its location.
            if (techInfosData.TryGetValue(strFileTag, out infoItem))
            {
                strKeyLocation = IsLocationEnable(infoItem.location) ? infoItem.location : "";
            }

            if (string.IsNullOrEmpty(strKeyLocation))
            {
                if (ResPlatform.ANDROID.ToString() == PlatForm)
                {
                    TechInfoItem techItem = resInforData.GetTeckInfoItemByKey("href");
                    if (techItem != null && IsLocationEnable(techItem.location))
                    {
                        string strLower = techItem.location.ToLower();
                        if (strLower.Contains(".mp3"))
                        {
                            return techItem;
                        }
                    }

                    TechInfoItem techAndroid = resInforData.GetTeckInfoItemByKey("android");
                    if (techAndroid != null && IsLocationEnable(techAndroid.location))
                    {
                        return techAndroid;
                    }
                    TechInfoItem techSource = resInforData.GetTeckInfoItemByKey("source");
                    if (techSource != null && IsLocationEnable(techSource.location))
                    {
                        return techSource;
                    }
                }
                else
                {
                    TechInfoItem techSource = resInforData.GetTeckInfoItemByKey("source");
                    if (techSource != null && IsLocationEnable(techSource.location))
                    {
                        return techSource;
                    }

                    TechInfoItem techHref = resInforData.GetTeckInfoItemByKey("href");
                    if (techHref != null && IsLocationEnable(techHref.location))
                    {
                        return techHref;
                    }

                    TechInfoItem techHref_PC = resInforData.GetTeckInfoItemByKey("pc");
                    if (techHref_PC != null && IsLocationEnable(techHref_PC.location))
                    {
                        return techHref_PC;
                    }

                    TechInfoItem techHref_PCLOD = resInforData.GetTeckInfoItemByKey("pc_LOD0");
                    if (techHref_PCLOD != null && IsLocationEnable(techHref_PCLOD.location))
                    {
                        return techHref_PCLOD;
                    }

                    TechInfoItem techConfig = resInforData.GetTeckInfoItemByKey("config");
                    if (techConfig != null && IsLocationEnable(techConfig.location))
                    {
                        return techConfig;
                    }
                }
            }

            // When the search fails, this returns the strFileTag entry even if its location was
            // rejected, or null when that key was absent.
            return infoItem;
        }

        /// <summary>
        /// 获取预览图
        /// </summary>
        /// <param name="resInforData"></param>
        /// <param name="strFileTag"></param>
        /// <returns></returns>
        public string GetEnablePriview(ResourceInfoData resInforData, string strFileTag)
        {
            string strLocation = "";
            // Enumeration order decides the result. The first key that contains the tag, 'png' or
            // 'cover' ends the loop, so a 'png' key seen earlier beats a later exact tag match.
            foreach (KeyValuePair<string, string> item in resInforData.preview)
            {
                if (item.Key.Contains(strFileTag))
                {
                    strLocation = item.Value.Replace("${ref-path}", "");
                    break;
                }
                else if (item.Key.Contains("png"))
                {
                    strLocation = item.Value.Replace("${ref-path}", "");
                    break;
                }
                else if (item.Key.Contains("cover"))
                {
                    strLocation = item.Value.Replace("${ref-path}", "");
                    break;
                }
            }
            // With no match, the first entry is used. An empty preview makes First throw.
            if (strLocation == "")
            {
                strLocation = resInforData.preview.First().Value.Replace("${ref-path}", "");
            }
            // Every '?size=' is rewritten as '&size='. Example: 'p?size=80' becomes 'p&size=80'.
            if (strLocation.Contains("?size="))
            {
                strLocation = strLocation.Replace("?size=", "&size=");
            }
            return strLocation;
        }

        /// <summary>
        /// Changes to res info body.
        /// </summary>
        /// <returns>The to res info body.</returns>
        /// <param name="data">Data.</param>
        public ResInforBody ChangeToResInfoBody(ResourceInfoData data)
        {
            if (data == null)
            {
                return null;
            }
            ResInforBody bodyInfor = new ResInforBody();
            bodyInfor.UserID = data.UserID;
            bodyInfor.identifier = data.ResourceID;
            bodyInfor.title = data.title;
            bodyInfor.global_title = data.globalTitle;
            bodyInfor.global_description = data.globalDescription;
            Dictionary<string, string> obj = new Dictionary<string, string>();
            // Each tag list becomes an array-like string: a and b give '["a","b"]'. Values are
            // quoted but not escaped, so tags must contain no quotes or commas to round-trip
            // through ChangeToResourceInfoData.
            foreach (KeyValuePair<string, List<string>> item in data.globalTags)
            {
                string strTags = "";
                for (int i = 0; i < item.Value.Count; i++)
                {
                    strTags = strTags + "\"" + item.Value[i] + "\"";
                    if (i != (item.Value.Count - 1))
                    {
                        strTags = strTags + ",";
                    }
                }
                strTags = "[" + strTags + "]";
                obj.Add(item.Key, strTags);
                // global_tags is assigned only inside the loop. When globalTags is empty, it keeps
                // whatever value a new ResInforBody starts with.
                bodyInfor.global_tags = obj;
            }

            Dictionary<string, string> dicGKewords = new Dictionary<string, string>();
            // Keyword lists use the same encoding, and global_kewords is likewise set only when
            // there is at least one entry.
            foreach (KeyValuePair<string, List<string>> item in data.globalKewords)
            {
                string strGKeywords = "";
                for (int i = 0; i < item.Value.Count; i++)
                {
                    strGKeywords = strGKeywords + "\"" + item.Value[i] + "\"";
                    if (i != (item.Value.Count - 1))
                    {
                        strGKeywords = strGKeywords + ",";
                    }
                }
                strGKeywords = "[" + strGKeywords + "]";
                dicGKewords.Add(item.Key, strGKeywords);
                bodyInfor.global_kewords = dicGKewords;
            }
            bodyInfor.language = data.language;
            bodyInfor.description = data.discription;
            bodyInfor.keywords = data.keywords;
            bodyInfor.tags = data.tags;
            bodyInfor.preview = data.preview;
            bodyInfor.custom_properties = data.customProperties;
            bodyInfor.preview = data.preview;
            bodyInfor.life_cycle = data.lifeCycle;
            bodyInfor.education_info = data.educationInfo;
            bodyInfor.copyright = data.copyright;
            bodyInfor.categories = data.categoryInfo;
            bodyInfor.coverages = data.coverages;
            bodyInfor.relations = data.relations;
            // tech_info is a copy of data.techInfoData, so the "${ref-path}" prefix below is not
            // written into data's items.
            bodyInfor.tech_info = JsonConvert.DeserializeObject<Dictionary<string, TechInfoItem>>(JsonConvert.SerializeObject(data.techInfoData));
            // Null when techInfoData is null, because serializing null gives 'null'.
            if (bodyInfor.tech_info != null)
            {
                foreach (KeyValuePair<string, TechInfoItem> item in bodyInfor.tech_info)
                {
                    // Adds the prefix only once. Locations that already carry it are left alone.
                    if (!item.Value.location.StartsWith("${ref-path}"))
                    {
                        item.Value.location = "${ref-path}" + item.Value.location;
                    }
                }
            }
            return bodyInfor;
        }

        /// <summary>
        /// Changes to resource info data.
        /// </summary>
        /// <returns>The to resource info data.</returns>
        /// <param name="body">Body.</param>
        public ResourceInfoData ChangeToResourceInfoData(ResInforBody body)
        {
            if (body == null)
            {
                return null;
            }
            ResourceInfoData infoData = new ResourceInfoData();
            infoData.ResourceID = body.identifier;
            infoData.UserID = body.UserID;
            infoData.title = body.title;
            infoData.globalTitle = body.global_title;
            infoData.globalDescription = body.global_description;
            if (body.global_tags != null)
            {
                foreach (KeyValuePair<string, string> item in body.global_tags)
                {
                    // Reverses the encoding above: '["a","b"]' gives a and b. An empty list '[]'
                    // yields one empty string rather than no tags.
                    string[] Keys = item.Value.TrimStart('[').TrimEnd(']').Split(',');
                    List<string> listTag = new List<string>();
                    for (int i = 0; i < Keys.Length; i++)
                    {
                        String strTag = Keys[i];
                        strTag = strTag.Replace("\"", "");
                        listTag.Add(strTag);
                    }
                    // Relies on a new ResourceInfoData already holding globalTags. Add throws if a
                    // key repeats.
                    infoData.globalTags.Add(item.Key, listTag);
                }
            }
            if (body.global_kewords != null)
            {
                foreach (KeyValuePair<string, string> item in body.global_kewords)
                {
                    string[] Keys = item.Value.TrimStart('[').TrimEnd(']').Split(',');
                    List<string> listTag = new List<string>();
                    for (int i = 0; i < Keys.Length; i++)
                    {
                        String strTag = Keys[i];
                        strTag = strTag.Replace("\"", "");
                        listTag.Add(strTag);
                    }
                    infoData.globalKewords.Add(item.Key, listTag);
                }
            }
            infoData.language = body.language;
            infoData.discription = body.description;
            infoData.keywords = body.keywords;
            infoData.tags = body.tags;
            infoData.preview = body.preview;
            infoData.customProperties = body.custom_properties;
            infoData.lifeCycle = body.life_cycle;
            infoData.educationInfo = body.education_info;
            infoData.copyright = body.copyright;
            infoData.categoryInfo = body.categories;
            infoData.coverages = body.coverages;
            infoData.relations = body.relations;
            if (body.tech_info != null)
            {
                foreach (KeyValuePair<string, TechInfoItem> item in body.tech_info)
                {
                    // Unlike the forward conversion, this edits the body's items in place. Replace
                    // strips the prefix wherever it occurs in the location.
                    if (item.Value.location.StartsWith("${ref-path}"))
                    {
                        item.Value.location = item.Value.location.Replace("${ref-path}", "");
                    }
                }
                // The dictionary object is shared with body, not copied.
                infoData.techInfoData = body.tech_info;
            }
            return infoData;
        }

        /// <summary>
        /// Chages to category data.
        /// </summary>
        /// <returns>The to category data.</returns>
        /// <param name="body">Body.</param>
        public CategoryInfoData ChageToCategoryData(ResCategoryBody body)
        {
            if (body == null)
            {
                return null;
            }
            CategoryInfoData infoData = new CategoryInfoData();
            infoData.nTotal = body.total;
            if (body.listCategory != null)
            {
                // A null listCategory leaves the list a new CategoryInfoData starts with.
                infoData.listCategory = body.listCategory;
            }
            return infoData;
        }

        /// <summary>
        /// Chages to res list data.
        /// </summary>
        /// <returns>The to res list data.</returns>
        /// <param name="body">Body.</param>
        public ResListInfoData ChageToResListData(ResListBody body)
        {
            if (body == null)
            {
                return null;
            }
            ResListInfoData listdata = new ResListInfoData();
            // total arrives as text and is parsed here. A null or non-numeric value makes
            // int.Parse throw.
            listdata.nTotal = int.Parse(body.total);
            if (body.items != null)
            {
                for (int i = 0; i < body.items.Count; i++)
                {
                    // Each item goes through ChangeToResourceInfoData, so a null item adds a null
                    // entry.
                    listdata.listRes.Add(ChangeToResourceInfoData(body.items[i]));
                }
            }
            return listdata;
        }
    }
}
