// A plain stand-in for the game's player rig (namespace FistVR), which is not rebuilt here. It holds
// only the members that SynoZo_FingerTracking, the example and the tests call; the host sets the
// controller input that the game would read from the device.
using UnityEngine;

namespace FistVR
{
    public enum ControlMode
    {
        Index,
        Oculus
    }

    public class FVRPlayerBody : MonoBehaviour
    {
    }

    /// <summary>
    /// The controller's input of the current frame.
    /// </summary>
    public class HandInput
    {
        public float FingerCurl_Index;
        public float FingerCurl_Middle;
        public float FingerCurl_Ring;
        public float FingerCurl_Pinky;
        public float FingerCurl_Thumb;
        public float TriggerFloat;
        public bool GripPressed;
        public bool AXButtonPressed;
        public bool BYButtonPressed;
        public Vector2 Secondary2AxisInputAxes;
    }

    /// <summary>
    /// A float axis of the controller, from 0 to 1.
    /// </summary>
    public class AxisInput
    {
        public float axis;
    }

    public class FVRViveHand : MonoBehaviour
    {
        public HandInput Input = new HandInput();
        public ControlMode CMode;
        public AxisInput Grip_Squeeze = new AxisInput();
        public GameObject Display_Controller_Quest2;
        public GameObject Display_Controller_RiftS;
        public GameObject Display_Controller_HPR2;
        public GameObject Display_Controller_Cosmos;
        public GameObject Display_Controller_Vive;
        public GameObject Display_Controller_Touch;
        public GameObject Display_Controller_Index;
        public GameObject Display_Controller_WMR;
    }
}
