/*
 * Builds request URLs for a resource-repository REST API and maps the parsed replies into the
 * program's result objects. Every method creates a RequestUrlHelper from the shared host set
 * through SetHost, adds a versioned path with its query, sends it through HttpClientAdapt, and
 * turns a null result into a failure object with a fixed message. Create, update and delete attach
 * authentication headers only when the user center holds a MAC token; otherwise they send an empty
 * header dictionary. The list queries share one conversion: parse the server total, convert each
 * item through ResourceApi, and mark the result successful.
 */
using ResTransfer.Common.HttpClient;
using ResTransfer.HttpClient.NDRHttpClient;
using ResTransfer.HttpClient.QUANONEXHttpClient;
using ResTransfer.UserCenter;
using System;
using System.Collections.Generic;

namespace ResTransfer.Common.RequestInterface
{
    /// <summary>
    /// NDR相关请求接口
    /// </summary>
    class NDRRequestInterface
    {
        /// <summary>
        /// Host shared by every request in this class; SetHost has to run before the first request,
        /// since each method reads this field when building its URL and nothing here checks it.
        /// </summary>
        private static string m_NDRHost = "";

        /// <summary>
        /// 设置host
        /// </summary>
        /// <param name="host">ndrhost</param>
        public static void SetHost(string host)
        {
            // Only requests started after this call see the new host, because each method reads
            // the field when it creates its RequestUrlHelper.
            m_NDRHost = host;
        }
        /// <summary>
        /// 查询是否已存在上传地址
        /// </summary>
        /// <param name="strUuid">资源id</param>
        /// <param name="strUserID">用户id</param>
        /// <param name="strCoverage">覆盖范围</param>
        /// <param name="bReNew">true表示请求新分配</param>
        public static void UploadRequest(string strUuid, string strUserID, string strCoverage, bool bReNew, ResourceApi.GetUploadResponceFinish finished)
        {
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // bReNew is formatted by bool.ToString, so the query carries renew=True or
            // renew=False; the other values are inserted as given.
            string funName = String.Format("/v0.6/assets/{0}/uploadurl?uid={1}&renew={2}&coverage={3}",strUuid, strUserID, bReNew, strCoverage);
            requestUrlHelper.SetFunName(funName);
            // A null result (invalid URL, request error or parse failure) is replaced below with a
            // failure object, so finished always receives a value.
            HttpClientAdapt.SendGetRequest<UploadResponceBody>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    if (finished != null)
                        finished(result);
                }
                else
                {
                    // Only errorMsg is set on this fallback, so callers tell failure apart by
                    // checking errorMsg.
                    UploadResponceBody defaultResult = new UploadResponceBody();
                    defaultResult.errorMsg = "请求失败，获取上传地址返回为空";
                    if (finished != null)
                        finished(defaultResult);
                }
            });
        }


        /// <summary>
        /// 创建资源
        /// </summary>
        /// <param name="strUuid">资源ID</param>
        /// <param name="data">其它信息</param>
        public static void CreateNewResource(string strUuid, ResInforBody data, CreateResourceFinished finished)
        {
            // Create, update and delete share the path /v0.6/assets/{uuid}; only the HTTP verb
            // tells them apart.
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            string funName = String.Format("/v0.6/assets/{0}", strUuid);
            requestUrlHelper.SetFunName(funName);
            Uri requestUri = requestUrlHelper.GetUri();
            // Starting from an empty dictionary matters: SendPostRequest iterates the headers, so
            // a null dictionary would throw before sending.
            Dictionary<string,string> headers = new Dictionary<string,string>();
            // The token is only tested for null; the headers are computed from the upper-case verb
            // name, here "POST", and the request URI, so both must match the request actually
            // sent.
            if (UCManager.Instance.GetMacToken(true) != null)  //新增
                headers = ResTransfer.HttpClient.RestClient.Authentication.getJsonHeader(HTTPModule.HTTPMethods.Post.ToString().ToUpper(), requestUri);
            // The reply is parsed into ResInforBody, the same type as the body sent.
            HttpClientAdapt.SendPostRequest<ResInforBody>(requestUri, data, headers, (result) =>
            {
            
                if (result != null)
                {
                    // If the conversion returns null, finished receives null rather than a failure
                    // object, since the success fields are only set on a non-null result.
                    ResourceInfoData des = ResourceApi.Instance.ChangeToResourceInfoData(result);
                    if (des != null)
                    {
                        des.IsSuccess = true;
                        des.ErrorMsg = "";
                    }
                    if (finished != null)
                        finished(des);
                }
                else
                {
                    // Fallback used whenever the POST yields no parsed object, marking failure
                    // with a fixed message.
                    ResourceInfoData DefResourceInfo = new ResourceInfoData();
                    DefResourceInfo.IsSuccess = false;
                    DefResourceInfo.ErrorMsg = "新建资源失败，返回信息为空";
                    if (finished != null)
                        finished(DefResourceInfo);
                }
            });
        }
        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="strUuid">资源id</param>
        public static void DeleteResource(string strUuid, DeleteResourceFinished finished)
        {
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            string funName = String.Format("/v0.6/assets/{0}", strUuid);
            requestUrlHelper.SetFunName(funName);
            Uri requestUri = requestUrlHelper.GetUri();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The headers are computed for "DELETE" and the same URI used for the request.
            if (UCManager.Instance.GetMacToken(true) != null)   //删除
                headers = ResTransfer.HttpClient.RestClient.Authentication.getJsonHeader(HTTPModule.HTTPMethods.Delete.ToString().ToUpper(), requestUri);
            // Success for delete is decided by the process code in the body, not by the HTTP
            // status alone.
            HttpClientAdapt.SendDeleteRequest<CommonResponceBody>(requestUri, headers, (result) =>
            {
                if (result != null)
                {
                    // Only this exact process code counts as success; any other code reports
                    // failure with strProcessState as the message.
                    if (result.strProcessCode == "LC/DELETE_RESOURCE_SUCCESS")
                    {
                        if (finished != null)
                            finished(true, "");
                    }
                    else
                    {
                        if (finished != null)
                            finished(false, result.strProcessState);
                    }
                }
                else
                {
                    // A null result reports failure with a fixed message instead of a server
                    // state.
                    if (finished != null)
                        finished(false, "删除资源失败");
                }
            });
        }
        /// <summary>
        /// 更新资源
        /// </summary>
        /// <param name="strUuid">资源ID</param>
        /// <param name="data">内容</param>
        public static void UpdateResInfo(string strUuid, ResInforBody data, UpdateResourceFinished finished)
        {
            RequestUrlHelper requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            string funName = string.Format("/v0.6/assets/{0}", strUuid);
            requestUrlHelper.SetFunName(funName);
            Uri requestUri = requestUrlHelper.GetUri();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The headers are computed for "PUT" and the request URI.
            if (UCManager.Instance.GetMacToken(true) != null)   //更新
                headers = ResTransfer.HttpClient.RestClient.Authentication.getJsonHeader(HTTPModule.HTTPMethods.Put.ToString().ToUpper(), requestUri);
            // The updated record comes back as ResInforBody and is converted the same way as in
            // create.
            HttpClientAdapt.SendPutRequest<ResInforBody>(requestUri, data, headers, (result) =>
            {
                if (result != null)
                {
                    ResourceInfoData des = ResourceApi.Instance.ChangeToResourceInfoData(result);
                    if (des != null)
                    {
                        des.IsSuccess = true;
                        des.ErrorMsg = "";
                    }
                    if (finished != null)
                        finished(des);
                }
                else
                {
                    ResourceInfoData DefResourceInfo = new ResourceInfoData();
                    DefResourceInfo.IsSuccess = false;
                    DefResourceInfo.ErrorMsg = "更新失败，返回信息为空";
                    if (finished != null)
                        finished(DefResourceInfo);
                }
            });
        }
        /// <summary>
        /// 查询资源详情
        /// </summary>
        /// <param name="strUuid">资源ID</param>
        public static void GetResDetail(string strUuid, GetResourceDetailFinished finished)
        {
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // The include list asks for the TI, LC, EDU, CG and CR sections of the record in a
            // single GET.
            string funName = string.Format("/v0.6/assets/{0}?include=TI,LC,EDU,CG,CR", strUuid);
            requestUrlHelper.SetFunName(funName);
            HttpClientAdapt.SendGetRequest<ResInforBody>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    ResourceInfoData des = ResourceApi.Instance.ChangeToResourceInfoData(result);
                    if (des != null)
                    {
                        des.IsSuccess = true;
                        des.ErrorMsg = "";
                    }
                    if (finished != null)
                        finished(des);
                }
                else
                {
                    ResourceInfoData DefResourceInfo = new ResourceInfoData();
                    DefResourceInfo.IsSuccess = false;
                    DefResourceInfo.ErrorMsg = "获取详情失败，返回信息为空";
                    if (finished != null)
                        finished(DefResourceInfo);
                }
            });
        }
        /// <summary>
        /// 查询分类信息
        /// </summary>
        /// <param name="strNdCode">节点标识</param>
        /// <param name="ID">分类ID</param>
        /// <param name="Offset">每次查询页数</param>
        /// <param name="PageSize">每次递增数</param>
        /// <param name="strKey">查询关键字</param>
        public static void GetResCategory(string strNdCode, string ID,string Offset,string PageSize,string strKey, GetResCategoryInfoFinished finished)
        {
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // limit is written as "(offset,size)", e.g. Offset "0" and PageSize "20" give
            // limit=(0,20); ID becomes the parent filter and strKey the words filter.
            string funName = String.Format("/v0.8/categories/{0}/datas?words={1}&limit=({2},{3})&parent={4}", strNdCode, strKey, Offset, PageSize, ID);
            requestUrlHelper.SetFunName(funName);
            HttpClientAdapt.SendGetRequest<ResCategoryBody>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    // The converted object is used without a null check, so ChageToCategoryData
                    // must return an object for this path to complete.
                    CategoryInfoData des = ResourceApi.Instance.ChageToCategoryData(result);
                    des.IsSuccess = true;
                    des.ErrorMsg = "";
                    if (finished != null)
                        finished(des);
                }
                else
                {
                    CategoryInfoData DefResult = new CategoryInfoData();
                    DefResult.IsSuccess = false;
                    DefResult.ErrorMsg = "查询分类失败，返回信息为空";
                    if (finished != null)
                        finished(DefResult);
                }
            });
        }
        /// <summary>
        /// 按类型获取资源
        /// </summary>
        /// <param name="strKey">检索关键字</param>
        /// <param name="nIndex">起始位置</param>
        /// <param name="nOffset">偏移</param>
        /// <param name="strCategories">类型（视频课件）</param>
        /// <param name="strCoverage">覆盖范围</param>
        /// <param name="strProp">服务器类型</param>
        public static void GetResListByCategory(string strKey, string nIndex, string nOffset, string strCategories, string strCoverage, string strProp, GetResListFinished finished)
        {
            RequestUrlHelper requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // Paging uses limit=(nIndex,nOffset), e.g. "0" and "50" give limit=(0,50);
            // force_status=true is always sent.
            string funName = String.Format("/v0.7/assets/actions/query?include=TI,LC,CG,CR&words={0}&limit=({1},{2})&category={3}&coverage={4}&force_status=true&prop={5}",strKey, nIndex, nOffset, strCategories, strCoverage, strProp);
            requestUrlHelper.SetFunName(funName);
            HttpClientAdapt.SendGetRequest<ResListBody>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    ResListInfoData resResult = new ResListInfoData();
                    // int.Parse throws on a missing or non-numeric total inside this callback;
                    // nTotal is the server's total, which can exceed the number of items in this
                    // page.
                    resResult.nTotal = int.Parse(result.total);
                    // Each item is converted in server order and appended, so listRes keeps the
                    // page order of the reply.
                    for (int i = 0; i < result.items.Count; i++)
                    {
                        ResourceInfoData resourceInfoData = ResourceApi.Instance.ChangeToResourceInfoData(result.items[i]);
                        resResult.listRes.Add(resourceInfoData);
                    }
                    resResult.IsSuccess = true;
                    resResult.ErrorMsg = "";
                    if (finished != null)
                        finished(resResult);
                }
                else
                {
                    ResListInfoData DefResResult = new ResListInfoData();
                    DefResResult.IsSuccess = false;
                    DefResResult.ErrorMsg = "查询资源列表失败，返回信息为空";
                    if (finished != null)
                        finished(DefResResult);
                }
            });
        }
        /// <summary>
        /// 获取多个资源信息
        /// </summary>
        /// <param name="Keys">Tag列表</param>
        /// <param name="nIndex">首地址</param>
        /// <param name="nOffset">偏移量</param>
        /// <param name="strCategories">分类对应的code</param>
        /// <param name="strCoverage">Provider(LP/AP/EP) 或 Platform(Android_phone/PC_Window/IOS_pad 等)</param>
        /// <param name="strProp">Standalone 独立资源，Subpackage 与 Integration 关联</param>
        public static void GetResList(string Keys, string nIndex, string nOffset, string strCategories, string strCoverage, string strProp, GetResListFinished finished)
        {
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // Here parameters are added through AddParam instead of being formatted into the path;
            // words is always empty and Keys is sent as tags.
            string funName = string.Format("/v0.7/assets/actions/query");
            requestUrlHelper.SetFunName(funName);
            requestUrlHelper.AddParam("include", "TI,LC,CG,CR");
            requestUrlHelper.AddParam("words", "");
            // limit is built by concatenation, e.g. "0" and "50" give (0,50).
            requestUrlHelper.AddParam("limit", "(" + nIndex + "," + nOffset + ")");
            requestUrlHelper.AddParam("category", strCategories);
            requestUrlHelper.AddParam("coverage", strCoverage);
            requestUrlHelper.AddParam("force_status", "true");
            requestUrlHelper.AddParam("prop", strProp);
            requestUrlHelper.AddParam("tags",Keys);
            HttpClientAdapt.SendGetRequest<ResListBody>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    ResListInfoData resResult = new ResListInfoData();
                    // Same conversion as GetResListByCategory: the server total is parsed and each
                    // returned item is converted in order.
                    resResult.nTotal = int.Parse(result.total);
                    for (int i = 0; i < result.items.Count; i++)
                    {
                        ResourceInfoData resourceInfoData = ResourceApi.Instance.ChangeToResourceInfoData(result.items[i]);
                        resResult.listRes.Add(resourceInfoData);
                    }
                    resResult.IsSuccess = true;
                    resResult.ErrorMsg = "";
                    if (finished != null)
                        finished(resResult);
                }
                else
                {
                    ResListInfoData DefResResult = new ResListInfoData();
                    DefResResult.IsSuccess = false;
                    DefResResult.ErrorMsg = "查询资源列表失败，返回信息为空";
                    if (finished != null)
                        finished(DefResResult);
                }
            });
        }
        /// <summary>
        /// 获取详情列表
        /// </summary>
        /// <param name="strInclude">需包含的信息</param>
        /// <param name="strIDs">资源ID列表</param>
        public static void GetResInfoList(string strInclude, string strIDs, GetResListFinished finished)
        {
            RequestUrlHelper requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // strIDs goes into a single rid parameter as given, and strInclude chooses the
            // sections returned.
            string funName = string.Format("/v0.6/assets/list?include={0}&rid={1}", strInclude, strIDs);
            requestUrlHelper.SetFunName(funName);
            // The reply is a JSON object keyed by resource id, parsed into a dictionary; listRes
            // follows the dictionary's enumeration order.
            HttpClientAdapt.SendGetRequest<Dictionary<string, ResInforBody>>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    ResListInfoData resultData = new ResListInfoData();
                    resultData.nTotal = result.Count;
                    foreach (KeyValuePair<string, ResInforBody> kvp in result)
                    {
                        ResourceInfoData resInfoData = ResourceApi.Instance.ChangeToResourceInfoData(kvp.Value);
                        resultData.listRes.Add(resInfoData);
                    }
                    resultData.IsSuccess = true;
                    resultData.ErrorMsg = "";
                    // nTotal is set again from the list count; one entry is added per dictionary
                    // pair, so it equals the result.Count set above.
                    resultData.nTotal = resultData.listRes.Count;
                    if (finished != null)
                        finished(resultData);
                }
                else
                {
                    ResListInfoData resultData = new ResListInfoData();
                    resultData.IsSuccess = false;
                    resultData.ErrorMsg = "获取详情列表失败，返回信息为空";
                    if (finished != null)
                        finished(resultData);
                }
            });
        }
        /// <summary>
        /// 获取资源包依赖关系
        /// </summary>
        /// <param name="strUuid">资源ID</param>
        /// <param name="nIndex">起始位置</param>
        /// <param name="nOffset">偏移</param>
        /// <param name="strCoverage">覆盖范围</param>
        /// <param name="strProp">服务器类型</param>
        public static void GetResRelations(string strUuid, string nIndex, string nOffset, string strCoverage, string strProp, GetResListFinished finished)
        {
            RequestUrlHelper requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // words has no value, relation=assets/{uuid}/ selects the resources related to
            // strUuid, and this include list adds EDU but drops nothing else from the detail set.
            string funName = string.Format("/v0.6/assets/actions/query?words&limit=({0},{1})&coverage={2}&include=TI,CG,EDU,CR,LC&relation=assets/{3}/&force_status=true&prop={4}", nIndex, nOffset, strCoverage, strUuid, strProp);
            requestUrlHelper.SetFunName(funName);
            HttpClientAdapt.SendGetRequest<ResListBody>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    ResListInfoData resResult = new ResListInfoData();
                    // The server total may be larger than the page size given through nOffset.
                    resResult.nTotal = int.Parse(result.total);
                    for (int i = 0; i < result.items.Count; i++)
                    {
                        ResourceInfoData resourceInfoData = ResourceApi.Instance.ChangeToResourceInfoData(result.items[i]);
                        resResult.listRes.Add(resourceInfoData);
                    }
                    resResult.IsSuccess = true;
                    resResult.ErrorMsg = "";
                    if (finished != null)
                        finished(resResult);
                }
                else
                {
                    ResListInfoData DefResResult = new ResListInfoData();
                    DefResResult.IsSuccess = false;
                    DefResResult.ErrorMsg = "获取资源依赖关系失败，返回信息为空";
                    if (finished != null)
                        finished(DefResResult);
                }
            });
        }
        /// <summary>
        /// 检索资源文件
        /// </summary>
        public static void SearchFiles(string steKey, string nIndex, string nOffset, string strCategories, string strCoverage, string strProp, string category_exclude,  GetResListFinished finished)
        {
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // category_exclude is appended right after the prop value with no separator, so the
            // caller passes its own leading "&name=value" part, e.g. prop "Standalone" plus "&x=y"
            // gives "prop=Standalone&x=y".
            string funName = String.Format("/v0.7/assets/actions/query?include=TI,EDU,LC,CG&words={0}&limit=({1},{2})&category={3}&coverage={4}&prop={5}{6}", steKey, nIndex, nOffset, strCategories, strCoverage, strProp, category_exclude);
            requestUrlHelper.SetFunName(funName);
            HttpClientAdapt.SendGetRequest<ResListBody>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    ResListInfoData resResult = new ResListInfoData();
                    // Same list conversion as the other queries: server total, then each item
                    // converted in order.
                    resResult.nTotal = int.Parse(result.total);
                    for (int i = 0; i < result.items.Count; i++)
                    {
                        ResourceInfoData resourceInfoData = ResourceApi.Instance.ChangeToResourceInfoData(result.items[i]);
                        resResult.listRes.Add(resourceInfoData);
                    }
                    resResult.IsSuccess = true;
                    resResult.ErrorMsg = "";
                    if (finished != null)
                        finished(resResult);
                }
                else
                {
                    ResListInfoData DefResResult = new ResListInfoData();
                    DefResResult.IsSuccess = false;
                    DefResResult.ErrorMsg = "查询失败，返回信息为空";
                    if (finished != null)
                        finished(DefResResult);
                }
            });
        }
        /// <summary>
        /// 获取分发范围
        /// </summary>
        /// <param name="resType">资源类型 asserts</param>
        /// <param name="strUuid">资源ID</param>
        public static void GetResCoverage(string resType, string strUuid, GetCoverageFinished finished)
        {
            var requestUrlHelper = new RequestUrlHelper(m_NDRHost);
            // resType fills the first path segment, e.g. "assets" gives
            // /v0.6/assets/{uuid}/coverages.
            string funName = string.Format("/v0.6/{0}/{1}/coverages",resType, strUuid);
            requestUrlHelper.SetFunName(funName);
            // The body is parsed as a JSON array of coverage entries.
            HttpClientAdapt.SendGetRequest<List<CoverageInfoBody>>(requestUrlHelper.GetUri(), (result) =>
            {
                if (result != null)
                {
                    if (finished != null)
                        finished(result);
                }
                else
                {
                    // Failure yields an empty list rather than null, which callers cannot tell
                    // apart from a resource that has no coverages.
                    List<CoverageInfoBody> cIPlist = new List<CoverageInfoBody>();
                    if (finished != null)
                        finished(cIPlist);
                }
            });
        }
    }
}
