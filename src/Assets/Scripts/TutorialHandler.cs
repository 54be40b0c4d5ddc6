using System.Collections.Generic;
using UnityEngine;

public delegate void TutorialEvent(bool pauseGamePlay);

/// <summary>
/// Tutorial handler.
/// - reads the tutorial steps of the current database
/// - shows and hides the overlay of a step: its child named "Tutorial_&lt;id&gt;"
/// </summary>
public class TutorialHandler : MonoBehaviour
{
    public static TutorialHandler Instance { get; private set; }

    public static event TutorialEvent TUTORIAL_START;
    public static event TutorialEvent TUTORIAL_END;

    public bool skipAllTutorial;

    private List<Tutorial> tutorials = new List<Tutorial>();
    private Transform attached;

    void Awake()
    {
        Instance = this;
    }

    public void Initialize()
    {
        tutorials = new List<Tutorial>();
        foreach (DataRow row in GameData.Instance.Database.ExecuteQuery("SELECT * FROM Tutorial").Rows)
        {
            tutorials.Add(new Tutorial(GameData.ToInt(row["id"]), GameData.ToBool(row["completed"])));
        }

        foreach (Transform overlay in transform)
        {
            overlay.gameObject.SetActive(false);
        }
    }

    public Tutorial GetUnfinishedTutorialById(int id)
    {
        return skipAllTutorial ? null : tutorials.Find(tutorial => tutorial.Id == id && !tutorial.Completed);
    }

    public void StartTutorial(bool pauseGamePlay)
    {
        if (TUTORIAL_START != null)
        {
            TUTORIAL_START(pauseGamePlay);
        }
    }

    public void DisplayUI(int id)
    {
        SetOverlay(id, true);
    }

    /// <summary>
    /// Shows the overlay at a world position; a given transform is shown inside it (the last one only).
    /// </summary>
    public void DisplayUI(int id, Vector3 pos, Transform attachment = null)
    {
        Transform overlay = SetOverlay(id, true);
        if (overlay == null)
        {
            return;
        }

        overlay.position = pos;
        if (attachment != null)
        {
            if (attached != null)
            {
                Destroy(attached.gameObject);
            }
            attached = attachment;
            attachment.SetParent(overlay, true);
        }
    }

    /// <summary>
    /// Marks the step done (table Tutorial), hides it and lets the game play on.
    /// </summary>
    public void Complete(int id)
    {
        Hide(id);
        Tutorial tutorial = tutorials.Find(t => t.Id == id && !t.Completed);
        if (tutorial == null)
        {
            return;
        }

        tutorial.Completed = true;
        GameData.Instance.Database.ExecuteNonQuery("UPDATE Tutorial SET completed = 'True' WHERE id = " + id);
        if (TUTORIAL_END != null)
        {
            TUTORIAL_END(false);
        }
    }

    public void Hide(int id)
    {
        SetOverlay(id, false);
    }

    private Transform SetOverlay(int id, bool active)
    {
        Transform overlay = transform.Find("Tutorial_" + id);
        if (overlay != null)
        {
            overlay.gameObject.SetActive(active);
        }
        return overlay;
    }
}
