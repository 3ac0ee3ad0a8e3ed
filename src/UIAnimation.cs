/*
 * Coroutine and DOTween animations for the in-level screen: sliding the top and bottom menus, a
 * full-screen fade, a pulse across the progress-bar pieces and a bottom-menu bounce. Each
 * coroutine family has its own running flag, so a repeat call while one runs is ignored, but
 * different families can overlap. Fade drives two alpha values on the fade image's material.
 * StageControl times its level switch against this fade through the static fadeTime.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;

public class UIAnimation : MonoBehaviour
{
    private bool isRunning;
    private bool isRunningMove;
    private bool isRunningBottom;
    private bool isRunningProgress;
    [SerializeField]
    private GameObject inLevelTopMenu;
    [SerializeField]
    private GameObject inLevelBottomMenu;
    [SerializeField]
    private GameObject fadeImage;

    /// <summary>
    /// Static so StageControl can schedule level loading to land in the fade's fully covered phase.
    /// </summary>
    public static float fadeTime = 0.75f;

    public void MoveOutMenu()
    {
        // Direction 1 moves the menus out (top up, bottom down); -1 moves them back in.
        this.StartCoroutine(MoveMenu(1));        
    }

    public void MoveInMenu()
    {
        this.StartCoroutine(MoveMenu(-1));
    }

    public void AnimateProgressBar()
    {
        this.StartCoroutine(ProgressBarAnim(ProgressBar.progressBar.progressBarParent));
    }

    public void TransitionAsFade()
    {
        fadeImage.SetActive(true);
        this.StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        if (isRunning)
        {
            yield break;
        }
        isRunning = true;

        // Alpha changes by 1.5 per second (0.1 × 15 × frame time), so each ramp takes about 0.67
        // s.
        float speed = 15f;
        float totalAlpha = 0f;
        var c1 = fadeImage.GetComponent<Image>().material.GetColor("_Color1");
        var c2 = fadeImage.GetComponent<Image>().material.GetColor("_Color2");

        // The first frame drops below 0 and flips to rising, counting one pass. Alpha then climbs
        // to 1 and holds until 0.9 s after the rise began. It falls back to 0, and this second
        // bottom-out ends the loop, about 1.6 s in all.
        bool fadeOut = false;
        float startTime = 0f;
        float waitInterval = 0.9f;
        int fadeCounter = 0;
        while (true)
        {
            var alpha = 0.1f* Time.deltaTime* speed;
            if (fadeOut)
            {
                totalAlpha += alpha;
                if(totalAlpha > 1f)
                {
                    totalAlpha = 1f;
                    if(Time.time - startTime > waitInterval)
                    {
                        fadeOut = false;
                    }                    
                }
            }
            else
            {
                totalAlpha -= alpha;
                if (totalAlpha < 0f)
                {
                    totalAlpha = 0f;
                    fadeOut = true;
                    startTime = Time.time;
                    
                    if(fadeCounter > 0)
                    {
                        break;
                    }
                    fadeCounter += 1;
                }
            }
            // Only the alpha changes; the colours read at the start are kept.
            fadeImage.GetComponent<Image>().material.SetColor("_Color1", new Color(c1.r, c1.g, c1.b, totalAlpha));
            fadeImage.GetComponent<Image>().material.SetColor("_Color2", new Color(c2.r, c2.g, c2.b, totalAlpha));
            
            yield return new WaitForEndOfFrame();
        }

        fadeImage.SetActive(false);

        isRunning = false;
    }

    private IEnumerator MoveMenu(int dir)
    {
        if (isRunningMove)
        {
            yield break;
        }
        isRunningMove = true;

        // At 600 units per second, a full 250-unit trip between -125 and 125 takes about 0.42 s.
        // The bottom menu moves by the mirrored amount (ratio 1).
        float moving = 600f;
        float ratio = 1f;
        while (true)
        {
            var moveAmount = dir * Time.deltaTime * moving;

            Vector2 topPos = inLevelTopMenu.GetComponent<RectTransform>().anchoredPosition;
            Vector2 botPos = inLevelBottomMenu.GetComponent<RectTransform>().anchoredPosition;

            inLevelTopMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, topPos.y + moveAmount);
            inLevelBottomMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, botPos.y + (moveAmount * ratio * -1f));

            if (dir > 0)
            {
                // topPos was read before this step, so the loop overshoots by a frame and then
                // snaps both menus to fixed rest positions; x is always forced to 0.
                if (topPos.y >= 125)
                {
                    inLevelTopMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 125);
                    inLevelBottomMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -140f);
                    break;
                }
            }//dir < 0
            else if (topPos.y <= -125)
            {

                inLevelTopMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -125);
                inLevelBottomMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 140);
                break;
            }


            yield return new WaitForEndOfFrame();
        }

        isRunningMove = false;

    }

    private IEnumerator ProgressBarAnim(GameObject parentBar)
    {
        if (isRunningProgress)
        {
            yield break;
        }
        isRunningProgress = true;

        // Child count is taken once, so pieces added later are not animated this run.
        int pieceNum = parentBar.transform.childCount;

        // The step is 0.03 per frame and is not scaled by frame time; it is applied to each
        // piece's coloured child.
        var expandAmount = 0.03f;

        bool isExpanding = true;

        while (true)
        {
            if (isExpanding)
            {

                bool isLastValue = false;

                for (int i = 0; i < pieceNum; i++)
                {

                    Vector2 scale = parentBar.transform.GetChild(i).transform.GetChild(0).transform.localScale;

                    if (scale.x <= 1.3)
                    {
                        parentBar.transform.GetChild(i).transform.GetChild(0).transform.localScale = new Vector3(scale.x + expandAmount, scale.y + expandAmount, 1f);
                    }
                    else
                    {
                        isLastValue = true;
                        parentBar.transform.GetChild(i).transform.GetChild(0).transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                    }

                }

                // The direction turns as soon as any piece passes 1.3, and the loop below ends as
                // soon as any piece drops below 1. That piece is snapped, while the others keep
                // their last step.
                if (isLastValue)
                {
                    isExpanding = false;
                }
            }
            else
            {
                bool isLastValue = false;


                for (int i = 0; i < pieceNum; i++)
                {

                    Vector2 scale = parentBar.transform.GetChild(i).transform.GetChild(0).transform.localScale;

                    if (scale.x >= 1f)
                    {
                        parentBar.transform.GetChild(i).transform.GetChild(0).transform.localScale = new Vector3(scale.x - expandAmount, scale.y - expandAmount, 1f);
                    }
                    else
                    {
                        isLastValue = true;
                        parentBar.transform.GetChild(i).transform.GetChild(0).transform.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
                if (isLastValue)
                {
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        isRunningProgress = false;


    }

    public void AnimateBottomShrink()
    {
        // Shrinks the bottom menu to zero in 0.2 s; the Invoke by name then grows it back over
        // another 0.2 s, a 0.4 s bounce.
        inLevelBottomMenu.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 1), 0.2f);

        this.Invoke("AnimateBottomExpand", 0.2f);
    }

    public void AnimateBottomExpand()
    {
        inLevelBottomMenu.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.2f);
    }
}
