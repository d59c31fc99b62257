/*
 * Drives a rigged hand's finger joints each frame by blending every joint between two captured
 * poses, an open pose and a closed pose, using an amount read from the player's controller. In the
 * editor, context-menu commands walk each finger's hierarchy from its root bone down to its tip
 * and record every joint's local position, rotation and Transform into the open lists (Set Open
 * Hand Pos) and the closed lists (Set Close Hand Pos). Save Value copies these lists into flat
 * per-finger serialized arrays, and at runtime Awake loads those arrays back into the lists. Start
 * finds the matching player controller and hides its controller models. LateUpdate then curls
 * fingers from per-finger curl values, the trigger, grip and buttons, or the inspector test
 * sliders, depending on the controller mode.
 */
using FistVR;
using System.Collections.Generic;
using UnityEngine;

namespace LanvaRex
{
    public class SynoZo_FingerTracking : MonoBehaviour
    {
        /// <summary>
        /// Root bone of each finger; capture walks down from here. Slot order matters: Save_Vector3
        /// and its siblings treat slot 0 as the thumb and slots 1 to 4 as index to pinky, matching
        /// the tooltip order.
        /// </summary>
        [Header("第24次测试")]
        [Tooltip("请添加五根手指最靠近手腕位置的骨骼,请按照<Thumb - Index - Middle - Ring - Pinky>的顺序添加骨骼位置")]
        public Transform[] _fingers;
        /// <summary>
        /// Tip marker per finger, same slot order as _fingers. The capture walk stops when it
        /// reaches this GameObject, so the tip itself is never recorded. It must sit somewhere
        /// below the matching root, or the walk records every descendant of the root.
        /// </summary>
        [Tooltip("请添加五根手指的指尖顺序与 'Fingers' 相同 如果没有 请再指尖位置创建一个空物体.")]
        public Transform[] _fingerTips;
        [Space]
        [Tooltip("是否为左手")]
        public bool _LeftHand;
        /// <summary>
        /// When true, FingerTracking ignores controller input and the test sliders below drive the
        /// fingers.
        /// </summary>
        public bool _handGrap;

        /// <summary>
        /// Test curl amounts for the slider branch of FingerTracking, in runtime order: _finger_1
        /// index, _finger_2 middle, _finger_3 ring, _finger_4 pinky, _finger_5 thumb. Values below
        /// 0.005 leave that finger untouched.
        /// </summary>
        [Space]
        [Header("测试使用")]
        [Range(0, 1)]
        public float _finger_1;
        [Range(0, 1)]
        public float _finger_2;
        [Range(0, 1)]
        public float _finger_3;
        [Range(0, 1)]
        public float _finger_4;
        [Range(0, 1)]
        public float _finger_5;

        /// <summary>
        /// Runtime open pose: one array per finger, one entry per joint, with the joint Transforms
        /// in _fingerJ at the same indices. After capture the outer index follows _fingers; after
        /// Finger_Load it is index, middle, ring, pinky, thumb. Unity does not serialize a List of
        /// arrays, so these live only until the next load or capture.
        /// </summary>
        [Space]
        [Tooltip("不要手动添加下面的信息")]
        public List<Vector3[]> _fingers_Origin_V = new List<Vector3[]>();
        public List<Quaternion[]> _finger_Origin_Q = new List<Quaternion[]>();
        public List<Transform[]> _fingerJ = new List<Transform[]>();
        /// <summary>
        /// Closed pose, built the same way as the open lists; FingerTracking blends from
        /// _fingers_Origin_V / _finger_Origin_Q toward these at matching indices, so both poses
        /// must have the same joint count per finger.
        /// </summary>
        public List<Vector3[]> _finger_Target_V = new List<Vector3[]>();
        public List<Quaternion[]> _finger_Target_Q = new List<Quaternion[]>();
        public List<Transform[]> _finger_Target_J = new List<Transform[]>();
        /// <summary>
        /// Counters for the closed-pose capture: index_C rises once per finger that records a
        /// joint, _close_fingerArray is the next write slot within the current finger's arrays and
        /// is reset to 0 after each finger.
        /// </summary>
        private int index_C = 0;
        private int _close_fingerArray = 0;

        /// <summary>
        /// The player's controller for this side, found in Start; its mode and input choose how
        /// FingerTracking curls the fingers.
        /// </summary>
        private FVRViveHand _hand_FVRVH;
        /// <summary>
        /// How far the thumb is closed in Oculus mode. It lasts from one frame to the next, so the
        /// thumb closes step by step while a button is held and opens step by step after release.
        /// </summary>
        private float thumbFingerCurl = 0;
        /// <summary>
        /// Open-pose counterparts of index_C and _close_fingerArray, used by
        /// GetFirstFingerPointAndRotate.
        /// </summary>
        private int index = 0;
        private int fingerArray = 0;
        /// <summary>
        /// Flat serialized copies of the six runtime lists, written by Finger_Save and read by
        /// Finger_Load. Each finger has an open (O) and closed (T) array of positions (V),
        /// rotations (Q) and joint Transforms (FJ/TFJ).
        /// </summary>
        [SerializeField]
        [HideInInspector]
        public Vector3[] index_OV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] index_TV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] middle_OV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] middle_TV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] ring_OV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] ring_TV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] pinky_OV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] pinky_TV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] thumb_OV;
        [SerializeField]
        [HideInInspector]
        public Vector3[] thumb_TV;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] index_OQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] index_TQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] middle_OQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] middle_TQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] ring_OQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] ring_TQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] pinky_OQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] pinky_TQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] thumb_OQ;
        [SerializeField]
        [HideInInspector]
        public Quaternion[] thumb_TQ;
        [SerializeField]
        [HideInInspector]
        public Transform[] index_FJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] index_TFJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] middle_FJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] middle_TFJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] ring_FJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] ring_TFJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] pinky_FJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] pinky_TFJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] thumb_FJ;
        [SerializeField]
        [HideInInspector]
        public Transform[] thumb_TFJ;
        /// <summary>
        /// Static, so shared by every instance, left and right hand alike. It is 0 only until the
        /// first joint of a finger is recorded, which lets the open-pose walk raise index once per
        /// finger; GetFirstFingerPointAndRotate sets it back to 0 after each finger.
        /// </summary>
        static int recursiveJudg = 0;
        private static int recursiveJudg_CloseHand = 0;

        /// <summary>
        /// Loads the saved poses before Start and the first LateUpdate, so the runtime lists are
        /// filled before FingerTracking indexes them.
        /// </summary>
        private void Awake()
        {
            Finger_Load();
        }

        /// <summary>
        /// Picks the controller by the _LeftHand flag and hides all eight controller display models
        /// so only this hand shows.
        /// </summary>
        private void Start()
        {
            if (_LeftHand)
            {
                // Needs an FVRPlayerBody in the scene with a direct child named exactly
                // "Controller (left)" or "Controller (right)" carrying an FVRViveHand;
                // Transform.Find returns null otherwise and the GetComponent call then throws.
                _hand_FVRVH = FindObjectOfType<FVRPlayerBody>().transform.Find("Controller (left)").GetComponent<FVRViveHand>();
                print(_hand_FVRVH.gameObject.name);
            }
            else
            {
                _hand_FVRVH = FindObjectOfType<FVRPlayerBody>().transform.Find("Controller (right)").GetComponent<FVRViveHand>();
                print(_hand_FVRVH.gameObject.name);
            }
            // Every display object must be assigned on the FVRViveHand, since SetActive is called
            // on each one.
            _hand_FVRVH.Display_Controller_Quest2.SetActive(false);
            _hand_FVRVH.Display_Controller_RiftS.SetActive(false);
            _hand_FVRVH.Display_Controller_HPR2.SetActive(false);
            _hand_FVRVH.Display_Controller_Cosmos.SetActive(false);
            _hand_FVRVH.Display_Controller_Vive.SetActive(false);
            _hand_FVRVH.Display_Controller_Touch.SetActive(false);
            _hand_FVRVH.Display_Controller_Index.SetActive(false);
            _hand_FVRVH.Display_Controller_WMR.SetActive(false);
        }

        /// <summary>
        /// LateUpdate runs after Update and animation, so the pose written here is the one that
        /// gets rendered.
        /// </summary>
        private void LateUpdate()
        {
            FingerTracking();

            // Checks four of the eight displays that Start hid and hides those four again whenever
            // any of them has turned back on.
            if (_hand_FVRVH.Display_Controller_Vive.activeSelf || _hand_FVRVH.Display_Controller_Touch.activeSelf || _hand_FVRVH.Display_Controller_Index.activeSelf || _hand_FVRVH.Display_Controller_WMR.activeSelf)
            {
                _hand_FVRVH.Display_Controller_Vive.SetActive(false);
                _hand_FVRVH.Display_Controller_Touch.SetActive(false);
                _hand_FVRVH.Display_Controller_Index.SetActive(false);
                _hand_FVRVH.Display_Controller_WMR.SetActive(false);
            }

        }


        /// <summary>
        /// Chooses one of three input sources. Index mode uses per-finger curl values, Oculus mode
        /// uses trigger, grip and face buttons, and any other case uses the test sliders: no
        /// controller, _handGrap set, or another control mode. Fingers are in runtime order: 0
        /// index, 1 middle, 2 ring, 3 pinky, 4 thumb.
        /// </summary>
        private void FingerTracking()
        {
            // Index mode: each finger lerps from open to closed by its own curl. For example,
            // FingerCurl_Index 0.5 puts every index joint halfway between its open and closed
            // position and rotation.
            if (_hand_FVRVH != null && !_handGrap && _hand_FVRVH.CMode == ControlMode.Index)
            {
                #region Index Finger Tracking

                //Index Finger Tracking
                if (_hand_FVRVH.Input.FingerCurl_Index >= 0.005f)// 调整arg第二个值可以适配手指识别频繁震动问题
                {
                    //index
                    for (int i = 0; i < _fingerJ[0].Length; i++)
                    {
                        // Under the 0.005 threshold the loop is skipped, so these joints keep
                        // whatever pose the last passing frame wrote instead of snapping fully
                        // open.
                        _fingerJ[0][i].localPosition = Vector3.Lerp(_fingers_Origin_V[0][i], _finger_Target_V[0][i],
                            _hand_FVRVH.Input.FingerCurl_Index);
                        _fingerJ[0][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[0][i],
                            _finger_Target_Q[0][i],
                            _hand_FVRVH.Input.FingerCurl_Index);
                    }
                }

                #endregion

                #region Middle Finger Tracking

                //Middle Finger Tracking
                if (_hand_FVRVH.Input.FingerCurl_Middle >= 0.005f)
                {
                    //middle
                    for (int i = 0; i < _fingerJ[1].Length; i++)
                    {
                        _fingerJ[1][i].localPosition = Vector3.Lerp(_fingers_Origin_V[1][i], _finger_Target_V[1][i],
                            _hand_FVRVH.Input.FingerCurl_Middle);
                        _fingerJ[1][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[1][i],
                            _finger_Target_Q[1][i],
                            _hand_FVRVH.Input.FingerCurl_Middle);
                    }
                }

                #endregion

                #region Ring Finger Tracking

                //Ring Finger Tracking
                if (_hand_FVRVH.Input.FingerCurl_Ring >= 0.005f)
                {
                    //Ring
                    for (int i = 0; i < _fingerJ[2].Length; i++)
                    {
                        _fingerJ[2][i].localPosition = Vector3.Lerp(_fingers_Origin_V[2][i], _finger_Target_V[2][i],
                            _hand_FVRVH.Input.FingerCurl_Ring);
                        _fingerJ[2][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[2][i],
                            _finger_Target_Q[2][i],
                            _hand_FVRVH.Input.FingerCurl_Ring);
                    }
                }

                #endregion

                #region Pinky Finger Tracking

                //Pinky Finger Tracking
                if (_hand_FVRVH.Input.FingerCurl_Pinky >= 0.005f)
                {
                    //pinky
                    for (int i = 0; i < _fingerJ[3].Length; i++)
                    {
                        _fingerJ[3][i].localPosition = Vector3.Lerp(_fingers_Origin_V[3][i], _finger_Target_V[3][i],
                            _hand_FVRVH.Input.FingerCurl_Pinky);
                        _fingerJ[3][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[3][i],
                            _finger_Target_Q[3][i],
                            _hand_FVRVH.Input.FingerCurl_Pinky);
                    }
                }

                #endregion

                #region ThumbFinger Finger Tracking

                //Thumb
                if (_hand_FVRVH.Input.FingerCurl_Thumb >= 0.005f)
                {
                    //Thumb
                    for (int i = 0; i < _fingerJ[4].Length; i++)
                    {
                        // Same blend for the thumb; it uses slot 4 because Finger_Load places the
                        // saved thumb arrays last.
                        _fingerJ[4][i].localPosition = Vector3.Lerp(_fingers_Origin_V[4][i], _finger_Target_V[4][i],
                            _hand_FVRVH.Input.FingerCurl_Thumb);
                        _fingerJ[4][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[4][i],
                            _finger_Target_Q[4][i],
                            _hand_FVRVH.Input.FingerCurl_Thumb);
                    }
                }

                #endregion

            }
            else if (_hand_FVRVH != null && !_handGrap && _hand_FVRVH.CMode == ControlMode.Oculus)
            {
                #region Index Finger Tracking
                //Index Finger Tracking
                if (_hand_FVRVH.Input.TriggerFloat > 0.01f)// 调整arg第二个值可以适配手指识别频繁震动问题
                {
                    //index
                    for (int i = 0; i < _fingerJ[0].Length; i++)
                    {
                        // Oculus mode: the index finger follows the analog trigger value; at 0.01
                        // or less it is left as is.
                        _fingerJ[0][i].localPosition = Vector3.Lerp(_fingers_Origin_V[0][i], _finger_Target_V[0][i],
                            _hand_FVRVH.Input.TriggerFloat);
                        _fingerJ[0][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[0][i],
                            _finger_Target_Q[0][i],
                            _hand_FVRVH.Input.TriggerFloat);
                    }
                }

                #endregion

                #region Middle Ring Pinky Finger Tracking
                //Middle Ring Pinky Finger Tracking
                if (_hand_FVRVH.Input.GripPressed)
                {
                    //Middle
                    for (int i = 0; i < _fingerJ[1].Length; i++)
                    {
                        // Middle, ring and pinky share one amount, the grip axis, and move only
                        // while the grip counts as pressed; releasing it snaps them open below.
                        _fingerJ[1][i].localPosition = Vector3.Lerp(_fingers_Origin_V[1][i], _finger_Target_V[1][i],
                            _hand_FVRVH.Grip_Squeeze.axis);
                        _fingerJ[1][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[1][i],
                            _finger_Target_Q[1][i],
                            _hand_FVRVH.Grip_Squeeze.axis);
                    }
                    //Ring
                    for (int i = 0; i < _fingerJ[2].Length; i++)
                    {
                        _fingerJ[2][i].localPosition = Vector3.Lerp(_fingers_Origin_V[2][i], _finger_Target_V[2][i],
                            _hand_FVRVH.Grip_Squeeze.axis);
                        _fingerJ[2][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[2][i],
                            _finger_Target_Q[2][i],
                            _hand_FVRVH.Grip_Squeeze.axis);
                    }
                    //pinky
                    for (int i = 0; i < _fingerJ[3].Length; i++)
                    {
                        _fingerJ[3][i].localPosition = Vector3.Lerp(_fingers_Origin_V[3][i], _finger_Target_V[3][i],
                            _hand_FVRVH.Grip_Squeeze.axis);
                        _fingerJ[3][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[3][i],
                            _finger_Target_Q[3][i],
                            _hand_FVRVH.Grip_Squeeze.axis);
                    }
                }
                else
                {
                    //Middle Ring Pinky open once the grip is released
                    for (int i = 1; i < 4; i++)
                    {
                        for (int j = 0; j < _fingerJ[i].Length; j++)
                        {
                            // Writes the open pose directly, not blended, so these three fingers
                            // open in a single frame on grip release.
                            _fingerJ[i][j].localPosition = _fingers_Origin_V[i][j];
                            _fingerJ[i][j].localRotation = _finger_Origin_Q[i][j];
                        }
                    }
                }
                #endregion


                #region ThumbFinger Finger Tracking
                //Thumb Finger Tracking
                bool stickPushed = _hand_FVRVH.Input.Secondary2AxisInputAxes.x >= 0.01f || _hand_FVRVH.Input.Secondary2AxisInputAxes.y >= 0.01f;
                // The thumb closes while A/X or B/Y is held or the stick is pushed; the stick
                // counts only for positive x or y, so pushing left or down alone does not close
                // it.
                if (_hand_FVRVH.Input.AXButtonPressed || _hand_FVRVH.Input.BYButtonPressed || stickPushed)
                {
                    for (int i = 0; i < _fingerJ[4].Length; i++)
                    {
                        // Each joint adds 0.01 twice, once for position and once for rotation,
                        // until the thumb is closed.
                        if (thumbFingerCurl <= 1f)
                        {
                            // The shared curl advances inside each call, so joints get staggered
                            // values within one frame. For example, from 0 with three thumb
                            // joints: joint 0 gets 0.01 and 0.02, joint 1 gets 0.03 and 0.04,
                            // joint 2 gets 0.05 and 0.06. Lerp clamps at 1, so a value just past 1
                            // still gives the closed pose.
                            _fingerJ[4][i].localPosition = Vector3.Lerp(_fingers_Origin_V[4][i],
                                _finger_Target_V[4][i],
                                thumbFingerCurl = thumbFingerCurl + 0.01f);

                            _fingerJ[4][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[4][i],
                                _finger_Target_Q[4][i],
                                thumbFingerCurl = thumbFingerCurl + 0.01f);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _fingerJ[4].Length; i++)
                    {
                        // Each joint takes 0.01 off twice, down to 0, so every joint ends open.
                        if (thumbFingerCurl >= 0f)
                        {
                            // Mathf.Max keeps the curl at 0 or above, so this check always holds
                            // and once the curl reaches 0 every joint is rewritten to the open
                            // pose each frame.
                            _fingerJ[4][i].localPosition = Vector3.Lerp(_fingers_Origin_V[4][i],
                                _finger_Target_V[4][i],
                                thumbFingerCurl = Mathf.Max(thumbFingerCurl - 0.01f, 0f));

                            _fingerJ[4][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[4][i],
                                _finger_Target_Q[4][i],
                                thumbFingerCurl = Mathf.Max(thumbFingerCurl - 0.01f, 0f));
                        }
                    }
                }
                #endregion

            }
            else
            {
                #region Test Hand Calling Using

                #region Test Hand
                #region Index Finger Tracking
                //Index Finger Tracking
                if (_finger_1 >= 0.005f)
                {
                    //index
                    for (int i = 0; i < _fingerJ[0].Length; i++)
                    {
                        // Test branch: same blend as Index mode but with the inspector sliders, so
                        // poses can be checked in play mode without a controller.
                        _fingerJ[0][i].localPosition = Vector3.Lerp(_fingers_Origin_V[0][i], _finger_Target_V[0][i],
                            _finger_1);
                        _fingerJ[0][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[0][i],
                            _finger_Target_Q[0][i],
                            _finger_1);
                    }
                }

                #endregion

                #region Middle Finger Tracking

                //Middle Finger Tracking
                if (_finger_2 >= 0.005f)
                {
                    //middle
                    for (int i = 0; i < _fingerJ[1].Length; i++)
                    {
                        _fingerJ[1][i].localPosition = Vector3.Lerp(_fingers_Origin_V[1][i], _finger_Target_V[1][i],
                            _finger_2);
                        _fingerJ[1][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[1][i],
                            _finger_Target_Q[1][i],
                            _finger_2);
                    }
                }

                #endregion

                #region Ring Finger Tracking

                //Ring Finger Tracking
                if (_finger_3 >= 0.005f)
                {
                    //Ring
                    for (int i = 0; i < _fingerJ[2].Length; i++)
                    {
                        _fingerJ[2][i].localPosition = Vector3.Lerp(_fingers_Origin_V[2][i], _finger_Target_V[2][i],
                            _finger_3);
                        _fingerJ[2][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[2][i],
                            _finger_Target_Q[2][i],
                            _finger_3);
                    }
                }

                #endregion

                #region Pinky Finger Tracking

                //Pinky Finger Tracking
                if (_finger_4 >= 0.005f)
                {
                    //pinky
                    for (int i = 0; i < _fingerJ[3].Length; i++)
                    {
                        _fingerJ[3][i].localPosition = Vector3.Lerp(_fingers_Origin_V[3][i], _finger_Target_V[3][i],
                            _finger_4);
                        _fingerJ[3][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[3][i],
                            _finger_Target_Q[3][i],
                            _finger_4);
                    }
                }

                #endregion
                #endregion

                #region ThumbFinger Finger Tracking
                //Thumb
                if (_finger_5 >= 0.005f)
                {
                    //Thumb
                    for (int i = 0; i < _fingerJ[4].Length; i++)
                    {
                        // Slot 4 is the thumb here as well, driven by _finger_5.
                        _fingerJ[4][i].localPosition = Vector3.Lerp(_fingers_Origin_V[4][i], _finger_Target_V[4][i],
                            _finger_5);
                        _fingerJ[4][i].localRotation = Quaternion.Lerp(_finger_Origin_Q[4][i],
                            _finger_Target_Q[4][i],
                            _finger_5);
                    }
                }
                #endregion

                #endregion
            }

        }

        /// <summary>
        /// Captures the current pose as the open pose. For each finger it counts joints, allocates
        /// arrays of that size, then walks again to fill them. It appends to the lists, so run
        /// Clear Open Hand_Pos first to avoid a second set after the first.
        /// </summary>
        [ContextMenu("Set Open Hand Pos")]
        public void GetFirstFingerPointAndRotate()
        {
            for (int i = 0; i < _fingers.Length; i++)
            {
                int count = 0;
                // For a plain chain root → j1 → j2 → tip this gives 3: the root, j1 and j2 are
                // counted and the walk stops at the tip.
                GetFingerPosfirstTransform(_fingers[i], ref count, _fingerTips[i].gameObject);
                _fingers_Origin_V.Add(new Vector3[count]);
                _finger_Origin_Q.Add(new Quaternion[count]);
                _fingerJ.Add(new Transform[count]);
                // The fill walk writes each joint once per child, so with one child per joint it
                // fills exactly the counted slots, e.g. root at 0, j1 at 1, j2 at 2 in the chain
                // above.
                SetFingerPosFirstTransform(_fingers[i], ref index, i, ref fingerArray);
                // The write slot and the once-per-finger flag must return to 0 before the next
                // finger, or that finger's joints would start at the previous finger's end.
                fingerArray = 0;
                recursiveJudg = 0;
            }
            // Logs the list sizes and every stored value so a capture can be checked in the
            // console.
            print("手指起始位置数量---" + _fingers_Origin_V.Count + "--");
            print("手指起始旋转数量---" + _finger_Origin_Q.Count + "--");
            print("手指数组数量" + _fingers.Length);
            print("手指数组数量_save" + _fingerJ.Count);
            for (int i = 0; i < _fingers_Origin_V.Count; i++)
            {
                for (int j = 0; j < _fingers_Origin_V[i].Length; j++)
                {
                    print("_fingers_Origin_V---" + _fingers_Origin_V[i].Length + "--" + _fingers_Origin_V[i][j]);
                }

            }
            for (int i = 0; i < _finger_Origin_Q.Count; i++)
            {
                for (int j = 0; j < _finger_Origin_Q[i].Length; j++)
                {
                    print("_finger_Origin_Q---" + i + "-" + _finger_Origin_Q[i].Length + "--" +
                              _finger_Origin_Q[i][j].eulerAngles);
                }

            }
            for (int i = 0; i < _fingerJ.Count; i++)
            {
                for (int j = 0; j < _fingerJ[i].Length; j++)
                {
                    print(_fingerJ[i].Length + "---" + _fingerJ[i][j].localPosition + "--" +_fingerJ[i][j].localRotation.eulerAngles);
                }
                print("手指Transform_Save" + _fingerJ[i].Length);
            }
        }

        /// <summary>
        /// Counts this node and every descendant down to the tip, skipping the tip and anything
        /// under it. The count goes through the ref parameter, and the return value is the same
        /// number.
        /// </summary>
        int GetFingerPosfirstTransform(Transform fingerObj, ref int count, GameObject tip)
        {
            if (fingerObj.gameObject != tip)
            {
                count = count + 1;
                for (int i = 0; i < fingerObj.childCount; i++)
                {
                    GetFingerPosfirstTransform(fingerObj.GetChild(i), ref count, tip);
                }
            }
            return count;

        }
        /// <summary>
        /// Depth-first fill: a node that is not the tip is stored once for each child before
        /// recursing into that child. A joint with no children is never stored, and a joint with
        /// two children is stored twice in consecutive slots.
        /// </summary>
        void SetFingerPosFirstTransform(Transform fingerObj, ref int index, int finger, ref int fingerArray)
        {
            if (fingerObj.gameObject != _fingerTips[finger].gameObject)
            {

                for (int i = 0; i < fingerObj.childCount; i++)
                {
                    print("setFingerOpsValve__" + fingerObj.childCount);

                    // Uses local position and rotation, so the pose is relative to each joint's
                    // parent and stays valid wherever the hand moves.
                    SetFingerPoint(finger, fingerObj.localPosition, fingerObj.localRotation, fingerObj, fingerArray);
                    fingerArray = fingerArray + 1;
                    // Raised only on the first joint stored for this finger, since recursiveJudg
                    // stays 1 until the caller resets it.
                    if (recursiveJudg < 1)
                    {
                        index = index + 1;
                    }
                    recursiveJudg = 1;
                    SetFingerPosFirstTransform(fingerObj.GetChild(i), ref index, finger, ref fingerArray);

                }

            }
        }
        /// <summary>
        /// Array.SetValue writes by index into the finger's preallocated array; the slot must be
        /// below the count found earlier or it throws.
        /// </summary>
        void SetFingerPoint(int finger, Vector3 _position, Quaternion _quaternion, Transform fingerObj_Jpoint, int fingerArray)
        {
            _fingers_Origin_V[finger].SetValue(_position, fingerArray);
            _finger_Origin_Q[finger].SetValue(_quaternion, fingerArray);
            _fingerJ[finger].SetValue(fingerObj_Jpoint, fingerArray);
        }

        /// <summary>
        /// Captures the current pose as the closed pose, mirroring the open capture but filling the
        /// target lists and using index_C and _close_fingerArray. It also appends, so Clear Close
        /// Hand_Pos should come first for a fresh capture.
        /// </summary>
        [ContextMenu("Set Close Hand Pos")]
        public void GetCloseFingerPointAndRotate()
        {
            for (int i = 0; i < _fingers.Length; i++)
            {

                int count = 0;
                GetCloseFingerPosfirstTransform(_fingers[i], ref count, _fingerTips[i].gameObject);
                _finger_Target_V.Add(new Vector3[count]);
                _finger_Target_Q.Add(new Quaternion[count]);
                _finger_Target_J.Add(new Transform[count]);
                // Walks from the same roots to the same tips as the open capture, so both poses
                // line up joint by joint as long as the hierarchy does not change between
                // captures.
                SetCloseFingerPosFirstTransform(_fingers[i], ref index_C, i, ref _close_fingerArray);
                _close_fingerArray = 0;
                recursiveJudg_CloseHand = 0;
            }
            for (int i = 0; i < _finger_Target_J.Count; i++)
            {
                for (int j = 0; j < _finger_Target_J[i].Length; j++)
                {
                    print("握拳" + _finger_Target_J[i].Length + "---" + _finger_Target_J[i][j].localPosition + "--" + _finger_Target_J[i][j].localRotation.eulerAngles);
                }
                print("手指Transform_Save" + _finger_Target_J[i].Length);
            }
            for (int i = 0; i < _finger_Target_V.Count; i++)
            {
                for (int j = 0; j < _finger_Target_V[i].Length; j++)
                {
                    print("手指目标/弯曲:数组数量---" + i + "--" + _finger_Target_V[i][j]);
                }
            }
            for (int i = 0; i < _finger_Target_Q.Count; i++)
            {
                for (int j = 0; j < _finger_Target_Q[i].Length; j++)
                {
                    print("手指目标旋转---" + i + "--" +
                              _finger_Target_Q[i][j].eulerAngles);
                }
            }

        }
        /// <summary>
        /// Same count as GetFingerPosfirstTransform: this node plus descendants, stopping at the
        /// tip.
        /// </summary>
        int GetCloseFingerPosfirstTransform(Transform fingerObj, ref int count_C, GameObject tip)
        {
            if (fingerObj.gameObject != tip)
            {
                count_C = count_C + 1;
                for (int i = 0; i < fingerObj.childCount; i++)
                {
                    GetCloseFingerPosfirstTransform(fingerObj.GetChild(i), ref count_C, tip);
                }
            }
            return count_C;

        }
        /// <summary>
        /// Same depth-first fill as SetFingerPosFirstTransform, storing a non-tip node once per
        /// child into the closed-pose arrays.
        /// </summary>
        void SetCloseFingerPosFirstTransform(Transform fingerObj, ref int index_C, int finger, ref int _close_fingerArray)
        {
            if (fingerObj.gameObject != _fingerTips[finger].gameObject)
            {
                for (int i = 0; i < fingerObj.childCount; i++)
                {
                    SetCloseFingerPoint(finger, fingerObj.localPosition, fingerObj.localRotation, fingerObj, ref _close_fingerArray);
                    _close_fingerArray = _close_fingerArray + 1;
                    if (recursiveJudg_CloseHand < 1)
                    {
                        index_C = index_C + 1;
                    }
                    recursiveJudg_CloseHand = 1;
                    SetCloseFingerPosFirstTransform(fingerObj.GetChild(i), ref index_C, finger, ref _close_fingerArray);
                }
            }
        }
        /// <summary>
        /// Stores one joint's closed local position, rotation and Transform at the given slot.
        /// </summary>
        void SetCloseFingerPoint(int finger, Vector3 _position, Quaternion _quaternion, Transform fingerObj_Jpoint, ref int _close_fingerArray)
        {
            _finger_Target_V[finger].SetValue(_position, _close_fingerArray);
            _finger_Target_Q[finger].SetValue(_quaternion, _close_fingerArray);
            _finger_Target_J[finger].SetValue(fingerObj_Jpoint, _close_fingerArray);
        }

        /// <summary>
        /// Copies all six runtime lists into the serialized arrays. Both poses must be captured
        /// first, since each save method reads slots 0 to 4 of both the open and closed lists and
        /// throws if either has fewer than five.
        /// </summary>
        [ContextMenu("Save Value")]
        public void Finger_Save()
        {
            Save_Vector3();
            Save_Quaternion();
            Save_Transform();
        }

        /// <summary>
        /// Rewrites only the joint Transform arrays; it still needs five entries in both _fingerJ
        /// and _finger_Target_J.
        /// </summary>
        [ContextMenu("Save Transfomr")]
        public void Finger_Save_Transform()
        {
            Save_Transform();
        }
        /// <summary>
        /// Rebuilds the runtime lists from the serialized arrays, then logs their contents. Loading
        /// appends, so the lists hold the right five fingers at 0 to 4 only if they started empty,
        /// as they do on Awake.
        /// </summary>
        void Finger_Load()
        {
            Load_Vector3();
            Load_Quaternion();
            Load_Transform();

            print("手指起始位置数量---" + _fingers_Origin_V.Count + "--");
            print("手指起始旋转数量---" + _finger_Origin_Q.Count + "--");
            print("手指数组数量" + _fingers.Length);
            print("手指数组数量_save" + _fingerJ.Count);
            for (int i = 0; i < _fingers_Origin_V.Count; i++)
            {
                for (int j = 0; j < _fingers_Origin_V[i].Length; j++)
                {
                    print("_fingers_Origin_V.Length----" + i + "-" + _fingers_Origin_V[i].Length + "--_fingers_Origin_V[x][x]" + _fingers_Origin_V[i][j]);
                }

            }
            for (int i = 0; i < _finger_Origin_Q.Count; i++)
            {
                for (int j = 0; j < _finger_Origin_Q[i].Length; j++)
                {
                    print("_finger_Origin_Q---" + i + "-" + _finger_Origin_Q[i].Length + "--" +
                              _finger_Origin_Q[i][j].eulerAngles);
                }

            }
            for (int i = 0; i < _fingerJ.Count; i++)
            {
                for (int j = 0; j < _fingerJ[i].Length; j++)
                {
                    print(_fingerJ[i].Length + "---" + _fingerJ[i][j].localPosition + "--" + _fingerJ[i][j].localRotation.eulerAngles);
                }
                print("手指Transform_Save" + _fingerJ[i].Length);
            }
        }




        /// <summary>
        /// Stores capture slot 0 as thumb and slots 1 to 4 as index, middle, ring, pinky. CopyTo
        /// makes separate arrays, so later captures or clears of the lists do not change what was
        /// saved.
        /// </summary>
        public void Save_Vector3()
        {
            //Origin
            index_OV = new Vector3[_fingers_Origin_V[1].Length];
            middle_OV = new Vector3[_fingers_Origin_V[2].Length];
            ring_OV = new Vector3[_fingers_Origin_V[3].Length];
            pinky_OV = new Vector3[_fingers_Origin_V[4].Length];
            thumb_OV = new Vector3[_fingers_Origin_V[0].Length];
            //Target
            index_TV = new Vector3[_finger_Target_V[1].Length];
            middle_TV = new Vector3[_finger_Target_V[2].Length];
            ring_TV = new Vector3[_finger_Target_V[3].Length];
            pinky_TV = new Vector3[_finger_Target_V[4].Length];
            thumb_TV = new Vector3[_finger_Target_V[0].Length];

            //Origin
            _fingers_Origin_V[1].CopyTo(index_OV, 0);
            _fingers_Origin_V[2].CopyTo(middle_OV, 0);
            _fingers_Origin_V[3].CopyTo(ring_OV, 0);
            _fingers_Origin_V[4].CopyTo(pinky_OV, 0);
            _fingers_Origin_V[0].CopyTo(thumb_OV, 0);

            //Target
            _finger_Target_V[1].CopyTo(index_TV, 0);
            _finger_Target_V[2].CopyTo(middle_TV, 0);
            _finger_Target_V[3].CopyTo(ring_TV, 0);
            _finger_Target_V[4].CopyTo(pinky_TV, 0);
            _finger_Target_V[0].CopyTo(thumb_TV, 0);
        }
        /// <summary>
        /// Same slot mapping as Save_Vector3, for the open and closed rotations.
        /// </summary>
        public void Save_Quaternion()
        {
            index_OQ = new Quaternion[_finger_Origin_Q[1].Length];
            middle_OQ = new Quaternion[_finger_Origin_Q[2].Length];
            ring_OQ = new Quaternion[_finger_Origin_Q[3].Length];
            pinky_OQ = new Quaternion[_finger_Origin_Q[4].Length];
            thumb_OQ = new Quaternion[_finger_Origin_Q[0].Length];
            //Target
            index_TQ = new Quaternion[_finger_Target_Q[1].Length];
            middle_TQ = new Quaternion[_finger_Target_Q[2].Length];
            ring_TQ = new Quaternion[_finger_Target_Q[3].Length];
            pinky_TQ = new Quaternion[_finger_Target_Q[4].Length];
            thumb_TQ = new Quaternion[_finger_Target_Q[0].Length];

            //Origin
            _finger_Origin_Q[1].CopyTo(index_OQ, 0);
            _finger_Origin_Q[2].CopyTo(middle_OQ, 0);
            _finger_Origin_Q[3].CopyTo(ring_OQ, 0);
            _finger_Origin_Q[4].CopyTo(pinky_OQ, 0);
            _finger_Origin_Q[0].CopyTo(thumb_OQ, 0);

            //Target
            _finger_Target_Q[1].CopyTo(index_TQ, 0);
            _finger_Target_Q[2].CopyTo(middle_TQ, 0);
            _finger_Target_Q[3].CopyTo(ring_TQ, 0);
            _finger_Target_Q[4].CopyTo(pinky_TQ, 0);
            _finger_Target_Q[0].CopyTo(thumb_TQ, 0);
        }
        /// <summary>
        /// Same slot mapping for the joint Transforms; these are references to scene objects, so
        /// saved joints must stay in the same hierarchy.
        /// </summary>
        public void Save_Transform()
        {
            index_FJ = new Transform[_fingerJ[1].Length];
            middle_FJ = new Transform[_fingerJ[2].Length];
            ring_FJ = new Transform[_fingerJ[3].Length];
            pinky_FJ = new Transform[_fingerJ[4].Length];
            thumb_FJ = new Transform[_fingerJ[0].Length];
            //Target
            index_TFJ = new Transform[_finger_Target_J[1].Length];
            middle_TFJ = new Transform[_finger_Target_J[2].Length];
            ring_TFJ = new Transform[_finger_Target_J[3].Length];
            pinky_TFJ = new Transform[_finger_Target_J[4].Length];
            thumb_TFJ = new Transform[_finger_Target_J[0].Length];

            //Origin
            _fingerJ[1].CopyTo(index_FJ, 0);
            _fingerJ[2].CopyTo(middle_FJ, 0);
            _fingerJ[3].CopyTo(ring_FJ, 0);
            _fingerJ[4].CopyTo(pinky_FJ, 0);
            _fingerJ[0].CopyTo(thumb_FJ, 0);

            //Target
            _finger_Target_J[1].CopyTo(index_TFJ, 0);
            _finger_Target_J[2].CopyTo(middle_TFJ, 0);
            _finger_Target_J[3].CopyTo(ring_TFJ, 0);
            _finger_Target_J[4].CopyTo(pinky_TFJ, 0);
            _finger_Target_J[0].CopyTo(thumb_TFJ, 0);
        }

        /// <summary>
        /// Appends index, middle, ring, pinky, then thumb. This moves the thumb from capture slot 0
        /// to slot 4, the order FingerTracking indexes. Null arrays are appended as null if nothing
        /// was saved.
        /// </summary>
        public void Load_Vector3()
        {
            //Origin
            _fingers_Origin_V.Add(index_OV);
            _fingers_Origin_V.Add(middle_OV);
            _fingers_Origin_V.Add(ring_OV);
            _fingers_Origin_V.Add(pinky_OV);
            _fingers_Origin_V.Add(thumb_OV);
            //Target
            _finger_Target_V.Add(index_TV);
            _finger_Target_V.Add(middle_TV);
            _finger_Target_V.Add(ring_TV);
            _finger_Target_V.Add(pinky_TV);
            _finger_Target_V.Add(thumb_TV);


        }
        /// <summary>
        /// Rotations in the same order as Load_Vector3, so a finger's slot matches across
        /// positions, rotations and Transforms.
        /// </summary>
        public void Load_Quaternion()
        {
            //Origin
            _finger_Origin_Q.Add(index_OQ);
            _finger_Origin_Q.Add(middle_OQ);
            _finger_Origin_Q.Add(ring_OQ);
            _finger_Origin_Q.Add(pinky_OQ);
            _finger_Origin_Q.Add(thumb_OQ);
            //Target
            _finger_Target_Q.Add(index_TQ);
            _finger_Target_Q.Add(middle_TQ);
            _finger_Target_Q.Add(ring_TQ);
            _finger_Target_Q.Add(pinky_TQ);
            _finger_Target_Q.Add(thumb_TQ);

        }
        /// <summary>
        /// Joint Transforms in the same order; FingerTracking writes through these references.
        /// </summary>
        public void Load_Transform()
        {
            //Origin
            _fingerJ.Add(index_FJ);
            _fingerJ.Add(middle_FJ);
            _fingerJ.Add(ring_FJ);
            _fingerJ.Add(pinky_FJ);
            _fingerJ.Add(thumb_FJ);
            //Target
            _finger_Target_J.Add(index_TFJ);
            _finger_Target_J.Add(middle_TFJ);
            _finger_Target_J.Add(ring_TFJ);
            _finger_Target_J.Add(pinky_TFJ);
            _finger_Target_J.Add(thumb_TFJ);


        }

        /// <summary>
        /// Runs the load by hand; on lists that already hold data it adds a second set of five
        /// after the first.
        /// </summary>
        [ContextMenu("TestSavePosAndRotate")]
        public void TestSavePosAndRotate()
        {
            Finger_Load();
        }

        /// <summary>
        /// Empties both poses and resets all capture counters so the next captures start writing at
        /// slot 0. The serialized arrays are untouched, so saved data survives until the next Save
        /// Value.
        /// </summary>
        [ContextMenu("Clear hand_Pos")]
        public void ClearAllHand_Pos()
        {
            _fingers_Origin_V.Clear();
            _finger_Origin_Q.Clear();
            _fingerJ.Clear();

            _finger_Target_V.Clear();
            _finger_Target_Q.Clear();
            _finger_Target_J.Clear();
            _fingers_Origin_V = new List<Vector3[]>();
            _finger_Origin_Q = new List<Quaternion[]>();
            _fingerJ = new List<Transform[]>();
            _finger_Target_V = new List<Vector3[]>();
            _finger_Target_Q = new List<Quaternion[]>();
            _finger_Target_J = new List<Transform[]>();
            index_C = 0;
            _close_fingerArray = 0;
            index = 0;
            fingerArray = 0;
        }
        /// <summary>
        /// Clears only the open pose and its counters; the closed pose and saved arrays stay.
        /// </summary>
        [ContextMenu("Clear Open Hand_Pos")]
        public void ClearOpenHand_Pos()
        {
            _fingers_Origin_V.Clear();
            _finger_Origin_Q.Clear();
            _fingerJ.Clear();
            _fingers_Origin_V = new List<Vector3[]>();
            _finger_Origin_Q = new List<Quaternion[]>();
            _fingerJ = new List<Transform[]>();
            index = 0;
            fingerArray = 0;
        }

        /// <summary>
        /// Clears only the closed pose and its counters.
        /// </summary>
        [ContextMenu("Clear Close Hand_Pos")]
        public void ClearCloseHand_Pos()
        {
            _finger_Target_V.Clear();
            _finger_Target_Q.Clear();
            _finger_Target_J.Clear();
            _finger_Target_V = new List<Vector3[]>();
            _finger_Target_Q = new List<Quaternion[]>();
            _finger_Target_J = new List<Transform[]>();
            index_C = 0;
            _close_fingerArray = 0;
        }

        /// <summary>
        /// Applies the stored open pose to its joints in the editor, for checking a capture without
        /// entering play mode.
        /// </summary>
        [ContextMenu("Preview OpenHand_Pos")]
        public void PreviewOpenHand_Pos()
        {
            for (int i = 0; i < _fingerJ.Count; i++)
            {
                for (int j = 0; j < _fingerJ[i].Length; j++)
                {
                    _fingerJ[i][j].localPosition = _fingers_Origin_V[i][j];
                    _fingerJ[i][j].localRotation = _finger_Origin_Q[i][j];
                }
            }
        }
        /// <summary>
        /// Applies the closed pose through the Transforms stored with it, which are the same joints
        /// when both captures walked the same hierarchy.
        /// </summary>
        [ContextMenu("Preview Close Hand_Pos")]
        public void PreviewCloseHand_Pos()
        {
            for (int i = 0; i < _finger_Target_J.Count; i++)
            {
                for (int j = 0; j < _finger_Target_J[i].Length; j++)
                {
                    _finger_Target_J[i][j].localPosition = _finger_Target_V[i][j];
                    _finger_Target_J[i][j].localRotation = _finger_Target_Q[i][j];
                }
            }
        }




    }
}
