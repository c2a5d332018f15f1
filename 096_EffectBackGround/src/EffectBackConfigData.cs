using System;

namespace EffectBackGround
{
    /// <summary>
    /// 背景配置: one background of EffectBackDataConfig.json: its type, the prefab in the background bundle, how it
    /// is shown, its minimum size, the padding it gives the text and its scale, its page, category and thumbnail.
    /// </summary>
    [Serializable]
    public class EffectBackData
    {
        public EffectBackTypeEnum EffectBackTypeEnum;
        public string name;
        public string abPath;
        public AbShowType abShowType;
        public float min_width;
        public float min_height;
        public float padding_left;
        public float padding_right;
        public float padding_top;
        public float padding_bottom;
        public float scale = 1f;
        // The editor's (071) background dialog: which page lists the background (static, dynamic,
        // particles), and its thumbnail in the bundle, a sheet of tumbrow x tumbcol frames.
        public BackAnimStyleEnum BackAnimStyleEnum;
        // Its category in the page's dropdown, an id of ClassificationConfig.json.
        public int classification;
        public string tumbpath;
        public int tumbrow;
        public int tumbcol;
    }
}
