/*
 * Each Add records one kill and restarts the streak when the weapon name changes or more than
 * INTERVAL seconds have passed since the previous kill. The gap is measured between consecutive
 * kills, so kills at 0.0, 0.4 and 0.8 seconds with one weapon form a streak of three.
 */
using UnityEngine;

public delegate void MultikillEvent(MultikillData data);

//counts the kills one weapon makes close together in time; enough of them make a multikill
[System.Serializable]
public class MultikillData
{
    public static event MultikillEvent Multikill;

    private const int KILLS = 3;
    private const float INTERVAL = 0.5f;

    private string weaponName;
    private float lastKillTime;
    private int kills;

    public Vector3 Position { get; private set; }

    public void Add(Weapon weapon, Vector3 position)
    {
        if (weapon.Name != weaponName || Time.time - lastKillTime > INTERVAL)
        {
            kills = 0;
        }
        weaponName = weapon.Name;
        lastKillTime = Time.time;
        kills++;

        // Uses == so a streak raises the event once, on its third kill; later kills in the same
        // streak don't raise it again.
        if (kills == KILLS)
        {
            Position = position;
            if (Multikill != null)
            {
                Multikill(this);
            }
        }
    }
}
