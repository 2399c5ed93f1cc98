using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace UtilPOP
{
	/// <summary>Empreintes des fichiers, manifestes et version des fichiers de configuration</summary>
	public class ControlIntegrite
	{
		/// <summary>Empreinte MD5 (hexadécimal) du contenu d'un fichier</summary>
		public string CalculHashFile(string sFilePath)
		{
			using (FileStream fs = File.OpenRead(sFilePath))
			using (MD5 md5 = MD5.Create())
			{
				// BitConverter gives "AB-CD-…" in upper case, so the dashes are dropped to leave
				// 32 upper-case hex digits.
				return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
			}
		}

		/// <summary>Ecrit l'empreinte du fichier dans le manifeste</summary>
		public void GenereManifeste(string sFilePath, string sFileManifeste)
		{
			using (StreamWriter sw = new StreamWriter(sFileManifeste, false, Encoding.Default))
				sw.WriteLine(CalculHashFile(sFilePath));
		}

		/// <summary>Vrai si l'empreinte du fichier est celle de son manifeste</summary>
		public bool VerifieIntegrite(string sFilePath, string sFileManifeste)
		{
			try
			{
				StreamReader sr = new StreamReader(sFileManifeste, Encoding.Default);
				string sManifeste = sr.ReadLine();
				sr.Close();
				// Only the first line counts, trimmed of spaces. The comparison is case-sensitive,
				// so the manifest must hold upper-case hex. An empty manifest, or any read error,
				// gives false.
				return sManifeste != null && sManifeste.Trim() == CalculHashFile(sFilePath);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Version d'un ensemble de fichiers : empreinte de leurs empreintes, dans l'ordre</summary>
		public string CalculVersion(string[] tFilePaths)
		{
			StringBuilder sbEmpreintes = new StringBuilder();
			foreach (string sFilePath in tFilePaths)
				sbEmpreintes.Append(CalculHashFile(sFilePath));
			using (MD5 md5 = MD5.Create())
			{
				// This hashes the concatenated hex strings, so changing the order of the files
				// changes the version.
				return BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(sbEmpreintes.ToString()))).Replace("-", "");
			}
		}
	}

	/// <summary>Dossiers de travail et archives zip</summary>
	public class GestionZip
	{
		public bool DeleteFolder(string sFolder)
		{
			try
			{
				// A folder that is already missing counts as success.
				if (Directory.Exists(sFolder)) Directory.Delete(sFolder, true);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool CreateFolder(string sFolder)
		{
			try
			{
				Directory.CreateDirectory(sFolder);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Décompresse l'archive dans le dossier (créé si absent), en écrasant ; faux si l'archive est erronée ou sort du dossier</summary>
		public bool UnZipToFolder(string sZipFile, string sFolder)
		{
			try
			{
				CreateFolder(sFolder);
				// The trailing separator stops a sibling such as "C:\out2\x" from passing as
				// inside "C:\out\".
				string sBase = Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				using (ZipArchive zip = ZipFile.OpenRead(sZipFile))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						// Entries with an empty Name are folders. Their folders are created when a
						// file under them is extracted.
						if (entry.Name == "") continue;
						string sDestination = Path.GetFullPath(Path.Combine(sFolder, entry.FullName));
						// Files extracted before an entry that escapes the folder stay on disk.
						if (!sDestination.StartsWith(sBase, StringComparison.Ordinal)) return false;
						Directory.CreateDirectory(Path.GetDirectoryName(sDestination));
						entry.ExtractToFile(sDestination, true);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Crée l'archive avec les fichiers donnés, à plat (les cases vides sont ignorées)</summary>
		public bool ZipFolder(string[] tFiles, string sZipFile)
		{
			try
			{
				using (FileStream fs = new FileStream(sZipFile, FileMode.Create))
				using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
				{
					foreach (string sFile in tFiles)
					{
						if (sFile == null) continue;
						zip.CreateEntryFromFile(sFile, sFile.Substring(sFile.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
