/*
 * Pairs the CharacterData a character was built from with its GameObject. The build and download
 * paths create it, Data hands back the same data object they passed in, and CharacterObj can be
 * swapped later.
 */
using UnityEngine;

namespace CharacterComponent
{
    public class Character
    {
        protected CharacterData _data;
        protected GameObject _characterObj;

        public Character(CharacterData data, GameObject charcterObj)
        {
            _data = data;
            _characterObj = charcterObj;
        }

        public CharacterData Data
        {
            get { return _data; }
        }

        public GameObject CharacterObj
        {
            get
            {
                return _characterObj;
            }

            set
            {
                _characterObj = value;
            }
        }
    }
}
