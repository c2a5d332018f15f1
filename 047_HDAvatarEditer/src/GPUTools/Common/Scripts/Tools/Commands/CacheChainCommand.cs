namespace GPUTools.Common.Scripts.Tools.Commands
{
    /// <summary>
    /// A cache command whose work is done in OnCache.
    /// </summary>
    public abstract class CacheChainCommand : ICacheCommand
    {
        public void Cache()
        {
            OnCache();
        }

        protected abstract void OnCache();
    }
}
