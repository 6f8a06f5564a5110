/*
 * Quality levels numbered from Low = 0 to High = 2, so a higher value means higher quality.
 */
namespace UnityStandardAssets.Water
{
    
	public enum WaterQuality
	{
		High = 2,
		Medium = 1,
		Low = 0,
	}
	
}
