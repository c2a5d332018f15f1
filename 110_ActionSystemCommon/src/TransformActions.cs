/*
 * Exposes the owner GameObject's transform through ITransformActions. The instant members read or
 * write position, rotation, local scale and active state directly. Each timed member wraps an
 * iterator in a RoutineAction and returns the operation Play gives back. Each iterator changes the
 * transform a little per frame using Time.deltaTime, and its final step lands exactly on the
 * target.
 */
using System.Collections;
using AgentSystemAction;
using UnityEngine;

namespace ActionSystemCommon
{
    /// <summary>
    /// The transform of the owner object: set and read at once, or moved over time (MoveTo at a speed, RotateTo at an
    /// angular speed, FadeTo/FadeOut the renderers' alpha over a duration) by a routine action whose operation ends
    /// when the change does.
    /// </summary>
    public class TransformActions : BaseAction, ITransformActions
    {
        public TransformActions(GameObject owner)
            : base(owner)
        {
        }

        public void ChangePos(Vector3 pos) { Owner.transform.position = pos; }
        public void ChangeRotation(Quaternion rotation) { Owner.transform.rotation = rotation; }
        public void ChangeScale(Vector3 scale) { Owner.transform.localScale = scale; }
        public Vector3 GetForward() { return Owner.transform.forward; }
        public Vector3 GetPosition() { return Owner.transform.position; }
        public Vector3 GetRight() { return Owner.transform.right; }
        public Vector3 GetUp() { return Owner.transform.up; }
        public Quaternion GetRotation() { return Owner.transform.rotation; }
        public Vector3 GetScale() { return Owner.transform.localScale; }
        public void Hide() { Owner.SetActive(false); }
        public void Show() { Owner.SetActive(true); }

        public ActionOperation MoveTo(Vector3 destination, float speed)
        {
            return new RoutineAction(Move(destination, speed)).Play();
        }

        public ActionOperation RotateTo(Vector3 destination, float angularspeed)
        {
            // destination holds Euler angles in degrees and is turned into a quaternion once,
            // before the routine starts.
            return new RoutineAction(Rotate(Quaternion.Euler(destination), angularspeed)).Play();
        }

        public ActionOperation FadeTo(float destination, float duration)
        {
            return new RoutineAction(Fade(destination, duration)).Play();
        }

        public ActionOperation FadeOut(float duration)
        {
            // Fades to alpha 0 through the same path as FadeTo.
            return FadeTo(0f, duration);
        }

        public void LookAt(Vector3 target)
        {
            Owner.transform.LookAt(target, Vector3.up);
        }

        public void LookAtXZ(Vector3 target)
        {
            // The target is moved to the owner's height, so the turn is only about the vertical
            // axis.
            target.y = Owner.transform.position.y;
            Owner.transform.LookAt(target, Vector3.up);
        }

        public float Distance(Vector3 target)
        {
            return Vector3.Distance(Owner.transform.position, target);
        }

        public float DistanceXZ(Vector3 target)
        {
            Vector3 pos = Owner.transform.position;
            // Height is ignored: only x and z enter the distance.
            return Vector2.Distance(new Vector2(pos.x, pos.z), new Vector2(target.x, target.z));
        }

        private IEnumerator Move(Vector3 destination, float speed)
        {
            Transform transform = Owner.transform;
            // The loop ends once the position equals the destination, and the snap below makes
            // that equality exact.
            while (transform.position != destination)
            {
                Vector3 delta = destination - transform.position;
                float step = speed * Time.deltaTime;
                // The owner moves speed units per second, and the last step snaps onto the
                // destination instead of overshooting. Example: 10 units away at speed 5 with 0.5
                // s frames gives steps of 2.5, so it arrives on the fourth frame.
                transform.position = delta.magnitude <= step ? destination : transform.position + delta.normalized * step;
                yield return null;
            }
        }

        private IEnumerator Rotate(Quaternion destination, float angularspeed)
        {
            Transform transform = Owner.transform;
            float angle;
            // The Slerp fraction is the degrees allowed this frame divided by the degrees left, so
            // the turn runs at angularspeed degrees per second. With 90 degrees left, 45 deg/s and
            // a 0.5 s frame, the fraction is 0.25, a 22.5-degree turn. Below 0.01 degrees the loop
            // ends and the rotation is set exactly.
            while ((angle = Angle(transform.rotation, destination)) > 0.01f)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, destination, Mathf.Min(1f, angularspeed * Time.deltaTime / angle));
                yield return null;
            }
            transform.rotation = destination;
        }

        private static float Angle(Quaternion a, Quaternion b)
        {
            // Taking the absolute dot treats q and -q, which are the same rotation, as equal;
            // clamping to 1 keeps Acos defined when rounding pushes the dot above 1.
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            return (float)System.Math.Acos(Mathf.Min(Mathf.Abs(dot), 1f)) * 2f * Mathf.Rad2Deg;
        }

        private IEnumerator Fade(float destination, float duration)
        {
            // Each renderer's starting alpha is captured once, so every renderer fades from its
            // own start to the same target.
            Renderer[] renderers = Owner.GetComponentsInChildren<Renderer>();
            float[] from = new float[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                from[i] = renderers[i].material.color.a;
            }
            float time = 0f;
            while (true)
            {
                // A zero or negative duration writes the target at once and ends after one pass.
                float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
                for (int i = 0; i < renderers.Length; i++)
                {
                    Color color = renderers[i].material.color;
                    color.a = Mathf.Lerp(from[i], destination, t);
                    renderers[i].material.color = color;
                }
                if (t >= 1f)
                {
                    yield break;
                }
                yield return null;
                // Time advances after the yield, so the first pass writes the starting alpha:
                // duration 2 with 0.5 s frames writes t = 0, 0.25, 0.5, 0.75 and 1.
                time += Time.deltaTime;
            }
        }
    }
}
