/*
 * Builds a row of sprite pieces, one per entry in GameManager.timerList. Each piece is tinted with
 * its entry's sprite colour, and the row is centred under a parent placed at the camera's x.
 * CreateProgressBar fills a static array that the static Activate and Disable methods index with
 * 1-based positions, so they work only after a bar has been built and act on the most recent one.
 * Each piece's first child carries the colour, and that child's own first child is the tick mark.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
    [Header("Pieces")]
    [SerializeField]
    private GameObject leftPiece;
    [SerializeField]
    private GameObject middlePiece;
    [SerializeField]
    private GameObject rightPiece;
    [SerializeField]
    private GameObject onePiece;
    [Header("ParentObject")]
    public GameObject progressBarParent;
    /// <summary>
    /// Static, so it is shared by every ProgressBar and replaced on each CreateProgressBar call.
    /// </summary>
    private static GameObject[] pieces;
    public static float leftToCenter;
    /// <summary>
    /// Spacing between consecutive piece centres from the second piece on; the centring step below
    /// also uses it as the width of each extra piece.
    /// </summary>
    private float gridSize = 0.7916667f;
    /// <summary>
    /// Set in Start; UIAnimation.AnimateProgressBar reaches the bar's parent through this
    /// reference.
    /// </summary>
    public static ProgressBar progressBar = null;
    // Start is called before the first frame update
    private void Start()
    {
        progressBar = this;
    }
    public void CreateProgressBar(Vector2 leftPos)
    {
        
        //First get the timer-list count.
        var tList = GameManager.timerList;
        int tCount = tList.Count;

        if (tCount == 0)
        {
            Debug.Log("Timer list is empty!");
            return;
        }

        pieces = new GameObject[tCount];

        //Create left piece first. Create middle pieces after according to list count. Careful with one-ball bar.
        if (tCount > 1)
        {
            // A single-entry list gets the one-piece sprite instead of a left cap, and the loop
            // below then adds nothing.
            pieces[0] = Instantiate(leftPiece);
        }
        else
        {
            pieces[0] = Instantiate(onePiece);
        }

        // Shifts the given point half a unit right and down. Only its y reaches the parent's
        // height, because pieces are placed at y 0 and lifted to the parent's y in the final loop.
        leftPos = new Vector2(leftPos.x + 0.5f, leftPos.y - 0.5f);

        progressBarParent.transform.position = new Vector3(Camera.main.transform.position.x, leftPos.y, 0);

        //Put pieces in order
        pieces[0].transform.position = new Vector2(leftPos.x, 0);

        pieces[0].transform.SetParent(progressBarParent.transform);
        //Set color
        pieces[0].transform.GetChild(0).GetComponent<SpriteRenderer>().color =
                tList[0].GetComponent<SpriteRenderer>().color;

        // Piece i sits at leftPos.x + 0.5 + (2i - 1) * gridSize / 2; for i = 2 that is about 0.5 +
        // 3 * 0.396 = 1.69 right of the left piece. With two entries the second piece is the right
        // cap; with more, only the last one is.
        for (int i = 1; i < tCount; i++)
        {
                
            if (i != (tCount - 1) && tCount != 2)
            {
                pieces[i] = Instantiate(middlePiece);
            }
            else
            {
                pieces[tCount - 1] = Instantiate(rightPiece);
            }


            if (i == 1)
            {
                pieces[i].transform.position = new Vector2(leftPos.x + 0.5f + gridSize / 2, 0);
            }
            else
            {
                pieces[i].transform.position = new Vector2(leftPos.x + 0.5f + ((i * 2) - 1) * gridSize / 2, 0);
            }
            
            pieces[i].transform.SetParent(progressBarParent.transform);
            //Set color
            pieces[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color =
                tList[i].GetComponent<SpriteRenderer>().color;
        }
        // mid is half the bar's span, counted as one unit for the end piece plus gridSize per
        // extra piece. For example, three entries give (1 + 1.583) / 2 ≈ 1.29, which is subtracted
        // from every x. Subtracting the negated parent y raises each piece to the parent's height.
        float mid = (1 + gridSize * (tCount - 1)) / 2;
        for (int i = 0; i < tCount; i++)
        {
            pieces[i].transform.position -= new Vector3(mid, -progressBarParent.transform.position.y, 0);
        }

        Camera.main.GetComponent<Animator>().SetTrigger("FireCamera");
    }

    public static void ActivatePiece(int index)
    {
        // index is 1-based, so index 1 shows the first piece's coloured child.
        pieces[index - 1].transform.GetChild(0).gameObject.SetActive(true);
    }

    public static void DisablePiece(int index)
    {
        pieces[index - 1].transform.GetChild(0).gameObject.SetActive(false);
        // Hiding the tick along with the coloured child means no tick shows when the piece is
        // turned back on.
        pieces[index - 1].transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
    }

    public static void ActivateTick(int index)
    {
        pieces[index - 1].transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
    }

    public static void DisableTick(int index)
    {
        pieces[index - 1].transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
    }
}
