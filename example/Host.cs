// The example plays the host's part, as the Unity editor and engine would: it builds the scene,
// runs the component's menu commands, enters play and sends Awake, Start and LateUpdate.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FistVR;
using UnityEngine;

namespace LanvaRex.Example
{
    public class Host
    {
        public static readonly string[] FingerNames = { "Thumb", "Index", "Middle", "Ring", "Pinky" };

        public readonly GameObject Player = new GameObject("Player");
        public readonly GameObject Hand = new GameObject("Hand");
        public readonly FVRViveHand Left;
        public readonly FVRViveHand Right;
        /// <summary>
        /// Three joints a finger, fingers in Thumb, Index, Middle, Ring, Pinky order, then their tips.
        /// </summary>
        public readonly Transform[][] Joints = new Transform[5][];
        public readonly Transform[] Tips = new Transform[5];

        /// <summary>
        /// The player rig with both controllers, their display models active, and a hand of five
        /// chains of three joints and a tip, at rest.
        /// </summary>
        public Host()
        {
            Player.AddComponent<FVRPlayerBody>();
            Left = AddController("Controller (left)");
            Right = AddController("Controller (right)");
            for (int f = 0; f < 5; f++)
            {
                Joints[f] = new Transform[3];
                Transform parent = Hand.transform;
                for (int j = 0; j < 3; j++)
                {
                    parent = Joints[f][j] = AddChild(parent, FingerNames[f] + j);
                }
                Tips[f] = AddChild(parent, FingerNames[f] + "Tip");
            }
            Pose(false);
        }

        private FVRViveHand AddController(string name)
        {
            FVRViveHand controller = AddChild(Player.transform, name).gameObject.AddComponent<FVRViveHand>();
            foreach (FieldInfo field in DisplayFields())
            {
                field.SetValue(controller, AddChild(controller.transform, field.Name).gameObject);
            }
            return controller;
        }

        private static Transform AddChild(Transform parent, string name)
        {
            Transform child = new GameObject(name).transform;
            child.parent = parent;
            return child;
        }

        private static IEnumerable<FieldInfo> DisplayFields()
        {
            return typeof(FVRViveHand).GetFields().Where(field => field.Name.StartsWith("Display_Controller_"));
        }

        /// <summary>
        /// The names of the controller's display models that are active.
        /// </summary>
        public static string[] ActiveDisplays(FVRViveHand controller)
        {
            return DisplayFields().Select(field => (GameObject)field.GetValue(controller)).Where(model => model.activeSelf).Select(model => model.name).ToArray();
        }

        /// <summary>
        /// The local position of a joint, which moves in a little when the hand closes.
        /// </summary>
        public static Vector3 Position(int finger, int joint, bool closed)
        {
            return new Vector3(0.02f * finger, 0.03f * (joint + 1), closed ? 0.01f : 0f);
        }

        /// <summary>
        /// The open rotation of a joint: the finger's spread about z.
        /// </summary>
        public static Quaternion Open(int finger, int joint)
        {
            return Quaternion.Euler(0f, 0f, 5f * finger);
        }

        /// <summary>
        /// The closed rotation of a joint: the spread, and a bend about x that differs for every
        /// finger and joint.
        /// </summary>
        public static Quaternion Closed(int finger, int joint)
        {
            return Quaternion.Euler(15f + 10f * finger + 10f * joint, 0f, 5f * finger);
        }

        /// <summary>
        /// Puts every joint at rest (open) or bent (closed).
        /// </summary>
        public void Pose(bool closed)
        {
            for (int f = 0; f < 5; f++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Joints[f][j].localPosition = Position(f, j, closed);
                    Joints[f][j].localRotation = closed ? Closed(f, j) : Open(f, j);
                }
            }
        }

        /// <summary>
        /// The editor's part: adds the component to the hand and gives it the finger roots and tips.
        /// </summary>
        public SynoZo_FingerTracking AddTracking()
        {
            SynoZo_FingerTracking tracking = Hand.AddComponent<SynoZo_FingerTracking>();
            tracking._fingers = Joints.Select(finger => finger[0]).ToArray();
            tracking._fingerTips = Tips;
            return tracking;
        }

        /// <summary>
        /// Runs a command of the component's menu, found by its [ContextMenu] name.
        /// </summary>
        public static void Menu(SynoZo_FingerTracking tracking, string item)
        {
            MethodInfo method = typeof(SynoZo_FingerTracking).GetMethods().Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item);
            method.Invoke(tracking, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>
        /// Records the open pose at rest and the closed pose bent, saves them, and puts the bones
        /// back at rest.
        /// </summary>
        public void Record(SynoZo_FingerTracking tracking)
        {
            Pose(false);
            Menu(tracking, "Set Open Hand Pos");
            Pose(true);
            Menu(tracking, "Set Close Hand Pos");
            Menu(tracking, "Save Value");
            Pose(false);
        }

        /// <summary>
        /// The editor's part, then entering play: a new component for a left or right hand records
        /// and saves both poses, and play starts on the hand.
        /// </summary>
        public SynoZo_FingerTracking RecordThenPlay(bool leftHand)
        {
            SynoZo_FingerTracking edited = AddTracking();
            edited._LeftHand = leftHand;
            Record(edited);
            return Play(edited);
        }

        /// <summary>
        /// Enters play as Unity does: a fresh component on the same object that keeps only the
        /// serialized fields (public and [SerializeField] ones, but no List of arrays), then Awake
        /// and Start.
        /// </summary>
        public static SynoZo_FingerTracking Play(SynoZo_FingerTracking edited)
        {
            SynoZo_FingerTracking playing = edited.gameObject.AddComponent<SynoZo_FingerTracking>();
            foreach (FieldInfo field in typeof(SynoZo_FingerTracking).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                bool listOfArrays = field.FieldType.IsGenericType && field.FieldType.GetGenericArguments()[0].IsArray;
                if (serialized && !listOfArrays)
                {
                    field.SetValue(playing, field.GetValue(edited));
                }
            }
            Send(playing, "Awake");
            Send(playing, "Start");
            return playing;
        }

        /// <summary>
        /// Sends an engine message, calling the method of that name as the engine does.
        /// </summary>
        public static void Send(SynoZo_FingerTracking tracking, string message)
        {
            MethodInfo method = typeof(SynoZo_FingerTracking).GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(tracking, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public static void Frames(SynoZo_FingerTracking tracking, int count)
        {
            for (int frame = 0; frame < count; frame++)
            {
                Send(tracking, "LateUpdate");
            }
        }

        public static int Main(string[] args)
        {
            bool left = args.Length > 0 && args[0] == "left";
            string[] rest = args.Skip(left ? 1 : 0).ToArray();
            string mode = rest.Length > 0 ? rest[0] : "";
            float[] values = rest.Skip(1).Select(arg => float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : float.NaN).ToArray();
            int wanted = mode == "oculus" ? 3 : mode == "index" || mode == "slider" ? 5 : -1;
            if (values.Length != wanted || values.Any(float.IsNaN))
            {
                Console.Error.WriteLine("usage: [left] index <index> <middle> <ring> <pinky> <thumb>");
                Console.Error.WriteLine("       [left] oculus <trigger> <grip> <button>");
                Console.Error.WriteLine("       [left] slider <f1> <f2> <f3> <f4> <f5>");
                return 2;
            }

            Host host = new Host();
            SynoZo_FingerTracking tracking = host.RecordThenPlay(left);

            FVRViveHand controller = left ? host.Left : host.Right;
            if (mode == "index")
            {
                controller.CMode = ControlMode.Index;
                controller.Input.FingerCurl_Index = values[0];
                controller.Input.FingerCurl_Middle = values[1];
                controller.Input.FingerCurl_Ring = values[2];
                controller.Input.FingerCurl_Pinky = values[3];
                controller.Input.FingerCurl_Thumb = values[4];
            }
            else if (mode == "oculus")
            {
                controller.CMode = ControlMode.Oculus;
                controller.Input.TriggerFloat = values[0];
                controller.Input.GripPressed = values[1] > 0f;
                controller.Grip_Squeeze.axis = values[1];
                controller.Input.AXButtonPressed = values[2] == 1f;
            }
            else
            {
                tracking._handGrap = true;
                tracking._finger_1 = values[0];
                tracking._finger_2 = values[1];
                tracking._finger_3 = values[2];
                tracking._finger_4 = values[3];
                tracking._finger_5 = values[4];
            }
            Frames(tracking, 30);

            for (int f = 0; f < 5; f++)
            {
                Console.WriteLine(FingerNames[f] + ": " + string.Join(" ", host.Joints[f].Select(joint => joint.localRotation.eulerAngles)));
            }
            foreach (FVRViveHand hand in new[] { host.Left, host.Right })
            {
                string[] active = ActiveDisplays(hand);
                Console.WriteLine(hand.gameObject.name + " display models active: " + (active.Length == 0 ? "none" : string.Join(", ", active)));
            }
            return 0;
        }
    }
}
