//what the managers, the farmer and the NPCs know of an enemy (EnemyCharacter implements it)
public interface IEnemyCharacter
{
    void Initialize(int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot,
        int coins, int elixierPoints);

    double Health { get; }

    int Coins { get; }

    string Name { get; }

    double Damage { get; }

    bool CanFly { get; }

    void EnableForHit();
}
