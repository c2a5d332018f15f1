/*
 * Caches the shaders for 2D geometry, gizmos, lines, the gradient camera background and the XZ
 * grid in one SingletonBase instance. Each property loads its shader from ResourceLoader by a
 * Configuration key on its first read and keeps it in its field, so later reads return the cached
 * object.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// shader对象的缓存
    /// 2021-4-29 
    /// </summary>
    public class ShaderPool : SingletonBase<ShaderPool>
    {
        /// <summary>
        /// Each field stays null until its property is first read.
        /// </summary>
        private Shader _geometry2D = null;
        private Shader _gizmoSolidComponent = null;
        private Shader _gizmoLine = null;
        private Shader _line = null;
        private Shader _gradientCameraBk = null;
        private Shader _xzGrid = null;


        public Shader Geometry2D
        {
            get
            {
                // Unity's null check also matches a destroyed Shader, so an unloaded shader is
                // fetched again, and a load that returns null is retried on the next read.
                if(_geometry2D == null)
                {
                    // ResourceLoader.Instance is only reached here, so it must be usable before
                    // any property is first read.
                    _geometry2D = ResourceLoader.Instance.GetAsset<Shader>(Configuration.SHADER_Geometry2D);
                }
                return _geometry2D;
            }
        }

        public Shader GizmoSolidComponent
        {
            get
            {
                if (_gizmoSolidComponent == null)
                {
                    _gizmoSolidComponent = ResourceLoader.Instance.GetAsset<Shader>(Configuration.SHADER_GizmoSolidComponent);
                }
                return _gizmoSolidComponent;
            }
        }

        public Shader GizmoLine
        {
            get
            {
                if (_gizmoLine == null)
                {
                    _gizmoLine = ResourceLoader.Instance.GetAsset<Shader>(Configuration.SHADER_GizmoLine);   
                }
                return _gizmoLine;
            }
        }

        public Shader Line
        {
            get
            {
                if(_line == null)
                {
                    _line = ResourceLoader.Instance.GetAsset<Shader>(Configuration.SHADER_Line);
                }
                return _line;
            }
        }

        public Shader GradientCameraBk
        {
            get
            {
                if(_gradientCameraBk == null)
                {
                    _gradientCameraBk = ResourceLoader.Instance.GetAsset<Shader>(Configuration.SHADER_GradientCameraBk);
                }
                return _gradientCameraBk;
            }
        }

        public Shader XZGrid
        {
            get
            {
                if(_xzGrid == null)
                {
                    _xzGrid = ResourceLoader.Instance.GetAsset<Shader>(Configuration.SHADER_XZGrid);
                }
                return _xzGrid;
            }
        }

    }
}
