/*
 * Common state for channels: the owning connection, the index and a creation flag. Index starts at
 * -1 and inCreate at true until Init runs and creation finishes.
 */
using UnityEngine;

namespace AgentSystem
{
    public class ChannelBase
    {
        public PlayerConnection connection;
        public int chIndex;
        public bool inCreate;

        public ChannelBase()
        {
            this.inCreate = true;
            this.chIndex = -1;
        }

        public void Init(PlayerConnection inConnection, int index)
        {
            this.connection = inConnection;
            this.chIndex = index;
        }

        public virtual void OnUpdate(double DeltaTime)
        {

        }
    }
}
