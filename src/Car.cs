/*
 * Moves a car along the points of its line and handles pickups on the way. Each FixedUpdate, while
 * the car is sent, not stopped and LevelManager.timeZero is false, TargetController steps it
 * toward the current point, advances the index on arrival and teleports it back to the first point
 * after the last one. Step length and arrival tolerance both scale with carSpeed,
 * Time.fixedDeltaTime and GameManager.manager.timerCarScale. CarIndex locates the car in its
 * line's car list, which the spacing helpers use to find the car ahead. Star and Gem triggers are
 * recorded on the line, and CloseRenderer hides the car after a delay.
 */
using DG.Tweening;
using UnityEngine;

public class Car : MonoBehaviour
{
    [Header("Car Settings")]
    public float originalCarSpeed;
    public float carSpeed = default;
    public bool carStop;
    public float distFrontCar;
    public bool carSent;
    public float speedUpSpeed;
    public float carCalibrateSpeed;

    [Header("Road Settings")]
    public ListManager.Line myLine;
    public int nextPositionIndex;

    [Header("Button Settings")]
    public GameObject myButton;
    public Vector2 direction;

    void Start()
    {
        // Index 0 is the line's start point, so the car first heads for the second point;
        // TeleportTo resets to the same value.
        nextPositionIndex = 1;
    }

    private void FixedUpdate()
    {
        if (!carStop && carSent && !LevelManager.timeZero)
        {   
            TargetController();
        }
    }

    void GoToPosition(Vector3 targetPosition)
    {
        direction = (targetPosition - transform.position).normalized;
        // Step length is carSpeed * fixedDeltaTime * timerCarScale, e.g. 2 * 0.02 * 1 = 0.04 units
        // per tick.
        transform.Translate(direction * carSpeed * Time.fixedDeltaTime * GameManager.manager.timerCarScale);
    }

    bool CheckNextTargetReach()
    {
        // Arrival tolerance is half of one step, so with the 0.04 step above the car counts as
        // arrived within 0.02 units of the point.
        return Vector2.Distance(transform.position, myLine.line[nextPositionIndex]) <
            carSpeed * Time.fixedDeltaTime * GameManager.manager.timerCarScale / 2;
    }

    void TargetController()
    {
        if (!CheckNextTargetReach())
        {
            GoToPosition(myLine.line[nextPositionIndex]);
        }
        else if (myLine.line.Count - 1 > nextPositionIndex)
        {
            // The point reached is not the last one, so the index advances and the car moves on in
            // the same tick.
            nextPositionIndex++;
            GoToPosition(myLine.line[nextPositionIndex]);
        }
        else
        {
            // The last point has been reached, so the car loops to the start: a four-point line
            // visits indexes 1, 2 and 3, then jumps to 0.
            TeleportTo(myLine.line[0]);
        }

    }

    void TeleportTo(Vector3 teleportPosition)
    {
        transform.position = teleportPosition;
        nextPositionIndex = 1;
    }

    public int CarIndex()
    {
        // Stays -1 when this car is not in myLine.cars; if it appears more than once, the last
        // match wins.
        int carIndex = -1;

        for (int i = 0; i < myLine.cars.Count; i++)
        {
            if (myLine.cars[i] == this.gameObject)
                carIndex = i;
        }

        return carIndex;
    }

    void CalibrateSpeed()
    {
        // The car at index 0 leads its line and has no car ahead to pace against.
        if (CarIndex() != 0)
        {
            if (carSent)
            {
                if (distFrontCar < CalcDistanceFrontCar())
                {
                    // The gap is wider than distFrontCar, so the speed rises above the original,
                    // e.g. original 2, current 2, fixedDeltaTime 0.02 and scale 1 give 2.04; the
                    // other branch gives 1.96.
                    carSpeed = originalCarSpeed + (carSpeed * Time.fixedDeltaTime * GameManager.manager.timerCarScale);
                }
                else
                {
                    carSpeed = originalCarSpeed - (carSpeed * Time.fixedDeltaTime * GameManager.manager.timerCarScale);
                }
            }
        }

    }

    float CalcDistanceFrontCar()
    {
        float distance = 0;
        if (CarIndex() != 0)
        {
            // When both cars head for the same point, the straight distance is used; otherwise the
            // gap is measured as this car's distance to its target plus the front car's distance
            // back from that same point.
            if (nextPositionIndex == myLine.cars[CarIndex() - 1].GetComponent<Car>().nextPositionIndex)
            {
                distance = Vector2.Distance(transform.position, myLine.cars[CarIndex() - 1].transform.position);
            }
            else
            {
                distance = (Vector2.Distance(transform.position, myLine.line[nextPositionIndex]) +
                       Vector2.Distance(myLine.cars[CarIndex() - 1].transform.position, myLine.line[nextPositionIndex]));
            }

        }
        return distance;
    }
    void OnTriggerEnter2D(Collider2D collider)
    {
        // Pickups count only while the item's SelfAnimation is not running, so an item already
        // flying away is not collected twice.
        if (collider.gameObject.tag == "Star" && !collider.GetComponent<SelfAnimation>().GetIsRunning)
        {
            myLine.collectedStars.Add(collider.gameObject);
            collider.gameObject.GetComponent<SelfAnimation>().FlyAnimation("star");

        }
        if (collider.gameObject.tag == "Gem" && !collider.GetComponent<SelfAnimation>().GetIsRunning)
        {
            myLine.collectedGems.Add(collider.gameObject);
            // Besides the line's own list, the gem's index is also added to the static
            // ListManager.gemIndexList.
            ListManager.gemIndexList.Add(collider.gameObject.GetComponent<Item>().gemIndex);
            collider.gameObject.GetComponent<SelfAnimation>().FlyAnimation("gem");
        }
    }

    void speedUpAllCars()
    {
        foreach (GameObject car in myLine.cars)
        {
            car.GetComponent<Car>().carSpeed = speedUpSpeed;
        }
    }

    public void DeleteCar()
    {
        Destroy(this.gameObject);
    }

    public void CloseRenderer()
    {
        // Invoke looks the method up by name, so the string must match CloseRendererIn; hiding
        // happens 0.2 s later.
        Invoke("CloseRendererIn", 0.2f);     
    }

    void CloseRendererIn()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        // Turning the collider off stops further trigger events; children 0 and 1 must each carry
        // a SpriteRenderer.
        GetComponent<Collider2D>().enabled = false;
        transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
    }
}
