//the "Multikill" banner: plays its state once, then removes itself (see ArmatureComponentRemoveScript)
public class MultikillReleaseScript : ArmatureComponentRemoveScript
{
}
