/*
 * Shows each awarded score as a floating number taken from the HUDNumberPool on the same object.
 * Show places the digits around a screen position, keeps them inside the screen edges and starts
 * DoShow. DoShow colors the digits by score, fades them in, drifts upward for displayTime, fades
 * them out and returns the number to the pool. numbers tracks what is on screen so that global
 * alpha changes reach it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(HUDNumberPool))]
public class ScoreFloater : HUDFloater {

    private HUDNumberPool _pool;

    public float displayTime = 0.75f;
    public float fadeTime = 0.1f;
    public float upSpeed = 2;
    public int maxScore = 750;
    public int minScore = 100;
    public Color minColor = new Color(0.7f, 0.4f, 0.4f, 1f);
    public Color maxColor = new Color(1f, 0.6f, 0.6f, 1f);

    private List<HUDNumber> numbers = new List<HUDNumber>();

    private HUDNumberPool pool {
        get {
            if(_pool == null) {
                _pool = GetComponent<HUDNumberPool>();
            }
            return _pool;
        }
    }

    public override Coroutine Show(Vector2 position, int number) {
        HUDNumber num = pool.GetFromPool();

        HUDIcon.RectangleSettings[] hSettings = new HUDIcon.RectangleSettings[pool.columns - 1];

        float posCorrection = 0; // if it happes to be off screen, but it should not, use this correction

        for(int i = 0; i < pool.columns - 1; i++){
            HUDIcon.RectangleSettings s = new HUDIcon.RectangleSettings();
            s.useElement2D = false;
            Rect r = Master2D.Rectangle(pool.element, i, 0, position - new Vector2(0,130) - Utils.Center(Master2D.Rectangle(pool.element)));
            s.rect = r;
            hSettings[i] = s;

            // Only the leftmost and rightmost digits are checked. A left edge at x -20 adds +20,
            // and a right edge 15 past the screen width adds -15.
            if(i == 0) // left
                posCorrection += (r.x < 0) ? -r.x : 0;
            if(i == pool.columns-2) //right
                posCorrection += (r.x + r.width > Screen.width) ? Screen.width - (r.x + r.width) : 0;
        }

        // The single correction is applied to every digit, so the spacing between digits is
        // unchanged.
        foreach(HUDIcon.RectangleSettings set in hSettings){
            Rect r = set.rect;
            r.x += posCorrection;
            set.rect = r;
        }

        num.elements = hSettings;
        num.UpdateNumberLocations();

        numbers.Add(num);

        return StartCoroutine(DoShow(num, number));
    }

    IEnumerator DoShow(HUDNumber number, int score) {
        yield return null;
        // The score maps linearly between minScore and maxScore: a score of 425 gives 325/650 =
        // 0.5, the middle color. Color.Lerp clamps, so scores outside the range get the end
        // colors.
        Color c = Color.Lerp(minColor, maxColor, (float)(score - minScore)/(float)(maxScore - minScore));

        foreach(HUDIcon icon in number.GetComponentsInChildren<HUDIcon>()){
            icon.mainColor = c;
		}

        // Started by name and not awaited, so the fade-in and the upward drift run together.
        StartCoroutine("FadeIn", number);
        number.UpdateNumber(score);

        Timer t = new Timer(displayTime);
        while(t){
            trans.position += Vector3.up * Time.deltaTime * upSpeed;
            yield return null;
        }
        yield return StartCoroutine("FadeOut", number);

        numbers.Remove(number);
        pool.GiveToPool(number);

    }

    IEnumerator FadeIn(HUDNumber number) {
        Timer t = new Timer(fadeTime);

        while(t){
            number.UpdateLocalAlpha(Mathf.Lerp(0,1,t.progress));
            yield return null;
        }
        number.UpdateLocalAlpha(1);

    }

    IEnumerator FadeOut(HUDNumber number) {
        Timer t = new Timer(fadeTime);
        
        while(t){
            number.UpdateLocalAlpha(Mathf.Lerp(1,0,t.progress));
            yield return null;
        }
        number.UpdateLocalAlpha(0);
    }

    public override void UpdateAlpha(float alpha) {
        foreach(HUDNumber num in numbers)
            num.UpdateAlpha(alpha);
    }

}
