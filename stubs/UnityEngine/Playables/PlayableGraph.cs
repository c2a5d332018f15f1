// Stands in for Unity's UnityEngine.Playables.PlayableGraph: connects playables and keeps whether it plays; it evaluates no pose.
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        private sealed class State
        {
            internal bool playing;
            internal bool destroyed;
        }

        private readonly State _state;

        private PlayableGraph(State state)
        {
            _state = state;
        }

        public static PlayableGraph Create()
        {
            return new PlayableGraph(new State());
        }

        public bool IsValid()
        {
            return _state != null && !_state.destroyed;
        }

        public bool IsPlaying()
        {
            return _state != null && _state.playing;
        }

        public void Play()
        {
            _state.playing = true;
        }

        public void Stop()
        {
            _state.playing = false;
        }

        /// <summary>Stops the graph, which is no longer valid; the playables it connected are dropped with it.</summary>
        public void Destroy()
        {
            _state.playing = false;
            _state.destroyed = true;
        }

        /// <summary>Feeds the source's output into the destination's input port, which grows to fit.</summary>
        public bool Connect(Playable source, int sourceOutputPort, Playable destination, int destinationInputPort)
        {
            if (!source.IsValid() || !destination.IsValid() || destinationInputPort < 0)
            {
                return false;
            }
            destination.node.SetInputCount(destinationInputPort + 1);
            destination.node.inputs[destinationInputPort] = source.node;
            return true;
        }
    }
}
