/*
 * Builds upload addresses for a content service host and sends local files there, turning the
 * service's reply into an UploadFileResult. SetHost stores the host in a static field that
 * GetRealUploadUrl reads on every call, so the host must be set before any URL is built.
 * UploadToCS works out the remote directory from the upload's tags and local file name, then hands
 * the transfer to HttpClientAdapt. When the response body arrives it calls the finished callback,
 * and it passes progress values through unchanged.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using ResTransfer.Common.HttpClient;
using ResTransfer.RequestService;
using HTTPClient.Module;

namespace ResTransfer . RequestInterface
{
    class CSRequestInterface
    {
        /// <summary>
        /// Shared by every caller. It stays empty until SetHost runs.
        /// </summary>
        private static string m_csHost = "";

        /// <summary>
        /// 设置CS host
        /// </summary>
        /// <param name="host"></param>
        public static void SetHost(string host)
        {
            m_csHost = host;
        }

        /// <summary>
        /// 获取资源上传服务器地址
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="bRename"></param>
        /// <returns></returns>
        public static Uri GetRealUploadUrl(string sessionID,bool bRename = false)
        {
            // The flag is written in lowercase: bRename true gives rename=true. Example: host 'h'
            // and session 's' give 'h/v0.1/upload?session=s&rename=false'. The session is inserted
            // as given, without escaping.
            return new Uri(string.Format("{0}/v0.1/upload?session={1}&rename={2}", m_csHost, sessionID, bRename.ToString().ToLower()));
        }

        /// <summary>
        /// 上传文件至CS
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <param name="finished"></param>
        /// <param name="uploadProgress"></param>
        /// <returns></returns>
        public static NDCsHttpRequest UploadToCS(Uri uri, UploadData data, UploadFileFinished finished, HttpClientAdapt.Progress uploadProgress)
        {
            // The completion lambda captures this one result object and fills it in. The tags are
            // copied first, so they are returned on failure as well.
            UploadFileResult fileReuslt = new UploadFileResult();
            fileReuslt.FileUploadErrMsg = "";
            if (!String.IsNullOrEmpty(data.FileTag))
            {
                fileReuslt.FileTag = data.FileTag;
            }
            if (!String.IsNullOrEmpty(data.LogoTag))
            {
                fileReuslt.LogoTag = data.LogoTag;
            }

            // Computed before the upload starts. FileTag takes priority over LogoTag when the
            // folder is chosen.
            String csDistDir = GetCSDistDir(data.DistPath, data.LocalPath, data.FileTag, data.LogoTag);
            return HttpClientAdapt.UploadToCS<CsUploadBody>(uri, data.LocalPath, csDistDir, data.Scope.ToString(), (CsUploadBody csBody) =>
            {
                // A missing body or an empty dentry_id counts as failure. finished still runs,
                // once, with bSuccess false and the fixed error message.
                if (csBody == null || string.IsNullOrEmpty(csBody.dentry_id))
                {
                    fileReuslt.bSuccess = false;
                    fileReuslt.FileUploadErrMsg = "上传出错";
                    finished(fileReuslt);
                    return;
                }
                fileReuslt.DentryId = csBody.dentry_id;
                // These reads require inode to be present whenever dentry_id is set.
                fileReuslt.FileMime = csBody.inode.mime;
                fileReuslt.FileMD5 = csBody.inode.md5;
                fileReuslt.FileExt = csBody.inode.ext;
                // Prefixed with ${ref-path}, taken from file_path or else path. It is empty when
                // neither qualifies.
                fileReuslt.FileServerPath = GetCSDisPath(csBody);
                fileReuslt.FileSize = csBody.inode.size;
                fileReuslt.bSuccess = true;
                finished(fileReuslt);
            }, (float progress) =>
            {
                uploadProgress(progress);
            });
        }

        /// <summary>
        /// 获取CS上的发布路径
        /// </summary>
        /// <param name="distPath"></param>
        /// <param name="localPath"></param>
        /// <param name="fileTag"></param>
        /// <param name="logoTag"></param>
        /// <returns></returns>
        private static String GetCSDistDir(String distPath, String localPath,String fileTag,String logoTag)
        {
            // Only the file name is taken from localPath. FileInfo does not require the file to
            // exist.
            FileInfo fileInfo = new FileInfo(localPath);
            string foldName = "";
            string previewFold = "preview";
            if (!String.IsNullOrEmpty(fileTag))
            {
                foldName = fileTag;
            }
            else if (!String.IsNullOrEmpty(logoTag))
            {
                // A png logo goes to the same preview folder as an upload with no tags. Any other
                // logo tag names its own folder.
                if (logoTag == "png")
                {
                    foldName = previewFold;
                }
                else {
                    foldName = logoTag;
                }
            }
            else {
                foldName = previewFold;
            }

            // Example: distPath 'res/', empty fileTag, logoTag 'png' and localPath 'x/a.png' give
            // 'res/preview/a.png'. Trailing slashes on distPath are trimmed, so only one separator
            // remains.
            return distPath.TrimEnd('/') + "/" + foldName + "/" + fileInfo.Name;
        }

        /// <summary>
        /// 获取CS上的发布文件路径
        /// </summary>
        /// <param name="csBody"></param>
        /// <returns></returns>
        private static String GetCSDisPath(CsUploadBody csBody)
        {
            string refPath = "${ref-path}";
            string disPath = "";
            // file_path is checked before path. A value that already starts with the prefix is
            // skipped rather than returned. So file_path '${ref-path}/a' falls through to path,
            // and if path also carries the prefix the result is empty.
            if (!String.IsNullOrEmpty(csBody.file_path) && !csBody.file_path.StartsWith(refPath))
            {
                // Example: file_path '/d/a.png' gives '${ref-path}/d/a.png'.
                disPath = refPath + csBody.file_path;
            }
            else if (!String.IsNullOrEmpty(csBody.path) && !csBody.path.StartsWith(refPath))
            {
                disPath = refPath + csBody.path;
            }
            return disPath;
        }
 
        /// <summary>
        /// 下载文件
        /// </summary>
        public void DownloadFromCS()
        {

        }
    }
}
