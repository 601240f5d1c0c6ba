namespace PRIRETIA.ACE.ACE.Graphics.DisplaysManager.Shared
{
#pragma warning disable 1591	// Missing XML comment for publicly visible type or member
	/// <summary>
	/// SHARED WITH ACE. One display mode: XRes and YRes are the landscape sizes and Orientation
	/// the turn in degrees (0, 90, 180, 270).
	/// </summary>
	public struct DisplayModeInfoDataStruct
	{
		public int XPos;
		public int YPos;
		public int XRes;
		public int YRes;
		public int Orientation;
		public int RefreshRate;
		public int ColourDepth;
		public int ModeFlag;
	}
#pragma warning restore 1591	// Missing XML comment for publicly visible type or member
}
