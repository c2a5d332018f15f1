/*
 * Base component for animated number displays. It holds the DynamicNumberData, the aniState value
 * and three UnityEvents (over, stop, update) that subclasses raise, and it declares the
 * play-control methods that subclasses implement. The CreateText overloads all lead into the
 * TextInfo-and-parent overload, which measures the text before building it through FlyingText.
 * Optional sound is loaded from StreamingAssets into an AudioSource, and GetRealSize lets
 * subclasses widen a collider size to the text's minimum size.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using PriviZo.FlyingText3D;

namespace PriviZo.DynamicNumber
{
    public abstract class DynamicNumber : MonoBehaviour
    {
        public class PlayEvent : UnityEvent<DynamicNumberData>
        {
        }

        public DynamicNumber.PlayEvent onPlayOver
        {
            get { return _onPlayOver; }
            set { _onPlayOver = value; }
        }

        public DynamicNumber.PlayEvent onPlayStop
        {
            get { return _onPlayStop; }
            set { _onPlayStop = value; }
        }

        public DynamicNumber.PlayEvent onPlayUpdate
        {
            get { return _onPlayUpdate; }
            set { _onPlayUpdate = value; }
        }

        public virtual DynamicNumberType numberType
        {
            get
            {
                // Reports Unknow until SetData has supplied data.
                return _data == null ? DynamicNumberType.Unknow : _data.type;
            }
        }

        public AnimationState aniState
        {
            get { return _aniState; }
            // Only subclasses change the state; the shown subclass sets it in Play, Pause, Resume,
            // Stop and on completion.
            protected set { _aniState = value; }
        }

        protected DynamicNumberData _data;
        private DynamicNumber.PlayEvent _onPlayOver = new DynamicNumber.PlayEvent();
        private DynamicNumber.PlayEvent _onPlayStop = new DynamicNumber.PlayEvent();
        private DynamicNumber.PlayEvent _onPlayUpdate = new DynamicNumber.PlayEvent();
        private AudioSource _audio;
        private AnimationState _aniState = AnimationState.Stop;
        /// <summary>
        /// True only between PauseAudio and the next play, resume or stop audio call.
        /// </summary>
        private bool _isPauseAudio = false;

        /// <summary>
        /// 显示开始时数字。
        /// </summary>
        public abstract void ShowStartText();

        /// <summary>
        /// 根据显示数字重新设置碰撞盒大小。
        /// </summary>
        public abstract void UpdateCollider();

        /// <summary>
        /// 开始动画。
        /// </summary>
        public abstract void Play();

        /// <summary>
        /// 暂停动画。
        /// </summary>
        public abstract void Pause();

        /// <summary>
        /// 恢复动画播放。
        /// </summary>
        public abstract void Resume();

        /// <summary>
        /// 停止动画。
        /// </summary>
        public abstract void Stop();

        /// <summary>
        /// 销毁动态数字创建出来的子对象。
        /// </summary>
        public abstract void DestroyDNChild();

        /// <summary>
        /// 设置具体的动态数字数据。
        /// </summary>
        /// <param name="data"></param>
        public virtual void SetData(DynamicNumberData data)
        {
            _data = data;
            // Children built for earlier data are removed here; subclasses rebuild afterwards, as
            // DislocationDynamicNumber does in ShowStartText.
            DestroyDNChild();
        }

        /// <summary>
        /// 判断数据是否为空，但无法判断数据的正确性。
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            // Needed before CreateText, which reads _data.textInfo when no root with
            // TextObjectInfo is given.
            return _data != null;
        }

        /// <summary>
        /// 创建飘字组件，动态数字的生成过程中大量依赖了飘字组件。
        /// </summary>
        /// <param name="t"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        protected GameObject CreateText(string t, GameObject root = null)
        {
            return CreateText(t, root, transform);
        }

        protected GameObject CreateText(TextInfo textInfo, GameObject root = null)
        {
            return CreateText(textInfo, root, transform);
        }

        /// <summary>
        /// 详见CreateText(text,root)，此方法多了可以设置父节点传参。
        /// </summary>
        /// <param name="t"></param>
        /// <param name="root"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        protected GameObject CreateText(string t, GameObject root, Transform parent)
        {
            TextInfo textInfo;
            // With no root, or a root without TextObjectInfo, the style comes from a clone, so
            // setting the text leaves _data.textInfo alone; otherwise the root's current style is
            // reused.
            if (root == null)
            {
                textInfo = (TextInfo)_data.textInfo.Clone();
            }
            else
            {
                TextObjectInfo objInfo = root.GetComponent<TextObjectInfo>();
                if (objInfo == null)
                {
                    textInfo = (TextInfo)_data.textInfo.Clone();
                }
                else
                {
                    textInfo = TextInfo.ParseTextInfo(objInfo);
                }
            }
            textInfo.text = t;

            return CreateText(textInfo, root, parent);
        }

        /// <summary>
        /// 详见CreateText(text,root)，此方法多了可以修改TextInfo的传参。
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="root"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        protected GameObject CreateText(TextInfo textInfo, GameObject root, Transform parent)
        {
            // First pass: the text is parsed on one left-justified line of unlimited width, only
            // to measure it.
            textInfo.paragraphInfo = null;
            textInfo.paragraphExtend.justify = Justify.Left;
            textInfo.isInfinityLineWidth = true;

            // 这开销，不想说了。
            PriviZo.FlyingText3D.Attribute attr = FlyingText.ParseToAttribute(textInfo);
            TextDataConversionUtility.Conversion(ref attr);
            // Second pass: width and height are fixed to the measured size plus padding and
            // justify is set to Block before the object is built.
            textInfo.isInfinityLineWidth = false;
            textInfo.textWidth = attr.realWidth + attr.padding.Horizontal;
            textInfo.textHeight = attr.realHeight + attr.padding.Vertical;
            textInfo.paragraphExtend.justify = Justify.Block;

            GameObject obj = FlyingText.GetObject(root, null, textInfo, false);
            if (parent != null)
            {
                // false keeps the object's local position, rotation and scale under the new
                // parent.
                obj.transform.SetParent(parent, false);
            }
            var boxCollider = obj.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                // The text's own collider is disabled, so the DynamicNumber object's collider is
                // the one in use; UpdateCollider still reads its size from this component.
                boxCollider.enabled = false;
            }
            // The object is named after its text, such as "000".
            obj.name = textInfo.text;
            return obj;
        }

        /// <summary>
        /// 加载音效，动态加载会造成运行时的延迟，推荐在脚本执行前直接加载音效。
        /// </summary>
        protected virtual void LoadAudioSource()
        {
            // With sound off, _audio is cleared, so the audio helpers below do nothing.
            if (_data.isSound)
            {
                AudioClip clip = null;
                if (string.IsNullOrEmpty(_data.soundPath))
                {
                    Debug.LogError("Dynamic number sound path is null." + _data.type);
                }
                else
                {
                    string path = Path.Combine(Application.streamingAssetsPath, _data.soundPath);
                    // On Windows the file is checked first and a missing file is logged; on other
                    // platforms loading is tried on the path directly.
                    if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        if (File.Exists(path))
                        {
                            clip = WWWUtility.LoadAudioSync(path);
                        }
                        else
                        {
                            Debug.LogError("Can't find dynamic number sound resource." + path);
                        }
                    }
                    else
                    {
                        clip = WWWUtility.LoadAudioSync(path);
                    }

                    if (clip != null)
                    {
                        // An existing AudioSource is reused; it is set to play once and only when
                        // asked.
                        _audio = gameObject.GetComponent<AudioSource>();
                        if (_audio == null)
                        {
                            _audio = gameObject.AddComponent<AudioSource>();
                        }
                        _audio.loop = false;
                        _audio.clip = clip;
                        _audio.playOnAwake = false;
                    }
                }
            }
            else
            {
                _audio = null;
            }
        }

        /// <summary>
        /// 播放动态数字设置的音效。
        /// </summary>
        protected void PlayAudio()
        {
            _isPauseAudio = false;
            _audio?.Play();
        }

        /// <summary>
        /// 暂停播放动态数字设置的音效。
        /// </summary>
        protected void PauseAudio()
        {
            if (_audio != null && _audio.isPlaying)
            {
                // Records that this pause came from here, so ResumeAudio unpauses only such a
                // clip.
                _isPauseAudio = true;
                _audio.Pause();
            }
        }

        /// <summary>
        /// 恢复播放动态数字设置的音效。
        /// </summary>
        protected void ResumeAudio()
        {
            if (_audio != null && _isPauseAudio)
            {
                _isPauseAudio = false;
                _audio.UnPause();
            }
        }

        /// <summary>
        /// 停止播放动态数字设置的音效。
        /// </summary>
        protected void StopAudio()
        {
            _isPauseAudio = false;
            _audio?.Stop();
        }

        /// <summary>
        /// 获取适合用于碰撞的尺寸。
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        protected Vector3 GetRealSize(TextObjectInfo textInfo, Vector3 size)
        {
            // A zero minSize returns the size unchanged. Otherwise each of x and y takes the
            // largest of minSize, real size plus padding and the given size: minSize x 2, width
            // 1.5 plus padding 0.2 and size x 1.6 give 2. z is never changed.
            if (textInfo.minSize == Vector2.zero)
            {
                return size;
            }
            return GetMaxVector(textInfo, size);
        }

        private Vector3 GetMaxVector(TextObjectInfo textInfo, Vector3 v2)
        {
            if (textInfo == null)
            {
                Debug.LogError("DynamicNumber: textInfo can't null.");
                return v2;
            }

            v2.x = Mathf.Max(Mathf.Max(textInfo.minSize.x, textInfo.realWidth + textInfo.padding.Horizontal), v2.x);
            v2.y = Mathf.Max(Mathf.Max(textInfo.minSize.y, textInfo.realHeight + textInfo.padding.Vertical), v2.y);
            return v2;
        }
    }
}
