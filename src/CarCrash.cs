/*
 * Plays a crash effect once per component: it makes the crash sprite half transparent, scales it
 * to 3 over 0.4 s, punches this object back against the given direction over 0.8 s, then scales
 * the sprite back to 1 starting 0.4 s later.
 */
using DG.Tweening;
using UnityEngine;

public class CarCrash : MonoBehaviour
{
    [SerializeField] private GameObject carCrash;
    public bool animStart;

    public void AnimateCrash(Vector2 direction)
    {
        if(!animStart)
        {
            animStart = true;
            Color color = carCrash.GetComponent<SpriteRenderer>().color;
            carCrash.GetComponent<SpriteRenderer>().DOColor(new Color(color.r, color.g, color.b, 0.5f), 0f);
            carCrash.transform.DOScale(3, 0.4f);

            //Recoil Anim
            this.transform.DOPunchPosition(-0.5f * direction, 0.8f);

            Invoke("ResizeBack", 0.4f);
        }

            
    }
    
    void ResizeBack()
    {
        carCrash.transform.DOScale(1, 0.4f);
    }
}
