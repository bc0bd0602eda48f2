using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Maps a file path's extension to an image MIME type for multipart uploads.
/// </summary>
public class ContentTypeUtil {

	public static Dictionary<string, string> MimeTypes = new Dictionary<string, string>() {
		{"jpe", "image/jpeg"},
		{"jpeg", "image/jpeg"},
		{"jpg", "image/jpeg"},
		{"png", "image/png"},
	};
	
	public static string GetFileContentType(string path) {
		if (string.IsNullOrEmpty(path)) return string.Empty;
		FileInfo fileInfo = new FileInfo(path);
		// A null, empty or extensionless path returns an empty string.
		if (string.IsNullOrEmpty(fileInfo.Extension)) return string.Empty;
		string[] fileNameSplit = fileInfo.Extension.Split('.');
		// Extension includes the dot, so ".PNG" splits into "" and "PNG"; the second part is
		// lowercased to "png", which gives "image/png".
		string extension = fileNameSplit[1];
		string contentType;
		return MimeTypes.TryGetValue(extension.ToLower(), out contentType) ? contentType : string.Empty;
	}
}
