using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// Shows this renderer only while the car reports brake input above zero, hiding it on release.
    /// </summary>
    public class BrakeLight : MonoBehaviour
    {
        public CarController car;             // Reference to the car controller.

        private Renderer m_Renderer;          // Reference to the renderer component.


        // Use this for initialization
        private void Start()
        {
            m_Renderer = GetComponent<Renderer>();
        }


        // Update is called once per frame
        private void Update()
        {
            // Enable or disable the renderer depending on the brake state of the car.
            m_Renderer.enabled = car.BrakeInput > 0;
        }
    }
}
