// Stand-in for the Stan's Assets Google Play saved-games service: each snapshot is a file
// NAME.snapshot, JSON of its title, description, cover image URL, timestamp and string data (the
// cover, if the image has pixels, beside it as NAME.cover.png), in a folder on this machine, the
// setting STUB_CLOUD_DIR (default: "cloud" under Application.persistentDataPath). Only a player
// signed in with UM_GameServiceManager can save or load; otherwise the calls answer failure.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlayResult
{
    internal GooglePlayResult(bool success, string message)
    {
        isSuccess = success;
        Message = message;
    }

    public bool isSuccess { get; }
    public bool IsSucceeded => isSuccess;
    public string Message { get; }
}

public class GP_SnapshotMeta
{
    public string Title { get; internal set; }
    public string Description { get; internal set; }
    public string CoverImageUrl { get; internal set; }
    public long LastModifiedTimestamp { get; internal set; }
}

public class GP_Snapshot
{
    internal GP_Snapshot(GP_SnapshotMeta meta, string stringData)
    {
        this.meta = meta;
        this.stringData = stringData;
    }

    public GP_SnapshotMeta meta { get; }
    public string stringData { get; }
    public byte[] bytes => Encoding.UTF8.GetBytes(stringData ?? string.Empty);
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    internal GP_SpanshotLoadResult(GP_Snapshot snapshot, string message) : base(snapshot != null, message)
    {
        Snapshot = snapshot;
    }

    public GP_Snapshot Snapshot { get; }
}

/// <summary>Two versions of one snapshot; resolving keeps the chosen one.</summary>
public class GP_SnapshotConflict
{
    internal GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
    }

    public GP_Snapshot Snapshot { get; }
    public GP_Snapshot ConflictingSnapshot { get; }

    public void Resolve(GP_Snapshot snapshot) => GooglePlaySavedGamesManager.Write(snapshot.meta, snapshot.stringData);
}

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
#pragma warning disable 67 // no other device writes here, so no new-save request or conflict comes
    public static event Action ActionNewGameSaveRequest;
    public static event Action<GP_SnapshotConflict> ActionConflict;
#pragma warning restore 67
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
    public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;

    public List<GP_SnapshotMeta> AvailableGameSaves { get; } = new List<GP_SnapshotMeta>();

    static string Folder
    {
        get
        {
            string dir = StubSettings.Get("STUB_CLOUD_DIR", Path.Combine(Application.persistentDataPath, "cloud"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    static bool SignedIn => UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED;

    static string FileOf(string name)
    {
        // Characters a file name cannot hold become underscores, so the snapshot names a:b and a?b
        // share one file here, whereas on Google Play each snapshot name is its own key.
        foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
        return Path.Combine(Folder, name + ".snapshot");
    }

    internal static void Write(GP_SnapshotMeta meta, string data)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            { "title", meta.Title },
            { "description", meta.Description },
            { "coverImageUrl", meta.CoverImageUrl },
            { "lastModified", meta.LastModifiedTimestamp.ToString() },
            { "data", data }
        };
        File.WriteAllText(FileOf(meta.Title), JsonSerializer.Serialize(fields));
    }

    static GP_Snapshot Read(string file)
    {
        Dictionary<string, string> fields = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
        GP_SnapshotMeta meta = new GP_SnapshotMeta
        {
            Title = fields["title"],
            Description = fields["description"],
            CoverImageUrl = fields["coverImageUrl"],
            LastModifiedTimestamp = long.Parse(fields["lastModified"])
        };
        return new GP_Snapshot(meta, fields["data"]);
    }

    /// <summary>There is no picker to show: the saved games are listed on standard output.</summary>
    public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete)
    {
        if (!SignedIn) return;
        List<string> names = new List<string>();
        foreach (string file in Directory.GetFiles(Folder, "*.snapshot")) names.Add(Read(file).meta.Title);
        names.Sort(StringComparer.Ordinal);
        Console.WriteLine("saved games: " + string.Join(", ", names));
    }

    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string spanshotData, long playedTime)
    {
        if (!SignedIn)
        {
            ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(null, "player is not signed in"));
            return;
        }
        GP_SnapshotMeta meta = new GP_SnapshotMeta
        {
            Title = name,
            Description = description,
            CoverImageUrl = string.Empty,
            LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
        };
        byte[] png = coverImage != null ? coverImage.EncodeToPNG() : null;
        if (png != null && png.Length > 0)
        {
            string cover = Path.ChangeExtension(FileOf(name), ".cover.png");
            File.WriteAllBytes(cover, png);
            meta.CoverImageUrl = new Uri(cover).AbsoluteUri;
        }
        Write(meta, spanshotData);
        ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(new GP_Snapshot(meta, spanshotData), "snapshot saved"));
    }

    public void LoadAvailableSavedGames()
    {
        AvailableGameSaves.Clear();
        if (!SignedIn)
        {
            ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(false, "player is not signed in"));
            return;
        }
        foreach (string file in Directory.GetFiles(Folder, "*.snapshot")) AvailableGameSaves.Add(Read(file).meta);
        AvailableGameSaves.Sort((a, b) => string.CompareOrdinal(a.Title, b.Title));
        ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(true, AvailableGameSaves.Count + " saved games"));
    }

    public void LoadSpanshotByName(string name)
    {
        if (!SignedIn)
        {
            ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(null, "player is not signed in"));
            return;
        }
        string file = FileOf(name);
        if (!File.Exists(file))
        {
            ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(null, "no snapshot named " + name));
            return;
        }
        ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(Read(file), "snapshot loaded"));
    }
}
