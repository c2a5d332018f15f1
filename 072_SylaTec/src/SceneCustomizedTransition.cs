/*
 * Describes one custom scene transition and the scene objects its timeline binds to.
 * SceneCustomizedTransition holds the transition, animation and resource kinds, a resource path,
 * the binding list and a playback speed, while TimelineTransitionBindingObjData describes one
 * binding target. The three kind properties can be set only inside this assembly; path, bindings
 * and speed are publicly settable.
 */
namespace SylaTec
{
    /// <summary>
    /// 单个自定义过渡的配置
    /// </summary>
    public class SceneCustomizedTransition
    {
        /// <summary>
        /// All three kind fields start at None until the code that builds the transition sets them.
        /// </summary>
        private CustomizedTransitionType transitionType = CustomizedTransitionType.None;

        /// <summary>
        /// 自定义过渡类型
        /// </summary>
        public CustomizedTransitionType TransitionType
        {
            get { return transitionType; }
            internal set {transitionType = value; }
        }

        private CustomizedTransitionAnimationType animationType = CustomizedTransitionAnimationType.None;
        /// <summary>
        /// 自定义过渡动画类型
        /// </summary>
        public CustomizedTransitionAnimationType AnimationType
        {
            get { return animationType; }
            internal set { animationType = value; }
        }
        private CustomizedTransitionResType resType = CustomizedTransitionResType.None;
        /// <summary>
        /// 自定义过渡资源类型
        /// </summary>
        public CustomizedTransitionResType ResType
        {
            get { return resType; }
            internal set { resType = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so readers can test it with
        /// string.IsNullOrEmpty.
        /// </summary>
        private string resPath = string.Empty;
        /// <summary>
        /// 自定义过渡资源路径
        /// </summary>
        public string ResPath
        {
            get { return resPath; }
            set { resPath = value; }
        }

        /// <summary>
        /// Null, not an empty array, until a binding list is assigned, so readers must check for
        /// null before iterating.
        /// </summary>
        private TimelineTransitionBindingObjData[] targetObjDatas = null;

        /// <summary>
        /// 自定义过渡需要绑定的Object
        /// </summary>
        public TimelineTransitionBindingObjData[] TargetObjDatas
        {
            get { return targetObjDatas; }
            set { targetObjDatas = value; }
        }
        /// <summary>
        /// Defaults to 1f, so a transition whose speed is never set keeps that value.
        /// </summary>
        private float speed = 1f;
        /// <summary>
        /// 自定义过渡需要绑定的Object的速度
        /// </summary>
        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }
    }
    /// <summary>
    /// 自定义过渡需要绑定的对象的数据
    /// </summary>
    public class TimelineTransitionBindingObjData
    {
        private string targetObject = string.Empty;

        /// <summary>
        /// 自定义过渡需要绑定的对象的路径
        /// </summary>
        public string TargetObject
        {
            get { return targetObject; }
            set { targetObject = value; }
        }
        private bool targetObjectUnderCamera = false;
        /// <summary>
        /// 自定义过渡需要绑定的对象是否参考摄相机绑定
        /// TRUE 绑定的对象为摄相机的属性
        /// FALSE 绑定的对象直接时命名的节点
        /// </summary>
        public bool TargetObjectUnderCamera
        {
            get { return targetObjectUnderCamera; }
            set { targetObjectUnderCamera = value; }
        }
        /// <summary>
        /// Defaults to 1 rather than 0, so only targets that need a different binding number must
        /// set it.
        /// </summary>
        private int targetBindingIndex = 1;
        /// <summary>
        /// 自定义过渡需要绑定的对象主体是否为自动生成的编号 默认为1。
        /// 如果为多个，需要有绑定的编号
        /// </summary>
        public int TargetBindingIndex
        {
            get { return targetBindingIndex; }
            set { targetBindingIndex = value; }
        }
       
    }

}
