namespace IxtaVel
{
	/// <summary>
	/// Device kinds the sign-in request sends as device_id.
	/// </summary>
	public enum ACDeviceType : uint
	{
		ANDROID = 1,
		ANDROID_KINDLE = 2,
		IOS_IPHONE = 3,
		IOS_IPAD = 4,
		WINDOWS_64_DX11 = 5,
		WINDOWS_64_DX12 = 6,
		WINDOWS_VULKAN = 7,
	}
}
