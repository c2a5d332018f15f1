/*
 * Base for context types, each holding one Bundle that GetBundle returns by reference and
 * SetBundle replaces outright, with no null check.
 */
namespace Context
{
    public abstract class Context
    {
        // 上下文环境
        private Bundle mBundle = new Bundle();
        public Context()
        {
            
        }

        /// <summary>
        /// 获取上下文环境
        /// </summary>
        public Bundle GetBundle()
        {
            return mBundle;
        }

        /// <summary>
        /// 设置上下文环境
        /// </summary>
        public void SetBundle(Bundle bundle)
        {
            mBundle = bundle;
        }
    }
}
