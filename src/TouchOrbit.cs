using UnityEngine;

/// <summary>
/// Lets a one-finger drag orbit the menu camera round the shown shop car while the preview
/// screen is open, and puts the camera back when the preview ends.
/// </summary>
public class TouchOrbit : MonoBehaviour
{
    [SerializeField] private float mDegreesPerPixel = 0.3f;
    [SerializeField] private float mMinPitch = 5f;
    [SerializeField] private float mMaxPitch = 60f;

    private Vector3 mSavedPosition;
    private Quaternion mSavedRotation;
    private bool isPreview;
    private Transform mPivot;
    private Vector3 mLastMouse;
    private float mYaw, mPitch, mDistance;

    public void OnTouchCamera()
    {
        mSavedPosition = transform.position;
        mSavedRotation = transform.rotation;
        isPreview = true;
        mPivot = null;
        GameObject cars = GameObject.Find("ShopCars");
        if (cars != null)
        {
            foreach (Transform car in cars.transform)
            {
                if (car.gameObject.activeSelf)
                {
                    mPivot = car;
                    break;
                }
            }
        }
        if (mPivot == null)
            return;
        // Start the orbit from where the camera is now.
        Vector3 offset = transform.position - mPivot.position;
        mDistance = offset.magnitude;
        mYaw = Mathf.Atan2(-offset.x, -offset.z) * Mathf.Rad2Deg;
        mPitch = Mathf.Clamp(Mathf.Atan2(offset.y, new Vector3(offset.x, 0f, offset.z).magnitude) * Mathf.Rad2Deg, mMinPitch, mMaxPitch);
        mLastMouse = Input.mousePosition;
    }

    public void SetCamera()
    {
        if (!isPreview)
            return;
        transform.position = mSavedPosition;
        transform.rotation = mSavedRotation;
        isPreview = false;
        mPivot = null;
    }

    void Update()
    {
        if (GameUi.Scr != GameUi.GameScr.PreviewScr || mPivot == null)
            return;
        if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
        {
            // Horizontal drag turns round the car's vertical axis; vertical drag changes the height.
            Vector3 delta = Input.mousePosition - mLastMouse;
            mYaw += delta.x * mDegreesPerPixel;
            mPitch = Mathf.Clamp(mPitch - delta.y * mDegreesPerPixel, mMinPitch, mMaxPitch);
            transform.position = mPivot.position + Quaternion.Euler(mPitch, mYaw, 0f) * Vector3.back * mDistance;
            transform.LookAt(mPivot);
        }
        mLastMouse = Input.mousePosition;
    }
}
