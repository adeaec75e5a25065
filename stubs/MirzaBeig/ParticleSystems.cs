// Stand-in for the MirzaBeig particle asset's ParticleSystems: a group of particle systems played and stopped together; emits nothing.
using UnityEngine;

namespace MirzaBeig.VFX
{
    public class ParticleSystems : MonoBehaviour
    {
        public void play()
        {
        }

        public void stop()
        {
        }
    }
}
