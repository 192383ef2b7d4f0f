using System;
using System.Text;

namespace Pelmevel.Base  {
	/// <summary>
	/// Packs and unpacks archives by shelling out to 7za.exe and checking its output.
	/// </summary>
	public class Compression  {
		private VFS vfs;
		private const string ClassName="Compression";
		private External ExtLibs;

		 public Compression(	) {
			vfs=new VFS();
			ExtLibs=new External();
		 }

		private string SanitizePath(string path){
			if (path.StartsWith("/")) path=path.Substring(1);
			return path.Replace('/','\\');
		 }

		/// <summary>
		/// Embedded quotes are removed so a path cannot break out of its quoted argument.
		/// </summary>
		private string QuotePath(string path){
			return "\""+SanitizePath(path).Replace("\"","")+"\"";
		 }

		public InfoRet Compress(MAC mac,InfoTransfert IT,string srcFolder,string outputFile){
			if (string.IsNullOrEmpty(srcFolder))
				return new InfoRet(ClassName,"Compress","Empty or null source path",true);
			else if (string.IsNullOrEmpty(outputFile))
				return new InfoRet(ClassName,"Compress","Empty or null destination path",true);

			IT.SetOperationName("Compression package");
			InfoRetBool IRBFolder=vfs.FolderExist(mac,srcFolder);
			if (IRBFolder.noFault()){
				if (IRBFolder.retVar){
			 		if (!srcFolder.EndsWith("/")) srcFolder+="/";
			 		srcFolder+="*";
				}
			} else
				return new InfoRet(ClassName,"Compress","Unable to detect if source folder exist ["+srcFolder+"]",IRBFolder);

			FileTask FT=new FileTask();
			InfoRetString IRS=FT.Execute(mac,"7za.exe","a "+QuotePath(outputFile)+" "+QuotePath(srcFolder),null);
			if (IRS.noFault()){
				// A clean shell run is not trusted alone; the archive must exist afterwards.
				InfoRetBool IRBOutput=vfs.FileExist(mac,outputFile);
				if (IRBOutput.noFault()){
					if (IRBOutput.retVar)  return new InfoRet();
					else return new InfoRet(ClassName,"Compress","Output file not found ["+outputFile+"] command ["+IRS.retVar+"]",true);
				} else
					return new InfoRet(ClassName,"Compress","Unable to detect if exist output file ["+outputFile+"] command ["+IRS.retVar+"]",IRBOutput);
			} else return new InfoRet(ClassName,"Compress","Unable to shell ["+IRS.retVar+"]",IRS);
		}
		public InfoRet CompressFile(MAC mac,InfoTransfert IT,string srcfile,string outputFile){
			if (string.IsNullOrEmpty(srcfile))
				return new InfoRet(ClassName,"CompressFile","Empty or null source path",true);
			else if (string.IsNullOrEmpty(outputFile))
				return new InfoRet(ClassName,"CompressFile","Empty or null destination path",true);

			ArrayString AS=new ArrayString();
			AS.Add(srcfile);
			return Compress(mac,IT,AS,outputFile);
		}


		/// <summary>
		/// Each path is prefixed with a space, so the command holds a double space after the output
		/// name, which 7-Zip accepts.
		/// </summary>
		public InfoRet Compress(MAC mac,InfoTransfert IT,ArrayString srcFiles,string outputFile){
			if (!srcFiles.noFault())
				return new InfoRet(ClassName,"Compress","Subrutine Arreylist empty or null",srcFiles);
			else if (string.IsNullOrEmpty(outputFile))
				return new InfoRet(ClassName,"Compress","Empty or null destination path",true);

			StringBuilder srcFolder=new StringBuilder();
			for (int i=0;i<srcFiles.Size();i++){
				srcFolder.Append(" ");
				srcFolder.Append(QuotePath(srcFiles.Get(i)));
			}
			FileTask FT=new FileTask();
			InfoRetString IRS=FT.Execute(mac,"7za.exe","a "+QuotePath(outputFile)+" "+srcFolder.ToString(),null);
			if (IRS.noFault()){
				InfoRetBool IRBOutput=vfs.FileExist(mac,outputFile);
				if (IRBOutput.noFault()){
					if (IRBOutput.retVar)  return new InfoRet();
					else return new InfoRet(ClassName,"Compress","Output file not found ["+outputFile+"] command ["+IRS.retVar+"]",true);
				} else
					return new InfoRet(ClassName,"Compress","Unable to detect if exist output file ["+outputFile+"] command ["+IRS.retVar+"]",IRBOutput);
			} else return new InfoRet(ClassName,"Compress","Unable to shell ["+IRS.retVar+"]",IRS);
		}

		public InfoRet Decompress(MAC mac,InfoTransfert IT,string srcFileCompressed,string outputFolder){
			if (string.IsNullOrEmpty(srcFileCompressed))
				return new InfoRet(ClassName,"Decompress","Empty or null source path",true);
			else if (string.IsNullOrEmpty(outputFolder))
				return new InfoRet(ClassName,"Decompress","Empty or null destination path",true);

			FileTask FT=new FileTask();
			// -y answers every prompt, -aou renames on a name clash instead of overwriting, and -o
			// must sit directly against the quoted folder with no space.
			InfoRetString IRS=FT.Execute(mac,"7za.exe","x "+QuotePath(srcFileCompressed)+" -y -aou -o"+QuotePath(outputFolder),null);
			if (IRS.noFault()){
				// Success is judged by 7-Zip's "is Ok" text, so a run that fails without shell
				// error is still reported.
				if (IRS.retVar.Contains("is Ok")) return new InfoRet();
				else return new InfoRet(ClassName,"Decompress","7zip error ["+IRS.retVar+"]",IRS);
			} else return new InfoRet(ClassName,"Decompress","Unable to shell ["+IRS.retVar+"]",IRS);
		}
	}
}
