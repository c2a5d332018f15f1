/*
 * Spins the object this component sits on about its Y axis, either steadily over time or by mouse
 * drag when bHand is set. The shoe fetched from ShoeMaster in Awake only gates hand mode and is
 * never rotated directly.
 */
using UnityEngine;

namespace ShoeCore
{
    public class ShoeScaner : MonoBehaviour
    {
        GameObject shoe;
        public bool bHand = false;
        [Range(0, 1)]
        public float speed = 0.2f;
        [Range(0, 70)]
        public float autoSpeed = 50;

        void Awake()
        {
            shoe = ShoeMaster.singleton.GetCurrentShoe().gameObject;
        }
        Vector3 oldPos;
        void Update()
        {
            if (bHand) {
                if (shoe == null)
                    return;
                if (Input.GetMouseButtonDown(0)) {
                    oldPos = Input.mousePosition;
                }
                if (Input.GetMouseButton(0)) {
                    var distance = Vector3.Distance(oldPos, Input.mousePosition);
                    // oldPos is set only on press, so the turn repeats every frame while held; the
                    // sign follows x alone, but distance includes vertical movement.
                    var symbol = oldPos.x > Input.mousePosition.x ? -1 : 1;
                    if (Mathf.Approximately(distance, 0))
                        return;
                    // With speed 0.2 the factor is 0.008, so a 100-pixel offset turns 0.8 degrees
                    // per frame.
                    gameObject.transform.Rotate(new Vector3(0, distance * Mathf.Pow(speed, 3) * symbol, 0));
                }
            }
            else {
                // autoSpeed is in degrees per second, scaled by frame time.
                gameObject.transform.Rotate(0f, autoSpeed * Time.deltaTime, 0f);
            }
        }
    }
}
