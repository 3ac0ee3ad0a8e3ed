/*
 * Coroutine and DOTween animations for stars, gems, buttons, clock hands and timer ticks, each
 * started through a public method on the object it moves. A coroutine that checks isRunning exits
 * at once if the flag is already set; StartClock instead stops every coroutine on the component.
 * MoveGems and ExpShrAnim communicate through the static fireExpandShrink flag: an instance
 * waiting in ExpShrAnim pulses once any gem finishes its flight. The pop-up and progress scalings
 * call StageControl.RestoreContent when they end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SelfAnimation : MonoBehaviour
{
    /// <summary>
    /// unitMove is the fly speed in units per second and deltaMovement the rise height, so a flight
    /// lasts about 2 / 4 = 0.5 s.
    /// </summary>
    private float unitMove = 4f;
    private float deltaMovement = 2f;
    private bool isRunning;
    public bool tickReady;
    private float posX;
    private float posY;
    private float posZ;
    private string defaultObjectLayer;
    public bool doNotDisable;
    public bool expshr;
    /// <summary>
    /// Static, so one finished gem flight releases every instance waiting in ExpShrAnim, not just
    /// one.
    /// </summary>
    private static bool fireExpandShrink = false;
    public bool GetIsRunning { get { return isRunning; } }

    public void FlyAnimation(string type)
    {
        // Position and sorting layer are saved so Flying can put them back; the collider stays off
        // until that restore at the end of Flying.
        posX = transform.position.x;
        posY = transform.position.y;
        posZ = transform.position.z;
        defaultObjectLayer = GetComponent<SpriteRenderer>().sortingLayerName;
        transform.GetComponent<CircleCollider2D>().enabled = false;

        this.StartCoroutine(Flying(type));
    }

    private IEnumerator Flying(string type)
    {
        if (isRunning)
        {
            yield break;
        }
        isRunning = true;

        // The alpha written each frame comes from the previous frame's travel fraction. The seed
        // unitMove / deltaMovement = 2 gives the first frame an alpha of -1, and the alpha then
        // falls toward 0 as the object rises 2 units.
        float lastPosY = posY;
        float unitAlpha = unitMove / deltaMovement;

        GetComponent<SpriteRenderer>().sortingLayerName = "TopLayer";

        if (type == "star")
        {
            GameManager.manager.GetComponent<UIControl>().CalculateStar(1);
        }
        else if (type == "gem")
        {
            GameManager.manager.GetComponent<UIControl>().CalculateGem(1);
        }

        while (true)
        {
            float movement = Time.deltaTime * unitMove;
            lastPosY += movement;
            transform.position = new Vector3(posX, lastPosY + movement, -5f);
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, (1 - unitAlpha));
            unitAlpha = (lastPosY - posY) / deltaMovement;
            if (unitAlpha < 0f)
            {
                unitAlpha = 0f;
            }
            if (lastPosY - posY >= deltaMovement)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // The object returns to its saved position, colour and layer before being hidden, so a
        // reused object starts from its original state.
        transform.position = new Vector3(posX, posY, posZ);
        transform.GetComponent<CircleCollider2D>().enabled = true;
        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        GetComponent<SpriteRenderer>().sortingLayerName = defaultObjectLayer;

        if (type == "star")
        {
            GameManager.manager.GetComponent<UIControl>().SetStar(1);
        }
        else if (type == "gem")
        {
            GameManager.manager.GetComponent<UIControl>().SetGem(1);
        }

        // doNotDisable is cleared either way, so it keeps the object active for one flight only.
        if (doNotDisable == false)
        {
            this.gameObject.SetActive(false);
        }
        doNotDisable = false;

        isRunning = false;
    }

    public void Collect()
    {
        // The target is the parent's third child, taken by its anchoredPosition.
        var vEnd = transform.parent.GetChild(2).GetComponent<RectTransform>().anchoredPosition;

        var vStart = GetComponent<RectTransform>().anchoredPosition;

        this.StartCoroutine(MoveGems(vStart, vEnd));
    }

    private IEnumerator MoveGems(Vector2 v_start, Vector2 v_end)
    {

        if (isRunning)
        {
            yield break;
        }
        isRunning = true;

        float numOfSteps = 30;

        float unitAlpha = 0f;

        while (true)
        {
            var pos = GetComponent<RectTransform>().anchoredPosition;

            // Each frame moves 1/30 of the start-to-end distance per 0.01 s of frame time, so the
            // trip takes about 0.3 s at any frame rate; alpha falls on the same schedule.
            var stepX = ((v_end.x - v_start.x) / numOfSteps) * Time.deltaTime * 100;
            var stepY = ((v_end.y - v_start.y) / numOfSteps) * Time.deltaTime * 100;

            GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x + stepX, pos.y + stepY);


            unitAlpha += (1 / numOfSteps) * Time.deltaTime * 100;
            if (unitAlpha < 0f)
            {
                unitAlpha = 0f;
            }

            GetComponent<Image>().color = new Color(1f, 1f, 1f, (1 - unitAlpha));

            // pos was read before this frame's step, so the loop stops one frame after passing the
            // target's y. A target at or below the start ends it after the first step.
            if (pos.y >= v_end.y)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // Releases any ExpShrAnim waiting on the static flag. Destroy takes effect at the end of
        // the frame, so the reset below still runs.
        fireExpandShrink = true;

        Destroy(this.gameObject);

        isRunning = false;

    }

    public void ExpandShrink() {

        this.StartCoroutine(ExpShrAnim());
    }

    private IEnumerator ExpShrAnim() {

        if (isRunning)
        {
            yield break;
        }

        // Waits until a gem arrives (the static flag) or expshr is set on this instance.
        while (!fireExpandShrink && !expshr)
        {
            yield return new WaitForEndOfFrame();
        }

        float start_size = 1f;
        float end_size = 1.4f;
        var amount = 3;

        bool sizeUp = true;

        while (true)
        {
            // Scale changes at 3 per second, from the current size up to 1.4 and then down to 1,
            // about 0.13 s each way. The checks use the scale read before the step, and any
            // overshoot is clamped.
            var scaleAmount = Time.deltaTime * amount;

            var scale = GetComponent<RectTransform>().localScale;

            if (sizeUp)
            {
                GetComponent<RectTransform>().localScale = new Vector3(scale.x + scaleAmount, scale.y + scaleAmount, 1f);
                if (scale.x >= end_size)
                {
                    sizeUp = false;
                    GetComponent<RectTransform>().localScale = new Vector3(end_size, end_size, 1f);
                }
            }
            else
            {
                GetComponent<RectTransform>().localScale = new Vector3(scale.x - scaleAmount, scale.y - scaleAmount, 1f);
                if (scale.x <= start_size)
                {
                    GetComponent<RectTransform>().localScale = new Vector3(start_size, start_size, 1f);
                    break;
                }
            }
            
            yield return new WaitForEndOfFrame();
        }
        // Clearing both flags means the next pulse needs a new gem arrival or a new expshr.
        fireExpandShrink = false;
        expshr = false;
        isRunning = false;
    }

    public void AnimatePopUp(bool expandIt)
    {
        this.StartCoroutine(PopUpAnim(expandIt));
    }

    private IEnumerator PopUpAnim(bool expandIt)
    {
        if (isRunning)
        {
            yield break;
        }
        isRunning = true;

        // The step is 0.1 per frame and is not scaled by frame time, so growth from 0 to 1 takes
        // roughly ten frames at any frame rate. The final step is clamped to exactly 1 or 0.
        var expandAmount = 0.1f;

        while (true)
        {
            var scale = GetComponent<RectTransform>().localScale;

            if (expandIt)
            {
                GetComponent<RectTransform>().localScale = new Vector3(scale.x + expandAmount, scale.y + expandAmount, 1f);
                if (scale.x >= 1f)
                {
                    GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                    break;
                }
            }
            else
            {
                GetComponent<RectTransform>().localScale = new Vector3(scale.x - expandAmount, scale.y - expandAmount, 1f);
                if (scale.x <= 0f)
                {
                    GetComponent<RectTransform>().localScale = new Vector3(0f, 0f, 1f);
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // Runs after both expanding and shrinking.
        StageControl.stageControl.RestoreContent();

        isRunning = false;
    }

    public void AnimateProgress(bool expandIt)
    {
        this.StartCoroutine(ProgressAnim(expandIt));
    }

    private IEnumerator ProgressAnim(bool expandIt)
    {
        if (isRunning)
        {
            yield break;
        }
        isRunning = true;

        // Same as PopUpAnim but with 0.15 per frame on the plain Transform; from 0, about eight
        // frames reach full size.
        var expandAmount = 0.15f;

        while (true)
        {
            var scale = transform.localScale;

            if (expandIt)
            {
                transform.localScale = new Vector3(scale.x + expandAmount, scale.y + expandAmount, 1f);
                if (scale.x >= 1f)
                {
                    transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
                }
            }
            else
            {
                transform.localScale = new Vector3(scale.x - expandAmount, scale.y - expandAmount, 1f);
                if (scale.x <= 0f)
                {
                    transform.localScale = new Vector3(0f, 0f, 1f);
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        StageControl.stageControl.RestoreContent();

        isRunning = false;
    }

    public void StartClock(float seconds)
    {
        if (_ObjectController.objectController.timerIsDynamic)
        {
            // Cancels the previous ClockAnim so only one spin runs, but this also stops any other
            // coroutine on this component.
            StopAllCoroutines();
            this.StartCoroutine(ClockAnim(seconds));
        }
    }

    private IEnumerator ClockAnim(float seconds)
    {
        var rotateAmount = 1200f;

        while (true)
        {
            // Rotation speed is 1200 / seconds² degrees per second; for example, 10 seconds gives
            // 12° per second. The loop never ends on its own; only StopAllCoroutines or
            // deactivating the object halts it.
            var amount = rotateAmount * Time.deltaTime * (1f / (seconds * seconds));

            transform.eulerAngles = new Vector3(0f, 0f, transform.eulerAngles.z + amount);

            yield return new WaitForEndOfFrame();
        }
    }

    public void IncreaseTick(int seconds)
    {
        if (_ObjectController.objectController.timerIsDynamic == false)
        {
            // A value that is not a multiple of 2.5 is bumped by one before the truncating
            // division: 5 gives 2 ticks, 7 becomes 8 and gives 3, and 6 becomes 7 and gives 2.
            if (seconds % 2.5 != 0)
            {
                seconds++;
            }

            var tickNumber = (int)(seconds / 2.5f);
            // Ticks are spaced 60° apart and centred on 0, so three ticks sit at -60, 0 and 60.
            float startRotation = -30 * (tickNumber - 1);
            if (tickNumber > 1)
            {
                for (int i = 0; i < tickNumber; i++)
                {
                    // Each clone copies this whole object, SelfAnimation included, and is marked
                    // ready; the original is then hidden. With a single tick, the original stays
                    // as the only tick at its own rotation.
                    GameObject tick = Instantiate(this.gameObject);
                    tick.transform.SetParent(gameObject.transform.parent.transform);
                    tick.transform.position = gameObject.transform.position;
                    tick.transform.localScale = gameObject.transform.localScale;
                    tick.transform.eulerAngles = new Vector3(0, 0, startRotation);
                    tick.GetComponent<SelfAnimation>().tickReady = true;
                    startRotation += 60;
                }
                this.gameObject.SetActive(false);
            }

            this.tickReady = true;
        }
    }

    public void MoveButton(Vector3 v_end, Vector3 v_start, float speed, float delay)
    {
        this.StartCoroutine(MoveBtnAnim(v_end, v_start, speed, delay));
    }

    private IEnumerator MoveBtnAnim(Vector3 v_end, Vector3 v_start, float speed, float delay)
    {
        // The isRunning check comes after the delay, so a move is dropped only if another guarded
        // animation is still running when the delay ends.
        yield return new WaitForSeconds(delay);

        if (isRunning)
        {
            yield break;
        }
        isRunning = true;

        var amount = speed;
        // Each axis gets only a sign, so both axes move by the same step; when both change, the
        // path runs at 45°.
        float dirX = 0f;
        float dirY = 0f;
        // Motion starts from v_start, not from the current anchoredPosition, so the first frame
        // places the button one step from v_start.
        Vector2 pos = v_start;

        if (v_end.x - v_start.x > 0f)
        {
            dirX = 1f;
        }
        else if (v_end.x - v_start.x < 0f)
        {
            dirX = -1f;
        }

        if (v_end.y - v_start.y > 0f)
        {
            dirY = 1f;
        }
        else if (v_end.y - v_start.y < 0f)
        {
            dirY = -1f;
        }

        while (true)
        {
            var step = amount * Time.deltaTime;

            GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x + (step * dirX), pos.y + (step * dirY));
            pos = GetComponent<RectTransform>().anchoredPosition;
            

            // Arrival is judged by each axis's ratio to the target. For example, target (200, 100)
            // and position (205, 100) give 1.025 and 1, which stops the loop and snaps to the
            // target.
            if (pos.x / v_end.x >= 1f && pos.y / v_end.y >= 1f)
            {
                GetComponent<RectTransform>().anchoredPosition = v_end;
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        isRunning = false;
    }

    public void ShakeIt()
    {
        // Invoke works by name, so the string must match InvokeShakeIt. DOTween then shakes for
        // 0.1 s with strength 30, vibrato 45 and randomness 90, fading out.
        this.Invoke("InvokeShakeIt", 0.2f);
    }

    private void InvokeShakeIt()
    {
        transform.DOShakePosition(0.1f, 30f, 45, 90, false, true);
    }

    public void TimerAnim()
    {
        // Pops from zero to double size over 0.3 s.
        transform.localScale = new Vector3(0, 0, 1);
        transform.DOScale(new Vector3(2, 2, 1), 0.3f);
    }
}
