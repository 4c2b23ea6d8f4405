using UnityEngine;

public class BuildManagerSettings {
	/// <summary>
	/// Read only by BuildManager.type; 0 selects the DEFAULT build.
	/// </summary>
	public const int buildType = 0;
	/// <summary>
	/// Read only by BuildManager.variant; 0 selects the DEFAULT variant.
	/// </summary>
	public const int buildVariant = 0;
}
