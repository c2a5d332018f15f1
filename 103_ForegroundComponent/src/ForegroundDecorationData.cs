/*
 * Holds a foreground's metadata, writes it as UTF-8 JSON beside the foreground's files, and orders
 * entries by how their tags rank in the shared ForegroundManager.TagCases list.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.IO;

namespace ForegroundComponent
{
    public class ForegroundDecorationData : IComparer<ForegroundDecorationData>
    {
        public string name;//前景名字
        public string id;//前景ID
        public string resourceId;//资源包ID
        public string resourcePath;//资源包路径
        public string[] Tags;//标签
        public string UpdateTime;//最近更新时间
        public string Cover;//封面
        public bool Recommended;
        public bool Hot;
        public bool New;
        /// <summary>
        /// The file name /ForegroundInfo.json is appended to foregroundPath, and it is the same
        /// name DownloadTime looks for.
        /// </summary>
        public void Save(string foregroundPath)
        {
            var json = JsonConvert.SerializeObject(this);
            File.WriteAllBytes(foregroundPath + "/ForegroundInfo.json", Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Each side scores the index of the last TagCases entry found among its tags, or -1 if
        /// none match, and a higher score sorts first. With TagCases [a, b, c], tags [a, c] score 2
        /// and tags [b] score 1, so the first returns -1 and is placed ahead.
        /// </summary>
        public int Compare(ForegroundDecorationData x, ForegroundDecorationData y)
        {
            var xTags = x.Tags;
            var yTags = y.Tags;
            var xs = -1;
            var ys = -1;
            for (int i = 0; i < ForegroundManager.TagCases.Count; i++)
            {
                var tag = ForegroundManager.TagCases[i];
                for (int j = 0; j < xTags.Length; j++)
                {
                    if (xTags[j] == tag)
                    {
                        xs = i;
                    }
                }
                for (int j = 0; j < yTags.Length; j++)
                {
                    if (yTags[j] == tag)
                    {
                        ys= i;
                    }
                }
            }
            if (xs > ys)
            {
                return -1;
            }
            else if (xs == ys)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
