/// <summary>
/// 音の種類. SoundPlayer のハンドルの 4～7 ビットがこの値 (SE はそのまま, BGM 0x20, VOICE 0x30).
/// m_fCategoryVolume は MAX 個.
/// </summary>
public enum SoundCategory
{
	SE = 0,
	ENV = 1,
	BGM = 2,
	VOICE = 3,
	MAX,
}
