using UnityEngine;

//sits on the object "Game": starts the round of RootUI.selectedLevel and hides the field when a round is over
public class GameInit : MonoBehaviour
{
    //the farmer, a new one each round (MainChar destroys itself when the round is over)
    [SerializeField]
    private MainChar mainCharRef;

    //the round's world (background, farmer, weapons), shown only while a round runs
    [SerializeField]
    private GameObject field;

    [SerializeField]
    private RootUI rootUI;

    public void StartRound()
    {
        int level = RootUI.selectedLevel;
        print("starting round of level " + level);

        field.SetActive(true);

        NPCManager.Instance.ParseData(level);

        //a round left from the pause menu may still be spawning
        EnemyManager.Instance.StopCoroutine("GenerateEnemy");
        EnemyManager.Instance.ParseData(level);

        MainChar mainChar = Instantiate(mainCharRef, field.transform, false);
        mainChar.gameInit = this;
        mainChar.Initialize();

        rootUI.ShowRoundInfo();
    }

    public void showFlashBack(bool show)
    {
        if (show)
        {
            rootUI.ResetParticleState();
            rootUI.ShowFlashBack(true);
        }
        rootUI.ShowParticles(show);
    }

    public void Hide()
    {
        field.SetActive(false);
    }
}
