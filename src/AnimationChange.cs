/*
 * Activates one sibling under this object's parent at a time, and hides them all when play starts.
 */
using UnityEngine;

public class AnimationChange : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Only the child at index no stays active, so with no = 1 and three children only child 1
    /// stays on.
    /// </summary>
    void ChangeAnim (int no)
    {
        for(int i = 0; i < this.transform.parent.childCount; i++)
        {
            this.transform.parent.GetChild(i).gameObject.SetActive(i == no);
        }
    }

    void StartGame ()
    {
        for (int i = 0; i < this.transform.parent.childCount; i++)
        {
            this.transform.parent.GetChild(i).gameObject.SetActive(false);
        }

        GameUi.Scr = GameUi.GameScr.GamePlayScr;
    }
}
