/*
 * Switches a painting tool between brush, eraser and neither by enabling one of two components on
 * the same object. Awake finds or adds the VLBrush and VLEraser and applies the serialized mode.
 * Notifier events then drive the mode. "BrushModeChange" picks a new tool. "OnUIOverOut" turns
 * both tools off while the pointer is over UI, and restores the saved mode when it leaves.
 */
using UnityEngine;
using PelmeNo.system;
using PelmeNo.events;

namespace CYBEVIO.VLPaint
{
    [RequireComponent(typeof(VLRaycasterController))]
    public class VLPaintingBrush : MonoBehaviour
    {
        [SerializeField]
        private Transform _drawPoint;
        [SerializeField]
        private VLPaintID _paintID;
        [SerializeField]
        private VLPaintMode _mode = VLPaintMode.Brush;

        private VLBrush _brush;
        private VLEraser _eraser;
        private VLRaycasterController _controller;

        /// <summary>
        /// The mode to restore when the pointer leaves UI.
        /// </summary>
        private VLPaintMode _lastMode = VLPaintMode.Brush;

        void Awake()
        {
            _brush = GetComponent<VLBrush>();
            if (_brush == null)
            {
                _brush = gameObject.AddComponent<VLBrush>();
            }
            _brush.DrawPoint = _drawPoint;

            // The brush is always given Stroke_TYPE_2 here.
            _brush.PaintID = VLPaintID.Stroke_TYPE_2;


            _eraser = GetComponent<VLEraser>();
            if (_eraser == null)
            {
              _eraser=  gameObject.AddComponent<VLEraser>();

            }

            _controller = GetComponent<VLRaycasterController>();
            // Runs after both components exist, because SetMode enables and disables them
            // directly.
            SetMode(_mode);

        }


        void OnModeChange(Ivent msg)
        {
            if (msg == null)
            {
                Debug.LogWarning("Object cannot be null");
                return;

            }
            // The event data must be a VLPaintMode, otherwise the cast throws.
            VLPaintMode mode = (VLPaintMode)msg.getData();
            _lastMode = mode;
            SetMode(mode);
        }
        void OnOverOut(Ivent msg)
        {
            if (msg == null)
            {
                Debug.LogWarning("Object cannot be null");
                return;
            }
            bool isOver = (bool)msg.getData();
            if (isOver)
            {
                SetMode(VLPaintMode.Default);
                // SetMode(Default) leaves _mode unchanged, so this saves the tool that was active
                // before entering UI. Example: Eraser, then over, turns both off and saves Eraser;
                // out restores Eraser.
                _lastMode = _mode;
            }
            else
            {
                SetMode(_lastMode);
            }
        }

        void SetMode(VLPaintMode mode)
        {
            switch (mode)
            {
                case VLPaintMode.Brush:
                    _brush.enabled = true;
                    _eraser.enabled = false;
                    _mode = mode;
                    break;
                case VLPaintMode.Eraser:
                    _brush.enabled = false;
                    _eraser.enabled = true;
                    _mode = mode;
                    break;
                // Any other mode turns both tools off but keeps _mode, so the last real tool can
                // be restored.
                default:
                    _brush.enabled = false;
                    _eraser.enabled = false;
                    break;
            }

        }
        void OnEnable()
        {
            // Listeners are added on enable and removed on disable, so a disabled brush ignores
            // mode and UI events.
            Notifier.addEventListener("BrushModeChange", OnModeChange, EventPhase.CAPTURING_PHASE, 0, false);
            Notifier.addEventListener("OnUIOverOut", OnOverOut, EventPhase.CAPTURING_PHASE, 0, false);
        }

        void OnDisable()
        {
            Notifier.removeEventListener("BrushModeChange", OnModeChange, EventPhase.CAPTURING_PHASE);
            Notifier.removeEventListener("OnUIOverOut", OnOverOut, EventPhase.CAPTURING_PHASE);

        }


    }
}
