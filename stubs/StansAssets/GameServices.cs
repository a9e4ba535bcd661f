// Stand-in for the Stan's Assets game-service plug-in (Ultimate Mobile over Google Play Games):
// sign-in decided by the setting STUB_SIGNIN ("ok" or "fail"), achievements and leaderboard scores
// kept in memory and printed by the "UI" calls, the player from STUB_PLAYER_NAME, and the device
// locale from STUB_LOCALE.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public enum UM_ConnectionState
{
    UNDEFINED,
    CONNECTING,
    CONNECTED,
    DISCONNECTED,
    SUCCESS
}

public class UM_Result : Result
{
    internal UM_Result(Error error) : base(error) { }
}

public class UM_Achievement
{
    public string id;
    public string IOSId;
    public string AndroidId;
}

public class UM_Leaderboard
{
    public string id;
    public string IOSId;
    public string AndroidId;
}

/// <summary>The plug-in's settings: the achievements and leaderboards the game declares.</summary>
public class UltimateMobileSettings
{
    static UltimateMobileSettings instance;
    public static UltimateMobileSettings Instance => instance ?? (instance = new UltimateMobileSettings());

    public List<UM_Achievement> Achievements { get; } = new List<UM_Achievement>();
    public List<UM_Leaderboard> Leaderboards { get; } = new List<UM_Leaderboard>();

    public void AddAchievement(UM_Achievement achievement) => Achievements.Add(achievement);
    public void AddLeaderboard(UM_Leaderboard leaderboard) => Leaderboards.Add(leaderboard);
}

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    /// <summary>Raised on every change of ConnectionSate.</summary>
    public static event Action<UM_ConnectionState> OnConnectionStateChanged;
    public static event Action OnPlayerDisconnected;
    public static event Action<UM_Result> ActionAchievementsInfoLoaded;

    readonly List<string> unlocked = new List<string>();
    readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

    public UM_ConnectionState ConnectionSate { get; private set; } = UM_ConnectionState.UNDEFINED;

    bool Connected => ConnectionSate == UM_ConnectionState.CONNECTED;

    void SetState(UM_ConnectionState state)
    {
        if (ConnectionSate == state) return;
        ConnectionSate = state;
        OnConnectionStateChanged?.Invoke(state);
    }

    public void Connect()
    {
        if (Connected) return;
        SetState(UM_ConnectionState.CONNECTING);
        if (StubSettings.Get("STUB_SIGNIN", "ok") == "fail")
        {
            SetState(UM_ConnectionState.DISCONNECTED);
            return;
        }
        SetState(UM_ConnectionState.CONNECTED);
        ActionAchievementsInfoLoaded?.Invoke(new UM_Result(null));
    }

    public void Disconnect()
    {
        bool wasConnected = Connected;
        SetState(UM_ConnectionState.DISCONNECTED);
        if (wasConnected) OnPlayerDisconnected?.Invoke();
    }

    public void UnlockAchievement(string id)
    {
        if (Connected && !unlocked.Contains(id)) unlocked.Add(id);
    }

    public void ResetAchievements()
    {
        if (Connected) unlocked.Clear();
    }

    public int GetAchievementProgressInSteps(string id) => Connected && unlocked.Contains(id) ? 1 : 0;

    public void SubmitScore(string leaderboardId, long score)
    {
        if (!Connected) return;
        if (!bestScores.TryGetValue(leaderboardId, out long best) || score > best) bestScores[leaderboardId] = score;
    }

    public void ShowAchievementsUI()
    {
        if (Connected) Console.WriteLine("achievements: " + string.Join(", ", unlocked));
    }

    public void ShowLeaderBoardsUI()
    {
        if (!Connected) return;
        if (bestScores.Count == 0) Console.WriteLine("leaderboards: no scores");
        foreach (KeyValuePair<string, long> board in bestScores) Console.WriteLine("leaderboard " + board.Key + ": " + board.Value);
    }
}

public class UM_LocaleInfo
{
    internal UM_LocaleInfo(string countryCode) { CountryCode = countryCode; }

    public string CountryCode { get; }
}

public class UM_Location : Singleton<UM_Location>
{
    public static event Action<UM_LocaleInfo> OnLocaleLoaded;

    /// <summary>The country is the part of the locale after '_' or '-', e.g. "US" of "en_US"
    /// (an encoding suffix such as ".UTF-8" is dropped); a locale with no country gives "".</summary>
    public void GetLocale()
    {
        string locale = StubSettings.Get("STUB_LOCALE", "en_US");
        int end = locale.IndexOfAny(new[] { '.', '@' });
        if (end >= 0) locale = locale.Substring(0, end);
        int cut = locale.LastIndexOfAny(new[] { '_', '-' });
        string country = cut < 0 ? string.Empty : locale.Substring(cut + 1).ToUpperInvariant();
        OnLocaleLoaded?.Invoke(new UM_LocaleInfo(country));
    }
}

/// <summary>The signed-in Google player.</summary>
public class GP_Player
{
    Texture2D photo;

    public string name => StubSettings.Get("STUB_PLAYER_NAME", "Player");
    public event Action<Texture2D> BigPhotoLoaded;

    /// <summary>Players here have no photo: a blank one is delivered.</summary>
    public void LoadImage()
    {
        if (photo == null) photo = new Texture2D(4, 4) { name = "player_photo" };
        BigPhotoLoaded?.Invoke(photo);
    }
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    readonly GP_Player current = new GP_Player();

    public GP_Player player => current;
}
