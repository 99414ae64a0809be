namespace CalreRel.Core.FormsVideoLibrary
{
	/// <summary>
	/// Has the same members in the same order as CalreRel.Core.Enums.VideoStatus. Keep both in step
	/// if values are cast between them.
	/// </summary>
	public enum VideoStatus
	{
		NotReady,
		Playing,
		Paused
	}
}
