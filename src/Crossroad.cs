/*
 * Tracks which car holds a crossroad and detects crashes there. A car whose line index is in
 * lineIndexes becomes the occupant on entering an empty crossroad. If a car from a different line
 * enters while it is held, all cars stop, the crash animation plays on both lines, and both lines
 * are deleted 0.8 s later. On exit, occupancy passes to the next car of the leaving car's line, or
 * clears and resumes the lines of stoppedCars. Update keeps crossroadLight on only while there is
 * an occupant.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crossroad : MonoBehaviour
{
    public GameObject occupant; 
    void Start()
    {
        CrossGameObject = this.gameObject;
    }
    public GameObject crossroadLight;
    [HideInInspector]
    public GameObject CrossGameObject;

    void Update()
    {
        if (occupant == null)
        {
            crossroadLight.SetActive(false);
        }
        else
        {
            crossroadLight.SetActive(true);
        }
    }

    public List<GameObject> stoppedCars = new List<GameObject>();
    public List<int> lineIndexes = new List<int>();

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Car")
        {
            if (lineIndexes.Contains(collision.gameObject.GetComponent<Car>().myLine.index))
            {                          
                if (occupant == null)
                {
                    occupant = collision.gameObject;
                }
                else if (occupant.GetComponent<Car>().myLine.index != collision.gameObject.GetComponent<Car>().myLine.index)
                {
                    // The entering car's line is passed first and the occupant's second; the ad
                    // count and fail count each grow by 0.5 per such crash.
                    StartCoroutine(CollisionCar(collision.GetComponent<Car>().myLine.index, occupant.GetComponent<Car>().myLine.index));
                    
                    AdsManager.adsCount += 0.5f;
                    TutorialManager.tutorialManager.NextAction(TutorialManager.TutorialAction.FailLine);
                    GameManager.failLineCount += 0.5f;
                }

            }
        }
    }

    IEnumerator CollisionCar(int index1, int index2)
    {
        ListManager.StopAllCars();
        ListManager.AnimateCarCrash(index1, index2);

        // The wait gives the crash animation time to play before both lines are removed.
        yield return new WaitForSeconds(0.8f);

        GameManager.timerList[0].DeleteLine(index1);
        GameManager.timerList[0].DeleteLine(index2);

    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Car")
        {          
            // The car leaving has a car behind it on a listed line, so occupancy passes to that
            // car. The last car, or a car from an unlisted line, falls to the else branch and
            // frees the crossroad.
            if ((collision.gameObject.GetComponent<Car>().CarIndex() < (collision.gameObject.GetComponent<Car>().myLine.cars.Count - 1)) && lineIndexes.Contains(collision.gameObject.GetComponent<Car>().myLine.index))
            {              
                occupant = collision.gameObject.GetComponent<Car>().myLine.cars[(collision.gameObject.GetComponent<Car>().CarIndex() + 1)];
            }
            else
            {
                occupant = null;
                ResumeStoppedCars();
                stoppedCars.Clear();
            }
        }
    }

    public void ResumeStoppedCars()
    {
        foreach (GameObject car in stoppedCars)
        {
            // Entries whose objects were destroyed compare equal to null in Unity and are skipped.
            if (car != null)
                ListManager.ResumeAllCarsAtLine(car.GetComponent<Car>().myLine);
        }
    }
}
