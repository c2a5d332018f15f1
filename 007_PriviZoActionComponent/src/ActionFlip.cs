/*
 * Spins a target, or each glyph of its text word by word, about an axis along a linear or eased
 * progress curve. Start raises OnFilpInitEvent so handlers can fill the shared FlipParam. In word
 * mode it wraps each glyph in a new pivot object at its mesh center and gives each word a delay.
 * Update turns each entry by the change in curve value since the previous frame and restores its
 * captured rotation when its time is up. Revert and Complete both end in OnStop, which clears the
 * entries and sets _param to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    public class ActionFlip : ActionBase
    {
        /// <summary>
        /// 参数类
        /// </summary>
        public new class Param : ParamBase
        {
            /// <summary>
            /// 旋转轴向
            /// </summary>
            public ActionRotateAxis rotateAxis;

            /// <summary>
            /// 轴向
            /// </summary>
            public ActionAxis axis;

            /// <summary>
            /// 旋转圈数
            /// </summary>
            public float times;

            /// <summary>
            /// 逐字
            /// </summary>
            public bool oneByOne;

            /// <summary>
            /// 逐字时间差百分比
            /// </summary>
            public float delayPercent;

            /// <summary>
            /// 变速运动
            /// </summary>
            public bool isVariableSpeed;
        }

        /// <summary>
        /// 旋转动作的参数
        /// </summary>
        public class FlipParam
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
        }

        /// <summary>
        /// Action的内部数据结构
        /// </summary>
        private struct ActionInternalData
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
            /// 旋转值
            /// </summary>
            public Vector3 localEulerAngles;
        }

        /// <summary>
        /// 旋转动作的参数
        /// </summary>
        private FlipParam _param;

        /// <summary>
        /// 正在进行的作用对象列表
        /// </summary>
        private List<ActionInternalData> _executingActions = new List<ActionInternalData>();

        /// <summary>
        /// 旋转方向
        /// </summary>
        private Space _space = Space.World;
        /// <summary>
        /// 旋转轴
        /// </summary>
        private Vector3 _axis = Vector3.zero;
        /// <summary>
        /// 旋转角度
        /// </summary>
        private float _rotateAngle = 360f;
        /// <summary>
        /// 总计执行时间
        /// </summary>
        private float _totalTime = 0f;
        /// <summary>
        /// 当前执行时间
        /// </summary>
        private float _currentTime = 0f;
        /// <summary>
        /// 是否无限次翻动
        /// </summary>
        private bool _isInfinite = false;
        /// <summary>
        /// 上一帧的运行时间
        /// </summary>
        private float _prevTime = 0f;
        /// <summary>
        /// 翻动曲线
        /// </summary>
        private AnimationCurve _curve = null;

        /// <summary>
        /// 可以执行位置动作
        /// </summary>
        private bool canDoPositionAction = true;
        /// <summary>
        /// 可以执行旋转动作
        /// </summary>
        private bool canDoRotationAction = true;

        /// <summary>
        /// 动作开始
        /// </summary>
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);

            _param = new FlipParam();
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
            canDoRotationAction = !CheckIsContainIgnoreType(ActionEffectType.Rotation);

            // Position and rotation must both be allowed. If either is ignored, no entries are
            // built and the action completes at once.
            if (canDoPositionAction && canDoRotationAction)
            {
                ActionModuleEvent.OnFilpInitEvent.Invoke(_param);

                // Word mode needs text info from the init event's handlers. Otherwise the whole
                // target turns as one entry with no delay.
                if (p.oneByOne && _param.TextInfo != null)
                {
                    ActionModuleEvent.OnFilpStartEvent.Invoke(_param);

                    int wordCount = _param.WordCount;
                    List<List<Transform>> wordTrans = _param.WordTrans;
                    //字间延迟
                    float delayTime = GetTotalPlayTime() * p.delayPercent / wordCount;
                    // This is the same stagger as the fade action. Example: a play time of 3 s,
                    // delayPercent 0.4 and 4 words give delayTime 0.3 s and _totalTime 3 − 0.3 × 3
                    // = 2.1 s, so the last word ends together with the play time.
                    if (Math.Abs(delayTime) < 0.0001)
                    {
                        _totalTime = GetTotalPlayTime();
                    }
                    else
                    {
                        _totalTime = GetTotalPlayTime() - delayTime * (wordCount - 1);
                    }

                    float delay = 0f;
                    for (int i = 0; i < wordCount; i++)
                    {
                        List<Transform> trans = wordTrans.ElementAt(i);
                        for (int j = 0; j < trans.Count; j++)
                        {
                            Vector2 pos = GetVerticesCenter(trans[j]);
                            // The pivot is placed at the glyph's mesh center in the original
                            // parent's space, and the glyph sits at the negated center under it,
                            // so turning the pivot spins the glyph about that center. The glyph's
                            // own earlier local position is replaced, and the Vector2 center gives
                            // z = 0.
                            GameObject parentObj = new GameObject();
                            parentObj.transform.SetParent(trans[j].parent, false);
                            parentObj.transform.localPosition = pos;
                            trans[j].SetParent(parentObj.transform, false);
                            trans[j].localPosition = -pos;

                            // The entry records the pivot rather than the glyph, so Update and
                            // OnStop rotate and restore the pivot.
                            _executingActions.Add(
                                new ActionInternalData()
                                {
                                    tran = parentObj.transform,
                                    delay = delay,
                                    localEulerAngles = parentObj.transform.localEulerAngles
                                });
                        }
                        delay = delay + delayTime;
                    }
                }
                else
                {
                    _executingActions.Add(
                      new ActionInternalData()
                      {
                          tran = target,
                          delay = 0f,
                          localEulerAngles = target.localEulerAngles
                      });
                    _totalTime = GetTotalPlayTime();
                }

                ActionUtility.GetAxisAndSpace(p.rotateAxis, out _axis, out _space);
                // A times of 0 or less selects the timed mode at 720 degrees per second of
                // _totalTime; for example, 3 s gives 2160 degrees, or six turns. A positive times
                // gives that many full turns; for example, 1.5 gives 540 degrees.
                if (p.times <= 0)
                {
                    _rotateAngle = 360f * _totalTime * 2;
                    _isInfinite = true;
                }
                else
                {
                    _rotateAngle = 360f * p.times;
                    _isInfinite = false;
                }
                // Both clocks restart, so the first frame's difference is measured from curve time
                // zero.
                _currentTime = 0f;
                _prevTime = 0f;

                if (p.isVariableSpeed)
                {
                    _curve = GetVariableSpeedCurve();
                }
                else
                {
                    _curve = GetConstantSpeedCurve();
                }
            }
            else
            {
                ActionCompeleted();
            }
        }

        /// <summary>
        /// All entries share _currentTime and _prevTime. Each entry turns by the curve difference
        /// between its previous and current progress, so over its run the frames add up to the
        /// curve's total change times _rotateAngle.
        /// </summary>
        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();

                float delta = Time.deltaTime;
                _currentTime = _currentTime + delta;
                float totalTime = _currentTime;
                for (int i = 0; i < _executingActions.Count; i++)
                {
                    // A destroyed Transform compares equal to null in Unity. Its entry is dropped,
                    // and the i-- keeps the next entry from being skipped.
                    if (_executingActions[i].tran == null)
                    {
                        _executingActions.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (_executingActions[i].delay <= _currentTime)
                    {
                        totalTime = _currentTime - _executingActions[i].delay;
                        // The timed mode still ends an entry once _totalTime has passed since its
                        // delay, resetting the entry to its captured local angles. Before that,
                        // each frame's turn comes from progress within the current cycle.
                        if (_isInfinite)
                        {
                            //执行完成
                            if (_currentTime >= _executingActions[i].delay + _totalTime)
                            {
                                _executingActions[i].tran.localEulerAngles = _executingActions[i].localEulerAngles;
                                _executingActions.RemoveAt(i);
                                i--;
                                continue;
                            }
                            float prevTotalTime = _prevTime - _executingActions[i].delay;
                            // The counts compare which _totalTime-long cycle the previous and
                            // current frames fall in. On the first frame after a positive delay,
                            // prevTotalTime is negative, so prevCompleteCount falls below
                            // currentCompleteCount and the crossing branch below is taken.
                            int currentCompleteCount = Mathf.FloorToInt(totalTime / _totalTime);
                            int prevCompleteCount = Mathf.FloorToInt(prevTotalTime / _totalTime);
                            if (currentCompleteCount > prevCompleteCount)
                            {
                                // The crossing branch finishes the previous cycle up to curve(1),
                                // then adds the progress made in the new cycle.
                                float angle = _curve.Evaluate(1.0f) * _rotateAngle
                                    - _curve.Evaluate(prevTotalTime / _totalTime - prevCompleteCount) * _rotateAngle
                                    + _curve.Evaluate(totalTime / _totalTime - currentCompleteCount) * _rotateAngle;
                                _executingActions[i].tran.Rotate(_axis, angle, _space);
                            }
                            else
                            {
                                // Within one cycle, the turn is the difference of the two curve
                                // values times _rotateAngle.
                                float angle1 = _curve.Evaluate(totalTime / _totalTime - currentCompleteCount) * _rotateAngle;
                                float angle2 = _curve.Evaluate(prevTotalTime / _totalTime - prevCompleteCount) * _rotateAngle;
                                _executingActions[i].tran.Rotate(_axis, angle1 - angle2, _space);
                            }
                        }
                        else
                        {
                            //执行完成
                            if (totalTime >= _totalTime)
                            {
                                // A finished entry gets its captured local angles back, which for
                                // whole turns matches where the spin ends.
                                _executingActions[i].tran.localEulerAngles = _executingActions[i].localEulerAngles;
                                _executingActions.RemoveAt(i);
                                i--;
                                continue;
                            }
                            // Example of the progress difference: 720 degrees, the linear curve,
                            // _totalTime 1, and a frame from 0.50 s to 0.52 s give 0.52 × 720 −
                            // 0.50 × 720 = 14.4 degrees.
                            float angle1 = _curve.Evaluate(totalTime / _totalTime) * _rotateAngle;
                            float angle2 = _curve.Evaluate((_prevTime - _executingActions[i].delay) / _totalTime) * _rotateAngle;
                            _executingActions[i].tran.Rotate(_axis, angle1 - angle2, _space);
                        }
                    }
                }
                // This is stored after all entries are handled, because every entry reads the same
                // previous frame time.
                _prevTime = _currentTime;

                if (_executingActions.Count == 0)
                {
                    ActionCompeleted();
                }
            }
        }

        /// <summary>
        /// 动作回退
        /// </summary>
        internal override void Revert()
        {
            OnStop();
            base.Revert();
        }

        /// <summary>
        /// 动作完成
        /// </summary>
        internal override void Complete()
        {
            OnStop();
            base.Complete();
        }

        /// <summary>
        /// Position is listed with Rotation because Start checks both and skips the whole action if
        /// either is ignored.
        /// </summary>
        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> list = new List<ActionEffectType>();
            list.Add(ActionEffectType.Position);
            list.Add(ActionEffectType.Rotation);
            return list;
        }

        /// <summary>
        /// 动作停止时的占位处理逻辑
        /// </summary>
        private void OnStop()
        {
            // Entries still turning are reset to their captured local angles; finished ones were
            // already reset in Update. OnFilpStopEvent below is raised whether or not
            // OnFilpStartEvent was.
            if (canDoRotationAction)
            {
                for (int i = 0; i < _executingActions.Count; i++)
                {
                    _executingActions[i].tran.localEulerAngles = _executingActions[i].localEulerAngles;
                }
            }
            _executingActions.Clear();

            ActionModuleEvent.OnFilpStopEvent.Invoke(_param);
            _curve = null;
            _param = null;

            canDoPositionAction = false;
            canDoRotationAction = false;
        }

        /// <summary>
        /// 获取对象的中心位置
        /// </summary>
        /// <param name="tran"></param>
        private Vector2 GetVerticesCenter(Transform tran)
        {
            // Starting from inverted extremes means an object with no mesh vertices gives
            // (MinValue + MaxValue) × 0.5 = 0 on each axis, which is the zero vector.
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;

            // Vertices are read in each mesh's own local space, ignoring child transforms, and
            // only x and y count. The result is the middle of their bounding box.
            MeshFilter[] meshFilters = tran.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < meshFilters.Length; i++)
            {
                if (meshFilters[i].mesh != null)
                {
                    Vector3[] vertices = meshFilters[i].mesh.vertices;
                    for (int j = 0; j < vertices.Length; j++)
                    {
                        if (vertices[j].x < minX)
                        {
                            minX = vertices[j].x;
                        }
                        if (vertices[j].x > maxX)
                        {
                            maxX = vertices[j].x;
                        }
                        if (vertices[j].y < minY)
                        {
                            minY = vertices[j].y;
                        }
                        if (vertices[j].y > maxY)
                        {
                            maxY = vertices[j].y;
                        }
                    }
                }
            }
            return new Vector2((minX + maxX) * 0.5f, (minY + maxY) * 0.5f);
        }

        /// <summary>
        /// 变速动画曲线
        /// </summary>
        private AnimationCurve GetVariableSpeedCurve()
        {
            // Three keys run from value 0 at time 0 to value 1 at time 1. The middle key reaches
            // about two thirds of the turn at about a third of the time, so the turn is fast at
            // first and then slows. Because the end values are 0 and 1, Update's per-frame
            // differences add up to exactly _rotateAngle.
            return new AnimationCurve(new Keyframe[3]
              {
                new Keyframe()
                {
                  inTangent = 3.279113f,
                  outTangent = 3.279113f,
                  tangentMode = 0,
                  time = 0.0f,
                  value = 0.0f
                },
                new Keyframe()
                {
                  inTangent = 0.9688735f,
                  outTangent = 0.9688735f,
                  tangentMode = 0,
                  time = 0.3219139f,
                  value = 0.6680408f
                },
                new Keyframe()
                {
                  inTangent = 0.1217717f,
                  outTangent = 0.1217717f,
                  tangentMode = 0,
                  time = 1f,
                  value = 1f
                }
              });
        }

        /// <summary>
        ///  匀速动画曲线
        /// </summary>
        /// <returns></returns>
        private AnimationCurve GetConstantSpeedCurve()
        {

            // Two keys join (0,0) and (1,1) with slope 1 at both ends, so progress grows in step
            // with time.
            return new AnimationCurve(
                new Keyframe[] {
                    new Keyframe(){ inTangent = 1.0f, outTangent = 1.0f, tangentMode = 10,time=0.0f,value=0f },
                    new Keyframe() { inTangent = 1.0f, outTangent = 1.0f, tangentMode = 10, time = 1.0f, value = 1f } }
                    );
        }
    }
}
