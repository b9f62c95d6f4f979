namespace IxtaVel
{
	/// <summary>
	/// Field sizes of the registration code reply: its message holds twice this many bytes.
	/// </summary>
	public static class NC_CERT_REGISTRY_CODE
	{
		public const uint NC_CERT_REGISTRY_CODE_NOTIFY_MESSAGE_VLEN = 128;
	}
}
