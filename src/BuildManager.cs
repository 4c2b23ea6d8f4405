using UnityEngine;

public enum BuildType {
	DEFAULT, DEMO, AMAZON
}

public class BuildManager {
	public static BuildType type {
		get {
			// Maps the compile-time setting: 1 is DEMO, 2 is AMAZON, any other value is DEFAULT.
			switch(BuildManagerSettings.buildType) {
				case 1:
					return BuildType.DEMO;
				case 2:
					return BuildType.AMAZON;
				default:
					return BuildType.DEFAULT;
			}
		}
	}
}
