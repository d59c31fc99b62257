/*
 * Drives the component the way the example host does, then checks its recorded lists, saved
 * arrays, controller models and bone poses. Each test class derives from Scene, which builds a
 * fresh Host rig and destroys the player rig afterwards. Tests record poses through the menu
 * commands, enter play with RecordThenPlay, set controller input or sliders, and send LateUpdate
 * frames. Each joint is then compared with the pose that Host's Position, Open and Closed give for
 * a blend factor t.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FistVR;
using LanvaRex;
using LanvaRex.Example;
using UnityEngine;
using Xunit;

// The component keeps static counters, and FindObjectOfType sees every rig that exists: one test
// at a time, each removing its rig when done.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanvaRex.Tests
{
    /// <summary>
    /// A scene of the example's: the player rig and a hand of five fingers, Thumb, Index, Middle,
    /// Ring, Pinky.
    /// </summary>
    public abstract class Scene : IDisposable
    {
        /// <summary>
        /// Finger numbers follow Host.FingerNames, so each one also indexes host.Joints and
        /// host.Tips.
        /// </summary>
        protected const int Thumb = 0, Index = 1, Middle = 2, Ring = 3, Pinky = 4;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own rig, with the hand
        /// at rest.
        /// </summary>
        protected readonly Host host = new Host();

        public void Dispose()
        {
            // The controllers are children of the player, so this also takes them out of
            // FindObjectOfType's reach for the next test.
            UnityEngine.Object.Destroy(host.Player);
        }

        /// <summary>
        /// Asserts that every joint of the finger stands at t between its open and closed pose.
        /// </summary>
        protected void AssertFinger(int finger, float t, int precision = 4)
        {
            // Only z is compared, since Position gives the same x and y open and closed; for Index
            // at t = 0.2 the expected z is 0 + (0.01 - 0) * 0.2 = 0.002.
            for (int j = 0; j < 3; j++)
            {
                Assert.Equal(Vector3.Lerp(Host.Position(finger, j, false), Host.Position(finger, j, true), t).z, host.Joints[finger][j].localPosition.z, precision);
                Quaternion expected = Quaternion.Lerp(Host.Open(finger, j), Host.Closed(finger, j), t);
                Quaternion actual = host.Joints[finger][j].localRotation;
                // Components are compared one by one and pass when their difference rounds to zero
                // at the given precision, so precision 4 tolerates about 0.00005; q and -q, though
                // the same rotation, count as different.
                Assert.Equal(new[] { expected.x, expected.y, expected.z, expected.w }, new[] { actual.x, actual.y, actual.z, actual.w }, (a, b) => Math.Round(a - b, precision) == 0);
            }
        }

        /// <summary>
        /// Asserts that the slot of the three recorded lists holds the finger's joints and their
        /// open or closed pose.
        /// </summary>
        protected void AssertRecorded(List<Transform[]> joints, List<Vector3[]> positions, List<Quaternion[]> rotations, int slot, int finger, bool closed)
        {
            // Transform has no Equals of its own, so the slot must hold the very joint objects of
            // the finger, root first.
            Assert.Equal(host.Joints[finger], joints[slot]);
            // Vector3 and Quaternion compare field by field and exactly, so a recorded pose must
            // equal Host's pose with no rounding at all.
            Assert.Equal(Enumerable.Range(0, 3).Select(j => Host.Position(finger, j, closed)), positions[slot]);
            Assert.Equal(Enumerable.Range(0, 3).Select(j => closed ? Host.Closed(finger, j) : Host.Open(finger, j)), rotations[slot]);
        }

        protected void AssertHand(float index, float middle, float ring, float pinky, float thumb)
        {
            AssertFinger(Index, index);
            AssertFinger(Middle, middle);
            AssertFinger(Ring, ring);
            AssertFinger(Pinky, pinky);
            AssertFinger(Thumb, thumb);
        }
    }

    public class RecordTests : Scene
    {
        [Fact]
        public void SetOpenHandPos_StoresEachFingerFromRootToTip()
        {
            SynoZo_FingerTracking tracking = host.AddTracking();
            Host.Menu(tracking, "Set Open Hand Pos");

            // Five slots, and slot f holds finger f, so the command walks the fingers from Thumb
            // to Pinky.
            Assert.Equal(5, tracking._fingerJ.Count);
            for (int f = 0; f < 5; f++)
            {
                AssertRecorded(tracking._fingerJ, tracking._fingers_Origin_V, tracking._finger_Origin_Q, f, f, false);
            }
        }

        [Fact]
        public void SetCloseHandPos_StoresTheBentPose_WithNoOpenPoseRecorded()
        {
            SynoZo_FingerTracking tracking = host.AddTracking();
            // Clearing first leaves the close lists empty, so the bent pose fills slots 0 to 4.
            Host.Menu(tracking, "Clear hand_Pos");
            host.Pose(true);
            Host.Menu(tracking, "Set Close Hand Pos");

            Assert.Equal(5, tracking._finger_Target_J.Count);
            for (int f = 0; f < 5; f++)
            {
                AssertRecorded(tracking._finger_Target_J, tracking._finger_Target_V, tracking._finger_Target_Q, f, f, true);
            }
        }
    }

    public class SaveAndLoadTests : Scene
    {
        private static readonly string[] ArrayNames = { "thumb", "index", "middle", "ring", "pinky" };

        private static object Saved(SynoZo_FingerTracking tracking, int finger, string suffix)
        {
            // Builds the public field name from the finger and the suffix: finger 1 with _OV gives
            // index_OV.
            return typeof(SynoZo_FingerTracking).GetField(ArrayNames[finger] + suffix).GetValue(tracking);
        }

        [Fact]
        public void SaveValue_CopiesEachSlotIntoItsFingersArrays()
        {
            SynoZo_FingerTracking tracking = host.AddTracking();
            host.Record(tracking);

            for (int f = 0; f < 5; f++)
            {
                Assert.Equal(tracking._fingers_Origin_V[f], Saved(tracking, f, "_OV"));
                Assert.Equal(tracking._finger_Target_V[f], Saved(tracking, f, "_TV"));
                Assert.Equal(tracking._finger_Origin_Q[f], Saved(tracking, f, "_OQ"));
                Assert.Equal(tracking._finger_Target_Q[f], Saved(tracking, f, "_TQ"));
                Assert.Equal(host.Joints[f], Saved(tracking, f, "_FJ"));
                Assert.Equal(host.Joints[f], Saved(tracking, f, "_TFJ"));
            }
        }

        [Fact]
        public void SaveTransform_CopiesOnlyTheTransforms()
        {
            SynoZo_FingerTracking tracking = host.AddTracking();
            Host.Menu(tracking, "Set Open Hand Pos");
            Host.Menu(tracking, "Set Close Hand Pos");
            Host.Menu(tracking, "Save Transfomr");

            Assert.Equal(host.Joints[Index], tracking.index_FJ);
            Assert.Equal(host.Joints[Thumb], tracking.thumb_TFJ);
            // The pose arrays stay unassigned, so this command fills only the _FJ and _TFJ fields.
            Assert.Null(tracking.index_OV);
            Assert.Null(tracking.thumb_TQ);
        }

        [Fact]
        public void Awake_LoadsIndexToPinkyThenThumb_AndTheMenuAppendsAgain()
        {
            // Play copies no List of arrays into the new component, so whatever the lists hold
            // after Awake came from the saved per-finger arrays.
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);

            // Awake fills the slots in Index, Middle, Ring, Pinky, Thumb order, unlike recording
            // from the menu, which goes from Thumb to Pinky.
            int[] fingerInSlot = { Index, Middle, Ring, Pinky, Thumb };
            Assert.Equal(5, tracking._fingerJ.Count);
            for (int s = 0; s < 5; s++)
            {
                AssertRecorded(tracking._fingerJ, tracking._fingers_Origin_V, tracking._finger_Origin_Q, s, fingerInSlot[s], false);
                AssertRecorded(tracking._finger_Target_J, tracking._finger_Target_V, tracking._finger_Target_Q, s, fingerInSlot[s], true);
            }

            Host.Menu(tracking, "TestSavePosAndRotate");
            // The command appends a second set rather than replacing the first, and slot 5 is the
            // same array object as slot 0, not a copy.
            Assert.Equal(10, tracking._finger_Target_Q.Count);
            Assert.Same(tracking._finger_Target_Q[0], tracking._finger_Target_Q[5]);
        }
    }

    public class EditorTests : Scene
    {
        [Theory]
        [InlineData("Clear hand_Pos", true, true)]
        [InlineData("Clear Open Hand_Pos", true, false)]
        [InlineData("Clear Close Hand_Pos", false, true)]
        public void Clear_EmptiesItsLists_AndTheNextRecordingLandsInSlot0(string command, bool open, bool close)
        {
            SynoZo_FingerTracking tracking = host.AddTracking();
            host.Record(tracking);
            Host.Menu(tracking, command);

            // Only the lists of the cleared pose are emptied; the other three keep their five
            // slots.
            Assert.All(new[] { tracking._fingers_Origin_V.Count, tracking._finger_Origin_Q.Count, tracking._fingerJ.Count }, count => Assert.Equal(open ? 0 : 5, count));
            Assert.All(new[] { tracking._finger_Target_V.Count, tracking._finger_Target_Q.Count, tracking._finger_Target_J.Count }, count => Assert.Equal(close ? 0 : 5, count));

            if (open)
            {
                Host.Menu(tracking, "Set Open Hand Pos");
            }
            if (close)
            {
                Host.Menu(tracking, "Set Close Hand Pos");
            }
            Assert.Equal(5, tracking._fingerJ.Count);
            Assert.Equal(5, tracking._finger_Target_J.Count);
            // With the lists refilled from empty, slot 0 holds the Thumb again.
            Assert.Equal(host.Joints[Thumb], tracking._fingerJ[0]);
            Assert.Equal(host.Joints[Thumb], tracking._finger_Target_J[0]);
        }

        [Fact]
        public void Preview_PutsTheRecordedPoseBackOnTheBones()
        {
            SynoZo_FingerTracking tracking = host.AddTracking();
            host.Record(tracking);

            Host.Menu(tracking, "Preview Close Hand_Pos");
            // The close preview puts every finger at t = 1 and the open preview puts every finger
            // at t = 0, although Record left the bones at rest.
            AssertHand(1f, 1f, 1f, 1f, 1f);
            Host.Menu(tracking, "Preview OpenHand_Pos");
            AssertHand(0f, 0f, 0f, 0f, 0f);
        }
    }

    public class ControllerTests : Scene
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Start_TakesTheNamedControllerAndHidesItsEightModels(bool left)
        {
            host.RecordThenPlay(left);

            // The controller on the component's own side has all eight display models hidden,
            // while the other controller keeps all eight active.
            Assert.Empty(Host.ActiveDisplays(left ? host.Left : host.Right));
            Assert.Equal(8, Host.ActiveDisplays(left ? host.Right : host.Left).Length);
        }

        [Fact]
        public void LateUpdate_HidesTheFourModelsAgain()
        {
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);
            host.Right.Display_Controller_Touch.SetActive(true);
            host.Right.Display_Controller_Quest2.SetActive(true);
            Host.Frames(tracking, 1);

            // After one frame Touch is hidden again but Quest2 stays active, so LateUpdate does
            // not hide every model.
            Assert.Equal(new[] { "Display_Controller_Quest2" }, Host.ActiveDisplays(host.Right));
        }
    }

    public class TrackingTests : Scene
    {
        [Fact]
        public void IndexMode_BlendsEachFingerByItsOwnCurl()
        {
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);
            host.Right.CMode = ControlMode.Index;
            host.Right.Input.FingerCurl_Index = 0.2f;
            host.Right.Input.FingerCurl_Middle = 0.4f;
            host.Right.Input.FingerCurl_Ring = 0.6f;
            host.Right.Input.FingerCurl_Pinky = 0.8f;
            host.Right.Input.FingerCurl_Thumb = 1f;
            Host.Frames(tracking, 1);

            // One frame is enough, because each finger sits exactly at its own curl.
            AssertHand(0.2f, 0.4f, 0.6f, 0.8f, 1f);
        }

        [Fact]
        public void IndexMode_CurlUnder0005LeavesTheFingerWhereItWas()
        {
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);
            host.Right.CMode = ControlMode.Index;
            host.Right.Input.FingerCurl_Index = 1f;
            Host.Frames(tracking, 1);
            host.Right.Input.FingerCurl_Index = 0.004f;
            Host.Frames(tracking, 1);

            // A curl of 0.004 is below the 0.005 of the test's name, so the finger keeps the pose
            // it took from the earlier curl of 1.
            AssertFinger(Index, 1f);
        }

        [Fact]
        public void OculusMode_TriggerDrivesIndex_GripDrivesTheOthers_ButtonClosesTheThumb()
        {
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);
            host.Right.CMode = ControlMode.Oculus;
            host.Right.Input.TriggerFloat = 0.3f;
            host.Right.Input.GripPressed = true;
            host.Right.Grip_Squeeze.axis = 0.7f;
            host.Right.Input.AXButtonPressed = true;
            // Thirty frames give the thumb, which closes gradually, time to get near its closed
            // pose; it is then checked only to two places.
            Host.Frames(tracking, 30);

            AssertFinger(Index, 0.3f);
            AssertFinger(Middle, 0.7f);
            AssertFinger(Ring, 0.7f);
            AssertFinger(Pinky, 0.7f);
            AssertFinger(Thumb, 1f, 2);
        }

        [Fact]
        public void OculusMode_GripMovesTheOthersOnlyWhilePressed_AndTheyOpenOnRelease()
        {
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);
            host.Right.CMode = ControlMode.Oculus;
            host.Right.Input.GripPressed = true;
            host.Right.Grip_Squeeze.axis = 0.7f;
            Host.Frames(tracking, 1);
            host.Right.Input.GripPressed = false;
            Host.Frames(tracking, 1);

            // Releasing the grip opens the three fingers within one frame, even though the axis
            // still reads 0.7.
            AssertFinger(Middle, 0f);
            AssertFinger(Ring, 0f);
            AssertFinger(Pinky, 0f);
        }

        [Fact]
        public void OculusMode_ThumbClosesOverFramesWhilePressed_AndOpensAfterRelease()
        {
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);
            host.Right.CMode = ControlMode.Oculus;
            host.Right.Input.BYButtonPressed = true;
            Host.Frames(tracking, 5);
            float halfway = host.Joints[Thumb][2].localRotation.eulerAngles.x;
            Host.Frames(tracking, 25);
            // The last thumb joint closes to 35 degrees about x (Closed gives 15 + 10 * 0 + 10 *
            // 2), so after five frames it must lie between 5 and 30 degrees, well away from both
            // ends.
            Assert.InRange(halfway, 5f, Host.Closed(Thumb, 2).eulerAngles.x - 5f);
            AssertFinger(Thumb, 1f, 2);

            host.Right.Input.BYButtonPressed = false;
            Host.Frames(tracking, 5);
            // Opening also takes several frames: five frames after release the joint is again
            // between 5 and 30 degrees.
            Assert.InRange(host.Joints[Thumb][2].localRotation.eulerAngles.x, 5f, Host.Closed(Thumb, 2).eulerAngles.x - 5f);
            Host.Frames(tracking, 25);
            AssertFinger(Thumb, 0f, 2);
        }

        [Fact]
        public void Sliders_DriveIndexToPinkyThenThumb()
        {
            SynoZo_FingerTracking tracking = host.RecordThenPlay(false);
            tracking._handGrap = true;
            tracking._finger_1 = 0.2f;
            tracking._finger_2 = 0.4f;
            tracking._finger_3 = 0.6f;
            tracking._finger_4 = 0.8f;
            tracking._finger_5 = 1f;
            Host.Frames(tracking, 1);

            // Sliders _finger_1 to _finger_4 drive Index to Pinky and _finger_5 drives the Thumb,
            // the same order as the curl arguments.
            AssertHand(0.2f, 0.4f, 0.6f, 0.8f, 1f);
        }
    }
}
