/*
 * Trigger that switches a Player or RivalCar to path mPath at node mNode. The switch happens
 * unless its WaypointFollow, two levels above the collider, is already on a path named like this
 * trigger.
 */
using UnityEngine;

public class ChangePath : MonoBehaviour
{
    [SerializeField] private int mNode;
    [SerializeField] private GameObject mPath;

    void Start()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.root.name == "Player" || other.transform.root.name == "RivalCar")
        {
            if (other.transform.parent.parent.GetComponent<WaypointFollow>().getCurrentPath().name != transform.name)
            {
                other.transform.parent.parent.GetComponent<WaypointFollow>().ChangePath(mPath, mNode);
            }
        }

    }
}
