/*
 * Drives a character's display. Update eases roleProgress toward the current entry of
 * progressArrays, SetAnimController attaches an animator controller, and SetTransparentMAT swaps
 * every skinned material for an instance of one material. Progress passes each assigned value to
 * its updateFunc callback, so every step that Update takes is reported to it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HDAvatarEditer
{
    public class Character : CharacterBase
    { 
        
        
        public bool ResourcesFromNetWork = false;
     
        public OnCreateAvatarRoleFinised dele_CreateRole=null;

        private Dictionary<string, Vector3> transForPlugin = new Dictionary<string, Vector3>();
        
        Stopwatch sw = new Stopwatch();
  
        
        private void Update()
        {
            // Only a value of exactly 1.0 stops the easing; any other value keeps Update running.
            if(roleProgress.mProgress==1.0f)
            return;

            if (newProgIndex != -1 && newProgIndex < progressArrays.Length)
            {
                // Moves at progressSpeed per second and clamps at the current step. For example,
                // progress 0.2, speed 0.5 and deltaTime 0.1 give 0.25. With a step of 0.3, the
                // next frames reach 0.3 and then stay there until newProgIndex points further on.
                float target = roleProgress.mProgress + progressSpeed * Time.deltaTime;
                if (target < progressArrays[newProgIndex])
                    roleProgress.mProgress = target;
                else
                {
                    roleProgress.mProgress = progressArrays[newProgIndex];
                }
            }
        }

        RuntimeAnimatorController Runtimecontroller = null;
       
        public void AddClothDbone()
        {
        }

        /// <summary>
        /// Lets one fixed update pass, then sets the animator's speed to zero, which freezes it in
        /// its current pose.
        /// </summary>
        private IEnumerator SetRolePosStopAnim()
        {
            yield return new WaitForFixedUpdate();
            AvatarRole.GetComponent<Animator>().speed = 0f;
        }
        
        public override void SetAnimController(RuntimeAnimatorController controller)
        {
            if (controller == null)
            {
                UnityEngine.Debug.Log("传入的动画控制器为空，请检查传入的资源是否正确!");
                return;
            }

            // The child Animator is searched for only while none is set; later calls reuse the one
            // found.
            if (animator == null)
            {
                animator = gameObject.GetComponentInChildren<Animator>();

                if (animator == null)
                {
                    UnityEngine.Debug.Log("Animator is null!");
                    return;
                }
            }
           
            animator.runtimeAnimatorController = controller;
            Runtimecontroller = controller;
        }

        /// <summary>
        /// 设置半透明
        /// </summary>
        /// <param name="mat"></param>
        protected void SetTransparentMAT(Material mat)
        {
            // Every material slot of every renderer gets its own instance of mat, so no two slots
            // share the new material.
            var sks = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var i in sks)
            {
                var allmats = i.sharedMaterials;
                for (int j = 0; j < i.sharedMaterials.Length; j++)
                {
                    var inMaterial = (Material)Instantiate(mat);
                    allmats[j] = inMaterial;
                    allmats[j].name = i.sharedMaterials[j].name;//Clone(Instance)丢了，添加回去
                    UnityEngine.Debug.Log(allmats[j].name);
                }
                i.sharedMaterials = allmats;
            }
        }

    }
    public class AnimBoneInfo
    {
        public string boneName;
        public Vector3 Pos = new Vector3();
        public Vector3 rotation = new Vector3();
        public Vector3 scale = new Vector3();
    }

    /// <summary>
    /// 格式化百分比信息
    /// </summary>
    public class Progress
    {
        private float _progress = 0.0f;
        /// <summary>
        /// Called with the new value on every assignment, even when the value is unchanged.
        /// </summary>
        public System.Action<float> updateFunc = null;

        public float mProgress
        {
            get { return _progress; }
            set
            {
                _progress = value;

                if (updateFunc != null)
                    updateFunc(_progress);
            }
        }
    }
}
