/*
 * Turns the integer constants in BuildManagerSettings into BuildType and BuildVariant values,
 * which callers read through static properties.
 */
using UnityEngine;

public enum BuildType {
	DEFAULT, DEMO, AMAZON, IOS, ANDROID, GEARVR, Android_Amazon, Android_Google, Android_Kindle, PlayStore, Amazon, AmazonGameCircle, AmazonStore, xiaomi
}

public class BuildManager {
	public static BuildType type {
		get {
			switch(BuildManagerSettings.buildType) {
				case 1:
					return BuildType.DEMO;
				case 2:
					return BuildType.AMAZON;
				// Only 1 and 2 map to named types; any other value, including 0, gives DEFAULT.
				default:
					return BuildType.DEFAULT;
			}
		}
	}

	public static BuildVariant variant {
		get {
			return (BuildVariant)BuildManagerSettings.buildVariant;
		}
	}
}
