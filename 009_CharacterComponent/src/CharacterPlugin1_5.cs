/*
 * Offers static Initialize and PlayAnim hooks for 1.5 characters; PlayAnim returns at once when
 * given a null object.
 */
using UnityEngine;


namespace CharacterComponent
{
    public class CharacterPlugin1_5
    {
        public static void Initialize()
        {
        }

        public static void PlayAnim(GameObject obj,string animName,string clipPath)
        {
            if (obj == null)
            {
                return;
            }
        }
    }
}
