/*
 * Lays boost pickups along the track at evenly spaced children of mPoints, and respawns a
 * collected pickup after a pause. Start first counts the spawn spots so it can size three parallel
 * arrays. It then places one pickup beside each chosen point and one more 10 units to its left and
 * to its right, all parented under this object. WakeUp takes a sibling index under this object,
 * hides that pickup for two seconds, then clears its BoostCollision.isCollide flag and shows it
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreateBoost : MonoBehaviour
{
    [SerializeField] private GameObject mBoostObj;
    private GameObject[] mBoostObjClone;
    private GameObject[] mBoostObjLeft;
    private GameObject[] mBoostObjRight;
    [SerializeField] private Transform mPoints;

    private int Cnt = 0;
    void Start()
    {
        Cnt = 0;

        // The counting loop steps like the spawn loop below, so the arrays hold every pickup it
        // lays.
        int incre = mPoints.childCount / 8;
        int firstPoint = (SceneManager.GetActiveScene().name == "Track5") ? 6 : 3;
        for (int i = firstPoint; i < mPoints.childCount - 10; i += incre)
        {
            Cnt++;
        }

        mBoostObjClone = new GameObject[Cnt];
        mBoostObjLeft = new GameObject[Cnt];
        mBoostObjRight = new GameObject[Cnt];

        Cnt = 0;

        for (int i = firstPoint; i < mPoints.childCount - 10; i += incre)
        {
            Vector3 tmpPos = new Vector3(mPoints.GetChild(i).position.x + 2F, mPoints.GetChild(i).position.y + 1F, mPoints.GetChild(i).position.z);
            mBoostObjClone[Cnt] = Instantiate(mBoostObj, tmpPos, Quaternion.identity);
            // The rotation has to be copied before the side pickups are placed, because their
            // offsets use this clone's transform.right.
            mBoostObjClone[Cnt].transform.localEulerAngles = mPoints.GetChild(i).localEulerAngles;
            mBoostObjClone[Cnt].transform.SetParent(this.transform);
            // Each spot adds Boost, BoostLeft and BoostRight in that order. If this object has no
            // other children, spot n's pickups sit at sibling indices 3n to 3n+2, the index WakeUp
            // receives.
            mBoostObjClone[Cnt].transform.name = "Boost" + Cnt;

            mBoostObjLeft[Cnt] = Instantiate(mBoostObj, tmpPos - mBoostObjClone[Cnt].transform.right * 10F, Quaternion.identity);
            mBoostObjLeft[Cnt].transform.localEulerAngles = mPoints.GetChild(i).localEulerAngles;
            mBoostObjLeft[Cnt].transform.SetParent(this.transform);
            mBoostObjLeft[Cnt].transform.name = "BoostLeft" + Cnt;

            mBoostObjRight[Cnt] = Instantiate(mBoostObj, tmpPos + mBoostObjClone[Cnt].transform.right * 10F, Quaternion.identity);
            mBoostObjRight[Cnt].transform.localEulerAngles = mPoints.GetChild(i).localEulerAngles;
            mBoostObjRight[Cnt].transform.SetParent(this.transform);
            mBoostObjRight[Cnt].transform.name = "BoostRight" + Cnt;
            Cnt++;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void WakeUp(int i)
    {
        StartCoroutine(AwakeChild(i));
    }

    IEnumerator AwakeChild(int i)
    {
        // The coroutine runs on this component, which stays active, so hiding the child does not
        // cut the two-second wait short.
        transform.GetChild(i).GetComponent<BoostCollision>().gameObject.SetActive(false);
        yield return new WaitForSeconds(2F);
        transform.GetChild(i).GetComponent<BoostCollision>().isCollide = false;
        transform.GetChild(i).GetComponent<BoostCollision>().gameObject.SetActive(true);
    }
}
