/*
 * Snapshots and restores Unity's global RenderSettings using a memento and a stack. Write copies
 * every listed RenderSettings value into fields, Read later puts them back, and Caretaker keeps
 * pushed mementos so the most recent snapshot is popped first. The restore runs through an
 * iterator handed to ND3DPPTCommon.Task.CreateTask, so the values are only applied once that
 * iterator is resumed past its first yield.
 */
using PriviZo.PPTSceneModule;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace PriviZo.PPTSceneModule
{
    /// <summary>
    /// 执行一些功能操作
    /// </summary>
    public class Caretaker
    {
        /// <summary>
        /// The stack is last in, first out: after pushing A then B, the first pop gives B.
        /// </summary>
        private readonly System.Collections.Generic.Stack<IMemento> _stack = new System.Collections.Generic.Stack<IMemento>();

        public void PushMemento(IMemento memento)
        {
            _stack.Push(memento);
        }

        public IMemento PopMemento()
        {
            // An empty stack gives null instead of throwing, so callers have to check the result.
            return _stack.Count > 0 ? _stack.Pop() : null;
        }

        public void Clear()
        {
            // Discards the saved mementos without restoring any of them.
            _stack.Clear();
        }
    }

    /// <summary>
    /// RenderSettings备忘
    /// </summary>
    public class RenderSettingsMemento:IMemento
    {
        //全局环境光照
        SphericalHarmonicsL2 _ambientProbe;
        //环境反射
        Cubemap _customReflection;
        //雾
        bool _fog;
        float _fogStartDistance;
        float _fogEndDistance;
        FogMode _fogMode;
        Color _fogColor;
        float _fogDensity;
        //光照模式
        AmbientMode _ambientMode;
        Color  _ambientSkyColor;
        Color  _ambientEquatorColor;
        Color  _ambientGroundColor;
        float  _ambientIntensity;
        Color  _ambientLight;
        Color _subtractiveShadowColor;
        //天空盒材质
        Material _skybox;
        //太阳光 主光源
        Light _sun;
        //环境反射强度
        float  _reflectionIntensity;
        int  _reflectionBounces;
        DefaultReflectionMode _defaultReflectionMode;
        int  _defaultReflectionResolution;
        float _haloStrength;
        float _flareStrength;
        float _flareFadeSpeed;
        
        /// <summary>
        /// Write has to run before Read, because otherwise Read applies the fields' defaults, such
        /// as a null skybox and zero fog distances.
        /// </summary>
        public void Write()
        {
            // SphericalHarmonicsL2 is a struct, so the probe is copied by value here.
            _ambientProbe = RenderSettings.ambientProbe;
            _customReflection = RenderSettings.customReflection;
            _fog = RenderSettings.fog;
            _fogStartDistance = RenderSettings.fogStartDistance;
            _fogEndDistance= RenderSettings.fogEndDistance;
            _fogMode = RenderSettings.fogMode;
            _fogColor = RenderSettings.fogColor;
            _fogDensity = RenderSettings.fogDensity;
            _ambientMode = RenderSettings.ambientMode;
            _ambientSkyColor = RenderSettings.ambientSkyColor;
            _ambientEquatorColor = RenderSettings.ambientEquatorColor;
            _ambientGroundColor = RenderSettings.ambientGroundColor;
            _ambientIntensity = RenderSettings.ambientIntensity;
            _ambientLight = RenderSettings.ambientLight;
            _subtractiveShadowColor = RenderSettings.subtractiveShadowColor;
            // Skybox, sun and custom reflection are kept as references, so later edits to those
            // objects' own properties are not undone by Read.
            _skybox = RenderSettings.skybox;
            _sun = RenderSettings.sun;
            _reflectionIntensity = RenderSettings.reflectionIntensity;
            _reflectionBounces = RenderSettings.reflectionBounces;
            _defaultReflectionMode = RenderSettings.defaultReflectionMode;
            _defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
            _haloStrength = RenderSettings.haloStrength;
            _flareStrength = RenderSettings.flareStrength;
            _flareFadeSpeed = RenderSettings.flareFadeSpeed;
        }
        
        public void Read()
        {
            ND3DPPTCommon.Task.CreateTask(ReadEnumerator());
        }
        
        private IEnumerator ReadEnumerator()
        {
            // Nothing is applied until the iterator is resumed past this yield, so settings
            // changed between Read and that resume are overwritten by the snapshot.
            yield return  null;
            RenderSettings.ambientProbe = _ambientProbe;
            RenderSettings.customReflection = _customReflection;
            RenderSettings.fog = _fog;
            RenderSettings.fogStartDistance = _fogStartDistance;
            RenderSettings.fogEndDistance=_fogEndDistance;
            RenderSettings.fogMode = _fogMode;
            RenderSettings.fogColor = _fogColor;
            RenderSettings.fogDensity = _fogDensity;
            RenderSettings.ambientMode = _ambientMode;
            RenderSettings.ambientSkyColor = _ambientSkyColor;
            RenderSettings.ambientEquatorColor = _ambientEquatorColor;
            RenderSettings.ambientGroundColor = _ambientGroundColor;
            RenderSettings.ambientIntensity = _ambientIntensity;
            RenderSettings.ambientLight = _ambientLight;
            RenderSettings.subtractiveShadowColor = _subtractiveShadowColor;
            RenderSettings.skybox = _skybox;
            RenderSettings.sun = _sun;
            RenderSettings.reflectionIntensity = _reflectionIntensity;
            RenderSettings.reflectionBounces = _reflectionBounces;
            RenderSettings.defaultReflectionMode = _defaultReflectionMode;
            RenderSettings.defaultReflectionResolution = _defaultReflectionResolution;
            RenderSettings.haloStrength = _haloStrength;
            RenderSettings.flareStrength = _flareStrength;
            RenderSettings.flareFadeSpeed = _flareFadeSpeed;
        }

    }

}
