/*
 * Builds input files for the tests in fresh temporary folders. ArchiveRsa writes three text files
 * into a "contenu" subfolder and zips them as ano.zip. It then writes a manifest holding ano.zip's
 * MD5, or a wrong value, and packs both into 123456789.2026.1.rsa.zip. LigneMon and FichierMon
 * write a supplementary file made of such lines.
 */
using System;
using System.IO;
using System.IO.Compression;
using UtilPOP;

namespace Tests
{
	/// <summary>Input files as a hospital has them, made outside e-POP's folder.</summary>
	static class Donnees
	{
		public static string NouveauDossier()
		{
			// The "N" format gives 32 hex digits without hyphens, so each call gets a folder of
			// its own; nothing here deletes it.
			string dossier = Path.Combine(Path.GetTempPath(), "epop-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dossier);
			return dossier;
		}

		/// <summary>GENRSA's anonymised archive: ano.zip (ctlversion.sig, .ano, .rsa) and its manifest.</summary>
		public static string ArchiveRsa(string dossier, bool manifesteFaux = false)
		{
			string contenu = Path.Combine(dossier, "contenu");
			Directory.CreateDirectory(contenu);
			File.WriteAllText(Path.Combine(contenu, "ctlversion.sig"), "GENRSA 11.1.0.0\n");
			File.WriteAllText(Path.Combine(contenu, "123456789.2026.1.ano"), "ANO0001\nANO0002\n");
			File.WriteAllText(Path.Combine(contenu, "123456789.2026.1.rsa"), "RSA0001\nRSA0002\n");
			string ano = Path.Combine(dossier, "ano.zip");
			// ano.zip is written beside contenu, not in it, so it is not zipped into itself;
			// CreateFromDirectory and ZipFile.Open in Create mode throw if their file already
			// exists, so ArchiveRsa works once per folder.
			ZipFile.CreateFromDirectory(contenu, ano);
			string manifeste = Path.Combine(dossier, "manifeste.mnf");
			// VerifieIntegrite compares the trimmed first line with a 32-character MD5, so the
			// 16-character false value can never match.
			File.WriteAllText(manifeste, manifesteFaux ? "0123456789ABCDEF\n" : new ControlIntegrite().CalculHashFile(ano) + "\n");
			string archive = Path.Combine(dossier, "123456789.2026.1.rsa.zip");
			using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
			{
				zip.CreateEntryFromFile(ano, "ano.zip");
				zip.CreateEntryFromFile(manifeste, "manifeste.mnf");
			}
			return archive;
		}

		/// <summary>A line of sys/fmt/mon.fmt: Finess, stay number, stay date, UCD code, count.</summary>
		public static string LigneMon(string date)
		{
			// 9 + 20 + 8 + 7 + 10 = 54 characters; for example, LigneMon("15022026") puts that
			// date at positions 29 to 36.
			return "123456789" + "SEJOUR0001".PadRight(20) + date + "9000001" + "0000000002";
		}

		public static string FichierMon(string dossier, params string[] lignes)
		{
			string fichier = Path.Combine(dossier, "medicaments.txt");
			File.WriteAllLines(fichier, lignes);
			return fichier;
		}
	}
}
