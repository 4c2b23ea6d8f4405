// Stand-in for the Android device bridge (AndroidScreenDpi): screen density buckets, ordered by density.
public enum AndroidScreenDpi {
	DPI_120 = 120,
	DPI_160 = 160,
	DPI_213 = 213,
	DPI_240 = 240,
	DPI_320 = 320,
	DPI_480 = 480,
	DPI_640 = 640
}
