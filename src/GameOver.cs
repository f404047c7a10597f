/*
 * Fills the results screen after a race. Set, called once at race end, awards stars and cash,
 * fills rank and time rows for the other racers, and saves. Update then draws those values while
 * GameUi.Scr is OverScr. The rows live in static arrays, so values written before Set are kept.
 * Start resets mTimeArray and mCnt but not mRankArray.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    public static float[] mTimeArray = new float[5];
    public static int[] mRankArray = new int[5];
    private int noStar;
    int tPlayer = 5;
    public static int mCnt = 0;

    [SerializeField] private GameObject mOpp;
    [SerializeField] private GameObject mPlayer;
    private int tmpmoney;
    private float delay;

    // Start is called before the first frame update
    void Start()
    {
        mCnt = 0;
        mTimeArray = new float[5];

        for(int i = 0; i < 5; i++)
        {
            // Child 2 holds four columns (rank, name, car, time) of five rows each, all cleared to
            // "-".
            transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<Text>().text = "-";
            transform.GetChild(2).GetChild(1).GetChild(i).GetComponent<Text>().text = "-";
            transform.GetChild(2).GetChild(2).GetChild(i).GetComponent<Text>().text = "-";
            transform.GetChild(2).GetChild(3).GetChild(i).GetComponent<Text>().text = "-";
        }
    }

    public void Set()
    {
        AdManager.Instance.ShowInterstitial();

        tmpmoney = 0;

        for (int i = 0; i < transform.GetChild(0).GetChild(1).childCount; i++)
        {
            transform.GetChild(0).GetChild(1).GetChild(i).gameObject.SetActive(false);
        }

        // mPlayer is swapped from the car parent to the selected car. Set must therefore run only
        // once per scene, or it would look up a child of the car itself.
        mPlayer = mPlayer.transform.GetChild(GameShop.mCarSel).gameObject;

        if (GameShop.GameMode == GameShop.VS)
        {
            // VS gives 5 stars for a win and 2 otherwise. Other modes give 6 minus the rank, for
            // example 3 stars for rank 3 and 1 for rank 5.
            noStar = mPlayer.GetComponent<CarUserControl>().mPlrRank == 1 ? 5 : 2;
        }
        else
        {
            noStar = 5 - (mPlayer.GetComponent<CarUserControl>().mPlrRank - 1);
        }

        // Only the best star count per level is kept.
        if (GameShop.LevStar[GameShop.mLevNo] < noStar)
            GameShop.LevStar[GameShop.mLevNo] = noStar;

        if (GameShop.GameMode == GameShop.VS)
            tPlayer = 2;
        else
            tPlayer = 5;

        for (int i = 0; i < tPlayer; i++)
        {
            if (GameShop.GameMode == GameShop.Elimination)
            {
                // Elimination times are made up as 125 minus 25.01 per row: 125, 99.99, 74.98,
                // 49.97, 24.96. Both branches store i + 1 as the rank.
                mTimeArray[i] = 125F - (i * 25f + i * .01f);
                if (i + 1 == mPlayer.GetComponent<CarUserControl>().mPlrRank)
                    mRankArray[i] = mPlayer.GetComponent<CarUserControl>().mPlrRank;
                else
                    mRankArray[i] = i + 1;
            }
            else if (mTimeArray[i] == 0)
            {
                // Other modes fill only empty slots, using the player's time plus 2 + i plus a
                // random 0.1 to 4 seconds.
                mTimeArray[i] = mPlayer.GetComponent<CarUserControl>().mPlayerTime + (2 + i + Random.Range(.1f, 4F));
                mRankArray[i] = i + 1;
            }
        }

        if (mPlayer.GetComponent<CarUserControl>().mPlrRank > 0)
        {
            // The reward is 8000 divided by the rank, in integer division, plus a random 2 to 1002
            // truncated. For example, rank 2 with a draw of 502.7 gives 4000 + 502 = 4502.
            float rand = Random.value * 1000 + 2;
            int money = (8000 / mPlayer.GetComponent<CarUserControl>().mPlrRank) + (int)rand;
            GameShop.mTotalCash += money;
        }

        // The GameController sits on the parent of the selected car, so GetComponentInParent
        // reaches it.
        mPlayer.GetComponentInParent<GameController>().BgStop();

        GameShop.SaveData();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameUi.Scr == GameUi.GameScr.OverScr)
        {
            transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = mPlayer.GetComponent<CarUserControl>().mPlrRank + "";

            for (int i = 0; i < noStar; i++)
            {
                transform.GetChild(0).GetChild(1).GetChild(i).gameObject.SetActive(true);
            }

            transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = tmpmoney + "";

            for (int i = 0; i < tPlayer; i++)
            {
                // The row whose rank matches the player's shows "You" and the player's car name.
                if (mPlayer.GetComponent<CarUserControl>().mPlrRank == mRankArray[i])
                {
                    transform.GetChild(2).GetChild(1).GetChild(i).GetComponent<Text>().text = "You";
                    transform.GetChild(2).GetChild(2).GetChild(i).GetComponent<Text>().text = GameShop.CarName[GameShop.mCarSel];
                }
                else
                {
                    // The last row, or the second row in VS, takes its name from SetOpp.Name
                    // indexed by the player's rank minus 1. Other rows use the wrapped opponent's
                    // PlrName. The car column shows that opponent object's name.
                    if (i == 4 || (GameShop.GameMode == GameShop.VS && i == 1))
                    {
                        transform.GetChild(2).GetChild(1).GetChild(i).GetComponent<Text>().text = mOpp.GetComponent<SetOpp>().Name[mPlayer.GetComponent<CarUserControl>().mPlrRank - 1];
                    }
                    else
                    {
                        transform.GetChild(2).GetChild(1).GetChild(i).GetComponent<Text>().text = mOpp.transform.GetChild(i % mOpp.transform.childCount).GetComponent<CarAIControl>().PlrName;
                    }
                    transform.GetChild(2).GetChild(2).GetChild(i).GetComponent<Text>().text = mOpp.transform.GetChild(i % mOpp.transform.childCount).transform.name;
                }

                transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<Text>().text = mRankArray[i] + "";
                // Minutes and seconds, for example 99.99 shows as "1:39.99".
                string m = ((int)mTimeArray[i] / 60) + "";
                string f = (mTimeArray[i] % 60).ToString("f2");
                transform.GetChild(2).GetChild(3).GetChild(i).GetComponent<Text>().text = m + ":" + f + "";
            }

            // After a half-second delay, the shown amount climbs by a fiftieth of the total cash
            // per frame. It snaps to the total once it reaches or passes it.
            if (delay > .5F)
            {
                if (tmpmoney < GameShop.mTotalCash)
                {
                    tmpmoney += GameShop.mTotalCash / 50;
                }
                else
                    tmpmoney = GameShop.mTotalCash;
            }

            if (delay <= .5F)
            {
                delay += Time.deltaTime;
            }
        }
    }
}
