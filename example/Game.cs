// The start: plays the scene that Unity would load. dotnet run -- SECONDS TILT RPM
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Game
{
    /// <summary>
    /// The tagged objects that were within reach after the last frame; Play compares with it, so
    /// each contact sends its message once on entering and not again while it stays near.
    /// </summary>
    static List<GameObject> touching;

    public static void Main(string[] args)
    {
        // The arguments are seconds, tilt and rpm in that order, and the tilt becomes the x of the
        // phone's acceleration; fewer than three arguments throw here.
        float seconds = float.Parse(args[0]), rpm = float.Parse(args[2]);
        Input.acceleration = new Vector3(float.Parse(args[1]), 0f, 0f);
        VehicleController v = Build();
        VehicleUI ui = GameObject.Find("code").GetComponent<VehicleUI>();
        // A frame is 0.02 s of game time, 50 a second: 30 seconds is 1500 frames, with a line
        // printed after every 50th, 30 lines in all.
        for (int frame = 1; frame <= seconds * 50f; frame++)
        {
            Play(v, rpm);
            if (frame % 50 == 0)
            {
                Console.WriteLine($"{frame / 50,3}s  speed {v.currentSpeed}  steer {v.wheelFL.steerAngle:0.00}  distance {ui.disLabel.text}  score {ui.scoreLabel.text}  "
                    + $"cars out {GameObject.all.Count(g => g.activeSelf && g.name.StartsWith("car"))}  game over {ui.gameOver.activeSelf}");
            }
        }
    }

    // Builds the scene's objects with their inspector fields set, then starts as the game does.
    public static VehicleController Build()
    {
        // Clearing the scene first lets Build run again in one process, as each test does;
        // GameConstant is not touched here.
        PlayerLoop.Reset();
        touching = new List<GameObject>();
        VehicleUI ui = Make("code").AddComponent<VehicleUI>();
        ui.scoreLabel = Make("score").AddComponent<UILabel>();
        ui.disLabel = Make("distance").AddComponent<UILabel>();
        ui.scoreLabel.text = ui.disLabel.text = "0";
        ui.gameOver = Make("game over");
        ui.gameOver.SetActive(false);

        GameObject car = Make("vehicle");
        car.AddComponent<Rigidbody>();
        VehicleController v = car.AddComponent<VehicleController>();
        // The wheels are children of the car, so their positions follow it at 0.8 to each side and
        // 1.3 ahead or behind.
        v.wheelFL = Make("wheelFL", -0.8f, 1.3f, parent: car).AddComponent<WheelCollider>();
        v.wheelFR = Make("wheelFR", 0.8f, 1.3f, parent: car).AddComponent<WheelCollider>();
        v.wheelRL = Make("wheelRL", -0.8f, -1.3f, parent: car).AddComponent<WheelCollider>();
        v.wheelRR = Make("wheelRR", 0.8f, -1.3f, parent: car).AddComponent<WheelCollider>();
        v.wheelFLTrans1 = Make("pivotFL").transform;
        v.wheelFRTrans1 = Make("pivotFR").transform;
        v.wheelFLTrans = Make("meshFL").transform;
        v.wheelFRTrans = Make("meshFR").transform;
        v.wheelRLTrans = Make("meshRL").transform;
        v.wheelRRTrans = Make("meshRR").transform;

        Trafficmanager traffic = Make("traffic").AddComponent<Trafficmanager>();
        // The start point is a child of the traffic object at x = 3, so it moves with that object.
        traffic.startPoint = new[] { Make("start point", 3f, 0f, parent: traffic.gameObject) };
        // The prefab, an asset outside the scene.
        traffic.carIns = Make("traffic car", tag: "block");
        traffic.carIns.AddComponent<Rigidbody>();
        traffic.carIns.AddComponent<CarMoveAI>();
        // While inactive, the prefab gets no messages or physics steps and never counts as a
        // contact in Play.
        traffic.carIns.SetActive(false);
        Make("coin", 0f, 50f, "coin").AddComponent<Collider>();
        Make("block", 0f, 400f, "block").AddComponent<Rigidbody>();

        // These calls come before any frame, so each behaviour's Start runs only in the first
        // Play.
        traffic.setVehicle(car);
        traffic.startTraffic();
        v.updateVert(1f);
        return v;
    }

    static GameObject Make(string name, float x = 0f, float z = 0f, string tag = "Untagged", GameObject parent = null)
    {
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.parent = parent?.transform;
        g.transform.localPosition = new Vector3(x, 0f, z);
        return g;
    }

    // One frame, with the wheel physics (speed in km/h) and the contacts (within 2 units) that the stand-in leaves out.
    public static void Play(VehicleController v, float rpm)
    {
        foreach (WheelCollider w in new[] { v.wheelFL, v.wheelFR, v.wheelRL, v.wheelRR })
        {
            // A frozen, kinematic vehicle reports its wheels as standing still, whatever rpm was
            // asked.
            w.rpm = v.rigidbody.isKinematic ? 0f : rpm;
        }
        // currentSpeed is in km/h and the physics step wants units a second: 54 km/h becomes 15,
        // or 0.3 units in one frame, using last frame's speed.
        v.rigidbody.velocity = new Vector3(0f, 0f, v.currentSpeed / 3.6f);
        PlayerLoop.Frame();
        Vector3 p = v.transform.position;
        // A contact is any active, tagged object within 2 units in both x and z, with height
        // ignored, so untagged parts such as the wheels and labels never count.
        List<GameObject> near = GameObject.all.Where(g => g.activeSelf && g.tag != "Untagged" && Math.Abs(g.transform.position.x - p.x) < 2f && Math.Abs(g.transform.position.z - p.z) < 2f).ToList();
        foreach (GameObject g in near.Except(touching))
        {
            // A coin is a trigger; anything else collides.
            v.gameObject.SendMessage(g.tag == "coin" ? "OnTriggerEnter" : "OnCollisionEnter", g.tag == "coin" ? g.GetComponent<Collider>() : new Collision { gameObject = g });
        }
        touching = near;
    }
}
