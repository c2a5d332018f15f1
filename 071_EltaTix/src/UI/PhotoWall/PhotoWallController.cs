/*
 * Binds a photo wall object to its PhotoWallComp and follows PPTStateManager state changes.
 * Entering Edit turns the item colliders off and entering Play turns them on, refreshing the image
 * list state in both cases; other states are ignored.
 */
using _3DPPT_IMAGE;
using EltaTix.CursorSystem;
using SylaTec;
using UnityEngine;

namespace EltaTix.UI.PhotoWall
{
    class PhotoWallController : MonoBehaviour
    {
        private BoxCollider _boxCollider;
        public PhotoWallComp photoWallComp;
        /// <summary>
        /// Returns an existing controller as it is, so Init and the state subscription happen only
        /// once per object, and a second call's photoWallComp is ignored.
        /// </summary>
        public static PhotoWallController AddComponnetIn(Transform target, PhotoWallComp photoWallComp)
        {
            PhotoWallController photoWallController = target.GetComponent<PhotoWallController>();
            if (photoWallController == null)
            {
                photoWallController = ExtensionMethod.AddComponent<PhotoWallController>(target);
                photoWallController.Init(photoWallComp);
            }
            return photoWallController;
        }

        private void Init(PhotoWallComp photoWallComp)
        {
            _boxCollider = GetComponent<BoxCollider>();
            this.photoWallComp = photoWallComp;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (_boxCollider == null)
            {
                _boxCollider = transform.GetComponent<BoxCollider>();
            }
            switch (e.CurState)
            {
                case FSMStateEnum.Edit:
                    photoWallComp.SetItemPhotoWallColliderActive(false);
                    photoWallComp.ReshImgListState(true);
                    break;
                case FSMStateEnum.Play:
                    photoWallComp.SetItemPhotoWallColliderActive(true);
                    photoWallComp.ReshImgListState(true);
                    break;
            }
        }
        private void OnDestroy()
        {
            // Removes the handler added in Init, so a destroyed controller no longer receives
            // transitions.
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }
    }
}
