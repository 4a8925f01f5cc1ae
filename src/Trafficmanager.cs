/*
 * Keeps a pool of five traffic cars, created inactive by startTraffic, and releases one every
 * eight seconds at the first start point. manageNext waits and then calls GenerateCarOnTrack,
 * which starts manageNext again until GameConstant.gameFinish is set, so the two form a timed
 * loop. OfflineCar deactivates a car by name, returning it to the pool. LateUpdate keeps this
 * object 30 units ahead of the bike along z.
 */
using System.Collections;
using UnityEngine;

public class Trafficmanager : MonoBehaviour
{
    public GameObject[] startPoint;
    public GameObject carIns;
    public GameObject bike;
    private bool side;
    private GameObject[] carArr = new GameObject[20];

    private void Start()
    {
    }

    private IEnumerator manageNext()
    {
        yield return new WaitForSeconds(8f);
        GenerateCarOnTrack();
    }

    public void setVehicle(GameObject obj) { bike = obj; }

    public void startTraffic()
    {
        for (int i = 0; i < 5; i++)
        {
            // The cars are named car0 to car4 so OfflineCar can find them with GameObject.Find.
            // Set bike before this runs, because it is handed to each car here.
            carArr[i] = (GameObject)Instantiate(carIns);
            carArr[i].name = "car" + i;
            carArr[i].SetActive(false);
            carArr[i].GetComponent<CarMoveAI>().setVehicle(bike);
        }
        StartCoroutine("manageNext");
    }

    private void GenerateCarOnTrack()
    {
        for (int i = 0; i < 5; i++)
        {
            // Only the first inactive car is released. If all five are active, this round spawns
            // nothing, but the loop still goes on.
            if (!carArr[i].activeSelf)
            {
                carArr[i].SetActive(true);
                carArr[i].transform.position = startPoint[0].transform.position;
                carArr[i].GetComponent<CarMoveAI>().startMoveCar(startPoint[0].transform.position, 10f);
                break;
            }
        }
        if (!GameConstant.gameFinish)
        {
            StartCoroutine("manageNext");
        }
    }
    public void OfflineCar(string carName)
    {
        // Back to the pool: GenerateCarOnTrack releases it again.
        GameObject.Find(carName).SetActive(false);
    }

    private void LateUpdate()
    {
        if (bike != null)
        {
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, bike.transform.position.z + 30f);

        }
    }
}
