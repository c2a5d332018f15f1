/*
 * Contract for driving a camera from input: plain rotation, plus gesture rotation and pinch as
 * Vector3 values.
 */
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    public interface IOperateControlCamera
    {
        void Roation(Vector3 rot);
        void GestureRoation(Vector3 rot);
        void GesturePinch(Vector3 pinch);
    }
}
