/*
 * Turns one row of the Node table into a level-map node by converting each column. It also parses
 * the round-end text into RoundEndData, which maps the health left after a round to bonus coins
 * and stars.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A node (level) of the level map, read from table Node.
/// </summary>
public class Node
{
    public int Id { get; private set; }
    public string Title { get; private set; }
    public string Description { get; private set; }
    public string Level { get; private set; }
    public string Icon { get; private set; }
    public int HealthOnReplay { get; private set; }
    public RoundEndData RoundEndData { get; private set; }

    /// <summary>
    /// These four stay settable because NodesManager updates them after each played round.
    /// </summary>
    public bool Locked { get; set; }
    public bool Cleared { get; set; }
    public int StarRating { get; set; }
    public int PlayedCount { get; set; }

    public Node(DataRow row)
    {
        Id = GameData.ToInt(row["id"]);
        Title = Convert.ToString(row["title"]);
        Description = Convert.ToString(row["description"]);
        Level = Convert.ToString(row["level"]);
        Icon = Convert.ToString(row["icon"]);
        HealthOnReplay = GameData.ToInt(row["health_on_replay"]);
        RoundEndData = new RoundEndData(Convert.ToString(row["round_end_data"]));
        Locked = GameData.ToBool(row["locked"]);
        Cleared = GameData.ToBool(row["cleared"]);
        StarRating = GameData.ToInt(row["starRating"]);
        PlayedCount = GameData.ToInt(row["playCount"]);
    }
}

/// <summary>
/// Bonus at the end of a round: "health:coins" pairs for 3, 2 and 1 stars, e.g. "75:150,40:100,1:50".
/// </summary>
public class RoundEndData
{
    private readonly string[] levels;

    public RoundEndData(string data)
    {
        // Null or empty text gives no pairs, so GetBonusCoins returns zero coins and zero stars.
        levels = string.IsNullOrEmpty(data) ? new string[0] : data.Split(',');
    }

    /// <returns>x: bonus coins, y: stars (0-3) for the farmer's health left.</returns>
    public Vector2 GetBonusCoins(double health)
    {
        for (int i = 0; i < levels.Length; i++)
        {
            string[] pair = levels[i].Split(':');
            // The first pair whose health threshold is met wins, so pairs must run from highest to
            // lowest. With "75:150,40:100,1:50" and health 50, the check 50 < 75 fails, then 50 >=
            // 40 gives 100 coins and 3 - 1 = 2 stars.
            if (health >= double.Parse(pair[0], CultureInfo.InvariantCulture))
            {
                return new Vector2(int.Parse(pair[1], CultureInfo.InvariantCulture), levels.Length - i);
            }
        }
        return Vector2.zero;
    }
}
