// Stand-in for UnityEngine's ParticleSystem: keeps its main and emission settings; plays and emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public MinMaxGradient startColor = Color.white;
        public MinMaxCurve startLifetime = 5f;
        public MinMaxCurve startSize = 1f;
        public MinMaxCurve rateOverTime = 10f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        /// <summary>
        /// Play, Pause, Clear and Simulate do nothing here, so no particle is ever emitted or aged;
        /// Unity runs the simulation.
        /// </summary>
        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Clear()
        {
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
            }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return system.startLifetime; }
                set { system.startLifetime = value; }
            }

            public MinMaxCurve startSize
            {
                get { return system.startSize; }
                set { system.startSize = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return system.rateOverTime; }
                set { system.rateOverTime = value; }
            }
        }

        public struct MinMaxCurve
        {
            /// <summary>
            /// Holds only a constant; Unity's MinMaxCurve can also hold curves and random ranges.
            /// </summary>
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
