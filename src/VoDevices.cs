using System;
using System.Collections.Generic;

/// <summary>
/// This device's id, kept in local storage, and the ids of every device sharing the saved data,
/// kept as a comma list under "DeviceIds". Scores are stored per device id.
/// </summary>
public static class VoDevices {
	private const string kLocalIdKey = "DeviceId";
	private const string kDeviceListKey = "DeviceIds";

	private static string id;
	private static List<string> devices = new List<string>();

	public static int localIndex = 0;

	public static string localId {
		get {
			return id;
		}
	}

	public static void Initialize() {
		bool wasLocal = VoRemember.onlyLocalSave;
		VoRemember.onlyLocalSave = true;
		id = VoRemember.String(kLocalIdKey);
		if(id.Length == 0) {
			id = Guid.NewGuid().ToString("N");
			VoRemember.String(kLocalIdKey, id);
		}
		VoRemember.onlyLocalSave = wasLocal;

		CalculateDeviceCounts();
	}

	// Rereads the device list, adding this device when it is missing.
	public static void CalculateDeviceCounts() {
		devices = new List<string>(VoRemember.String(kDeviceListKey).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		localIndex = devices.IndexOf(id);
		if(localIndex < 0) {
			devices.Add(id);
			localIndex = devices.Count - 1;
			VoRemember.String(kDeviceListKey, string.Join(",", devices.ToArray()));
		}
	}

	public static int Count() {
		return devices.Count;
	}

	public static string GetDeviceId(int index) {
		return devices[index];
	}
}
