// The stand-in for the game's server: a small multipart/form-data reader.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

internal class MultipartPart
{
    public string Name;
    public string FileName;
    public string ContentType;
    public byte[] Data;
}

internal static class Multipart
{
    public static string Boundary(string contentType)
    {
        Match m = Regex.Match(contentType ?? "", "^multipart/form-data;.*boundary\\s*=\\s*(?:\"([^\"]+)\"|([^;\\s]+))", RegexOptions.IgnoreCase);
        return !m.Success ? null : m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
    }

    // Latin-1 maps every byte to one char, so the text can be cut and turned back into the same bytes.
    public static Dictionary<string, MultipartPart> Parse(byte[] body, string boundary)
    {
        var parts = new Dictionary<string, MultipartPart>();
        foreach (string section in Encoding.Latin1.GetString(body).Split("--" + boundary).Skip(1))
        {
            int split = section.IndexOf("\r\n\r\n");
            if (section.StartsWith("--") || split < 0 || !section.EndsWith("\r\n"))
            {
                continue;
            }
            string headers = section.Substring(0, split);
            var part = new MultipartPart
            {
                Name = HeaderValue(headers, "\\bname"),
                FileName = HeaderValue(headers, "\\bfilename"),
                ContentType = HeaderValue(headers, "^\\s*content-type\\s*:") ?? "",
                Data = Encoding.Latin1.GetBytes(section.Substring(split + 4, section.Length - split - 6))
            };
            if (part.Name != null)
            {
                parts[part.Name] = part;
            }
        }
        return parts;
    }

    private static string HeaderValue(string headers, string key)
    {
        string pattern = key + (key.EndsWith(":") ? "\\s*([^;\\r\\n]+)" : "\\s*=\\s*(?:\"([^\"]*)\"|([^;\\s]*))");
        Match m = Regex.Match(headers, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
        return !m.Success ? null : m.Groups[1].Success ? m.Groups[1].Value.Trim() : m.Groups[2].Value;
    }
}
