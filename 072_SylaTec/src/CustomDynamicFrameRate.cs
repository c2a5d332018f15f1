/*
 * Adjusts QualitySettings.antiAliasing once per second according to the dynamicAA mode read from
 * QualityManager. Update counts rendered frames into frameCount, and the coroutine started in
 * Awake wakes every _waitTime seconds to act on that count. Init must resolve QualityManager
 * before the first wake-up, one second after Awake, because every tick reads the mode from it.
 */
using System.Collections;
using System.Collections.Generic;
using Autofac;
using ND3DPPTCommon;
using UnityEngine;

namespace SylaTec
{
    public class CustomDynamicFrameRate : MonoSingleton<CustomDynamicFrameRate>
    {
        /// <summary>
        /// One frame count per tick, oldest first; mode 1 averages over these.
        /// </summary>
        private List<int> _frames = new List<int>();
        private float _calcTime = 10f;
        private float _waitTime = 1f;

        private int currentFps;
        private int frameCount;

        private float _minFrame = 20;
        private float _maxFrame = 50;

        private QualityManager _qualityManager;
        
        public void Init()
        {
            _qualityManager = DependencyInjection.Container.Resolve<QualityManager>();
        }

        private void Awake()
        {
            StartCoroutine(CalcAvgFrame());
        }

        IEnumerator CalcAvgFrame()
        {
            float timer = 0;
            while (true)
            {
                yield return new WaitForSeconds(_waitTime);
                timer += _waitTime;

                // Mode 0 ties AA to the quality level, mode 1 adapts it to the measured frame
                // rate, mode 2 forces 8x, and any other value leaves it alone.
                switch (_qualityManager.CustomQualitySettings.dynamicAA)
                {
                    case 0:
                        // Only quality levels 0, 3 and 5 are mapped; any other level keeps the
                        // current AA.
                        switch (QualitySettings.GetQualityLevel())
                        {
                            case 0:
                                QualitySettings.antiAliasing = 0;
                                break;
                            case 3:
                                QualitySettings.antiAliasing = 4;
                                break;
                            case 5:
                                QualitySettings.antiAliasing = 8;
                                break;
                        }
                        break;
                    case 1:
                        _frames.Add(frameCount);
                        // Once timer passes _calcTime, each tick drops the oldest sample and pulls
                        // timer back one step, so with mode 1 running from the start the list
                        // holds ten one-second counts.
                        if (timer > _calcTime)
                        {
                            _frames.RemoveAt(0);
                            timer -= _waitTime;
                        }
                        frameCount = 0;
                        int totalFrames = 0;
                        for (int i = 0; i < _frames.Count; i++)
                        {
                            totalFrames += _frames[i];
                        }
                        // Frames per second over the window, e.g. 180 frames in 10 samples of 1 s
                        // gives 18, which is below _minFrame.
                        float avgFrames = totalFrames / (_frames.Count * _waitTime);
                        if (avgFrames < _minFrame && QualitySettings.antiAliasing > 0)
                        {
                            // Steps down one notch per tick: 8 to 4, 4 to 2, and 2 or 1 to 0.
                            QualitySettings.antiAliasing = QualitySettings.antiAliasing <= 2 ? 0 : QualitySettings.antiAliasing / 2;
                        }
                        else if (avgFrames > _maxFrame && QualitySettings.antiAliasing < 8)
                        {
                            // Steps up one notch per tick: 0 to 2, 2 to 4, 4 to 8; between 20 and
                            // 50 fps nothing changes.
                            QualitySettings.antiAliasing = QualitySettings.antiAliasing == 0 ? 2 : QualitySettings.antiAliasing * 2;
                        }
                        break;
                    case 2:
                        if (QualitySettings.antiAliasing < 8)
                        {
                            QualitySettings.antiAliasing = 8;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        void Update()
        {
            FPS();
        }

        void FPS()
        {
            frameCount += 1;
        }
    }
}
