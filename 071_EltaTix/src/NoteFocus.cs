/*
 * Acts as a focus target for the note panel. It exposes the live object through a static Instance
 * that is set in OnEnter and cleared in OnExit. On gaining focus it lowers the note layer with
 * SetNoteLayer(false). On losing focus it calls SetNoteLayer(true) unless FocusControl still
 * reports this object as the current focus.
 */
using Autofac;
using BasicOperation;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using ND3DPPTCommon;
using PriviZo.UndoRedo;
using PriviZo.InputEvent;

namespace EltaTix
{
    public class NoteFocus : DlgModelBase
    {
        /// <summary>
        /// Null before OnEnter and after OnExit, so comparisons against Instance in
        /// NoteInputTextFocus fail in those periods.
        /// </summary>
        private static NoteFocus instance = null;
        bool _isFocus = false;
        public static NoteFocus Instance { get { return instance; } }
        protected override void OnEnter()
        {
            base.OnEnter();
            instance = this;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

        }

        public override void GotFocus()
        {
            base.GotFocus();

            NoteManager.Instance.SetNoteLayer(false);
        }

        public override void LostFocus()
        {
            base.LostFocus();
            if (FocusControl.Instance.CurrentFocus != this)
            {
                NoteManager.Instance.SetNoteLayer(true);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
        protected override void OnExit()
        {
            instance = null;
            base.OnExit();
        }
    }
}
