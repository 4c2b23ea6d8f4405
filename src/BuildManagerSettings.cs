using UnityEngine;

public class BuildManagerSettings {
	/// <summary>
	/// Read only by BuildManager.type; 0 selects the DEFAULT build.
	/// </summary>
	public const int buildType = 0;
}
