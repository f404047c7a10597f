/*
 * Boost pickup that sways about its local z axis and hands out a boost when a car's collider
 * enters it. A collider whose grandparent is tagged Player plays a sound, raises that car's boost,
 * and gets a particle effect parented to the car for 3 seconds. A collider whose grandparent is
 * tagged Opponent gets its AI boost fields set instead. Both paths report this pickup's sibling
 * index to the parent CreateBoost through WakeUp.
 */
using UnityEngine;

public class BoostCollision : MonoBehaviour {

    [SerializeField]
    GameObject mBoostParticle;
    GameObject mBoostParticleClone;
    private int mDir;
    public bool isCollide;
	// Use this for initialization
	void Start () {
        mDir = -1;
        isCollide = false;
	}

    void OnTriggerEnter(Collider col)
    {
        // isCollide blocks repeated player pickups, but the opponent branch does not check it.
        if (col.transform.parent.parent.tag == "Player" && !isCollide)
        {
            col.transform.root.GetComponent<GameController>().PlayClip("boostcollect");
            col.transform.parent.parent.GetComponent<CarUserControl>().boostVal += 0.2f + GameShop.Nitro[GameShop.mCarSel];
            mBoostParticleClone = Instantiate(mBoostParticle, new Vector3(col.transform.position.x, col.transform.position.y + 2, col.transform.position.z), Quaternion.Euler(0, 90, 0));
            mBoostParticleClone.transform.SetParent(col.transform.parent.parent);
            DestroyObject(mBoostParticleClone, 3);
            isCollide = true;
            GetComponentInParent<CreateBoost>().WakeUp(transform.GetSiblingIndex());
        }

        if (col.transform.parent.parent.tag == "Opponent")
        {
            isCollide = true;
            col.transform.parent.parent.GetComponent<CarAIControl>().mBoostVal = 1;
            col.transform.parent.parent.GetComponent<CarAIControl>().mBoostPower = 20;
            col.transform.parent.parent.GetComponent<CarAIControl>().mBoostTime += 12;
            GetComponentInParent<CreateBoost>().WakeUp(transform.GetSiblingIndex());
        }
    }
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(Vector3.forward * Time.deltaTime * mDir * 50);
        // The sway reverses past ±60 degrees, so the pickup swings between roughly -60 and 60.
        if (GetAngle(transform.localEulerAngles.z) < -60 && mDir == -1)
        {
            mDir = 1;

        }


        if (GetAngle(transform.localEulerAngles.z) > 60 && mDir == 1)
        {
            mDir = -1;
        }
	}

    /// <summary>
    /// Maps a 0–360 Euler angle into -180..180; for example, 350 becomes -10 and 90 stays 90.
    /// </summary>
    private float GetAngle(float angle)
    {
        angle %= 360.0f;
        if(angle > 180.0f) return angle - 360.0f;
        return angle;
    }
}
