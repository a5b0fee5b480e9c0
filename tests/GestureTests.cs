/*
 * Checks how pan, pinch and move messages and simulated touches turn, scale and move loaded 3D
 * models, both in the main scene and in the history scene. StaticModel loads the cube and fixes
 * portrait orientation. UnderCamera finds and then loses a target so that the content hangs under
 * the camera, where two-finger gestures move it. Model returns the first child, which is the
 * loaded model that turns rotate.
 */
using UnityEngine;
using Xunit;
using static Support;

public class GestureTests
{
    static readonly string StaticModel = "frames 1\nsend MessageReceiver onLoadObj " + ModelTests.Cube + "\nframes 2\nsend OrientationController changeContentOrientation devicePortrait\n";
    static readonly string UnderCamera = "cloud poster 1 400 200\ntrack found\ntrack lost\n";

    static Transform Model(string name) { return Obj(name).transform.GetChild(0); }

    [Fact]
    public void StaticModelTurnsPinchesAndResets()
    {
        Run(StaticModel);
        Transform model = Model("Static3D");
        Quaternion start = model.rotation;
        More("send Static3D pan 10,2");
        // pan 10,2 turns 8 degrees about world z only: the larger x part picks the axis and the
        // smaller y part is dropped.
        Same(Quaternion.Euler(0, 0, 8) * start, model.rotation);
        // A mostly vertical pan turns about x instead, and the turn is applied on top of the
        // earlier one.
        More("send Static3D pan 1,10");
        Same(Quaternion.Euler(-8, 0, 0) * Quaternion.Euler(0, 0, 8) * start, model.rotation);
        // Pinches multiply: 1.5 × 1.5 = 2.25.
        More("send Static3D pinch 1.5\nsend Static3D pinch 1.5");
        Near(2.25f, 2.25f, 2.25f, Obj("Static3D").transform.localScale);
        // reset3D restores unit scale and the cube's import rotation.
        More("send MessageReceiver reset3D");
        Near(1, 1, 1, Obj("Static3D").transform.localScale);
        Same(Quaternion.Euler(-90, 0, -180), model.localRotation);
    }

    [Fact]
    public void TouchesPassTheirThresholdsBeforeActing()
    {
        // A 20 px drag is below the turn threshold and leaves the import rotation unchanged.
        Run(StaticModel + "touch 500,500\ntouch 520,500");
        Transform model = Model("Static3D");
        Same(Quaternion.Euler(-90, 0, -180), model.localRotation);
        Quaternion before = model.rotation;
        // Going on to 560 turns the model 4 degrees about z, in the opposite sense to the pan
        // message.
        More("touch 560,500");
        Same(Quaternion.Euler(0, 0, -4) * before, model.rotation);

        // Spreading the fingers from 200 to 240 px apart does not scale; spreading them to 300 px
        // apart scales by 1.1.
        More("release\ntouch 400,1000 600,1000\ntouch 390,1000 630,1000");
        Near(1, 1, 1, Obj("Static3D").transform.localScale);
        More("touch 350,1000 650,1000");
        Near(1.1f, 1.1f, 1.1f, Obj("Static3D").transform.localScale);
        // pinch 0.1 shrinks the model to 0.1, and closing the fingers from 300 to 100 px apart
        // shrinks it once more to 0.01.
        More("release\nsend Static3D pinch 0.1\ntouch 400,1000 700,1000\ntouch 500,1000 600,1000");
        Near(0.01f, 0.01f, 0.01f, Obj("Static3D").transform.localScale);
    }

    [Fact]
    public void TwoFingersMoveContentUnderTheCameraAndStayLocked()
    {
        Run(StaticModel + UnderCamera);
        Transform static3D = Obj("Static3D").transform;
        // Under the camera, moving both fingers 100 px to the right shifts the content 0.1 along
        // the camera's right axis.
        Vector3 moved = static3D.position + Obj("ARCamera").transform.right * 0.1f;
        More("touch 400,1000 600,1000\ntouch 500,1000 700,1000");
        Near(moved.x, moved.y, moved.z, static3D.position);
        // Once a gesture has started as a move, spreading the fingers does not scale. After
        // release, a new spread scales by 1.1.
        More("touch 500,1000 800,1000");
        Near(1, 1, 1, static3D.localScale);
        More("release\ntouch 400,1000 600,1000\ntouch 400,1000 700,1000");
        Near(1.1f, 1.1f, 1.1f, static3D.localScale);
    }

    [Fact]
    public void TurnsFollowOrientationAndFrontCamera()
    {
        Run(StaticModel + "send OrientationController changeContentOrientation deviceLandscapeLeft");
        Transform model = Model("Static3D");
        Quaternion before = model.rotation;
        More("send Static3D pan 10,2");
        // In landscape left the same pan turns about x instead of z.
        Same(Quaternion.Euler(8, 0, 0) * before, model.rotation);

        // With the front camera, a rightward drag past the threshold turns +4 degrees about z, the
        // reverse of the back camera's -4.
        More("send ARCamera ConvertCameraDir 0\ntouch 500,500\ntouch 560,500");
        before = model.rotation;
        More("touch 600,500");
        Same(Quaternion.Euler(0, 0, 4) * before, model.rotation);
    }

    [Fact]
    public void DynamicModelMovesByMessageAndTouch()
    {
        Run("frames 1\nsend MessageReceiver onLoad3D " + ModelTests.Bundle + "\nframes 2\nsend OrientationController changeContentOrientation devicePortrait\nsend Dynamic3D move 10,2");
        Transform dynamic3D = Obj("Dynamic3D").transform;
        // move turns the loaded child 8 degrees about z relative to its parent.
        Same(Quaternion.Euler(0, 0, 8) * dynamic3D.rotation, Model("Dynamic3D").rotation);
        More("send Dynamic3D move_twoFinger 30,60\nsend Dynamic3D pinch 1.5");
        // Before the content is under the camera, move_twoFinger leaves the position at zero,
        // while pinch still scales.
        Near(0, 0, 0, dynamic3D.localPosition);
        Near(1.5f, 1.5f, 1.5f, dynamic3D.localScale);
        More(UnderCamera);
        Transform camera = Obj("ARCamera").transform;
        // Under the camera, move_twoFinger 30,60 shifts the content 0.1 along the camera's up axis
        // and 0.2 against its right axis.
        Vector3 expected = dynamic3D.position + camera.up * 0.1f + camera.right * -0.2f;
        More("send Dynamic3D move_twoFinger 30,60");
        Near(expected.x, expected.y, expected.z, dynamic3D.position);
        More("touch 400,1000 600,1000\ntouch 500,1000 700,1000");
        // A two-finger drag of 100 px to the right adds 0.1 along the camera's right axis.
        expected = expected + camera.right * 0.1f;
        Near(expected.x, expected.y, expected.z, dynamic3D.position);
        More("release\nsend MessageReceiver reset3D");
        // reset3D restores the position, the scale and the child's rotation.
        Near(0, 0, 0, dynamic3D.localPosition);
        Near(1, 1, 1, dynamic3D.localScale);
        Same(Quaternion.identity, Model("Dynamic3D").localRotation);
    }

    [Fact]
    public void HistoryModelTurnsMovesAndScales()
    {
        // The history scene is reached by waiting 0.6 s after the switch.
        Run("send Controller toHistoryScene\nwait 0.6\nsend HistoryModel LoadDynamic3D " + ModelTests.Bundle + "\nframes 2\nsend HistoryModel move 3,-5");
        Transform history = Obj("HistoryModel").transform;
        // move 3,-5 turns 5 degrees about x, with the larger vertical part choosing the axis.
        Same(Quaternion.Euler(5, 0, 0), Model("HistoryModel").rotation);
        More("send HistoryModel move_twoFinger 100,40\nsend HistoryModel currentType 1\nsend HistoryModel currentType x");
        // move_twoFinger 100,40 moves the model to (0.5, 0, -0.2) with no camera involved; the
        // currentType messages leave it there.
        Near(0.5f, 0, -0.2f, history.position);
        More("touch 400,1000 600,1000\ntouch 350,1000 650,1000\nrelease");
        // Spreading the touches from 200 to 300 px apart scales by 1.1.
        Near(1.1f, 1.1f, 1.1f, history.localScale);
        More("send HistoryModel pinch 1.5\nsend HistoryModel pinch 1.5\ntouch 400,1000 600,1000\ntouch 400,1100 600,1100\nrelease");
        // Two pinch messages give 1.1 × 2.25 = 2.475. A parallel two-finger drag 100 px down moves
        // z from -0.2 to -0.1 without scaling.
        Near(2.475f, 2.475f, 2.475f, history.localScale);
        Near(0.5f, 0, -0.1f, history.position);
        More("touch 500,500\ntouch 560,500");
        // A 60 px drag turns -6 degrees about z, on top of the earlier turn.
        Same(Quaternion.Euler(0, 0, -6) * Quaternion.Euler(5, 0, 0), Model("HistoryModel").rotation);
    }
}
