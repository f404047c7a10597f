/*
 * Keeps the shop's shared game state in static fields: car selection, prices, cash, level stars,
 * car stats, and track and mode ids. The component shows one car at a time among its own children,
 * along with the child at the same index under mShadowCar. Start shows the selected car and
 * allocates LevStar if it is null, and OnClickArrow steps the selection. SaveData and GetData copy
 * the state to and from PlayerPrefs. GetTotalStar, SaveData and GetData all index LevStar, so
 * Start must have run first.
 */
using UnityEngine;

public class GameShop : MonoBehaviour {
	public static int mCurCarSel  = 0;
	public static int mCarSel = 0;
	
	/// <summary>
	/// Each row holds two ints, and there are 27 rows; Start sizes LevStar with one slot per row.
	/// </summary>
	public static int[,] UnlockCondition = new int[,] {
		{0,0},{3,0},{7,0},{12,0},{15,0},{19,0},{24,0},{27,0},
		{0,4},
		{36,0},
		{0,5},
		{43,0},
		{48,0},
		{0,7},
		{55,0},
		{60,0},
		{0,8},
		{0,9},
		{72,0},
		{75,0},
		{0,10},
		{84,0},
		{0,11},
		{91,0},
		{0,12},
		{99,0},
		{0,14},
	};

	
	/// <summary>
	/// The 15 entries line up by index with CarName and the four stat arrays further down. GetData
	/// can overwrite them with saved values.
	/// </summary>
	public static 	int[] mCarPrize = new int[] {
		0,9500,13500,26800,35300,46500,
		60000,65000,78000,88000,100000,
		112500,135000,150000,175000};

	public static int 	mTotalCash = 0;

	public static  int   Classic   = 0;
	public static  int   VS        = 1;
	public static  int   Elimination = 2;
	
	public static  string[] CarName = new string[]{"P.207","M.Kooper","P.Firebird",
													"H_RS","F_Fiesta","B_MW", 
													"C_Impala", "M_Benj_512",
													"F_Fous RS", "D_Challenger",
													"F_California", "A_R8",
													"B_Contnental", "L_LP_ 670",
													"M_MP3_12C"};

	public static int mLevNo = 0;

	public static int[] LevStar;

	[SerializeField]
	GameObject mShadowCar;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < transform.childCount; ++i){
			// mShadowCar needs at least as many children as this transform, because both are
			// indexed by i.
			transform.GetChild(i).gameObject.SetActive(i == mCurCarSel);
			mShadowCar.transform.GetChild(i).gameObject.SetActive(i == mCurCarSel);
		}

		if (LevStar == null)
		{
			LevStar = new int[UnlockCondition.GetLength(0)];
		}


		mLevNo = 0;
		
	}
	
	// Update is called once per frame
	void Update() {

	}
	
	public void OnClickArrow(int Sel) { 
		mCurCarSel += Sel;
		// Wrapping only jumps to the opposite end. With 3 children, selection 2 and Sel=+1, the
		// value becomes 3, which is greater than 2, so it resets to 0. A step of +5 also lands on
		// 0 rather than wrapping by modulo.
		if (mCurCarSel < 0) {
			mCurCarSel = transform.childCount - 1;
		}
		
		if (mCurCarSel > transform.childCount - 1) {
			mCurCarSel = 0;
		}
		
		for (int i = 0; i < transform.childCount; ++i){
			transform.GetChild(i).gameObject.SetActive(i == mCurCarSel);
			mShadowCar.transform.GetChild(i).gameObject.SetActive(i == mCurCarSel);
		}
	}
	
	public static int GetTotalStar()
	{
		int mRet = 0;
		
		for (int i = 0; i < LevStar.Length; ++i) {
			mRet += LevStar[i];
		}
		
		return mRet;
	}
	
	public void SetCorrectCar()
	{
		for (int i = 0; i < transform.childCount; ++i){
			transform.GetChild(i).gameObject.SetActive(false);
			mShadowCar.transform.GetChild(i).gameObject.SetActive(false);
			// The last index whose price is 0 wins. If no price is 0, mCurCarSel keeps its earlier
			// value.
			if(mCarPrize[i] == 0){
				mCurCarSel = i;
			}
		}
		
		transform.GetChild(mCurCarSel).gameObject.SetActive(true);
		mShadowCar.transform.GetChild(mCurCarSel).gameObject.SetActive(true);
	}

	public static void SaveData()
	{
		PlayerPrefs.SetFloat("mSndVal", GameUi.mSndVal);
		PlayerPrefs.SetFloat("mMusicVal", GameUi.mMusicVal);
		PlayerPrefs.SetInt("Cash", mTotalCash);
		
		for (int i = 0; i < mCarPrize.Length; ++i) {
			// Writes keys mCarPrize0 to mCarPrize14 and LevStar0 to LevStar26, the same keys
			// GetData reads.
			PlayerPrefs.SetInt("mCarPrize" + i, mCarPrize[i]);
		}
		
		for (int i = 0; i < LevStar.Length; ++i) {
			PlayerPrefs.SetInt("LevStar" + i, LevStar[i]);
		}
	}

	public void GetData()
	{
		GameUi.mSndVal = PlayerPrefs.GetFloat("mSndVal", GameUi.mSndVal);
		GameUi.mMusicVal = PlayerPrefs.GetFloat("mMusicVal", GameUi.mMusicVal);
		mTotalCash = PlayerPrefs.GetInt("Cash", mTotalCash);
		
		for (int i = 0; i < mCarPrize.Length; ++i) {
			// The current value is passed as the default, so a key that was never saved leaves the
			// entry unchanged.
			mCarPrize[i] = PlayerPrefs.GetInt("mCarPrize" + i, mCarPrize[i]);
		}
		
		for (int i = 0; i < LevStar.Length; ++i) {
			LevStar[i] = PlayerPrefs.GetInt("LevStar" + i, LevStar[i]);
		}
	}

	/// <summary>
	/// The four stat arrays are indexed by car, with 15 entries each.
	/// </summary>
	public static  float[] ACC = new float[]{3f,3.5f,4f,4.5f,6f,6.5f,7f,8f,9f,9.5f,10f,11f,11.5f,12f,13f};
	public static  float[] TOPSPD = new float[]{180f,187f,210f,225f,235f,242f,256f,268f,279f,292f,305f,318f,330f,340f,349.5f};
	public static  float[] Hand = new float[]{0.4f,0.43f,0.48f,0.52f,0.55f,0.6f,0.63f,0.68f,0.71f,0.75f,0.78f,0.80f,0.84f,0.88f,0.92f};
	public static  float[] Nitro = new float[]{0.01f,0.013f,0.017f,0.018f,0.02f,0.025f,0.03f,0.035f,0.04f,0.045f,0.05f,0.06f,0.08f,0.09f,0.10f};

	public static  int   mControl = 0;

	// Track//////////////////////////////////
	public static  int    mTrackName  = Desert;

	// Game mode ////////////////////////////////
	public static int GameMode = Classic;

	// Track
	public const int     Desert   = 0;
	/// <summary>
	/// These constants are track ids for mTrackName, which starts at Desert.
	/// </summary>
	public const int     DesertRev = 1;
	public const int     IceLand   = 2;
	public const int     IceLandRev = 3;
	public const int     HighWay   = 4;
	public const int     HighWayRev = 5;
	public const int     ExpressHighWay = 6;
	public const int     ExpressHighWayRev = 7;
	public const int	 DreamCity = 8;
}
