//what the NPC manager and the enemies know of an NPC ally (NPCCharacter implements it)
public interface INPCCharacter
{
    void Initialize(int id, string npcName, string subTitle, int level, bool unlocked, bool equipped, int cost, int buy_cost, string data);

    /// <summary>
    /// There are only getters, so callers cannot set Unlocked or Damage here.
    /// </summary>
    bool Unlocked { get; }

    float Damage { get; }
}
