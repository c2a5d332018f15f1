/*
 * Declares the transform contract that actions use on an agent: instant pose setters and getters,
 * show and hide, timed operations returned as ActionOperation handles, and facing and distance
 * helpers with XZ-only variants.
 */
using UnityEngine;
using AgentSystemAction;
using DG.Tweening;

namespace ActionSystemCommon {
    public interface ITransformActions {
        void ChangePos(Vector3 pos);
        void ChangeRotation(Quaternion rotation);
        void ChangeScale(Vector3 scale);
        Vector3 GetForward();
        Vector3 GetPosition();
        Vector3 GetRight();
        Vector3 GetUp();
        Quaternion GetRotation();
        Vector3 GetScale();

        void Hide();
        void Show();

        /// <summary>
        /// MoveTo and RotateTo are driven by a rate, while the fades take a duration.
        /// </summary>
        ActionOperation MoveTo(Vector3 destination, float speed);
        ActionOperation RotateTo(Vector3 destination, float angularspeed);
        ActionOperation FadeTo(float destination, float duration);
        ActionOperation FadeOut(float duration);

        //看向。
        void LookAt(Vector3 target);
        //看向但是只考虑XZ坐标,比如说车的移动速度就之考虑XZ维度的.
        void LookAtXZ(Vector3 target);
        //和其他点的距离
        float Distance(Vector3 target);
        //和其他点的距离(XZ坐标系数下
        float DistanceXZ(Vector3 target);
    }
}
