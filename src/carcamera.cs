/*
 * Runs a chase camera for the car picked in the shop. During play, LateUpdate puts the camera
 * behind the car at a damped distance and height, then adds steering roll and speed shake. On the
 * completion, game-over and elimination screens it circles the car at a random angle and looks at
 * it, and ChangeView picks new angles only on the completion screen. Update fixes the frame rate,
 * shows the mini camera only during play, and widens the field of view with speed. Start must run
 * before these, because it replaces car with the chosen child.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class carcamera : MonoBehaviour{


	public Transform car;
	
	public float distance = 5.5f;
	public float height = 1.5f;
	public float rotationDamping;
	public float heightDamping = 10;
	public float zoomratio = 0.2f;
	float defaultFOV = 60f;
	
	Vector3 rotationVector;
	Rigidbody rb;
    int mTargetFrameRate = 60;
	Camera mCamera ;

	GameObject MiniCamera;

	/// <summary>
	/// Follow distances that ChangeAng cycles through; -1 puts the camera one unit ahead of the
	/// car's pivot.
	/// </summary>
	float[] dist= new float[]{ 4.5f,6.5f,-1f};

	int no;

	float rot;
	float CurrentAngleX;
	float CurrentAngleY;
	float CurrentAngleZ;
	float Ang;
	void Awake(){
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

	}
	void Start(){
		// car begins as a parent, and its child at the shop selection index becomes the followed
		// car.
		car = car.GetChild(GameShop.mCarSel);
		QualitySettings.vSyncCount = 0;
		rb = car.GetComponent<Rigidbody>();
		mCamera = GetComponent<Camera>();
		// The integer Range excludes 180, so Ang falls between -150 and 209 degrees.
		Ang =  UnityEngine.Random.Range (-180, 180)  +30;
		distance =dist[0];
		height =1.0f;
		rotationDamping =10.0f;
		heightDamping = 10f;
		zoomratio=0.3f;
		CameraAng = 5.0f;
		MiniCamera = GameObject.Find("MiniCamera");
	}
    //유저가 시점 변경시
    public void ChangeAng(int sel){
		no+=sel;
		if(no >=dist.Length)
		{
			no=0;
		}
    }
	[SerializeField]float CameraAng;
	float jumpDist =7.5f;
	void LateUpdate () {
		
			GameUi.GameScr Scr =GameUi.Scr;
	
			if(Scr==GameUi.GameScr.GamePlayScr)
			{
				
			float speed = car.GetComponent<Rigidbody>().velocity.magnitude;
		
			float currentAngle = car.eulerAngles.y ;
			float wantedAngleX = car.eulerAngles.x;
			float smoothedAngleZ =  car.eulerAngles.z;
			
			
			float wantedHeight = car.position.y + height;
			
			rotationDamping =5;
			CurrentAngleY = Mathf.LerpAngle(transform.eulerAngles.y, currentAngle, rotationDamping * Time.deltaTime);
			CurrentAngleX = Mathf.LerpAngle(CurrentAngleX, wantedAngleX,rotationDamping*2f *Time.deltaTime);
						
			// Eases toward 7.5 while airborne; at 60 fps about 8% of the remaining gap closes each
			// frame.
			if(CarUserControl.isSky)distance = Mathf.Lerp(distance, jumpDist, Time.deltaTime*5);
			else distance = Mathf.Lerp(distance, dist[no], Time.deltaTime*5);
			
			float CurrentHeight = Mathf.Lerp(transform.position.y, wantedHeight, heightDamping * Time.deltaTime);
			Quaternion currentRotation = Quaternion.Euler(0, CurrentAngleY, 0);
				
			transform.position = car.position;
			// Offsets only along the smoothed yaw, so the car's pitch and roll do not swing the
			// camera.
			transform.position -= currentRotation * Vector3.forward * distance;
			transform.position = new Vector3(transform.position.x, CurrentHeight , transform.position.z);
			
			rot = (CarUserControl.mSteer.x *car.GetComponent<CarController>().CurrentSpeed*0.3f);
			
			// Only the positive side is capped at 70 degrees.
			if ( rot >70) rot=70;
			
			
			
			float CS = rb.velocity.magnitude;
			if ( CS >70) CS=70 ;
			// Speed shake: at the 70 cap, 0.49 to 1.05 degrees are added to the 5 degree base
			// pitch.
			transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(CS*0.007f,CS*0.015f)+CameraAng,CurrentAngleY,rot);
			}
			if(Scr ==GameUi.GameScr.CompScr || Scr==GameUi.GameScr.OverScr || Scr==GameUi.GameScr.EliminationScr)
			{
					float TargetHeight = car.position.y +height+Height;
					float TargetRotationAngle = car.eulerAngles.y + Ang;
					float SmoothHeight = Mathf.Lerp (transform.position.y, TargetHeight,heightDamping*Time.deltaTime);
					float CurAgl = Mathf.LerpAngle(transform.eulerAngles.y,TargetRotationAngle,2*Time.deltaTime);
					Quaternion CurRotation = Quaternion.Euler(0,CurAgl,0);
				
					transform.position = car.position;
					transform.position -= CurRotation * Vector3.forward * dist[0];
					transform.position = new Vector3(transform.position.x , SmoothHeight, transform.position.z);
					transform.LookAt(car);
				if(Scr ==GameUi.GameScr.CompScr) ChangeView();
			}
	}
	
	float cnt ;
	float WaitTime = 10f;
	float Height =1;
	void ChangeView(){
			// cnt grows 3 per second, so a new angle and height come about every 3.3 seconds.
			cnt+= Time.deltaTime*3;
			if( cnt > WaitTime)
			{
				Ang += Random.Range(-180,180)+30;
				Height = Random.Range(-1.0f,8.0f);
				cnt=0;
			}
	}
	void Update(){
		
		MiniCamera.SetActive (GameUi.Scr == GameUi.GameScr.GamePlayScr);
		if(Application.targetFrameRate!=mTargetFrameRate)
		{
			Application.targetFrameRate = mTargetFrameRate;
		}
		
		float speed = rb.velocity.magnitude;
		Vector3 localVelocity = car.transform.InverseTransformDirection(rb.velocity);
		
		rotationVector.x = car.eulerAngles.x;
		
		if (localVelocity.z < -1.5)
		{
			rotationVector.y = car.eulerAngles.y + 180;
		}else{
			rotationVector.y = car.eulerAngles.y;
		}
		
			if(CarUserControl.isBoost||CarUserControl.isSky||CarUserControl.isDrift) zoomratio =Mathf.Lerp(zoomratio, 0.3f, Time.deltaTime); 
			else zoomratio=Mathf.Lerp(zoomratio,0,Time.deltaTime);
			// For example, speed 20 at a zoomratio of 0.3 gives 60 + 6 = 66 degrees.
			mCamera.fieldOfView =  defaultFOV + speed*zoomratio;
	}
}
