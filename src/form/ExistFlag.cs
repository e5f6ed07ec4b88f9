namespace form {
	// save_.ints[6] の施設出現フラグ
	[System.Flags]
	public enum ExistFlag {
		BEACH = 1,		// ビーチ
		STORE = 2,		// ストア
		FRESHAIR = 8,	// 外気
	}
}
