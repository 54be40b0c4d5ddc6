using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SceneManagement;

public delegate void BonusDaysEvent(int days, Dictionary<string, int> rewards);

/// <summary>
/// Bonus days data, kept in the single row of table BonusData.
/// - the daily bonus: raised on the first start of a new day with the count of consecutive days
/// - the timed gift of the briefcase and its local notification
/// </summary>
public class BonusDaysData
{
    public static event BonusDaysEvent BonusDay;

    private static BonusDaysData _instance;
    private bool timerStarted;

    public static BonusDaysData Instance
    {
        get { return _instance ?? (_instance = new BonusDaysData()); }
    }

    private BonusDaysData()
    {
        SceneManager.sceneLoaded += (scene, mode) => timerStarted = false;
    }

    private DataRow Row
    {
        get { return GameData.Instance.Database.ExecuteQuery("SELECT * FROM BonusData").Rows[0]; }
    }

    private void Save(string assignments)
    {
        GameData.Instance.Database.ExecuteNonQuery("UPDATE BonusData SET " + assignments);
    }

    private static bool TryDate(object value, out DateTime date)
    {
        return DateTime.TryParse(Convert.ToString(value), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date);
    }

    /// <summary>
    /// Records today's start; on a new day (not the very first start) raises BonusDay.
    /// </summary>
    /// <returns><c>true</c> when today is a new day.</returns>
    public bool Initialize()
    {
        DataRow row = Row;
        DateTime today = DateTime.Today;
        DateTime last;
        bool known = TryDate(row["last_login"], out last);
        if (known && last.Date == today)
        {
            return false;
        }

        int days = known && last.Date == today.AddDays(-1) ? GameData.ToInt(row["consecutive_days"]) + 1 : 1;
        Save("last_login = '" + today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "', consecutive_days = " + days);

        if (known && BonusDay != null)
        {
            int day = Math.Min(days, 7);
            BonusDay(days, new Dictionary<string, int> { { "Coins", 500 * day }, { "Potion", day }, { "Penguin", 2 } });
        }
        return true;
    }

    /// <summary>
    /// Once a scene: RootUI runs one timer.
    /// </summary>
    public bool CanStartTimer()
    {
        if (timerStarted)
        {
            return false;
        }
        timerStarted = true;
        return true;
    }

    public long NotificationSeconds
    {
        get { return GameData.ToInt(Row["notification_seconds"]); }
    }

    /// <summary>
    /// When the briefcase opens; right away until the first gift was taken.
    /// </summary>
    public DateTime NextNotificationTime
    {
        get
        {
            DateTime next;
            return TryDate(Row["next_notification"], out next) ? next : DateTime.MinValue;
        }
    }

    public void UpdateNotificationDates()
    {
        Save("next_notification = '" + DateTime.Now.AddSeconds(NotificationSeconds).ToString("o", CultureInfo.InvariantCulture) + "'");
    }

    public Dictionary<string, int> GetNotificationRewards()
    {
        return new Dictionary<string, int> { { "Coins", 300 }, { "Potions", 2 }, { "Kamikaze Bee", 2 } };
    }
}
