/*
 * Describes one animation: its ID, a name whose first underscore-separated part is matched against
 * animation events, the integer written to the Animator parameter, and the IDs it may hand over to
 * when it ends.
 */
using System.Collections.Generic;

namespace CharacterComponent
{
    public class CharacterAnimation
    {
        public string ID;
        public string name;
        public int animatorParam;
        public List<string> transitionList = new List<string>();

        public CharacterAnimation(string id, string name, int animatorParam,List<string> transitionLsit)
        {
            this.ID = id;
            this.name = name;
            this.animatorParam = animatorParam;
            // Stores the caller's list itself, so later edits to that list change this animation's
            // transitions.
            this.transitionList = transitionLsit; 
        }

        public CharacterAnimation(string id, string name, int animatorParam, string transitionId)
        {
            this.ID = id;
            this.name = name;
            this.animatorParam = animatorParam;
            this.transitionList = new List<string>(){transitionId};
        }

        public string GetTransiteID()
        {
            string nextID = ID;
            if (transitionList.Count == 1)
            {
                nextID = transitionList[0];
            }
            else
            {
                // With int arguments Random.Range excludes the upper bound, so with three ids the
                // index is 0, 1 or 2. The list needs at least one entry: an empty one gives index
                // 0 and the lookup throws.
                int index = UnityEngine.Random.Range(0, transitionList.Count);
                nextID = transitionList[index];
            }
            return nextID;
        }

        public bool IsLoop()
        {
            if (transitionList.Count == 1)
            {
                if (transitionList[0] == ID || transitionList[0] == "-1")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
