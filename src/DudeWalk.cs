/*
 * Walks a UI image along a chain of linked cells, looping a walk sound and cycling through one
 * chosen sprite set. init must run before walk, because it picks the sprite set and sets the first
 * sprite. walk runs a coroutine that moves the image under the game's transform and snaps it onto
 * the start cell. It then steps cell by cell, animating each move, and calls the callback once no
 * next cell is found.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[ExecuteInEditMode]
public class DudeWalk : MonoBehaviour
{
    public RefAudioClip sfx_walk;

    [System.Serializable]
    public class DudeWalkSpriteSet
    {
        public Sprite[] animations;
    }
    public DudeWalkSpriteSet[] spriteSets;
    private int spriteSetIndex;

    public Sprite[] animations
    {
        get
        {
            return spriteSets[spriteSetIndex].animations;
        }
    }

    public int PickBuddy()
    {
        return Random.Range(0, spriteSets.Length);
    }

    public Image img;
    private float lastChangeFrame = 0;
    private int currentFrame = 0;

    public void init(int i)
    {
        spriteSetIndex = i;
        img.sprite = animations[0];
    }


    private float limit = 0.65f;
    public void walk(Game g, Cell c, System.Action intheend, UI ui)
    {
        StartCoroutine(CoDudeWalk(g, c, intheend, ui));
    }

    private IEnumerator CoDudeWalk(Game g, Cell c, System.Action intheend, UI ui)
    {
        SoundEventManager.I.PlayLoop(sfx_walk);
        RectTransform r = GetComponent<RectTransform>();
        r.SetParent(g.me);
        r.anchorMax = r.anchorMin = Vector2.zero;
        r.sizeDelta = c.rectTransform.sizeDelta;
        r.offsetMin = c.rectTransform.offsetMin;
        r.offsetMax = c.rectTransform.offsetMax;

        Cell parent = null;
        while (c != null)
        {
            Cell l1 = c.link1;
            Cell l2 = c.link2;
            // A link only counts when the linked cell links back to this one.
            if (l1 != null && !l1.islinkedTo(c)) l1 = null;
            if (l2 != null && !l2.islinkedTo(c)) l2 = null;
            // Prefer link1 unless it is missing or is the cell just left; otherwise take link2
            // unless that is the cell just left. Because of this the walk never turns back, and it
            // stops at a dead end.
            Cell next = (l1 == parent || l1 == null) ? (l2 == parent) ? null : l2 : l1;
            if (next != null)
            {
                var coWalk = CoWalk(r, next.rectTransform.offsetMin, next.rectTransform.offsetMax);
                ui.animateFor(limit + .1f);
                while (coWalk.MoveNext()) yield return coWalk.Current;
            }

            parent = c;
            c = next;
        }
        SoundEventManager.I.StopLoop(sfx_walk);
        intheend();
    }

    private IEnumerator CoWalk(RectTransform r, Vector2 endoffsetMin, Vector2 endoffsetMax)
    {
        float startTime = Time.time;
        Vector2 startoffsetMin = r.offsetMin;
        Vector2 startoffsetMax = r.offsetMax;
        bool speedup = false;
        int diviseur = 6;
        if (Input.touchCount != 0)
            speedup = true;
        // A touch divides the step time by 6, so 0.65 seconds becomes about 0.108.
        var limit = speedup ? this.limit / diviseur : this.limit;
        float timeChangeFrame = 0.15f;
        if (speedup)
            timeChangeFrame /= diviseur;
        while (Time.time - startTime < limit)
        {
            yield return 1;
            float t = Mathf.Clamp01((Time.time - startTime) / limit);
            if (Input.touchCount != 0 || Input.GetMouseButton(0))
            {
                if (!speedup)
                {
                    speedup = true;
                    limit = this.limit / diviseur;
                    // Shifts startTime so progress t stays the same under the shorter limit; at t
                    // = 0.5 the move resumes halfway.
                    startTime = Time.time - t * limit;
                    timeChangeFrame /= diviseur;
                }
            }
            r.offsetMin = startoffsetMin * (1 - t) + t * endoffsetMin;
            r.offsetMax = startoffsetMax * (1 - t) + t * endoffsetMax;
            if (Time.time - lastChangeFrame > timeChangeFrame)
            {
                lastChangeFrame = Time.time;
                // currentFrame and lastChangeFrame are fields, so the frame cycle carries on
                // across steps instead of restarting.
                img.sprite = animations[(currentFrame = currentFrame + 1) % animations.Length];
            }
        }
    }

}
