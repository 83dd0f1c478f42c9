/*
 * Static helpers over System.IO for whole-file text work. Each public operation checks its
 * preconditions first and throws a plain Exception when the name is empty, the file is missing or
 * it already exists. Reads, appends and prepends each load the entire file into memory and write
 * it back. The static currentPath is shared state, used only when building a relative name.
 */
using System;
using System.IO;
using UnityEngine;

namespace Garmerel.Utils
{
	public class FileManager
	{
		protected static string currentPath;

		public FileManager()
		{

		}

		public static string GetPersistentDataPath()
		{
			return Application.persistentDataPath;
		}

		public static string GetCurrentPath()
		{
			return currentPath;
		}
		
		public static void SetCurrentPath(string path)
		{
			currentPath = path;
		}

		/// <summary>
		/// Joins the two parts by plain concatenation with no separator added, so "data/" + "a.txt"
		/// gives "data/a.txt" but "data" gives "dataa.txt".
		/// </summary>
		public static string GetRelativeFilePath(string fileName)
		{
			return GetCurrentPath() + fileName;
		}

		/// <summary>
		/// Throws if the file already exists. The parent directory is created first so File.Create
		/// does not fail on a missing folder, and the stream is closed at once, leaving an empty
		/// file.
		/// </summary>
		public static void CreateFile(string fileName)
		{
			ValidateFileDoesNotExist(fileName);
			
			CreateDirectory(Path.GetDirectoryName(fileName));
			
			FileStream fileStream = File.Create(fileName);
			
			fileStream.Close();
		}

		public static void CreateDirectory(string directoryName)
		{
			if (GetDirectoryExists(directoryName) == false)
			{
				Directory.CreateDirectory(directoryName);
			}
		}

		public static bool GetDirectoryExists(string directoryName)
		{
			return Directory.Exists(directoryName);
		}

		public static void DeleteFile(string fileName)
		{
			ValidateFileExists(fileName);
			
			File.Delete(fileName);
		}

		public static bool GetFileExists(string fileName)
		{
			ValidateFileName(fileName);
			
			return File.Exists(fileName);
		}

		public static string GetFileContents(string fileName)
		{
			ValidateFileExists(fileName);
			
			return File.ReadAllText(fileName);
		}

		public static void SetFileContents(string fileName, string fileContentsNew)
		{
			ValidateFileExists(fileName);
			
			File.WriteAllText(fileName, 
			                  fileContentsNew);
		}

		/// <summary>
		/// Reads the whole file, concatenates and rewrites it, so a missing file throws before
		/// anything is written.
		/// </summary>
		public static void AppendFileContents(string fileName, string fileContentsNew)
		{
			string contents = GetFileContents(fileName);
			
			contents = contents + fileContentsNew;
			
			SetFileContents(fileName, contents);
		}

		public static void PrependFileContents(string fileName, string fileContentsNew)
		{
			string contents = GetFileContents(fileName);
			
			contents = fileContentsNew + contents;
			
			SetFileContents(fileName, contents);
		}

		public static void TruncateFileContents(string fileName)
		{
			SetFileContents(fileName, string.Empty);
		}

		/// <summary>
		/// An empty name is invalid; a null name throws on Length instead of returning false.
		/// </summary>
		protected static bool GetFileNameIsValid(string fileName)
		{
			return fileName.Length > 0;
		}

		protected static void ValidateFileName(string fileName)
		{
			bool isValidFileName = GetFileNameIsValid(fileName);
			
			if (isValidFileName == false)
			{
				throw new Exception("Invalid file name");
			}
		}

		/// <summary>
		/// Goes through GetFileExists, so an empty name fails with "Invalid file name" before
		/// existence is checked.
		/// </summary>
		protected static void ValidateFileExists(string fileName)
		{
			bool fileExists = GetFileExists(fileName);
			
			if (fileExists == false)
			{
				throw new Exception("File does not exist");
			}
		}
		
		protected static void ValidateFileDoesNotExist(string fileName)
		{
			bool fileExists = GetFileExists(fileName);
			
			if (fileExists == true)
			{
				throw new Exception("File already exists");
			}
		}
	}
}
