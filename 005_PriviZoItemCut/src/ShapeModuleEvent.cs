/*
 * Serves as the module's static message hub. Two Func hooks let the host supply values the module
 * cannot compute itself, and a set of static UnityEvent fields carry cursor, selection, creation,
 * drag, undo-record and mesh-refresh notifications between the shape code and the editor. Each
 * event signature gets its own empty subclass of the generic UnityEvent. Every field is created
 * once by a static initialiser, so listeners added anywhere stay attached for the life of the app
 * domain until removed, and invoking an event with no listeners does nothing.
 */
using PriviZo.ItemCut;

using System;
using UnityEngine;
using UnityEngine.Events;
using SVGImporter;

namespace PriviZo.ItemCut
{
    /// <summary>
    /// 形状模块事件
    /// </summary>
    public class ShapeModuleEvent
    {
        /// <summary>
        /// When assigned, CutShapeModule.CornerViewPort returns this delegate's result instead of
        /// computing corners from the main camera.
        /// </summary>
        public static Func<Vector2[]> GetCornerVisibleStateFunc;
        /// <summary>
        /// Takes item data and a parent Transform and yields a GameObject; it stays null until the
        /// host assigns it, and invoking a null delegate throws, so callers check it first.
        /// </summary>
        public static Func<ItemDataShape2D, Transform, GameObject> AddItemFunc;

        #region 编辑层Shapke清整理
        /// <summary>
        /// 鼠标图标更新事件
        /// </summary>
        public class OnShowCursorRightNowUnityEvent : UnityEvent<ShapeCursorType, Texture2D, Vector2>
        {
        }
        /// <summary>
        /// 重置鼠标图标
        /// </summary>
        public class OnResetCursorUnityEvent : UnityEvent<ShapeCursorType>
        {
        }


        /// <summary>
        /// 创建形状GameObject的事件
        /// </summary>
        public class OnCreateShapeGameObjectUnityEventCallBack : UnityEvent<GameObject>
        {
        }

        /// <summary>
        /// 刷新形状编辑相关UI的事件
        /// </summary>
        public class OnRefreshShapeEditRelatedUIUnityEventCallBack : UnityEvent<CutItemShape2D>
        {

        }


        /// <summary>
        /// 记录图形类操作
        /// </summary>
        public class OnRecodeOperationUnityEventCallBack : UnityEvent<GameObject, Shape2DProperty, Shape2DProperty, int>
        {

        }

        public class OnRecodeChangeSvgOperationUnityEventCallBack : UnityEvent<GameObject, CutShapeBasicType, ItemDataShape2D, string>
        {
        }

        /// <summary>
        /// 清除编辑层选中对象
        /// </summary>
        public class OnEditorObjectSelectionClearUnityEvent : UnityEvent<bool>
        {

        }
        /// <summary>
        /// 激活编辑层选中对象
        /// </summary>
        public static UnityEvent OnEditorObjectSelectionActive = new UnityEvent();

        /// <summary>
        /// 恢复与销毁是否生效
        /// </summary>
        public class OnUndoRedoCanRecordUnityEvent : UnityEvent<bool>
        {

        }
        #endregion
        #region Shape类创建全局事件

        /// <summary>
        /// 添加item
        /// </summary>
        public class OnAddItemUnityEvent : UnityEvent<CutItemShape2D>
        {

        }

        /// <summary>
        /// 通知编辑层取消正在生成的Shape类Item item
        /// 正在创建不等于已经添加到编辑层
        /// </summary>
        public class OnCancelCreatingShapeUnityEvent : UnityEvent<CutItemShape2D>
        {

        }

        /// <summary>
        /// 鼠标点击事件
        /// </summary>
        public class OnMouseClickUnityEvent : UnityEvent<CutItemShape2D, Vector3>
        {

        }

        /// <summary>
        /// 开始拖拉
        /// </summary>
        public class OnBeginDragUnityEvent : UnityEvent<CutItemShape2D, Vector3>
        {

        }

        /// <summary>
        /// 拖拉结束（鼠标弹起）
        /// </summary>
        public class OnEndDragUnityEvent : UnityEvent<CutItemShape2D>
        {

        }

        /// <summary>
        ///  鼠标放开清除当前选择
        /// </summary>
        public static UnityEvent OnEndDragEventClearSelectionCallBack = new UnityEvent();

        /// <summary>
        /// 拖拉时，UI宽高改变或者位置改变 刷新svg
        /// </summary>
        public class OnRefreshSvgMeshUnityEvent : UnityEvent<GameObject>
        {

        }

        /// <summary>
        /// The show event passes the cursor kind together with a texture and a Vector2, while the
        /// reset event passes only the kind.
        /// </summary>
        public static OnShowCursorRightNowUnityEvent onShowCursorRightNowEventCallBack = new OnShowCursorRightNowUnityEvent();
        public static OnResetCursorUnityEvent OnResetCursorEventCallBack = new OnResetCursorUnityEvent();


        public static UnityEvent OnCursorClearAllEventCallBack = new UnityEvent();

        /// <summary>
        /// 拖拽形状或者点击画页面区域，提示新手指引
        /// </summary>
        public static UnityEvent OnShapeDragOrClickGuideCallBack = new UnityEvent();
        /// <summary>
        /// 形状工具截图
        /// </summary>
        public static UnityEvent OnShapeCaptureShotCallBack = new UnityEvent();
        /// <summary>
        /// 创建一个形状item的调用的事件
        /// </summary>
        public static OnCreateShapeGameObjectUnityEventCallBack OnCreateShapeGameObjectEventCallBack = new OnCreateShapeGameObjectUnityEventCallBack();
        /// <summary>
        /// This event hands listeners the CutItemShape2D wrapper rather than its GameObject.
        /// </summary>
        public static OnRefreshShapeEditRelatedUIUnityEventCallBack OnRefreshShapeEditRelatedUIEventCallBack = new OnRefreshShapeEditRelatedUIUnityEventCallBack();
        public static OnRecodeOperationUnityEventCallBack OnRecodeOperationEventCallBack = new OnRecodeOperationUnityEventCallBack();
        public static OnRecodeChangeSvgOperationUnityEventCallBack OnRecodeChangeSvgOperationEventCallBack = new OnRecodeChangeSvgOperationUnityEventCallBack();
        public static OnEditorObjectSelectionClearUnityEvent OnEditorObjectSelectionClearEventCallBack = new OnEditorObjectSelectionClearUnityEvent();
        public static OnUndoRedoCanRecordUnityEvent OnUndoRedoCanRecordEventCallBack = new OnUndoRedoCanRecordUnityEvent();

        /// <summary>
        /// The add, cancel-creating, click, begin-drag and end-drag events all pass the
        /// CutItemShape2D involved; click and begin-drag also pass a Vector3 point.
        /// </summary>
        public static OnAddItemUnityEvent OnAddItemEventCallBack = new OnAddItemUnityEvent();
        
        public static OnCancelCreatingShapeUnityEvent OnCancelCreatingShapeEventCallBack = new OnCancelCreatingShapeUnityEvent();
        public static OnMouseClickUnityEvent OnMouseClickEventCallBack = new OnMouseClickUnityEvent();
        public static OnBeginDragUnityEvent OnBeginDragEventCallBack = new OnBeginDragUnityEvent();
        public static OnEndDragUnityEvent OnEndDragEventCallBack = new OnEndDragUnityEvent();

        /// <summary>
        /// Named without the EventCallBack suffix its neighbours use, so search for
        /// OnRefreshSvgMesh when wiring listeners.
        /// </summary>
        public static OnRefreshSvgMeshUnityEvent OnRefreshSvgMesh = new OnRefreshSvgMeshUnityEvent();

        #endregion
    }
}
