using UnityEngine;

/// <summary>
/// Drives a traffic car along z and hands it back to the pool once the vehicle has left it behind.
/// </summary>
public class CarMoveAI : MonoBehaviour
{
    private GameObject bike;
    private Trafficmanager trafObj;

    private void Start()
    {
        trafObj = GameObject.Find("traffic").GetComponent<Trafficmanager>();
    }

    public void setVehicle(GameObject obj) { bike = obj; }

    public void startMoveCar(Vector3 pos, float speed)
    {
        transform.position = pos;
        // Through the rigidbody, so that the crash's freeze stops it.
        rigidbody.velocity = new Vector3(0f, 0f, speed);
    }

    private void LateUpdate()
    {
        if (bike.transform.position.z - transform.position.z > 30f)
        {
            trafObj.OfflineCar(gameObject.name);
        }
    }
}
