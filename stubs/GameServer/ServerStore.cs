// The stand-in for the game's server: the users and levels it keeps, saved as JSON in its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

internal class UserRecord
{
    public string Id { get; set; }
    public int AuthType { get; set; }
    public string UniqId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string ProfileUrl { get; set; }
    public string Email { get; set; }
    public string Nick { get; set; }
}

internal class LevelRecord
{
    public string Id { get; set; }
    public string AuthorId { get; set; }
    public string Picture1 { get; set; }
    public string Picture2 { get; set; }
    public string Ext { get; set; }
    public int Status { get; set; }
    public string Created { get; set; }
    public int PlayCount { get; set; }
    public int LikeCount { get; set; }
}

internal class ServerStore
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true
    };

    private readonly string dataDir;

    public List<UserRecord> Users { get; private set; } = new List<UserRecord>();
    public List<LevelRecord> Levels { get; private set; } = new List<LevelRecord>();

    public ServerStore(string dataDir)
    {
        this.dataDir = Path.GetFullPath(dataDir);
    }

    public void Load()
    {
        Directory.CreateDirectory(dataDir);
        Users = Read<List<UserRecord>>("users.json") ?? new List<UserRecord>();
        Levels = Read<List<LevelRecord>>("levels.json") ?? new List<LevelRecord>();
    }

    public void Save()
    {
        Write("users.json", Users);
        Write("levels.json", Levels);
    }

    public static string NextId(IEnumerable<string> ids, long first)
    {
        return Math.Max(first, ids.Select(long.Parse).DefaultIfEmpty(0).Max() + 1).ToString();
    }

    public UserRecord FindUser(string id)
    {
        return Users.FirstOrDefault(u => u.Id == id);
    }

    public LevelRecord FindLevel(string id)
    {
        return Levels.FirstOrDefault(l => l.Id == id);
    }

    public List<LevelRecord> NewestFirst()
    {
        return Levels.OrderByDescending(l => long.Parse(l.Id)).ToList();
    }

    /// <summary>The staff accounts: user ids, one a line, in staff.txt, which whoever runs the server edits.</summary>
    public List<string> StaffIds()
    {
        string path = Path.Combine(dataDir, "staff.txt");
        return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l != "").ToList() : new List<string>();
    }

    public string PictureDir(string levelId)
    {
        return Path.Combine(dataDir, "pics", levelId);
    }

    private T Read<T>(string name) where T : class
    {
        string path = Path.Combine(dataDir, name);
        return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) : null;
    }

    private void Write<T>(string name, T value)
    {
        string path = Path.Combine(dataDir, name);
        File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(value, Options));
        File.Move(path + ".tmp", path, true);
    }
}
