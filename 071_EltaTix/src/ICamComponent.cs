/*
 * Camera component contract: Init with config path and rotate/scroll switches, then Update.
 */
namespace EltaTix
{
    public interface ICamComponent
    {
        void Init(string configPath, bool bRotenbale, bool bScrollEnable);
        void Update();
    }
}
