// Stand-in for the MirzaBeig particle asset's ParticleSystems: a group of particle systems played and stopped together; emits nothing.
using UnityEngine;

namespace MirzaBeig.VFX
{
    public class ParticleSystems : MonoBehaviour
    {
        public bool isPlaying { get; private set; }

        public void play()
        {
            isPlaying = true;
        }

        public void stop()
        {
            isPlaying = false;
        }
    }
}
