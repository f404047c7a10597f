using UnityEngine;

/// <summary>
/// Holds the opponents' display names. VS is a one-on-one race, so there only the first opponent
/// stays active.
/// </summary>
public class SetOpp : MonoBehaviour
{
    // CarAIControl reads one per opponent (0..3); GameOver reads up to the player's rank (0..4).
    public string[] Name = { "Alex", "Sam", "Max", "Leo", "Kai" };

    void Awake()
    {
        if (GameShop.GameMode == GameShop.VS)
        {
            for (int i = 1; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
