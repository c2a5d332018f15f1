
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using UniRx;
using CommonUtility;
using DecoratorCore;

namespace ShoeCore
{
    public class DecoratorInfo
    {
        public ReactiveDictionary<Decorator, int> Decorators = new ReactiveDictionary<Decorator, int>();

        public Dictionary<int, DecalPainter> decalPainters = new Dictionary<int, DecalPainter>();
        public Action bReDecorate;
        
        /// <summary>
        /// Refresh Decorator's pos
        /// </summary>
        public void RefreshDecoratorsPos()
        {
            for(int decoIndex = Decorators.Count - 1; decoIndex >= 0; decoIndex--)
            {
                Decorators.ElementAt(decoIndex).Key.FlushDecoratorPosition();
            }
        }

        public List<Decorator_Mesh> GetPartDeco()
        {
            return Decorators.Keys.Where(deco => deco.GetType() == typeof(Decorator_Mesh)).Where(deco => deco.obj != null).Select(deco => (Decorator_Mesh)deco).ToList();
        }

        public List<Decorator_Decal> GetPartDecal()
        {
            return Decorators.Keys.Where(deco => deco.GetType() == typeof(Decorator_Decal)).Select(deco => (Decorator_Decal)deco).ToList();
        }

        public List<GameObject> GetPartsDecoGO()
        {
            return Decorators.Keys.Where(deco => deco.obj != null).Select(deco => deco.obj.gameObject).ToList();
        }

        /// <summary>
        /// Set Loaded's or generated's Tex as background of DecalPainter of each
        /// </summary>
        public bool RefreshBackGround(Texture2D tex, int subIndex)
        {
            decalPainters[subIndex].RefreshBackGround(tex);
            decalPainters[subIndex].PaintDecal(null);
            return true;
        }

        /// <summary>
        /// 用材质刷新贴花背景，如果有贴花则重新喷射一下贴花
        /// </summary>
        public bool RefreshBackGround(Material mat, int subIndex)
        {
            decalPainters[subIndex].RefreshBackGround(mat);
            if (decalPainters[subIndex].HasDecal()) decalPainters[subIndex].PaintDecal(null);
            return true;
        }

        public void RefreshDecalPainter()
        {
            Decorators.ForEach((deco, index) => deco.painter = decalPainters[index]);
        }


        #region Add / remove deco
        public void ReDecorator()
        {
            if (bReDecorate != null) bReDecorate();
        }

        /// <summary>
        /// Remove current decorator
        /// </summary>
        public bool RemoveDecorator(Decorator deco)
        {
            if (!Decorators.Keys.Contains(deco))
            {
                return false;
            }

            Decorators.Remove(deco);

            deco = null;
            return true;
        }

        /// <summary>
        /// 添加贴花
        /// </summary>
        public bool AddDecorator(Decorator deco, int subIndex)
        {
            if (Decorators.ContainsKey(deco)) return false;

            Decorators.Add(deco, subIndex);

            if (deco.GetType() == typeof(Decorator_Decal))
            {
                deco.painter = decalPainters[subIndex];
            }

            return true;
        }

        #endregion Add / remove deco
        
        #region GUI

        /// <summary>
        /// attach renderer to each decorator
        /// </summary>
        /// <param name="renderer"></param>
        public void RefreshDecorators(SkinnedMeshRenderer renderer)
        {
            Decorators.Keys.ToList().ForEach(deco => deco.skinMeshRender = renderer);
        }

        #region Refresh

        public void FlushDecoratorPosition()
        {
            Decorators.ForEach((deco, index) => deco.FlushDecoratorPosition());
        }

        /// <summary>
        /// 检查其他贴花中是否有选中的
        /// </summary>
        public bool VerifryOtherDecalsDrag(Decorator deco)
        {
            var verifyRes = Decorators.Keys.Where(decorator => (object)decorator != (object)deco).Where(x => x.bGrab).ToList();

            if (!verifyRes.IsNullOrEmpty()) return true;

            return false;
        }

        #endregion

        #endregion GUI
    }
}
