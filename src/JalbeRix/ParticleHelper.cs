/*
 * Controls, as one group, every ParticleSystem found under a transform when the helper is built.
 * Replay simulates to time 0 and then plays, which restarts each system from its beginning.
 * IsPlaying is true while any system is playing. SetScale gives each system's transform the same
 * local scale, so nested systems also inherit their parent's scale.
 */
using UnityEngine;
using FairyGUI;

namespace JalbeRix
{
	public class ParticleHelper
	{
        private ParticleSystem[] _particles;

        public ParticleHelper(Transform trans)
        {
            _particles = trans.GetComponentsInChildren<ParticleSystem>();
        }

		public void Replay()
        {
            Simulate(0);
            Play();
        }

        public void Play()
		{
			for(int i=0;i<_particles.Length;i++)
			{
				_particles[i].Play();
			}
		}

		public void Simulate(float time)
		{
			for(int i=0;i<_particles.Length;i++)
			{
				_particles[i].Simulate(time);
			}
		}

        public bool IsPlaying()
        {
            for (int i = 0; i < _particles.Length; i++)
            {
                if (_particles[i].isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetScale(float x, float y, float z)
        {
			for(int i=0;i<_particles.Length;i++)
			{
                _particles[i].transform.localScale = new Vector3(x,y,z);
			}
		}

		public void Destroy ()
		{
			_particles = null;
		}
	}
}
