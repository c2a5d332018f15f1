// Stands in for Unity's UnityEngine.ParticleSystem: its play state and the module settings the scripts set and read
// back. Nothing is simulated or drawn, so no particle is ever alive. As in Unity, the modules are structs that write
// through to their system.

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool m_Stopped;
        private bool m_Prewarm;
        private MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        private ParticleSystemShapeType m_ShapeType;
        private Vector3 m_ShapeScale = Vector3.one;
        private bool m_SizeOverLifetimeEnabled;
        private MinMaxCurve m_SizeOverLifetime = new MinMaxCurve(1f);
        private bool m_CustomDataEnabled;

        public bool useAutoRandomSeed { get; set; } = true;

        public bool isStopped
        {
            get { return m_Stopped; }
        }

        public int particleCount
        {
            get { return 0; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public SizeOverLifetimeModule sizeOverLifetime
        {
            get { return new SizeOverLifetimeModule(this); }
        }

        public CustomDataModule customData
        {
            get { return new CustomDataModule(this); }
        }

        public void Play()
        {
            m_Stopped = false;
        }

        /// <summary>
        /// Does nothing here, so isStopped keeps its value. In Unity, Pause halts the system's
        /// playback.
        /// </summary>
        public void Pause()
        {
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        /// <summary>
        /// Both arguments are ignored here and only this system is marked stopped. In Unity,
        /// withChildren also stops the child systems, and the stop behavior decides whether live
        /// particles are cleared.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_Stopped = true;
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this()
            {
                this.constant = constant;
                mode = ParticleSystemCurveMode.Constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMax { get; set; }
            public AnimationCurve curve { get; set; }
            public AnimationCurve curveMax { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool prewarm
            {
                get { return m_System.m_Prewarm; }
                set { m_System.m_Prewarm = value; }
            }

            public MinMaxCurve startSize
            {
                get { return m_System.m_StartSize; }
                set { m_System.m_StartSize = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_System.m_StartLifetime; }
                set { m_System.m_StartLifetime = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_System.m_RateOverTime; }
                set { m_System.m_RateOverTime = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public ParticleSystemShapeType shapeType
            {
                get { return m_System.m_ShapeType; }
                set { m_System.m_ShapeType = value; }
            }

            public Vector3 scale
            {
                get { return m_System.m_ShapeScale; }
                set { m_System.m_ShapeScale = value; }
            }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ParticleSystem m_System;

            internal SizeOverLifetimeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_SizeOverLifetimeEnabled; }
                set { m_System.m_SizeOverLifetimeEnabled = value; }
            }

            public MinMaxCurve size
            {
                get { return m_System.m_SizeOverLifetime; }
                set { m_System.m_SizeOverLifetime = value; }
            }
        }

        public struct CustomDataModule
        {
            private readonly ParticleSystem m_System;

            internal CustomDataModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_CustomDataEnabled; }
                set { m_System.m_CustomDataEnabled = value; }
            }
        }
    }
}
