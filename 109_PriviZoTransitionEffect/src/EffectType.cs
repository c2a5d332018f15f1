/// <summary>
/// Names each transition kind by a fixed integer code; ST_NONE means no effect.
/// </summary>
public enum EffectType
{
	ST_NONE = -1,
	ST_CamBlurEffect = 6,
	ST_CamDirectionWipeEffect = 7,
	ST_CamRadialBlurEffect = 8,

	ST_2DFade = 200,
	ST_2DMove = 300,
	ST_Custom = 1001,
	ST_Timeline = 2001,
}
