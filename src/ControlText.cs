/*
 * Shows this object's mesh by elapsed time: type 0 shows it for the first 30 seconds. Any other
 * type shows it once its double-speed timer passes 100, about 50 seconds, and never in elimination
 * mode.
 */
using UnityEngine;

public class ControlText : MonoBehaviour
{
    float time;
    [SerializeField] private byte mType;
    // Use this for initialization
    void Start()
    {
        time = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (mType == 0)
        {
            transform.gameObject.GetComponent<MeshRenderer>().enabled = time < 30;
            if (time < 30)
            {
                time += Time.deltaTime;
            }
        }
        else
        {
            transform.gameObject.GetComponent<MeshRenderer>().enabled = time > 100 &&! (GameShop.GameMode == GameShop.Elimination);
            time += Time.deltaTime * 2;
        }
    }
}
