/*
 * Data shapes for one microblog post and its images, read from the timeline JSON, with imgListinfo
 * built afterwards by MicroblogsModule.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvvoTix.MicroBlog
{
    public class MicroblogInfo
    {
        public String id;
        public int uid;
        public String name;
        public String content;
        public String article;
        public Texture2D faceTex;
        public String date;
        public int glance_num;
        public string source;
        public string organization;
        /// <summary>
        /// JSON text mapping image keys to extensions, plus an imageSize object.
        /// </summary>
        public string addition;

        /// <summary>
        /// Comma-separated image keys.
        /// </summary>
        public string image_list;
        public List<MicroblogImageInfo> imgListinfo;
    }

    public class MicroblogImageInfo
    {
        public string id;
        public string extension;
        public float width;
        public float height;
        public string md5;
    }
}
