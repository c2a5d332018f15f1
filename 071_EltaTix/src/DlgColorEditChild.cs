/*
 * A dialog that registers itself with ModalProxy while entered and ignores outside-click closing
 * for clicks that land inside a chosen transform. OnEnter pairs with RegisterModal and OnExit with
 * UnregisterModal. SetIgnoreClickColose stores the transform that AutoCloseSelf checks before
 * handing the click to the base close. CloneItems fills its Container from a hidden template.
 */
using System.Collections.Generic;
using PriviZo.InputEvent;
using UnityEngine;

namespace EltaTix
{
	public class DlgColorEditChild : DlgModelBase, IModal
    {
        
        /// <summary>
        /// Null means any click the base logic accepts may close the dialog; otherwise clicks on
        /// this transform or any of its descendants are ignored.
        /// </summary>
        private Transform _ignoreClickClose;

		protected override void OnEnter()
		{
			base.OnEnter();
			RegisterModal();
		} 
        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }
        public void SetIgnoreClickColose(Transform ignore)
        {
			_ignoreClickClose = ignore;
        }
        protected override void AutoCloseSelf(MouseManager.ResonseInfo eventinfo)
        {
            bool isAutoColose=true;
            // With no ignore transform or no click target the dialog closes as usual; IsChildOf
            // also returns true for the transform itself.
            if (_ignoreClickClose != null && eventinfo.objTarget != null)
            {
                isAutoColose = !eventinfo.objTarget.transform.IsChildOf(_ignoreClickClose);
            }
            if (isAutoColose)
                base.AutoCloseSelf(eventinfo);

        }
        /// <summary>
        /// The outline panels' entries: the item template (Container/ItemPrefab) stays hidden, and count active clones
        /// of it stand in the container, in order.
        /// </summary>
        protected List<GameObject> CloneItems(int count)
        {
            Transform container = transform.Find("Container");
            GameObject itemPrefab = container.Find("ItemPrefab").gameObject;
            // The template is hidden before cloning, so only the clones switched on below are
            // shown; each call adds further clones after any already in the container.
            itemPrefab.SetActive(false);
            List<GameObject> clones = new List<GameObject>();
            for (int i = 0; i < count; i++)
            {
                GameObject itemGO = Instantiate(itemPrefab);
                itemGO.SetActive(true);
                itemGO.transform.SetParent(container, false);
                clones.Add(itemGO);
            }
            return clones;
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
