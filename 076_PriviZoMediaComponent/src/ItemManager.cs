/*
 * Process-wide registry that maps each media item's root GameObject to its video or audio wrapper.
 * Every add and remove ends by toggling the shared media camera: the camera stays active while
 * either map holds an entry and is switched off once both are empty. ItemVideo adds itself in
 * Create and removes itself in Destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.MediaComponent
{
    class ItemManager
    {
        private static ItemManager instance = null;
        private static object locker = new object();

        private ItemManager() { }

        /// <summary>
        /// Created lazily on first access with a double-checked lock; the lock covers only
        /// construction, not the dictionaries.
        /// </summary>
        internal static ItemManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ItemManager();
                        }
                    }
                }
                return instance;
            }
        }

        Dictionary<GameObject, ItemVideo> _dicItemVideo = new Dictionary<GameObject, ItemVideo>();
        Dictionary<GameObject, ItemAudio> _dicItemAudio = new Dictionary<GameObject, ItemAudio>();
        /// <summary>
        /// These return the live dictionaries; changes made through them skip the camera toggle in
        /// CheckDicIsEmpty.
        /// </summary>
        public Dictionary<GameObject, ItemVideo> DicItemVideo { get { return _dicItemVideo; } }
        public Dictionary<GameObject, ItemAudio> DicItemAudio { get { return _dicItemAudio; } }

        /// <summary>
        /// A GameObject that is already registered keeps its first wrapper, but the call still
        /// re-checks the camera.
        /// </summary>
        internal void AddItemAudio(GameObject objItemAudio, ItemAudio itemAudio){
            if(!_dicItemAudio.ContainsKey(objItemAudio)){
                _dicItemAudio.Add(objItemAudio, itemAudio);
            }
            CheckDicIsEmpty();
        }
        
        public void RemoveItemAudio(GameObject objItemAudio){
            if(_dicItemAudio.ContainsKey(objItemAudio)){
                _dicItemAudio.Remove(objItemAudio);
            }
            CheckDicIsEmpty();
        }
        
        /// <summary>
        /// Returns null for an unregistered GameObject instead of throwing.
        /// </summary>
        internal ItemAudio GetItemAudio(GameObject objItemAudio){
            if(_dicItemAudio.ContainsKey(objItemAudio)){
                return _dicItemAudio[objItemAudio];
            }
            return null;
        }

        internal void AddItemVideo(GameObject objItemVideo, ItemVideo itemVideo)
        {
            if (!_dicItemVideo.ContainsKey(objItemVideo))
            {
                _dicItemVideo.Add(objItemVideo, itemVideo);
            }
            CheckDicIsEmpty();
        }

        internal void RemoveItemVideo(GameObject objItemVideo)
        {
            if (_dicItemVideo.ContainsKey(objItemVideo))
            {
                _dicItemVideo.Remove(objItemVideo);
            }
            CheckDicIsEmpty();
        }

        internal ItemVideo GetItemVideo(GameObject objItemVideo)
        {
            if (_dicItemVideo.ContainsKey(objItemVideo))
            {
                return _dicItemVideo[objItemVideo];
            }
            return null;
        }
        
        /// <summary>
        /// Runs after every add or remove, including ones that change nothing. Example: with one
        /// video registered the counts are 1 and 0, so the camera is on; removing that video gives
        /// 0 and 0, so the camera turns off.
        /// </summary>
        private void CheckDicIsEmpty(){
            if(_dicItemVideo.Count == 0 && _dicItemAudio.Count == 0){
                MediaResources.MediaCamera.gameObject.SetActive(false);
            }else{
                MediaResources.MediaCamera.gameObject.SetActive(true);
            }
        }
    }
}
