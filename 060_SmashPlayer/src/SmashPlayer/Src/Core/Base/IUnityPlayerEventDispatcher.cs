namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Told when the Unity side has played to the end.
    /// </summary>
    public interface IUnityPlayerEventDispatcher
    {
        void OnPlayEnd();
    }
}
