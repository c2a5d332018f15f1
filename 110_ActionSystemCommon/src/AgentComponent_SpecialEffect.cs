/*
 * Lets Lua scripts play, stop, pause and resume every ParticleSystem under the owner's agent
 * object. Each call collects the particle systems again through GetParticles, so systems added or
 * removed since the last call are included. When the owner or its agent object is missing, the
 * calls do nothing.
 */
using AgentAttributeInCSharp;
using AgentSystem;
using UnityEngine;

namespace ActionSystemCommon
{
    public class AgentComponent_SpecialEffect : AgentComponentBase
    {
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public void PlayEffect()
        {
            ParticleSystem[] particles = GetParticles();

            if (particles != null)
            {
                foreach (ParticleSystem particle in particles)
                {
                    particle.Play();
                }

            }
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public void StopEffect()
        {
            ParticleSystem[] particles = GetParticles();

            if (particles != null)
            {
                foreach (ParticleSystem particle in particles)
                {
                    particle.Stop();
                }
            }
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public void PauseEffect()
        {
            ParticleSystem[] particles = GetParticles();

            if (particles != null)
            {
                foreach (ParticleSystem particle in particles)
                {
                    particle.Pause();
                }
            }
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public void ResumeEffect()
        {
            // Resuming reuses PlayEffect: Play continues a paused system from where it paused, and
            // restarts a stopped one.
            PlayEffect();
        }

        private ParticleSystem[] GetParticles()
        {
            if (Owner!=null && Owner.agentObj!=null)
            {
                // GetComponentsInChildren also searches the agent object itself, and with no
                // argument it skips inactive children.
                return Owner.agentObj.GetComponentsInChildren<ParticleSystem>();
            }
            // A null result lets each caller skip its loop when there is no agent object to
            // search.
            return null;
        }
    }
}
