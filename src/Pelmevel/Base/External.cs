namespace Pelmevel.Base  {
	/// <summary>
	/// The outside programs a class depends on; Compression keeps one and asks it nothing.
	/// </summary>
	public class External  {
	}

	/// <summary>
	/// An antivirus that a VFS backend may be handed; FileHttp takes one and keeps nothing.
	/// </summary>
	public class VFSAntiVirus  {
	}
}
