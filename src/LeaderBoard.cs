/*
 * Shows one page of ranked score entries and loads pages through HighscoreRequest. LoadScores
 * switches the status to LOADING and waits for the request, then SetScores trims the result to
 * leaderboardLength and switches to DONE. Each status switch fades the content out, swaps the
 * status and fades back in. DrawGUI shows a loading message, the rows, or an empty message,
 * depending on the status and on whether any rows are stored. first, hasPrev and hasNext come from
 * the stored page so that screens can compute paging offsets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

/// <summary>
/// This class provides scores from 'ScoreEntry' to the screen.
/// </summary>
public class LeaderBoard : GuiScreen {
    public enum Status {
        IDLE,
        LOADING,
        DONE
    }

    private bool _hasNext;

    public int limit = 999; // -1 is no limit

    public Status status { get; private set; }

    public bool hasNext {
        get {
            // A limit of zero or below disables the cap. Otherwise a next page is offered only
            // while first plus length stays within the limit: with limit 999 and length 6 it is
            // allowed at first 991 (997) but not at first 997 (1003).
            bool hasSpot = (limit <= 0 || !(first + leaderboardLength > limit));
            return _hasNext && hasSpot;
        }
        private set {
            _hasNext = value;
        }
    }

    public bool hasPrev {
        get {
            return first > 1;
        }
    }

    public int first {
        get {
            // Rank of the top entry, or 1 for an empty page, so hasPrev stays false.
            return (scores != null && scores.Count > 0) ? scores[0].rank : 1;
        }
    }

    public Element2D table;
    public Texture2D portraitBackground;

    public int leaderboardLength = 6;

    private List<ScoreEntry> scores = new List<ScoreEntry>();

    protected void Awake() {
        status = Status.IDLE;
    }


    float contentAlpha = 1;

    protected override void DrawGUI() {
        GUIStyle nameStyle = GUIStyles.GetStyle("text_grey");

        GUI.color = FadedColor(new Color(1, 1, 1, contentAlpha));

        if(status == Status.LOADING) {
            DrawLabel(table.rect, translator.Translate("leaderboard_loading"), nameStyle, TextAnchor.MiddleCenter);
        }else if (scores.Count > 0) {
            // Each row is placed by shifting the row-0 layout element down by its index times the
            // height of LEADERBOARD_ENTRY_0.
            float rowHeight = Master2D.Rectangle("LEADERBOARD_ENTRY_0").height;
            for(int i = 0; i < scores.Count; i++) {
                ScoreEntry entry = scores[i];

                string rank = string.Format("#{0}", entry.rank.ToString(Globals.numberFormat));
                DrawLabel(GetElementRect("LEADERBOARD_ENTRY_RANK_0", i, rowHeight), rank, nameStyle, TextAnchor.MiddleRight);
                DrawLabel(GetElementRect("LEADERBOARD_ENTRY_NAME_0", i, rowHeight), entry.player.name, nameStyle, TextAnchor.MiddleLeft);
                DrawLabel(GetElementRect("LEADERBOARD_ENTRY_SCORE_0", i, rowHeight), entry.score.ToString(Globals.numberFormat), nameStyle, TextAnchor.MiddleRight);
                DrawLabel(GetElementRect("LEADERBOARD_ENTRY_TILE_0", i, rowHeight), string.Empty, GUIStyles.GetStyle("tile_upgrades"), TextAnchor.MiddleCenter);
                GUI.DrawTexture(GetElementRect("LEADERBOARD_ENTRY_IMG_0", i, rowHeight), entry.player.picture);
            }
        } else if(status != Status.IDLE) {
            string desc = string.Format("{0}\n{1}", translator.Translate("leaderboard_empty"), translator.Translate("no_connection"));
            DrawLabel(table.rect, desc, nameStyle, TextAnchor.MiddleCenter);
        }
    }

    private Rect GetElementRect(string identifier, int rowNumber, float rowHeight) {
        Rect r = Master2D.Rectangle(identifier);
        r.y += (rowNumber * rowHeight);
        return r;
    }

    private void DrawLabel(Rect r, string content, GUIStyle style, TextAnchor alignment) {
        // The style's alignment is put back after drawing, so later users of the same style see it
        // unchanged.
        TextAnchor orig = style.alignment;
        style.alignment = alignment;
        GUI.Label(r, content, style);
        style.alignment = orig;
    }

    public Coroutine FadeContent(float targetValue, float duration) {
        return StartCoroutine("_FadeContent", new FadeInfo(targetValue, duration));
    }

    private IEnumerator _FadeContent(FadeInfo info) {
        float start = contentAlpha;
        Timer timer = new Timer(info.duration);

        EasingFunction ef = EasingFunction.Create(info.ease);
        if(ef == null) {
            while(timer) {
                contentAlpha = Mathf.Lerp(start, info.targetValue, timer.progress);
                yield return null;
            }
        }else{
            while(timer) {
                float e = ef.Ease(timer.progress);
                contentAlpha = Mathf.Lerp(start, info.targetValue, e);
                yield return null;
            }
        }
        // Pins the exact target once the timer ends, since the last stepped value may fall short
        // of it.
        contentAlpha = info.targetValue;
    }

    public Coroutine SetScores(List<ScoreEntry> scores, bool hasNext) {
        return StartCoroutine(_SetScores(scores, hasNext));
    }

    private IEnumerator _SetScores(List<ScoreEntry> scores, bool hasNext) {
        yield return SetStatus(Status.DONE);

        int count = scores.Count;
        int max = leaderboardLength;
        // Trims the received list in place; for example, 8 entries with length 6 lose the last 2,
        // starting at index 6.
        if(count > max)
            scores.RemoveRange(max, count - max);
            

        this.hasNext = hasNext;
        this.scores = scores;
    }

    private Coroutine SetStatus(Status status) {
        // Stopping by name works because _SetStatus is always started by name, so a newer status
        // change cancels a pending one.
        StopCoroutine("_SetStatus");
        return StartCoroutine("_SetStatus", status);
    }

    private IEnumerator _SetStatus(Status status) {
        // Fades on every change, and also when the status is already DONE, so a reload that lands
        // on DONE again still fades.
        if(this.status != status || this.status == Status.DONE){
            yield return FadeContent(0, 0.25f);
            this.status = status;
            // The fade back in is not awaited, so the caller continues as soon as the status has
            // switched.
            FadeContent(1, 0.25f);
        }
    }

    public Coroutine LoadScores(int levelId, int vehicleId, int days, int offset) {
        return StartCoroutine(_LoadScores(levelId, vehicleId, days, offset));
    }

    private IEnumerator _LoadScores(int levelId, int vehicleId, int days, int offset) {
        // Overlapping loads are dropped, and the caller's yield on the returned coroutine ends at
        // once.
        if(status == Status.LOADING)
            yield break;

        SetStatus(Status.LOADING);

        HighscoreRequest req = new HighscoreRequest(levelId, vehicleId, days, leaderboardLength, offset);
        yield return req.Start();
        yield return SetScores(req.result, req.hasNext);
    }
}
