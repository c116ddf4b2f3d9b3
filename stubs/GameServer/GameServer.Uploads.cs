// Stands in for the game's file storage: keeps the files the game uploads as WWWForm multipart posts (field "upload",
// under "folder" and "filename"; "remove" True deletes the kept file) and hands each back at <host>/<folder>/<filename>.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine.Networking;

public partial class GameServer
{
    /// <summary>Uploaded files by "folder/filename", as sent.</summary>
    public Dictionary<string, byte[]> Uploads { get; } = new Dictionary<string, byte[]>();

    private void AnswerUpload(WebExchange exchange)
    {
        Dictionary<string, byte[]> fields = ParseMultipart(exchange.contentType, exchange.body);
        string folder = fields.ContainsKey("folder") ? Encoding.UTF8.GetString(fields["folder"]) : "";
        string filename = fields.ContainsKey("filename") ? Encoding.UTF8.GetString(fields["filename"]) : "";
        string key = folder.Length == 0 ? filename : folder + "/" + filename;
        // A file sent with no name to keep it under is accepted and not kept.
        if (filename.Length > 0 && fields.ContainsKey("remove") && Encoding.UTF8.GetString(fields["remove"]) == "True")
        {
            Uploads.Remove(key);
        }
        else if (filename.Length > 0 && fields.ContainsKey("upload"))
        {
            Uploads[key] = fields["upload"];
        }
        Reply(exchange, 200, "");
    }

    /// <summary>Serves a kept upload at /folder/filename; false when none is kept there.</summary>
    private bool AnswerUploaded(WebExchange exchange, Uri uri)
    {
        byte[] file;
        if (!Uploads.TryGetValue(WebUtility.UrlDecode(uri.AbsolutePath.TrimStart('/')), out file))
        {
            return false;
        }
        exchange.responseCode = 200;
        exchange.responseBody = file;
        return true;
    }

    /// <summary>The parts of a multipart/form-data body by field name (bytes kept as sent).</summary>
    private static Dictionary<string, byte[]> ParseMultipart(string contentType, byte[] body)
    {
        var fields = new Dictionary<string, byte[]>();
        int at = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (at < 0 || body == null)
        {
            return fields;
        }
        string boundary = "--" + contentType.Substring(at + 9).Trim().Trim('"');
        // Latin-1 maps each byte to one char and back, so binary parts survive the split.
        string text = Encoding.Latin1.GetString(body);
        foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
        {
            int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            int name = part.IndexOf("name=\"", StringComparison.Ordinal);
            if (headEnd < 0 || name < 0 || name > headEnd)
            {
                continue;
            }
            string field = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
            string content = part.Substring(headEnd + 4);
            if (content.EndsWith("\r\n", StringComparison.Ordinal))
            {
                content = content.Substring(0, content.Length - 2);
            }
            fields[field] = Encoding.Latin1.GetBytes(content);
        }
        return fields;
    }
}
