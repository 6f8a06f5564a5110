using UnityEngine;

/// <summary>
/// Defines an opacity target.
/// </summary>
public abstract class CleanUIOpacityOverride : MonoBehaviour {
	public float OpacityOverride { get; set; }
}
