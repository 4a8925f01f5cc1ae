/*
 * Drives a vehicle built on wheel colliders. Each frame, Update reads device tilt into hori. Each
 * physics step, FixedUpdate turns hori into a front steer angle and vert into rear motor torque,
 * and derives currentSpeed from the rear-right rpm. LateUpdate then lowers front grip while that
 * speed is negative. Outside code feeds vert, hori and the brake state through updateVert,
 * updateSteerWheel and updateBrake. Touching a coin adds score, and hitting a block freezes both
 * bodies and shows game over.
 */
using UnityEngine;

public class VehicleController : MonoBehaviour
{
    public float maxTorque = 1f;
    public float decellerationSpeed = 30f;

    public Transform wheelFLTrans1;

    public Transform wheelFRTrans1;

    public Transform wheelFLTrans;

    public Transform wheelFRTrans;

    public Transform wheelRLTrans;

    public Transform wheelRRTrans;

    public WheelCollider wheelFL;

    public WheelCollider wheelFR;

    public WheelCollider wheelRL;

    public WheelCollider wheelRR;

    public float maxSpeed = 200f;

    public float currentSpeed;

    public float lowSpeedSteerAngle = 10f;

    public float highSpeedSteerAngle = 5f;

    public float lowestSpeedAtSteer = 20f;

    public float steerFactor = 25f;

    public GameObject carStr;
    public Camera UIcamera;
    public int moveDic = 1;

    public Vector3 fistpss;

    private float mySidewayFriction;

    private float myForwardFriction;

    private float slipSidewayFriction;

    private float slipForwardFriction;

    private WheelFrictionCurve WFCwheelFL;

    private WheelFrictionCurve WFCwheelFR;

    private WheelFrictionCurve WFCwheelRL;

    private WheelFrictionCurve WFCwheelRR;

    private bool startRotation;
    public GameObject mainCm;
    public GameObject secondInCm;
    public UILabel dlog;
    private int brkSt = -1;
    VehicleUI vhObj;
    int driveMode;
    public float hori;
    public float vert;
    private float disVal;

    private void Start()
    {
        GameConstant.currentObj = 0;
        // Only the y of the centre of mass is lowered, to -0.2, with x and z kept. A lower centre
        // makes the body less prone to tipping.
        rigidbody.mass = 1000f;
        Debug.Log(rigidbody.centerOfMass);
        rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, -0.2f, rigidbody.centerOfMass.z);
        SetValues();
        // An object named "code" with a VehicleUI must exist. The score, distance and game-over
        // calls all go through vhObj.
        vhObj = GameObject.Find("code").GetComponent<VehicleUI>();
    }

    private void SetValues()
    {
        // The rear-right stiffness is taken as the normal grip that ReverseSlip restores. The slip
        // values are the much lower grip used in reverse.
        myForwardFriction = wheelRR.forwardFriction.stiffness;
        mySidewayFriction = wheelRR.sidewaysFriction.stiffness;
        slipForwardFriction = 0.08f;
        slipSidewayFriction = 0.04f;
    }

    private void ReverseSlip()
    {
        // This runs every LateUpdate, so front grip follows the sign of the last computed speed
        // frame by frame.
        if (currentSpeed < 0f)
        {
            SetFrontSlip(slipForwardFriction, slipSidewayFriction);
        }
        else
        {
            SetFrontSlip(myForwardFriction, mySidewayFriction);
        }
    }

    private void SetRearSlip(float currentForwardFriction, float currentSidewayFriction)
    {
        WFCwheelRR = wheelRR.forwardFriction;
        WFCwheelRL = wheelRL.forwardFriction;
        WFCwheelRL.stiffness = currentForwardFriction;
        WFCwheelRR.stiffness = currentForwardFriction;
        WFCwheelRR.stiffness = currentSidewayFriction;
        WFCwheelRL.stiffness = currentSidewayFriction;
    }

    private void SetFrontSlip(float currentForwardFriction, float currentSidewayFriction)
    {
        // WheelFrictionCurve is a struct, so each curve is copied, changed and assigned back.
        // Without that assignment the collider keeps its old stiffness.
        WFCwheelFL = wheelFL.forwardFriction;
        WFCwheelFR = wheelFR.forwardFriction;
        WFCwheelFR.stiffness = currentForwardFriction;
        WFCwheelFL.stiffness = currentForwardFriction;
        wheelFL.forwardFriction = WFCwheelFL;
        wheelFR.forwardFriction = WFCwheelFR;
        WFCwheelFL = wheelFL.sidewaysFriction;
        WFCwheelFR = wheelFR.sidewaysFriction;
        WFCwheelFL.stiffness = currentSidewayFriction;
        WFCwheelFR.stiffness = currentSidewayFriction;
        wheelFL.sidewaysFriction = WFCwheelFL;
        wheelFR.sidewaysFriction = WFCwheelFR;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "coin")
        {
            // The coin is deactivated on pickup, so it cannot trigger a second score.
            col.gameObject.SetActive(false);
            vhObj.updateScore();
        }
    }
    private void OnCollisionEnter(Collision col)
    {

        Debug.Log("OnCollisionEnter" + col.gameObject.name);
        if (col.gameObject.tag == "block")
        {
            // Both bodies become kinematic, which stops physics from moving either one after the
            // crash.
            col.gameObject.rigidbody.isKinematic = true;
            gameObject.rigidbody.isKinematic = true;
            vhObj.showGameOver();
        }
        else if (col.gameObject.tag == "sideCollider")
        {
            // A hit on a side collider snaps the car back to zero rotation, straightening it.
            gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
    public float MapK(float fromMin, float fromMax, float value, float toMin, float toMax)
    {
        // Linear remap of value from [fromMin, fromMax] onto [toMin, toMax]; an empty from range divides by zero.
        // Example: MapK(-0.4, 0.4, 0.2, -1, 1) = 0.5.
        float scale = (toMax - toMin) / (fromMax - fromMin);
        return (value - fromMin) * scale + toMin;
    }
    private void GetInput()
    {

        float limit = 0.15f;
        float maxx = 0.4f;
        float maxy = 1f;
        // Floor rounds down, so the tilt is not symmetric. A tilt of 0.05 becomes 0, but -0.05
        // becomes -0.1. Tilt 0.13 becomes 0.1 and maps to 0.25.
        float rot = Mathf.Floor(Input.acceleration.x * 10f) / 10f;
        hori = MapK(-maxx, maxx, rot, -maxy, maxy);
        // Values of 0.15 or less in size count as no steering. A tilt past ±0.4 maps beyond ±1 and
        // is clamped.
        hori = Mathf.Clamp(Mathf.Abs(hori) > limit ? hori : 0f, -maxy, maxy);
    }

    private void FixedUpdate()
    {
        wheelPosition();
        // Lerp clamps its factor to 0..1. So the steer limit is 10° when standing, 7.5° at 10 m/s,
        // and 5° at 20 m/s and above, before it is scaled by hori.
        float speedFactor = rigidbody.velocity.magnitude / lowestSpeedAtSteer;
        float currentSteerAngle = Mathf.Lerp(lowSpeedSteerAngle, highSpeedSteerAngle, speedFactor);
        currentSteerAngle *= hori;
        wheelFL.steerAngle = currentSteerAngle;
        wheelFR.steerAngle = currentSteerAngle;
        // With radius 0.5 and 100 rpm this gives 6·0.5·100·60/1000 = 18. Negative rpm gives a
        // negative speed when reversing.
        currentSpeed = 6f * wheelFL.radius * wheelRR.rpm * 60f / 1000f;
        currentSpeed = Mathf.Round(currentSpeed);
        if (currentSpeed <= maxSpeed)
        {
            // Torque is applied only when vert is exactly 1 or -1 and the speed is within
            // ±maxSpeed. Every other case cuts the motor.
            if (vert == 1f || vert == -1f)
            {
                if (currentSpeed >= -maxSpeed)
                {
                    wheelRR.brakeTorque = 0f;
                    wheelRL.brakeTorque = 0f;
                    // GameConstant.moveDic multiplies the torque, so its sign flips the drive
                    // direction.
                    wheelRR.motorTorque = maxTorque * vert * GameConstant.moveDic;
                    wheelRL.motorTorque = maxTorque * vert * GameConstant.moveDic;
                    // Distance grows by 0.01 × speed on every physics step, and it falls while the
                    // speed is negative.
                    disVal += 0.01f * currentSpeed;
                    vhObj.updateDis(disVal);
                }
                else
                {
                    wheelRR.motorTorque = 0f;
                    wheelRL.motorTorque = 0f;
                    // brkSt starts at -1. Coasting therefore adds no brake until updateBrake(1) is
                    // called.
                    if (brkSt == 1)
                    {
                        wheelRR.brakeTorque = decellerationSpeed;
                        wheelRL.brakeTorque = decellerationSpeed;
                    }
                }
            }
            else
            {
                wheelRR.motorTorque = 0f;
                wheelRL.motorTorque = 0f;
                if (brkSt == 1)
                {
                    wheelRR.brakeTorque = decellerationSpeed;
                    wheelRL.brakeTorque = decellerationSpeed;
                }
            }
        }
        else
        {
            wheelRR.motorTorque = 0f;
            wheelRL.motorTorque = 0f;
            if (brkSt == 1)
            {
                wheelRR.brakeTorque = decellerationSpeed;
                wheelRL.brakeTorque = decellerationSpeed;
            }
        }
    }
    public void updateBrake(int status)
    {
        brkSt = status;
        if (status == 0)
        {
            // The brake is a one-off value that grows with speed: at speed 30 and moveDic 1 it is
            // 80. FixedUpdate resets it to 0 the next time it drives.
            wheelRR.brakeTorque = 50f + (currentSpeed * GameConstant.moveDic);
            wheelRL.brakeTorque = 50f + (currentSpeed * GameConstant.moveDic);
        }
    }
    public void updateVert(float val)
    {
        vert = val;
    }
    public void updateSteerWheel(float val)
    {
        hori = val;
    }
    private void wheelPosition()
    {
        // Each mesh sits at its collider and spins by the collider's rpm over the step; the front pivots
        // turn to the steer angle.
        wheelFLTrans.position = wheelFL.transform.position;
        wheelFRTrans.position = wheelFR.transform.position;
        wheelRLTrans.position = wheelRL.transform.position;
        wheelRRTrans.position = wheelRR.transform.position;
        // rpm/60·360·deltaTime is the number of degrees turned this step. For example, 120 rpm at
        // a 0.02 s step gives 14.4°.
        wheelFLTrans.Rotate(wheelFL.rpm / 60f * 360f * Time.deltaTime, 0f, 0f);
        wheelFRTrans.Rotate(wheelFR.rpm / 60f * 360f * Time.deltaTime, 0f, 0f);
        wheelRLTrans.Rotate(wheelRL.rpm / 60f * 360f * Time.deltaTime, 0f, 0f);
        wheelRRTrans.Rotate(wheelRR.rpm / 60f * 360f * Time.deltaTime, 0f, 0f);
        wheelFLTrans1.localEulerAngles = new Vector3(0f, wheelFL.steerAngle, 0f);
        wheelFRTrans1.localEulerAngles = new Vector3(0f, wheelFR.steerAngle, 0f);
    }

    private void Update()
    {
        // Tilt is read every frame and written over hori.
        GetInput();
    }

    private void LateUpdate()
    {
        // Runs after Update and uses the currentSpeed from the latest physics step.
        ReverseSlip();
    }
}
