/*
 * Camera effects for fading blur in and out and for shaking, each returning an ActionOperation.
 */
namespace ActionSystemCommon
{
    public interface ICameraActions
    {
        AgentSystemAction.ActionOperation FadeInBlur(float fadeTime);

        AgentSystemAction.ActionOperation FadeOutBlur(float fadeTime);

        AgentSystemAction.ActionOperation Shake(float amount, float duration);
    }
}
