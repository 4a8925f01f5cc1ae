/*
 * Each test gets a fresh scene from Game.Build, plays it in 0.02 s frames through Game.Play and
 * checks the vehicle, the labels and the pooled traffic cars. Input.acceleration and GameConstant
 * are static and carry over from one test to the next, and the constructor clears only gameFinish,
 * which Build leaves as it is.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    VehicleController v;
    VehicleUI ui;

    public GameTests()
    {
        GameConstant.gameFinish = false;
        v = Game.Build();
        ui = GameObject.Find("code").GetComponent<VehicleUI>();
    }

    void Play(float seconds, float rpm)
    {
        // At 50 frames a simulated second, 0.02 s is a single frame and 0.06 s is three.
        for (int i = 0; i < seconds * 50f; i++)
        {
            Game.Play(v, rpm);
        }
    }

    static GameObject Car(int i) { return GameObject.all.First(g => g.name == "car" + i); }

    [Fact]
    public void StartSetsUpTheVehicle()
    {
        // The stale value 3 and the changed rear stiffness show that the first frame resets
        // currentObj and copies the rear wheel's forward grip to the front.
        GameConstant.currentObj = 3;
        v.wheelRR.forwardFriction.stiffness = 2f;
        Play(0.02f, 0f);
        Assert.Equal(0, GameConstant.currentObj);
        Assert.Equal(1000f, v.rigidbody.mass);
        Assert.Equal(-0.2f, v.rigidbody.centerOfMass.y);
        Assert.Equal(2f, v.wheelFL.forwardFriction.stiffness);
    }

    [Fact]
    public void TiltTurnsTheFrontWheelsLessAsSpeedGrows()
    {
        // With a tilt of 0.27, the expected angle is 5 degrees at rest and 3.125 once the wheels
        // turn at 300 rpm.
        Input.acceleration.x = 0.27f;
        Play(0.04f, 0f);
        Assert.Equal(5f, v.wheelFR.steerAngle, 3);
        Play(0.04f, 300f);
        Assert.Equal(3.125f, v.wheelFL.steerAngle, 3);
    }

    [Theory]
    [InlineData(-0.27f, -0.75f)]
    [InlineData(0.05f, 0f)]
    [InlineData(0.6f, 1f)]
    public void TiltIsFlooredCentredAndCapped(float tilt, float hori)
    {
        // The rows expect a small tilt of 0.05 to give no steering and a large one of 0.6 to stop
        // at 1.
        Input.acceleration.x = tilt;
        Play(0.02f, 0f);
        Assert.Equal(hori, v.hori, 3);
    }

    [Fact]
    public void DriveButtonDrivesTheRearWheelsAndCountsDistance()
    {
        v.maxTorque = 500f;
        Play(1f, 300f);
        Assert.Equal(54f, v.currentSpeed);
        Assert.Equal(500f, v.wheelRL.motorTorque);
        Assert.Equal("27", ui.disLabel.text);
    }

    [Fact]
    public void BrakeHoldsWhileCoastingAndReleasesWithSpeed()
    {
        Play(0.1f, 300f);
        v.updateBrake(0);
        // The 104 is read right after 0.1 s at 300 rpm, with no frame played since updateBrake(0).
        Assert.Equal(104f, v.wheelRR.brakeTorque);
        v.updateVert(0.5f);
        v.updateBrake(1);
        Play(0.02f, 300f);
        Assert.Equal(0f, v.wheelRR.motorTorque);
        Assert.Equal(30f, v.wheelRL.brakeTorque);
        v.updateVert(1f);
        Play(0.02f, 300f);
        Assert.Equal(0f, v.wheelRR.brakeTorque);
    }

    [Fact]
    public void CoinIsHiddenAndScored()
    {
        Play(4f, 300f);
        Assert.Equal("1", ui.scoreLabel.text);
        Assert.False(GameObject.all.First(g => g.tag == "coin").activeSelf);
    }

    [Fact]
    public void CrashIntoTrafficFreezesBothAndEndsTraffic()
    {
        Play(8.1f, 0f);
        // The first car is out by 8.1 s; moving the vehicle onto it makes the next frame see a new
        // contact with its "block" tag and send OnCollisionEnter.
        v.transform.position = Car(0).transform.position;
        Play(16f, 0f);
        Assert.True(v.rigidbody.isKinematic && Car(0).rigidbody.isKinematic);
        Assert.True(ui.gameOver.activeSelf && GameConstant.gameFinish);
        Assert.False(Car(2).activeSelf);
    }

    [Fact]
    public void SideWallSetsTheVehicleUpright()
    {
        v.transform.rotation = Quaternion.Euler(0f, 40f, 20f);
        // The wall is made at the origin with no parent, so the next frame finds it within 2 units
        // of the vehicle.
        new GameObject("wall") { tag = "sideCollider" };
        Play(0.02f, 0f);
        Assert.Equal(new Vector3(), v.transform.localEulerAngles);
    }

    [Fact]
    public void ReversingLowersTheFrontGripAndDrivingForwardRestoresIt()
    {
        Play(0.02f, -100f);
        Assert.Equal(0.08f, v.wheelFL.forwardFriction.stiffness);
        Assert.Equal(0.04f, v.wheelFR.sidewaysFriction.stiffness);
        Play(0.02f, 300f);
        Assert.Equal(1f, v.wheelFR.forwardFriction.stiffness);
        Assert.Equal(1f, v.wheelFL.sidewaysFriction.stiffness);
    }

    [Fact]
    public void WheelMeshesSpinWithRpmAndPivotsTurnWithSteering()
    {
        Input.acceleration.x = 0.27f;
        Play(0.06f, 300f);
        Assert.Equal(0.8f, v.wheelRRTrans.position.x);
        // 300 rpm is 5 turns a second, or 1800 degrees, which is 36 degrees in a 0.02 s frame and
        // 108 after three.
        Assert.Equal(108f, v.wheelFLTrans.localEulerAngles.x, 3);
        Assert.Equal(v.wheelFR.steerAngle, v.wheelFRTrans1.localEulerAngles.y);
    }

    [Fact]
    public void TrafficReleasesOneCarEveryEightSecondsWhileOneIsFree()
    {
        // With rpm 0 the vehicle never gets ahead of the cars, so CarMoveAI hands none back and
        // only the manual OfflineCar call frees one.
        Play(8.1f, 0f);
        Assert.Equal(3f, Car(0).transform.position.x);
        Assert.Equal(10f, Car(0).rigidbody.velocity.z);
        Assert.False(Car(1).activeSelf);
        Play(40f, 0f);
        Assert.All(Enumerable.Range(0, 5), i => Assert.True(Car(i).activeSelf));
        GameObject.Find("traffic").GetComponent<Trafficmanager>().OfflineCar("car2");
        Play(8f, 0f);
        Assert.True(Car(2).activeSelf);
    }

    [Fact]
    public void TrafficStaysThirtyAheadOfTheVehicle()
    {
        Play(1f, 300f);
        Assert.Equal(v.transform.position.z + 30f, GameObject.Find("start point").transform.position.z, 3);
    }

    [Fact]
    public void CarLeftBehindGoesBackToThePoolAndIsReleasedAgain()
    {
        // The vehicle keeps gaining on car0, which moves at 10, until it is more than 30 past it;
        // then CarMoveAI's LateUpdate returns it, and within 3.1 s it is out again.
        Play(21f, 300f);
        Assert.False(Car(0).activeSelf);
        Play(3.1f, 300f);
        Assert.True(Car(0).activeSelf);
    }

    [Fact]
    public void StartPlaysTheScene()
    {
        StringWriter output = new StringWriter();
        // Output stays redirected to this writer after the test; only the lines with "speed" are
        // counted.
        Console.SetOut(output);
        // 30 s means one printed line a second, so lines[4] is the fifth second, lines[9] the
        // tenth and lines[29] the last.
        Game.Main(new[] { "30", "0.27", "300" });
        string[] lines = output.ToString().Split('\n').Where(l => l.Contains("speed")).ToArray();
        Assert.Equal(30, lines.Length);
        Assert.Contains("score 1", lines[4]);
        Assert.Contains("cars out 1", lines[9]);
        Assert.Contains("game over True", lines[29]);
    }
}
