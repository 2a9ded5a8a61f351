/*
 * Controls one visual effect made of its own ParticleSystem or, failing that, those on its direct
 * children. Play activates the object and starts every system, Stop halts and clears them and
 * deactivates the object, and Show restarts the effect, optionally after placing it. IsBusy and
 * Age tell callers whether it is running and for how long since the last Play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXTEVIO.Models
{
    public class FXItem : ModifiedMono
    {
        public string Alias;

        private List<ParticleSystem> _particles;
        private float _activateTime;
        public bool IsBusy { get; private set; }

        public float Age
        {
            get
            {
                return Time.realtimeSinceStartup - _activateTime;
            }
        }

        private void Start()
        {
            ParticleSystem myParticle = GetComponent<ParticleSystem>();
            if (myParticle)
            {
                _particles = new List<ParticleSystem>(1) { myParticle };
            }
            else
            {
                _particles = new List<ParticleSystem>();
                // Only direct children are checked, not deeper descendants.
                for (int i = 0; i < selfTransform.childCount; i++)
                {
                    myParticle = selfTransform.GetChild(i).GetComponent<ParticleSystem>();
                    if (myParticle)
                    {
                        _particles.Add(myParticle);
                    }
                }
            }
        }

        public void Play()
        {
            // Each action runs Start itself when the list is still null, so it works even if
            // called before Unity has run Start.
            if (_particles == null)
                Start();
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
            for (int i = 0; i < _particles.Count; i++)
            {
                ParticleSystem p = _particles[i];
                p.Play(true);
            }
            IsBusy = true;
            _activateTime = Time.realtimeSinceStartup;
        }

        public void Pause()
        {
            if (_particles == null)
                Start();
            for (int i = 0; i < _particles.Count; i++)
            {
                ParticleSystem p = _particles[i];
                p.Pause(true);
            }
        }

        public void Stop()
        {
            if (_particles == null)
                Start();
            for (int i = 0; i < _particles.Count; i++)
            {
                ParticleSystem p = _particles[i];
                p.Stop(true);
                // Simulating to time zero with restart clears already emitted particles so the
                // next Play begins fresh.
                p.Simulate(0, true, true);
            }
            IsBusy = false;
            _activateTime = 0;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity's parent setter keeps the world position; returning this lets a call be chained.
        /// </summary>
        public FXItem MountTo(Transform mountPoint)
        {
            selfTransform.parent = mountPoint;
            return this;
        }

        public void Show()
        {
            Stop();
            Play();
        }

        public void Show(Vector3 position, bool local = false)
        {
            // This overload defaults to world space, unlike the three-argument one, and keeps the
            // current rotation in the chosen space.
            Show(position, local ? selfTransform.localRotation : selfTransform.rotation, local);
        }

        public void Show(Vector3 position, Quaternion rotation, bool local = true)
        {
            if (local)
            {
                selfTransform.localPosition = position;
                selfTransform.localRotation = rotation;
            }
            else
            {
                selfTransform.position = position;
                selfTransform.rotation = rotation;
            }
            Show();
        }
    }
}
