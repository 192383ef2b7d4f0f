namespace Pelmevel.Base  {
	/// <summary>
	/// One backend of the VFS: files, http, registry or processes.
	/// </summary>
	public interface FileInterface  {
		/// <summary>
		/// VFS asks the backends in order and takes the first that answers true.
		/// </summary>
		bool Competentie(string path);
		InfoRetString Informations(MAC mac,string path);
		InfoRetLong FileDate(MAC mac,string path);
		Time FolderCreation(string path);
		InfoRetBool FileExist(MAC mac,string path);
		InfoRet FileAppend(MAC mac,string path,string s);
		GeneralProposeInputStream FileGetStream(MAC mac,string path);
		InfoRet FileSet(MAC mac,string path,string s);
		GeneralProposeOutputStream FileSetStream(MAC mac,string path);
		InfoRetLong FileSize(MAC mac,string path);
		InfoRet FolderMake(MAC mac,string path);
		InfoRetBool FolderExist(MAC mac,string path);
		/// <summary>
		/// Returns bare names, which VFS.GetTree joins to the folder path.
		/// </summary>
		ArrayString FolderList(MAC mac,InfoTransfert IT,string path,bool folders,bool files);
		InfoRet FileRename(MAC mac,string path,string s);
		InfoRet FileKill(MAC mac,string path);
		InfoRet HaveAccess(MAC mac,string path,char action);
	}
}
