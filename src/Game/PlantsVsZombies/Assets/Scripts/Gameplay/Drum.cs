//secondary weapon: WeaponsUI places it high above the drop point; it falls straight down and blows up on the ground
public class Drum : KamikazeBee
{
    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);
        blastPosAdjust = 0;
    }
}
