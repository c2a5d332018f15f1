/*
 * Builds, at start-up, an in-memory lookup from character ID to animation type to an ordered list
 * of animation entries, and answers queries against it. Initialize first registers every animation
 * from the animation resource table with AnimationManager. It then reads the character-animation
 * table, whose entries get their names by looking up those registered animations, so the two steps
 * must run in that order. Lookups return all of a character's entries, one type's list, or a
 * single animation ID chosen by index or at random. Release empties the table, and the class is a
 * lazily created singleton reached through Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CharacterComponent;

namespace AIAssistant
{
    /// <summary>
    /// 用于管理加载 角色动画相关信息  CharacterAnimationManager
    /// </summary>
    public class CharacterAnimationManager
    {
        #region Singleton
        /// <summary>
        /// Created on first access to Instance; the second null check inside the lock stops two
        /// threads that both saw null from each building an instance.
        /// </summary>
        private static CharacterAnimationManager _instance;
        private static System.Object _locker  = new System.Object();
        public static CharacterAnimationManager Instance {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterAnimationManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion Singleton

        /// <summary>
        /// Maps character ID to animation type to entries in load order; a list position here is
        /// what the index-based lookups count.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<AnimationDataEx>>> _characterAnimTable 
            = new Dictionary<string, Dictionary<string, List<AnimationDataEx>>>();
        private CharacterAnimationManager()
        {
        }

        /// <summary>
        /// There is no guard against repeat calls: running it again without Release appends every
        /// entry a second time to the existing lists.
        /// </summary>
        public void Initialize()
        {
            InitAnimationSet();
            LoadCharacterAnimationRelationData();
        }
        public void Release()
        {
            _characterAnimTable.Clear();
        }

        /// <summary>
        /// 获取动画集
        /// </summary>
        private void InitAnimationSet()
        {
            LocalAnimationResTemplate localAnimSet = LocalProxy.Retrieve(LocalAnimationResTemplate.NAME) as LocalAnimationResTemplate;
            List<CharacterAnimation> animSetList = new List<CharacterAnimation>();
            foreach (var item in localAnimSet.Table)
            {
                string id = item.Value.ID.ToString();
                string transition = item.Value.Transition.ToString();
                // A Transition of -1 is replaced by the animation's own ID, so such an animation
                // transitions to itself; e.g. ID 7 with Transition -1 gets transition "7".
                if (item.Value.Transition == -1)
                {
                    transition = id;
                }
                CharacterAnimation animation = new CharacterAnimation(id, item.Value.Name, item.Value.AnimIndex, transition);
                animSetList.Add(animation);
            }
            AnimationManager.Instance.AddAnimations(animSetList);
        }
        /// <summary>
        /// 获取角色 动画对应关系
        /// </summary>
        private void LoadCharacterAnimationRelationData()
        {
            LocalCharacterAnimationTemplate localData = LocalProxy.Retrieve(LocalCharacterAnimationTemplate.NAME) as LocalCharacterAnimationTemplate;            
            foreach (var cData in localData.Table)
            {
                // CID may name several characters separated by commas, e.g. "1001,1002", and each
                // of them receives the same entries from this row; the type list is created even
                // when ARID yields no entries.
                var characterIDs = GetSplitedItems(cData.Value.CID);
                for (int c = 0; c < characterIDs.Length; c++)
                {
                    if (!_characterAnimTable.ContainsKey(characterIDs[c]))
                    {
                        var acData = new Dictionary<string, List<AnimationDataEx>>();
                        _characterAnimTable.Add(characterIDs[c], acData);
                    }
                    if (!_characterAnimTable[characterIDs[c]].ContainsKey(cData.Value.AnimType))
                    {
                        var arData = new List<AnimationDataEx>();
                        _characterAnimTable[characterIDs[c]].Add(cData.Value.AnimType, arData);
                    }
                    // Each comma-separated ARID item becomes one entry, and its position i within
                    // this row is recorded as indexInType, which restarts at 0 for every row even
                    // when an earlier row already added to the same type list.
                    var animDataStrs = GetSplitedItems(cData.Value.ARID);
                    for (int i = 0; i < animDataStrs.Length; i++)
                    {
                        AnimationDataEx animDataEx = GetAnimDataFromDatas(animDataStrs[i], cData.Value.AnimType, i);
                        _characterAnimTable[characterIDs[c]][cData.Value.AnimType].Add(animDataEx);
                    }
                }
            }
        }
        /// <summary>
        /// Parses one item of the form "id" or "id(alias)", e.g. "12(wave)" gives id "12" and alias
        /// "wave", while "12" alone takes the animation type as its alias. Name, type, index and
        /// alias are filled only when AnimationManager knows the ID; otherwise the entry carries
        /// just the id, and an item made only of parentheses yields an entry with nothing set.
        /// </summary>
        private AnimationDataEx GetAnimDataFromDatas(string animData, string animType, int index)
        {
            AnimationDataEx animDataEx = new AnimationDataEx();
            string[] animDatas = animData.Split(new string[] { "(", ")" }, StringSplitOptions.RemoveEmptyEntries);
            if (animDatas.Length > 0)
            {                
                animDataEx.id = animDatas[0];
                CharacterAnimation animation = CharacterComponent.AnimationManager.Instance.GetAnimation(animDataEx.id);
                if (animation != null)
                {
                    animDataEx.name = animation.name;
                    animDataEx.type = animType;
                    animDataEx.indexInType = index;
                    if (animDatas.Length > 1)
                    {
                        animDataEx.alias = animDatas[1];
                    }
                    else
                    {
                        animDataEx.alias = animType;
                    }
                }
            }
            return animDataEx;
        }

   

        /// <summary>
        /// 获取角色的所有动画集表
        /// </summary>
        public List<AnimationDataEx> GetAllAnimations(string characterId)
        {
            // Concatenates every type's list in the dictionary's enumeration order into a new
            // list, so changing the result leaves the table alone; an unknown character gives an
            // empty list.
            List<AnimationDataEx> animations = new List<AnimationDataEx>();
            if (_characterAnimTable.ContainsKey(characterId))
            {
                foreach (var animData in _characterAnimTable[characterId])
                {
                    animations.AddRange(animData.Value);
                }
            }
            return animations;
        }
        /// <summary>
        /// 获取指定类型的动画表
        /// </summary>
        public List<AnimationDataEx> GetAnimationsOfType(string characterID, string type)
        {
            List<AnimationDataEx> animationsOfTypes = new List<AnimationDataEx>();
            if (_characterAnimTable.ContainsKey(characterID))
            {
                if (_characterAnimTable[characterID].ContainsKey(type))
                {
                    // Hands back the stored list itself, not a copy, so adding to or removing from
                    // the result changes the table; a missing character or type yields a fresh
                    // empty list, with a warning only for a missing type.
                    animationsOfTypes = _characterAnimTable[characterID][type];
                }
                else
                {
                    DebugLog.Warning("CharacterAnimationManager :: GetAnimationsOfType: there is no anims of type " + type);
                }
            }
            return animationsOfTypes;
        }
        /// <summary>
        /// 获取指定角色 指定动类型画下标索引动画Id
        /// </summary>
        public string GetAnimationOfType(string characterID, string type, string strIdx = "0", string curId = "")
        {
            // strIdx is text: anything that does not parse leaves idx at 0, the first entry, and a
            // negative value such as "-1" selects a random entry.
            int idx = 0;
            Int32.TryParse(strIdx, out idx);

            string animId = string.Empty;
            if (_characterAnimTable.ContainsKey(characterID))
            {
                if (_characterAnimTable[characterID].ContainsKey(type))
                {
                    var animsOfType = _characterAnimTable[characterID][type];
                    if (idx < 0)
                    {
                        // random
                        int nrRandomAnim = UnityEngine.Random.Range(0, animsOfType.Count);
                        // Random.Range with int arguments excludes the upper bound, so it picks
                        // 0..Count-1; with an empty list it returns 0 and the Count check yields
                        // an empty ID.
                        animId = animsOfType.Count > 0 ? animsOfType[nrRandomAnim].id : string.Empty;

                        // Avoids repeating the current animation by stepping once to the next
                        // entry with wrap-around: with 3 entries, a pick of index 2 that equals
                        // curId becomes (2+1)%3 = 0. A one-entry list, or a neighbouring entry
                        // with the same ID, can still return curId.
                        if (!string.IsNullOrEmpty(curId) && animId == curId && animsOfType.Count > 0)
                        {
                            nrRandomAnim = (nrRandomAnim + 1) % animsOfType.Count;
                            animId = animsOfType[nrRandomAnim].id;
                        }
                    }
                    else if (idx >= animsOfType.Count)
                    {
                        // An index past the end falls back to the first entry, or to an empty ID
                        // when the type has no entries.
                        DebugLog.Warning("CharacterAnimationManager :: GetAnimationOfType : idx has out of range!" + idx);
                        if (animsOfType.Count > 0)
                        {
                            animId = animsOfType[0].id;
                        }
                    }
                    else
                    {
                        animId = animsOfType[idx].id;
                    }
                }
                else
                {
                    DebugLog.Warning("CharacterAnimationManager :: GetAnimationsOfType: there is no anims of type " + type);
                }
            }
            // An unknown character or type gives an empty string.
            return animId;
        }

        /// <summary>
        /// 从角色所有动画集中，随机获取一个动画集。当idx<0时，调用此方法
        /// </summary>
        public string GetAnimationID(string characterID, int idx)
        {
            string id = string.Empty;
            if (_characterAnimTable.ContainsKey(characterID))
            {
                // idx counts across the concatenated list from GetAllAnimations, i.e. across all
                // of the character's types rather than within one type.
                List<AnimationDataEx> animations = GetAllAnimations(characterID);
                if (idx < 0)
                {
                    // random
                    int nrRandomAnim = UnityEngine.Random.Range(0, animations.Count);
                    // Unlike GetAnimationOfType, the random pick here makes no attempt to avoid
                    // the current animation.
                    id = animations[nrRandomAnim].id;
                }
                else if (idx >= animations.Count)
                {
                    DebugLog.Warning("CharacterAnimationManager :: GetAnimationID : idx has out of range!" + idx);
                    if (animations.Count > 0)
                    {
                        id = animations[0].id;
                    }
                }
                else
                {
                    id = animations[idx].id;
                }
            }
            else
            {
                DebugLog.Warning("CharacterAnimationManager :: GetAnimationID: there is no characterID " + characterID);
            }
            return id;
        }

        /// <summary>
        /// 角色内容分解
        /// </summary>
        private string[] GetSplitedItems(string content)
        {
            // Null or empty content gives an empty array; empty pieces are dropped, so "a,,b"
            // yields two items.
            string[] retItems = new string[0];
            if (!string.IsNullOrEmpty(content))
            {
                retItems = content.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);                
            }
            return retItems;
        }
    }
}
