namespace IxtaVel
{
	/// <summary>
	/// Field sizes of the registration code reply: its message holds twice this many bytes.
	/// </summary>
	public enum NC_CERT_REGISTRY_CODE : uint
	{
		NC_CERT_REGISTRY_CODE_NOTIFY_MESSAGE_VLEN = 128,
	}
}
