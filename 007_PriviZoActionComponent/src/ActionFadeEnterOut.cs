/*
 * Fades and turns a target in or out over the action's play time, and also slides it when text
 * info is present, either as one block or word by word. Start raises OnFadeInitEvent so handlers
 * can fill the shared FadeParam. It then builds one ActtionInternalData per moved transform,
 * holding its positions, materials, rotation and delay, and puts every entry in its starting pose.
 * Update advances each entry by its own progress, moves it to the executed list when done, and
 * calls ActionCompeleted once none remain. Revert and Complete both go through OnStop, which
 * restores state and clears the lists and _param, so Prepare must run again before another Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 淡入效果
    /// </summary>
    public class ActionFadeEnterOut : ActionBase
    {
        /// <summary>
        /// 参数类
        /// </summary>
        public new class Param : ParamBase
        {
            /// <summary>
            /// 进入点
            /// </summary>
            public ActionEnterPoint enterPoint;
            /// <summary>
            /// 旋转轴向
            /// </summary>
            public ActionRotateAxis rotateAxis;
            /// <summary>
            /// 强度
            /// </summary>
            public ActionStrength strength;
            /// <summary>
            /// 轴向
            /// </summary>
            public ActionAxis axis;
            /// <summary>
            /// 逐字
            /// </summary>
            public bool oneByOne;
            /// <summary>
            /// 逐字时间差百分比
            /// </summary>
            public float delayPercent;
            /// <summary>
            /// 是否为进入动画
            /// </summary>
            public bool isEnter;
        }

        /// <summary>
        /// 淡入淡出效果的参数
        /// </summary>
        public class FadeParam
        {
            /// <summary>
            /// 操作的对象
            /// </summary>
            public Transform Target { get; set; }

            /// <summary>
            /// 操作的文本信息
            /// </summary>
            public object TextInfo { get; set; }

            /// <summary>
            /// 拆分后的文本信息
            /// </summary>
            public object SplitWordTextInfo { get; set; }

            /// <summary>
            /// 操作的文本拆分后的对象
            /// </summary>
            public List<List<Transform>> WordTrans { get; set; }

            /// <summary>
            /// 操作的文本拆分后的对象，一共几个
            /// </summary>
            public int WordCount { get; set; }

            /// <summary>
            /// 文字移动到的位置
            /// </summary>
            public Vector3 MoveDirection { get; set; }
        }

        /// <summary>
        /// Action的内部数据结构
        /// </summary>
        private struct ActtionInternalData
        {
            /// <summary>
            /// 延迟
            /// </summary>
            public float delay;
            /// <summary>
            /// 操作的对象
            /// </summary>
            public Transform tran;
            /// <summary>
            /// 起点
            /// </summary>
            public Vector3 fromPos;
            /// <summary>
            /// 终点
            /// </summary>
            public Vector3 toPos;
            /// <summary>
            /// 旋转值
            /// </summary>
            public Vector3 localEulerAngles;
            /// <summary>
            /// 材质（本操作可能会改变部分材质的设置，需要在结束时还原）
            /// </summary>
            public List<Material> mats;
        }

        /// <summary>
        /// 淡入淡出效果的参数
        /// </summary>
        private FadeParam _param;

        /// <summary>
        /// 文字使用的Shader
        /// </summary>
        private static readonly List<string> TextShaders = new List<string>
        {
            "3DText/3DText",
            "3DText/Panel",
            "3DText/Texture",
            "Blend/CombineImage",
            "Blend/CombineImage",
            "Shader Forge/Tex01",
            "Shader Forge/Tex02",
            "3DText/Color"
        };

        /// <summary>
        /// 正在进行的作用对象列表
        /// </summary>
        private List<ActtionInternalData> _executingActions = new List<ActtionInternalData>();
        /// <summary>
        /// 已经完成的作用对象列表
        /// </summary>
        private List<ActtionInternalData> _executedActions = new List<ActtionInternalData>();
        /// <summary>
        /// 总计执行时间
        /// </summary>
        private float _totalTime = 0f;
        /// <summary>
        /// 当前执行时间
        /// </summary>
        private float _currentTime = 0f;
        /// <summary>
        /// 移动方向
        /// </summary>
        private Vector3 _moveDirection = Vector3.zero;
        /// <summary>
        /// 旋转角度
        /// </summary>
        private float _rotateAngle = 0f;
        /// <summary>
        /// 旋转方向
        /// </summary>
        private Space _space = Space.World;
        /// <summary>
        /// 旋转轴
        /// </summary>
        private Vector3 _axis = Vector3.zero;

        /// <summary>
        /// 是否逐字动作
        /// </summary>
        private bool _isOneByOne = false;
        /// <summary>
        /// 动作速度
        /// </summary>
        private float _speed = 1.0f;

        /// <summary>
        /// 是否为淡入
        /// </summary>
        private bool _isEnter = true;

        /// <summary>
        /// 可以执行位置动作
        /// </summary>
        private bool canDoPositionAction = true;
        /// <summary>
        /// 可以执行旋转动作
        /// </summary>
        private bool canDoRotationAction = true;
        /// <summary>
        /// 可以执行淡入动作
        /// </summary>
        private bool canDoFadeAction = true;

        /// <summary>
        /// 动作开始
        /// </summary>
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);

            // A fresh FadeParam is made for each run. Start reads TextInfo, MoveDirection,
            // WordTrans and WordCount from it after the init event, and nothing in this class sets
            // those fields.
            _param = new FadeParam();
            _param.Target = target;
        }

        /// <summary>
        /// 动作开始
        /// </summary>
        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);

            Param p = Parameter as Param;
            //强制兼容，无力吐槽的代码
            canDoPositionAction = !CheckIsContainIgnoreType(ActionEffectType.Position);
            // An ignored effect type turns off its part in Start, Update and OnStop alike. With
            // all three ignored, the end of Start completes the action at once.
            canDoRotationAction = !CheckIsContainIgnoreType(ActionEffectType.Rotation);
            canDoFadeAction = !CheckIsContainIgnoreType(ActionEffectType.Fade);

            _isEnter = p.isEnter;

            // The flag is reset here because OnStop raises OnFadeStopEvent only when it is set.
            // Only the word-by-word branch sets it, at the same point where it raises
            // OnFadeStartEvent.
            _isOneByOne = false;

            ActionModuleEvent.OnFadeInitEvent.Invoke(_param);

            // _totalTime starts as the whole play time and is shortened below when words are
            // staggered. _currentTime counts up from zero in Update.
            _totalTime = GetTotalPlayTime();
            _currentTime = 0f;

            // Without text info the target only fades and turns in place: the else branch gives it
            // equal start and end positions and a zero move direction.
            if (_param.TextInfo != null)
            {
                _moveDirection = _param.MoveDirection;
                if (p.oneByOne)
                {
                    _isOneByOne = true;
                    //停止后需要恢复状态
                    ActionModuleEvent.OnFadeStartEvent.Invoke(_param);

                    int wordCount = _param.WordCount;
                    List<List<Transform>> wordTrans = _param.WordTrans;

                    // This is the per-word stagger. Example: a play time of 2 s, delayPercent 0.5
                    // and 5 words give delayTime 0.2 s. _totalTime becomes 2 − 0.2 × 4 = 1.2 s, so
                    // the last word starts at 0.8 s and, like every word, ends by 2 s.
                    float delayTime = GetTotalPlayTime() * p.delayPercent / wordCount;
                    float delay = 0;
                    // A near-zero stagger keeps _totalTime as the full play time, so all words
                    // move together.
                    if (Math.Abs(delayTime) < 0.0001)
                    {

                    }
                    else
                    {
                        _totalTime = GetTotalPlayTime() - delayTime * (wordCount - 1);
                    }
                    for (int i = 0; i < wordCount; i++)
                    {
                        List<Transform> trans = wordTrans.ElementAt(i);
                        for (int j = 0; j < trans.Count; j++)
                        {
                            List<Material> mats = new List<Material>();
                            Renderer[] rends = trans[j].GetComponentsInChildren<Renderer>();
                            for (int m = 0; m < rends.Length; m++)
                            {
                                // Renderer.materials gives this renderer's own material instances,
                                // so the blend and alpha changes made in SetAlpha do not reach
                                // shared material assets.
                                mats.AddRange(rends[m].materials);
                            }
                            Vector3 frompos = Vector3.zero;
                            Vector3 topos = trans[j].position;

                            // The current position is the resting point. FarPoint starts the
                            // transform MoveDirection beyond it; NearPoint and any other value
                            // start it MoveDirection short of it.
                            switch (p.enterPoint)
                            {
                                case ActionEnterPoint.FarPoint:
                                    frompos = topos + _moveDirection;
                                    break;
                                case ActionEnterPoint.NearPoint:
                                default:
                                    frompos = topos - _moveDirection;
                                    break;
                            }
                            // For an exit the pair swaps, so the transform leaves from where it
                            // stands and heads toward the offset point. fromPos then holds its
                            // original position, which OnStop uses to put it back.
                            if (!_isEnter)
                            {
                                Vector3 pos = frompos;
                                frompos = topos;
                                topos = pos;
                            }

                            // localEulerAngles is captured before Start applies the initial
                            // rotation, so restoring it later returns the true original
                            // orientation.
                            _executingActions.Add(
                                new ActtionInternalData()
                                {
                                    delay = delay,
                                    tran = trans[j],
                                    toPos = topos,
                                    fromPos = frompos,
                                    mats = mats,
                                    localEulerAngles = trans[j].localEulerAngles
                                });
                        }
                        // All transforms of one word share a delay, and the next word starts
                        // delayTime later.
                        delay += delayTime;
                    }
                    // Update places each entry at fromPos + _moveDirection × lerp, so the
                    // direction must point from start to end. With FarPoint the start is end +
                    // MoveDirection, hence the flip. Example: end (0,0,0) and MoveDirection
                    // (0,1,0) give start (0,1,0) and direction (0,−1,0), which reaches (0,0,0) at
                    // lerp 1.
                    if (p.enterPoint == ActionEnterPoint.FarPoint)
                    {
                        _moveDirection = -_moveDirection;
                    }
                }
                else
                {
                    // This is the whole-target form of the same setup: one entry with no delay,
                    // with the FarPoint flip done inline.
                    List<Material> mats = new List<Material>();
                    Renderer[] rends = target.GetComponentsInChildren<Renderer>();
                    for (int i = 0; i < rends.Length; i++)
                    {
                        mats.AddRange(rends[i].materials);
                    }
                    Vector3 fromPos = Vector3.zero;
                    Vector3 toPos = target.position;

                    switch (p.enterPoint)
                    {
                        case ActionEnterPoint.FarPoint:
                            fromPos = toPos + _moveDirection;
                            _moveDirection = -_moveDirection;
                            break;
                        case ActionEnterPoint.NearPoint:
                        default:
                            fromPos = toPos - _moveDirection;
                            break;
                    }
                    if (!_isEnter)
                    {
                        Vector3 pos = fromPos;
                        fromPos = toPos;
                        toPos = pos;
                    }
                    _executingActions.Add(
                        new ActtionInternalData()
                        {
                            tran = target,
                            toPos = toPos,
                            fromPos = fromPos,
                            mats = mats,
                            localEulerAngles = target.localEulerAngles
                        });
                }
            }
            else
            {
                List<Material> mats = new List<Material>();
                Renderer[] rends = target.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < rends.Length; i++)
                {
                    mats.AddRange(rends[i].materials);
                }
                // Start and end are equal here and _moveDirection is zeroed, so position updates
                // leave the target where it is.
                _executingActions.Add(
                    new ActtionInternalData()
                    {
                        tran = target,
                        toPos = target.position,
                        fromPos = target.position,
                        mats = mats,
                        localEulerAngles = target.localEulerAngles
                    });
                _moveDirection = Vector3.zero;
            }

            // This is the rotation rate per second. Update turns by deltaTime × _rotateAngle ×
            // _speed, which adds up to _rotateAngle over _totalTime. Example: with _rotateAngle 60
            // and _totalTime 1.2, a 0.02 s frame turns 1 degree.
            _speed = 1.0f / _totalTime;
            if (!_isEnter)
            {
                // Start and end were swapped for an exit, so the direction is reversed too.
                // Example with NearPoint: original (0,0,0) and MoveDirection (1,0,0) give fromPos
                // (0,0,0), toPos (−1,0,0) and direction (−1,0,0), which reaches toPos at lerp 1.
                _moveDirection = -_moveDirection;
            }
            // Strength sets the total turn: Low 30 degrees, High 90 degrees, and Middle or any
            // other value 60 degrees.
            switch (p.strength)
            {
                case ActionStrength.Low:
                    _rotateAngle = 30.0f;
                    break;
                case ActionStrength.Middle:
                default:
                    _rotateAngle = 60.0f;
                    break;
                case ActionStrength.High:
                    _rotateAngle = 90.0f;
                    break;
            }
            ActionUtility.GetAxisAndSpace(p.rotateAxis, out _axis, out _space);

            // An entering target starts transparent, at fromPos, and pre-turned by −_rotateAngle,
            // so Update's positive increments bring it back to its captured rotation. Delayed
            // words take this pose at once and hold it until their delay passes.
            if (_isEnter)
            {
                for (int i = 0; i < _executingActions.Count; i++)
                {
                    if (canDoFadeAction)
                    {
                        SetAlpha(_executingActions[i].mats, 0);
                    }
                    if (canDoPositionAction)
                    {
                        _executingActions[i].tran.position = _executingActions[i].fromPos;
                    }
                    if (canDoRotationAction)
                    {
                        _executingActions[i].tran.Rotate(_axis, -_rotateAngle, _space);
                    }
                }
            }
            else
            {
                // An exiting target starts opaque at its original place with no pre-turn, and
                // gains its rotation while it fades out.
                for (int i = 0; i < _executingActions.Count; i++)
                {
                    if (canDoFadeAction)
                    {
                        SetAlpha(_executingActions[i].mats, 1);
                    }
                    if (canDoPositionAction)
                    {
                        _executingActions[i].tran.position = _executingActions[i].fromPos;
                    }

                }
            }

            // With every effect ignored nothing would animate, so the action completes straight
            // away.
            if (!canDoPositionAction && !canDoRotationAction && !canDoFadeAction)
            {
                ActionCompeleted();
            }
        }

        /// <summary>
        /// 回退
        /// </summary>
        internal override void Revert()
        {
            // OnStop restores poses and alphas from the entry lists before the base call runs.
            OnStop();
            base.Revert();
        }

        /// <summary>
        /// 完成
        /// </summary>
        internal override void Complete()
        {
            // Completing uses the same OnStop restore as Revert. After an exit, even a finished
            // run leaves the target visible at its original position and rotation, for every
            // effect that was not ignored.
            OnStop();
            base.Complete();
        }

        /// <summary>
        /// 更新
        /// </summary>
        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();

                // _currentTime is shared by all entries, and each entry measures its own progress
                // from its delay.
                _currentTime = _currentTime + Time.deltaTime;

                for (int i = 0; i < _executingActions.Count; i++)
                {
                    if (_executingActions[i].delay <= _currentTime)
                    {
                        // This is one entry's progress. Example: delay 0.4, _currentTime 1.0 and
                        // _totalTime 1.2 give lerp 0.5, so alpha is 0.5 whether entering or
                        // leaving, and the position is halfway.
                        float lerp = (_currentTime - _executingActions[i].delay) / _totalTime;
                        // A finished entry is snapped to its exact end state, because frame steps
                        // rarely land on lerp 1 and the rotation is built from per-frame
                        // increments.
                        if (lerp >= 1)
                        {
                            if (canDoFadeAction)
                            {
                                SetAlpha(_executingActions[i].mats, _isEnter ? 1 : 0.0f);
                            }
                            if (canDoPositionAction)
                            {
                                _executingActions[i].tran.position = _executingActions[i].toPos;
                            }
                            if (canDoRotationAction)
                            {
                                _executingActions[i].tran.localEulerAngles = _executingActions[i].localEulerAngles;
                            }
                            // The entry moves to _executedActions, which OnStop needs in order to
                            // restore exited targets. The i-- keeps the loop from skipping the
                            // element that shifts into this slot.
                            _executedActions.Add(_executingActions[i]);
                            _executingActions.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            if (canDoFadeAction)
                            {
                                SetAlpha(_executingActions[i].mats, _isEnter ? lerp : 1.0f - lerp);
                            }
                            if (canDoPositionAction)
                            {
                                _executingActions[i].tran.position = (_executingActions[i].fromPos + _moveDirection * lerp);
                            }
                            if (canDoRotationAction)
                            {
                                // The turn is added per frame rather than set from lerp. The snap
                                // to the captured angles at lerp ≥ 1 removes any leftover from the
                                // last partial frame.
                                _executingActions[i].tran.Rotate(_axis, Time.deltaTime * _rotateAngle * _speed, _space);
                            }
                        }
                    }
                }

                // Completion fires once every entry has reached its end; for staggered words that
                // is the last word's delay plus _totalTime.
                if (_executingActions.Count == 0)
                {
                    //原有的动画完成事件
                    ActionCompeleted();
                }
            }
        }

        /// <summary>
        /// 设置材质Alpha值
        /// </summary>
        /// <param name="mats">设置的材质</param>
        /// <param name="alpha">要设置的Alpha值</param>
        private void SetAlpha(List<Material> mats, float alpha, bool reset = false)
        {
            // Only materials using the Standard shader or a name in TextShaders are touched, and
            // materials with any other shader keep their colour. Both paths write the alpha of the
            // _Color property.
            for (int i = 0; i < mats.Count; i++)
            {
                if (mats[i].shader.name == "Standard")
                {
                    #region 标准材质

                    // OnStop passes reset as true, so only the alpha is restored and the blend
                    // settings are left as they are.
                    if (!reset)
                    {
                        // Blend switches key on the exact values 0 and 1 that Start and Update's
                        // end branch pass. A fade's starting point (enter at 0, exit at 1)
                        // switches to alpha blending in the transparent queue, and the end of an
                        // enter at 1 switches to One/Zero blending. Intermediate lerp values only
                        // change alpha.
                        if ((_isEnter && alpha == 0.0f) || (!_isEnter && alpha == 1.0f))
                        {
                            // Build the rendering mode of Standard Shader
                            mats[i].SetOverrideTag("RenderType", "Transparent");
                            mats[i].SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                            mats[i].SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                            mats[i].SetInt("_ZWrite", 1);
                            mats[i].DisableKeyword("_ALPHATEST_ON");
                            mats[i].EnableKeyword("_ALPHABLEND_ON");
                            mats[i].DisableKeyword("_ALPHAPREMULTIPLY_ON");
                            mats[i].renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                        }
                        else if (_isEnter && alpha == 1.0f)
                        {
                            // Build the rendering mode of Standard Shader
                            mats[i].SetOverrideTag("RenderType", "");
                            mats[i].SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                            mats[i].SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                            mats[i].SetInt("_ZWrite", 1);
                            mats[i].DisableKeyword("_ALPHATEST_ON");
                            mats[i].EnableKeyword("_ALPHABLEND_ON");
                            mats[i].DisableKeyword("_ALPHAPREMULTIPLY_ON");
                            // A render queue of −1 makes Unity fall back to the shader's own
                            // queue.
                            mats[i].renderQueue = -1;
                        }
                    }
                    //设置Color
                    Color color = mats[i].GetColor("_Color");
                    // The alpha is written for every Standard material on every call, including
                    // the reset calls from OnStop.
                    color.a = alpha;
                    mats[i].SetColor("_Color", color);

                    #endregion
                }
                else if (TextShaders.Contains(mats[i].shader.name))
                {
                    //设置Color
                    Color color = mats[i].GetColor("_Color");
                    color.a = alpha;
                    mats[i].SetColor("_Color", color);
                }
            }
        }

        /// <summary>
        /// 动画停止时的占位处理逻辑
        /// </summary>
        private void OnStop()
        {
            // Unfinished entries go to their resting pose with alpha 1 and the captured rotation.
            // toPos for an enter and fromPos for an exit are both the original position.
            for (int i = 0; i < _executingActions.Count; i++)
            {
                if (canDoFadeAction)
                {
                    SetAlpha(_executingActions[i].mats, 1, true);
                }
                if (canDoPositionAction)
                {
                    _executingActions[i].tran.position = _isEnter ? _executingActions[i].toPos : _executingActions[i].fromPos;
                }
                if (canDoRotationAction)
                {
                    _executingActions[i].tran.localEulerAngles = _executingActions[i].localEulerAngles;
                }
            }

            // After an exit the finished entries are hidden and moved away, so they are brought
            // back too. After an enter they already sit in their end state.
            if (!_isEnter)
            {
                for (int i = 0; i < _executedActions.Count; i++)
                {
                    if (canDoFadeAction)
                    {
                        SetAlpha(_executedActions[i].mats, 1, true);
                    }
                    if (canDoPositionAction)
                    {
                        _executedActions[i].tran.position = _executedActions[i].fromPos;
                    }
                    if (canDoRotationAction)
                    {
                        _executedActions[i].tran.localEulerAngles = _executedActions[i].localEulerAngles;
                    }
                }
            }

            // The stop event pairs with OnFadeStartEvent, which is raised only in word-by-word
            // runs.
            if (_isOneByOne)
            {
                ActionModuleEvent.OnFadeStopEvent.Invoke(_param);
            }

            // With the lists emptied, a second Revert or Complete has nothing to restore. The
            // flags set to false make the effect steps skip everything until the next Start sets
            // them again.
            _executingActions.Clear();
            _executedActions.Clear();
            _param = null;

            canDoPositionAction = false;
            canDoRotationAction = false;
            canDoFadeAction = false;
            _isOneByOne = false;
        }

        /// <summary>
        /// A new list is built on each call, naming the three effect types this action changes and
        /// that Start checks against the ignore list.
        /// </summary>
        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> list = new List<ActionEffectType>();
            list.Add(ActionEffectType.Position);
            list.Add(ActionEffectType.Rotation);
            list.Add(ActionEffectType.Fade);
            return list;
        }
    }
}
