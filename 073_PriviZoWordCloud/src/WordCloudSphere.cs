/*
 * Lays out word cloud texts on the surface of a sphere and drives its rotation playback.
 * ShowWordCloud sorts the items by size and can multiply them to fill the sphere. It then builds
 * or reuses 3D text objects under a child rotate node, works out how many latitude rings are
 * needed, and packs each text into the ring with the most free length. Each ring gets a starting
 * longitude, texts are spaced around it by width, and their latitude is jittered slightly. Play
 * attaches a rotator to the rotate node whose update callback keeps every text turned to the
 * camera's view direction; Stop, Pause, GoOn and the Is queries forward to that rotator once Play
 * has run.
 */
using UnityEngine;
using System.Collections.Generic;
using PriviZo.FlyingText3D;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// RequireComponent guarantees the BoxCollider that ShowWordCloud fetches and resizes.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class WordCloudSphere : WordCloudBehaviour
    {
        /// <summary>
        /// Child named Rotate that parents every text object; ShowWordCloud creates it once and
        /// reuses it, RefreshTransform resets its rotation, and Play puts the rotator on it.
        /// </summary>
        protected Transform wordCloudSphereRotateNode = null;
        /// <summary>
        /// Cache of the rotate node's children, rebuilt by FindTextTransform after layout and on
        /// Play, and walked by LookAtTarget.
        /// </summary>
        protected Transform[] _textTrans = null;
        private WordCloudSphereRotate _sphereRotate = null;
        /// <summary>
        /// Number of latitude rings chosen by the last layout.
        /// </summary>
        private int _weftCount = 0;

        public override WordCloudType wordCloudType
        {
            get
            {
                return WordCloudType.Sphere;
            }
        }

        public override void ShowWordCloud(WordCloud wordCloud)
        {
            base.ShowWordCloud(wordCloud);
            if (wordCloud == null || wordCloud.items == null)
            {
                Debug.LogError("Word cloud data is null.");
                return;
            }

            BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
            // The collider is a cube whose side is the sphere's diameter, e.g. radius 2 gives 4 by
            // 4 by 4.
            boxCollider.size = new Vector3(wordCloud.radius * 2f, wordCloud.radius * 2f, wordCloud.radius * 2f);
            if (wordCloudSphereRotateNode == null)
            {
                wordCloudSphereRotateNode = new GameObject("Rotate").transform;
                wordCloudSphereRotateNode.SetParent(transform, false);
            }

            // A non-positive radius is replaced by 1 so that the ring lengths and padding below
            // are positive.
            if (wordCloud.radius <= 0)
            {
                wordCloud.radius = 1f;
            }

            List<WordCloudText> items = new List<WordCloudText>(wordCloud.items);
            // Largest size first; the index written next records each item's rank in this order,
            // and CreateText copies it onto the text object.
            items.Sort((x, y) => { return y.size.CompareTo(x.size); });
            for (int i = 0; i < items.Count; ++i)
            {
                items[i].index = i;
            }

            // The gap between neighbouring texts on a ring is 5% of the equator's circumference,
            // e.g. radius 2 gives 2π·2·0.05 ≈ 0.63.
            float a = 0.05f, padding = Perimeter(wordCloud.radius) * a;
            if (wordCloud.repeat && items.Count > 0)
            {
                // Repeat mode replaces the items with size-weighted copies so a sparse cloud
                // covers more of the sphere.
                RepeatWordCloud(items, padding);
            }

            List<TextObjectInfo> list = new List<TextObjectInfo>(items.Count);
            float[] textWidth = new float[items.Count];
            // Existing text objects under the rotate node are reused in child order: item i reuses
            // child i when there is one, otherwise CreateText makes a new object.
            List<Transform> trans = GetAllText();
            for (int i = 0; i < items.Count; ++i)
            {
                TextObjectInfo textObjectInfo = CreateText(items[i], i < trans.Count ? trans[i].gameObject : null).GetComponent<TextObjectInfo>();
                textWidth[i] = textObjectInfo.realWidth;
                list.Add(textObjectInfo);
            }

            // Children beyond the new item count are left over from a larger earlier cloud; they
            // are hidden at once because Destroy only takes effect at the end of the frame.
            for(int i =items.Count;i< trans.Count; ++i)
            {
                trans[i].gameObject.SetActive(false);
                Destroy(trans[i].gameObject);
            }
            trans = null;

            // The measured widths decide the ring count, and the loop below repeats the same
            // greedy choice WeftCount made, so every text lands in the ring it was tested against.
            _weftCount = WeftCount(textWidth, padding);
            List<TextObjectInfo>[] weftList = new List<TextObjectInfo>[_weftCount];
            float[] weftLength = CalcWeftLength(_weftCount);
            float[] nowWeftLength = new float[_weftCount];
            // Each text, largest first, goes to the ring with the most unused length, and that
            // ring's used length grows by the text's width plus one padding.
            for (int i = 0; i < list.Count; ++i)
            {
                float max = float.MinValue;
                int maxIndex = -1;
                for (int j = 0; j < _weftCount; ++j)
                {
                    float left = weftLength[j] - nowWeftLength[j];
                    if (left > max)
                    {
                        max = left;
                        maxIndex = j;
                    }
                }
                if (maxIndex > -1)
                {
                    if (weftList[maxIndex] == null)
                    {
                        weftList[maxIndex] = new List<TextObjectInfo>();
                    }
                    weftList[maxIndex].Add(list[i]);
                    nowWeftLength[maxIndex] += list[i].realWidth + padding;
                }
                else
                {
                    break;
                }
            }

            // weftInfo and weftLength are both sorted by ring size, largest first, so index i
            // names the same ring in both; rings of equal size have equal lengths, so their order
            // does not matter.
            WeftInfo[] weftInfo = CalcWeftInfo(_weftCount);
            // Starting longitudes in degrees. The first ring always starts at the first entry,
            // while other rings draw entries at random without repeats, and the pool refills when
            // it empties.
            float[] weftLocateAngle = { 270, 299, 309, 322, 346, 12, 20, 45, 72, 96, 115, 132, 156, 165, 173, 196, 215, 230, 252 };
            List<int> weftLocateAngleOrder = GetRandomList(weftLocateAngle.Length);
            // Latitude spacing between rings, e.g. 3 rings gives 180/4 = 45°, which places them at
            // 45°, 90° and 135° from the top pole.
            float nextHeightAngle = 180f / (_weftCount + 1);
            for (int i = 0; i < _weftCount; ++i)
            {
                if (weftList[i] == null || weftList[i].Count == 0)
                {
                    continue;
                }
                int index = i == 0 ? 0 : Random.Range(0, weftLocateAngleOrder.Count);
                float weftY = weftLocateAngle[weftLocateAngleOrder[index]];
                weftLocateAngleOrder.RemoveAt(index);
                if (weftLocateAngleOrder.Count == 0)
                {
                    weftLocateAngleOrder = GetRandomList(weftLocateAngle.Length);
                }

                // Unused ring length is spread evenly as extra angle after each text, e.g. a ring
                // of length 6.28 with 5.0 used by 4 texts adds (1.28/6.28)/4·360 ≈ 18.3° per text.
                float weftLocate = (weftLength[i] - nowWeftLength[i]) / weftLength[i] / weftList[i].Count * 360;
                // Despite its name, this holds the ring circumference, which converts widths into
                // degrees below.
                float weftCount = weftLength[i];
                for (int j = 0; j < weftList[i].Count; ++j)
                {
                    float weftRangeAngle = weftInfo[i].angle;
                    float weftRangeRadius = weftInfo[i].radius;
                    // Every text except the very first one jitters its latitude by up to 38% of
                    // the ring spacing, and the ring radius is recomputed from the new latitude.
                    // Two neighbouring rings can come within 24% of the spacing this way but never
                    // cross.
                    if (!(i == 0 && j == 0))
                    {
                        weftRangeAngle = Random.Range(weftRangeAngle - nextHeightAngle * 0.38f, weftRangeAngle + nextHeightAngle * 0.38f);
                        weftRangeRadius = Mathf.Abs(Mathf.Sin(weftRangeAngle * Mathf.Deg2Rad) * wordCloud.radius);
                    }

                    // Latitude is measured from the +Y pole: y is cos(lat)·R and the ring radius
                    // is sin(lat)·R, so 90° gives y = 0 on the equator; the longitude weftY turns
                    // in the XZ plane.
                    float x = Mathf.Cos(weftY * Mathf.Deg2Rad) * weftRangeRadius;
                    float y = Mathf.Cos(weftRangeAngle * Mathf.Deg2Rad) * wordCloud.radius;
                    float z = Mathf.Sin(weftY * Mathf.Deg2Rad) * weftRangeRadius;

                    // The advance is half this text's width plus half the next one's plus padding,
                    // as a share of the ring's 360°, so neighbouring text centres sit far enough
                    // apart for the texts not to touch.
                    float nextWidth = j + 1 < weftList[i].Count ? weftList[i][j + 1].realWidth * 0.5f : 0f;
                    weftY += (weftList[i][j].realWidth * 0.5f + nextWidth + padding) / weftCount * 360 + weftLocate;
                    // SetParent with false keeps local values, so the position and unit scale set
                    // next are in rotate node space.
                    weftList[i][j].transform.SetParent(wordCloudSphereRotateNode, false);
                    weftList[i][j].transform.localPosition = new Vector3(x, y, z);
                    weftList[i][j].transform.localScale = Vector3.one;
                }
            }

            // The cache must be rebuilt before RefreshTransform so that LookAtTarget turns the new
            // texts.
            FindTextTransform();
            RefreshTransform();
        }

        /// <summary>
        /// Needs the sphere-specific play data and the rotate node created by ShowWordCloud. The
        /// rotator is added only once, and its update callback re-aims the texts on every animation
        /// step.
        /// </summary>
        public override void Play(WordCloudPlayData playData)
        {
            if (playData == null)
            {
                Debug.LogError("Play data is null.");
                return;
            }
            WordCloudSpherePlayData spherePlay = playData as WordCloudSpherePlayData;
            if (spherePlay == null)
            {
                Debug.LogError("WordCloudSphere need WordCloudSpherePlayData, not " + playData.GetType());
                return;
            }
            
            if(_sphereRotate == null)
            {
                _sphereRotate = wordCloudSphereRotateNode.gameObject.AddComponent<WordCloudSphereRotate>();
                _sphereRotate.onUpdateAnimation = OnUpdateAnimation;
            }
            // Children are collected again in case the cloud was rebuilt since the last Play.
            FindTextTransform();
            _sphereRotate.Play(spherePlay);
        }

        /// <summary>
        /// Stop, Pause and GoOn do nothing until Play has added the rotator.
        /// </summary>
        public override void Stop()
        {
            if (_sphereRotate != null)
            {
                _sphereRotate.Stop();
            }
        }

        public override void Pause()
        {
            if (_sphereRotate != null)
            {
                _sphereRotate.Pause();
            }
        }

        public override void GoOn()
        {
            if (_sphereRotate != null)
            {
                _sphereRotate.GoOn();
            }
        }

        /// <summary>
        /// Destroying the rotate node also removes every text object under it and the rotator that
        /// Play attached.
        /// </summary>
        public override void DestroyWordCloud()
        {
            _textTrans = null;
            if (wordCloudSphereRotateNode != null)
            {
                GameObject.Destroy(wordCloudSphereRotateNode.gameObject);
            }
        }

        public override bool IsPlaying()
        {
            if (_sphereRotate != null)
            {
                return _sphereRotate.IsPlaying();
            }
            return false;
        }

        /// <summary>
        /// Before any Play, the cloud counts as stopped, not playing and not paused.
        /// </summary>
        public override bool IsStop()
        {
            if (_sphereRotate != null)
            {
                return _sphereRotate.IsStop();
            }
            return true;
        }

        public override bool IsPause()
        {
            if (_sphereRotate != null)
            {
                return _sphereRotate.IsPause();
            }
            return false;
        }

        /// <summary>
        /// Resets the rotate node to no rotation, then re-aims the texts at the current camera.
        /// </summary>
        public override void RefreshTransform()
        {
            base.RefreshTransform();
            if(wordCloudSphereRotateNode != null)
            {
                wordCloudSphereRotateNode.localRotation = Quaternion.identity;
            }
            LookAtTarget();
        }

        /// <summary>
        /// Turns each text so its forward matches the camera's forward and its up matches the
        /// camera's up, so all texts lie parallel to the view plane rather than pointing at the
        /// camera's position.
        /// </summary>
        private void LookAtTarget()
        {
            if(_textTrans != null)
            {
                Vector3 forward = Tools.GetCamera().transform.forward;
                Vector3 up = Tools.GetCamera().transform.up;
                for(int i= 0;i< _textTrans.Length; ++i)
                {
                    if(_textTrans[i] != null)
                    {
                        _textTrans[i].LookAt(_textTrans[i].position + forward,up);
                    }
                }
            }
        }
        
        private void FindTextTransform()
        {
            _textTrans = new Transform[wordCloudSphereRotateNode.childCount];
            for (int i = 0, count = _textTrans.Length; i < count; ++i)
            {
                _textTrans[i] = wordCloudSphereRotateNode.GetChild(i);
            }
        }

        private void OnUpdateAnimation()
        {
            LookAtTarget();
        }

        #region 重复词云 
        /// <summary>
        /// The text objects do not exist yet, so widths are estimated from font glyph advances. A
        /// seven-ring sphere is simulated only when the cloud fits in seven rings or fewer: items
        /// are cycled in order into the ring with the most room until the next one won't fit.
        /// repeatCount counts the placements made after the first full pass, and a cloud that needs
        /// more rings keeps repeatCount at its floor of 1.
        /// </summary>
        private void RepeatWordCloud(List<WordCloudText> items, float padding)
        {
            float[] textWidth = GetTextWidth(items);
            int weft = WeftCount(textWidth, padding);
            int repeatCount = 0;
            if (weft <= 7)
            {
                weft = 7;
                float[] nowWeftLength = new float[weft];
                float[] weftLength = CalcWeftLength(weft);

                int nowIndex = 0;
                bool overflow = false;
                while (true)
                {
                    float max = float.MinValue;
                    int maxIndex = -1;
                    for (int j = 0; j < weft; ++j)
                    {
                        float left = weftLength[j] - nowWeftLength[j];
                        if (left > max)
                        {
                            max = left;
                            maxIndex = j;
                        }
                    }
                    if (maxIndex > -1)
                    {
                        // Unlike WeftCount, this gives an empty ring no exception, so a text wider
                        // than the roomiest ring's free length ends the simulation.
                        float weftCount = nowWeftLength[maxIndex] + textWidth[nowIndex] + padding;
                        if (weftCount <= weftLength[maxIndex])
                        {
                            if (overflow)
                            {
                                ++repeatCount;
                            }

                            nowWeftLength[maxIndex] = weftCount;

                            ++nowIndex;
                            if (nowIndex >= textWidth.Length)
                            {
                                nowIndex = 0;
                                overflow = true;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (repeatCount <= 0)
            {
                repeatCount = 1;
            }

            // Groups items of equal size; because the items arrive sorted, groups are added
            // largest size first.
            Dictionary<float, List<WordCloudText>> dic = new Dictionary<float, List<WordCloudText>>();
            for (int i = 0; i < items.Count; ++i)
            {
                List<WordCloudText> list;
                if (dic.TryGetValue(items[i].size, out list))
                {
                    list.Add(items[i]);
                }
                else
                {
                    list = new List<WordCloudText>();
                    list.Add(items[i]);
                    dic[items[i].size] = list;
                }
            }

            // Each group gets index copies of every member, and index falls by spacing from one
            // group to the next, e.g. 3 groups starting at 6 get 6, 4 and 2 copies.
            int spacing = 2;
            int index = CalcForCount(repeatCount, dic, spacing);
            List<WordCloudText> newItems = new List<WordCloudText>();
            foreach (var pair in dic)
            {
                for (int i = 0; i < index; ++i)
                {
                    for (int j = 0; j < pair.Value.Count; ++j)
                    {
                        newItems.Add(pair.Value[j].Clone() as WordCloudText);
                    }
                }
                index -= spacing;
            }

            items.Clear();
            items.AddRange(newItems);
            // The copies are sorted again so the caller's largest-first order still holds.
            items.Sort((x, y) => { return y.size.CompareTo(x.size); });
        }
        #endregion

        #region 维度计算
        /// <summary>
        /// Tries 1, 2, 3 and more rings, packing each width plus spacing greedily into the ring
        /// with the most room, and returns the first count at which every text fits. A text may
        /// overfill a ring only when that ring is still empty, so a single overlong word still gets
        /// a ring of its own. An empty width array returns 1.
        /// </summary>
        private int WeftCount(float[] textWidth, float spacing)
        {
            int weft = 1;
            while (true)
            {
                float[] nowWeftLength = new float[weft];
                float[] weftLength = CalcWeftLength(weft);

                bool isWork = true;
                for (int i = 0; i < textWidth.Length; ++i)
                {
                    float max = float.MinValue;
                    int maxIndex = -1;
                    for (int j = 0; j < weft; ++j)
                    {
                        float left = weftLength[j] - nowWeftLength[j];
                        if (left > max)
                        {
                            max = left;
                            maxIndex = j;
                        }
                    }
                    if (maxIndex > -1)
                    {
                        float weftCount = nowWeftLength[maxIndex] + textWidth[i] + spacing;
                        if (weftCount > weftLength[maxIndex] && !Mathf.Approximately(nowWeftLength[maxIndex], 0))
                        {
                            isWork = false;
                            break;
                        }
                        nowWeftLength[maxIndex] = weftCount;
                    }
                    else
                    {
                        isWork = false;
                        break;
                    }
                }

                if (isWork)
                {
                    break;
                }
                ++weft;
            }
            return weft;
        }

        /// <summary>
        /// Circumference of each ring for weftCount evenly spaced latitudes, sorted longest first,
        /// e.g. radius 1 with 3 rings gives about 6.28, 4.44 and 4.44. Returns null for a count
        /// below 1.
        /// </summary>
        private float[] CalcWeftLength(int weftCount)
        {
            if (weftCount <= 0)
            {
                return null;
            }
            float[] weftLength = new float[weftCount];
            float weft = 180f / (weftCount + 1);
            float nextHeightAngle = weft;
            for (int i = 0; i < weftCount; ++i)
            {
                float radius = Mathf.Abs(Mathf.Sin(nextHeightAngle * Mathf.Deg2Rad) * wordCloud.radius);
                weftLength[i] = Perimeter(radius);
                nextHeightAngle += weft;
            }
            System.Array.Sort(weftLength, (x, y) => { return y.CompareTo(x); });
            return weftLength;
        }

        /// <summary>
        /// One ring: its latitude angle from the top pole and the radius of its circle.
        /// </summary>
        private class WeftInfo
        {
            public float radius;
            public float angle;
        }
        /// <summary>
        /// Same rings as CalcWeftLength, with their latitudes kept and sorted by radius, largest
        /// first, so the order matches.
        /// </summary>
        private WeftInfo[] CalcWeftInfo(int weftCount)
        {
            if (weftCount <= 0)
            {
                return null;
            }
            WeftInfo[] weftInfos = new WeftInfo[weftCount];
            float weft = 180f / (weftCount + 1);
            float nextHeightAngle = weft;
            for (int i = 0; i < weftCount; ++i)
            {
                float radius = Mathf.Abs(Mathf.Sin(nextHeightAngle * Mathf.Deg2Rad) * wordCloud.radius);
                weftInfos[i] = new WeftInfo() { radius = radius, angle = nextHeightAngle };
                nextHeightAngle += weft;
            }
            System.Array.Sort(weftInfos, (x, y) => { return y.radius.CompareTo(x.radius); });
            return weftInfos;
        }
        #endregion
        
        #region 文字
        /// <summary>
        /// Fills a default TextInfo from the item and the cloud's font, with zero padding, then
        /// lets FlyingText build the object from oldText, which is null for a new one. A
        /// WordCloudTextObject is added if missing and receives the item's rank index.
        /// </summary>
        private GameObject CreateText(WordCloudText item, GameObject oldText)
        {
            TextInfo textInfo = TextInfo.DefaultTextInfo();
            textInfo.text = item.text;
            textInfo.richInfo.size = item.size;
            textInfo.richInfo.fontFamilyName = wordCloud.fontName;
            textInfo.richInfo.textFilling.color = item.color;
            textInfo.padding.left = textInfo.padding.right = textInfo.padding.top = textInfo.padding.bottom = 0;
            textInfo.isInfinityLineWidth = true;
            textInfo.separateEdge = false;
            GameObject go = FlyingText.GetObject(oldText, null, textInfo, false);
            WordCloudTextObject wordCloudTextObject = go.GetComponent<WordCloudTextObject>();
            if (wordCloudTextObject == null)
            {
                wordCloudTextObject = go.AddComponent<WordCloudTextObject>();
            }
            wordCloudTextObject.index = item.index;
            return go;
        }

        protected List<Transform> GetAllText()
        {
            List<Transform> list = new List<Transform>();
            if(wordCloudSphereRotateNode != null)
            {
                Transform node = wordCloudSphereRotateNode.transform;
                int count = node.childCount;
                for (int i = 0; i < count; ++i)
                {
                    list.Add(node.GetChild(i));
                }
            }
            return list;
        }

        /// <summary>
        /// Estimates each item's width as the sum over its characters of glyph advance divided by
        /// the font's units per em, times the item size; characters that GetGlyphData rejects add
        /// nothing.
        /// </summary>
        private float[] GetTextWidth(List<WordCloudText> items)
        {
            float[] textWidth = new float[items.Count];
            Attribute attribute = new Attribute();
            attribute.resolution = Text3DSetting.Resolution;
            SharpFontInfo thisFont;
            SharpFontGlyph glyphData;
            float width = 0f;
            WordInfo wordInfo = new WordInfo() { charInfo = new CharInfo(), depth = 0, outlineFilling = { expand = 0f }, wordArtGlyphType = WordArtGlyphType.None };
            for(int i = 0; i < items.Count; ++i)
            {
                string text = items[i].text;
                width = 0;
                for (int j = 0; j < text.Length; ++j)
                {
                    if (GetGlyphData(ref attribute, wordCloud.fontName, text[j], wordInfo, out thisFont, out glyphData))
                    {
                        width += (glyphData.advanceX / thisFont.unitsPerEM) * items[i].size;
                    }
                }
                textWidth[i] = width;
            }
            return textWidth;
        }

        #endregion

        private float Perimeter(float radius)
        {
            return Mathf.PI * 2 * radius;
        }

        /// <summary>
        /// Returns 0 to count-1 in order; the randomness comes from the caller picking entries with
        /// Random.Range.
        /// </summary>
        private List<int> GetRandomList(int count)
        {
            List<int> list = new List<int>(count);
            for (int i = 0; i < count; ++i)
            {
                list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Finds the smallest top copy count, starting at groups·spacing, whose total copies exceed
        /// maxCount; the integer division is 0 only when count is larger. E.g. groups of 1, 2 and 4
        /// items with spacing 2 and maxCount 20: starting at 6 gives 1·6 + 2·4 + 4·2 = 22 &gt; 20,
        /// so 6 is returned. The last group gets spacing plus i, so every group gets at least
        /// spacing copies. An empty dictionary returns 1.
        /// </summary>
        private int CalcForCount(int maxCount, Dictionary<float, List<WordCloudText>> dic,int spacing)
        {
            if (dic.Count > 0)
            {

                for (int i = 0; true; ++i)
                {
                    int count = 0;
                    int index = dic.Count * spacing + i;
                    foreach (var pair in dic)
                    {
                        count += pair.Value.Count * index;

                        index -= spacing;
                    }
                    if ((maxCount / count) == 0)
                    {
                        return dic.Count * spacing + i;
                    }
                }
            }
            return 1;
        }

         #region 文字数据信息
        /// <summary>
        /// Tries the requested font first. If that font can't build the glyph, FlyingText's
        /// specific-character font is used when it already holds a non-Chinese character or can
        /// build this one; otherwise the default font from Text3DSetting is used. Returns false
        /// when no font yields the glyph, or when the glyph built at this resolution has no
        /// vertices, so such characters add no width.
        /// </summary>
        private bool GetGlyphData(ref Attribute attribute, string fontFamilyName,char character,WordInfo wordInfo,out SharpFontInfo thisFont, out SharpFontGlyph glyphData)
        {
            glyphData = null;
            thisFont = FlyingText.GetFont(fontFamilyName, true);
            if (thisFont == null)
            {
                return false;
            }

            if (!thisFont.SetGlyphMeshData(character, attribute.resolution, wordInfo))
            {
                if ((!FlyingText.IsChinese(character) && FlyingText.SpecificCharacterFontInfo != null && FlyingText.SpecificCharacterFontInfo.glyphs.ContainsKey(character)) ||
                (FlyingText.SpecificCharacterFontInfo != null && FlyingText.SpecificCharacterFontInfo.SetGlyphMeshData(character, attribute.resolution, wordInfo)))
                {
                    thisFont = FlyingText.SpecificCharacterFontInfo;
                    thisFont.SetGlyphMeshData(character, attribute.resolution, wordInfo);
                }
                else
                {
                    SharpFontInfo defaultFont = FlyingText.GetFont(Text3DSetting.FontName, true);
                    if (defaultFont != null && defaultFont.SetGlyphMeshData(character, attribute.resolution, wordInfo))
                    {
                        thisFont = defaultFont;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            glyphData = thisFont.glyphs[character];
            if (glyphData.resolution == attribute.resolution && glyphData.verticeCount == 0)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
