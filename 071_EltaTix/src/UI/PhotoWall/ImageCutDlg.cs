/*
 * Two small MonoBehaviours that turn clicks on a Toggle object into typed callbacks:
 * AddComponentIn adds the component at runtime and stores a key, a PhotoWallShowType or an int id,
 * and each click raises onPointerClickEvent with that key. Turn sets the Toggle's isOn, so the
 * owner drives the selection state.
 */
using System;
using DG.Tweening;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace EltaTix.UI.PhotoWall
{
    class UIItemShowType : MonoBehaviour, IPointerClickHandler
    {
        PhotoWallShowType _photoWallShowType;
        Toggle _toggle;

        public UnityAction<PhotoWallShowType> onPointerClickEvent;
        public static UIItemShowType AddComponentIn(Transform target, PhotoWallShowType photoWallShowType)
        {
            var obj = target.AddComponent<UIItemShowType>();
            obj._photoWallShowType = photoWallShowType;
            // The Toggle is looked up once, at add time; Turn depends on one being on the same
            // object.
            obj._toggle = target.GetComponent<Toggle>();
            return obj;
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            onPointerClickEvent?.Invoke(_photoWallShowType);
        }
        public void Turn(bool b)
        {
            _toggle.isOn = b;
        }
    }

    class UIItemToggle : MonoBehaviour, IPointerClickHandler
    {
        int _id;
        Toggle _toggle;

        public UnityAction<int> onPointerClickEvent;
        public static UIItemToggle AddComponentIn(Transform target, int id)
        {
            var obj = target.AddComponent<UIItemToggle>();
            obj.Init(id);
            return obj;
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            onPointerClickEvent?.Invoke(_id);
        }
        void Init(int id)
        {
            _id = id;
            // Same lookup as UIItemShowType: Turn uses the Toggle found here.
            _toggle = GetComponent<Toggle>();
        }
        public void Turn(bool b)
        {
            _toggle.isOn = b;
        }
    }

}
