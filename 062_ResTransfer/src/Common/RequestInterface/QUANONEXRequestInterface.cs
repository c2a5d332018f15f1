using ResTransfer.HttpClient.QUANONEXHttpClient;

namespace ResTransfer.Common.RequestInterface
{
    /// <summary>
    /// The requests ResourceApi sends to the resource repository: upload addresses, relations and categories. They go
    /// to the repository NDRRequestInterface talks to (the NdrHost of the config).
    /// </summary>
    class QUANONEXRequestInterface
    {
        public static void UploadRequest(string strUuid, string strUserID, string strCoverage, bool bReNew, ResourceApi.GetUploadResponceFinish finished)
        {
            NDRRequestInterface.UploadRequest(strUuid, strUserID, strCoverage, bReNew, finished);
        }

        public static void GetResRelations(string strUuid, string nIndex, string nOffset, string strCoverage, string strProp, GetResListFinished finished)
        {
            NDRRequestInterface.GetResRelations(strUuid, nIndex, nOffset, strCoverage, strProp, finished);
        }

        public static void GetResCategory(string strNdCode, string ID, string Offset, string PageSize, string strKey, GetResCategoryInfoFinished finished)
        {
            NDRRequestInterface.GetResCategory(strNdCode, ID, Offset, PageSize, strKey, finished);
        }
    }
}
