/*
 * Collects the static UnityEvents and delegates through which the shape component and its host
 * signal each other: cursor changes, shape creation and cancellation, selection, drag and click
 * input, undo records and SVG mesh refreshes. Each event is created in its field initializer, so
 * listeners can be added at any time, whereas the Func fields stay null until the host assigns
 * them. Nested classes give each event a concrete, non-generic type with fixed argument types.
 */
using SVGImporter;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.ShapeComponent
{
    public class ShapeModuleEvent
    {
        /// <summary>
        /// Listeners receive the cursor type, a texture and a Vector2.
        /// </summary>
        public class OnShowCursorRightNowUnityEvent : UnityEvent<ShapeCursorType, Texture2D, Vector2> { }
        //光标设为默认值方法事件
        public static OnShowCursorRightNowUnityEvent onShowCursorRightNowEventCallBack = new OnShowCursorRightNowUnityEvent();

        public class OnResetCursorUnityEvent : UnityEvent<ShapeCursorType> { }
        //重置光标方法事件
        public static OnResetCursorUnityEvent OnResetCursorEventCallBack = new OnResetCursorUnityEvent();

        //重置光标方法事件
        public static UnityEvent OnCursorClearAllEventCallBack = new UnityEvent();

        //拖拽创建成功或单次点击创建完成方法事件
        public static UnityEvent OnShapeDragOrClickGuideCallBack = new UnityEvent();
        //图形预览拖拽创建成功方法事件
        public static Func<ItemDataShape2D, Transform, GameObject> AddItemFunc;
        //图形预览拖拽创建成功方法事件
        public static UnityEvent OnShapeCaptureShotCallBack = new UnityEvent();

        public class OnCreateShapeGameObjectUnityEventCallBack : UnityEvent<GameObject> { }
        //预览图形或拖拽图形开始创建时调用（图形刚被创建初始矩形大小，左上角为原点），可以对图形设置初始颜色
        public static OnCreateShapeGameObjectUnityEventCallBack OnCreateShapeGameObjectEventCallBack = new OnCreateShapeGameObjectUnityEventCallBack();

        public class OnRefreshShapeEditRelatedUIUnityEventCallBack : UnityEvent<ItemShape2D> { }
        //刷新编辑与图形相关ui
        public static OnRefreshShapeEditRelatedUIUnityEventCallBack OnRefreshShapeEditRelatedUIEventCallBack = new OnRefreshShapeEditRelatedUIUnityEventCallBack();
        /// <summary>
        /// Carries the affected object, two Shape2DProperty values and an int operation code.
        /// </summary>
        public class OnRecodeOperationUnityEventCallBack : UnityEvent<GameObject, Shape2DProperty, Shape2DProperty, int> { }
        //记录操作（一次操作只记录一次）：1旋转，2移动，3大小变换...类推
        public static OnRecodeOperationUnityEventCallBack OnRecodeOperationEventCallBack = new OnRecodeOperationUnityEventCallBack();
        /// <summary>
        /// Carries the object, a basic shape type, the shape data and a string.
        /// </summary>
        public class OnRecodeChangeSvgOperationUnityEventCallBack : UnityEvent<GameObject, ShapeBasicType, ItemDataShape2D, string> { }
        //记录改变Svg操作（一次操作只记录一次）
        public static OnRecodeChangeSvgOperationUnityEventCallBack OnRecodeChangeSvgOperationEventCallBack = new OnRecodeChangeSvgOperationUnityEventCallBack();
        public class OnEditorObjectSelectionClearUnityEvent : UnityEvent<bool> { }
        //编辑模式下切换其他对象失去焦点
        public static OnEditorObjectSelectionClearUnityEvent OnEditorObjectSelectionClearEventCallBack = new OnEditorObjectSelectionClearUnityEvent();

        //编辑模式下切换其他对象失去焦点
        public static UnityEvent OnEditorObjectSelectionActive = new UnityEvent();
        public class OnUndoRedoCanRecordUnityEvent : UnityEvent<bool> { }
        //图形撤销重做可以操作时调用
        public static OnUndoRedoCanRecordUnityEvent OnUndoRedoCanRecordEventCallBack = new OnUndoRedoCanRecordUnityEvent();
        public class OnAddItemUnityEvent : UnityEvent<ItemShape2D> { }
        //图形开始创建
        public static OnAddItemUnityEvent OnAddItemEventCallBack = new OnAddItemUnityEvent();
        public class OnCancelCreatingShapeUnityEvent : UnityEvent<ItemShape2D> { }
        //图形创建失败（图形形状过小）
        public static OnCancelCreatingShapeUnityEvent OnCancelCreatingShapeEventCallBack = new OnCancelCreatingShapeUnityEvent();

        /// <summary>
        /// Click listeners get the shape and a Vector3; begin-drag listeners below receive the same
        /// pair.
        /// </summary>
        public class OnMouseClickUnityEvent : UnityEvent<ItemShape2D, Vector3> { }
        //图形鼠标点击调用
        public static OnMouseClickUnityEvent OnMouseClickEventCallBack = new OnMouseClickUnityEvent();
        public class OnBeginDragUnityEvent : UnityEvent<ItemShape2D, Vector3> { }
        //出发旋转操作调用，每次操作只触发一次，包括旋转，大小变换
        public static OnBeginDragUnityEvent OnBeginDragEventCallBack = new OnBeginDragUnityEvent();
        public class OnEndDragUnityEvent : UnityEvent<ItemShape2D> { }
        //拖拽完成后调用，每次操作只触发一次，包括旋转，大小变换

        public static OnEndDragUnityEvent OnEndDragEventCallBack = new OnEndDragUnityEvent();
        /// <summary>
        /// A separate parameterless event, so its listeners receive no ItemShape2D.
        /// </summary>
        public static UnityEvent OnEndDragEventClearSelectionCallBack = new UnityEvent();

        public class OnRefreshSvgMeshUnityEvent : UnityEvent<GameObject> { }
        //切换基本图形类型
        public static OnRefreshSvgMeshUnityEvent OnRefreshSvgMesh = new OnRefreshSvgMeshUnityEvent();
        /// <summary>
        /// ShapeModule.CornerViewPort returns this delegate's result when it is assigned, and
        /// otherwise computes the corners from the main camera's viewport.
        /// </summary>
        public static Func<Vector2[]> GetCornerVisibleStateFunc;

    }
}
