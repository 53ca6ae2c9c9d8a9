/*
 * Base for leaderboard panels that are swapped in and out, each owning one or more LeaderBoards in
 * scoreSets. Activate and Deactivate fade the panel and all its boards together, shift guiDepth in
 * opposite directions, and remove or add a blockAll hold, so they are meant to be called in pairs.
 * GetScores fans one request out to every board and holds blockRequests until all have finished.
 */
using UnityEngine;
using System.Collections;

public abstract class HighscoreSubScreen : GuiScreen
{
    [System.Serializable]
    public class HighscoreSet {
        public LeaderBoard leaderboard;
        public int levelId;
    }

    private LevelDatabase _levelData;
    private LevelInfo _selectedLevel;

    public HighscoreSet[] scoreSets = new HighscoreSet[0];

    public float fadeDuration = 0.75f;

    private int _blockRequests;
    private int _blockAll;

    protected HighscoreSubScreen() {
    }

    protected LevelDatabase levelData {
        get {
            if(_levelData == null) {
                _levelData = Utils.GetComponentWithTag<LevelDatabase>("DataCollection");
            }
            return _levelData;
        }
    }

    public LevelInfo selectedLevel {
        get {
            if(_selectedLevel == null) {
                // Defaults to the first level on first read, so the level database needs at least
                // one entry.
                _selectedLevel = levelData.levels[0];
            }
            return _selectedLevel;
        }
        set {
            _selectedLevel = value;
        }
    }

    protected bool blockRequests {
        get {
            return _blockRequests > 0 && !blockAll;
        }
        set {
            if(value)
                _blockRequests++;
            else
                _blockRequests--;
        }
    }

    protected bool blockAll {
        get {
            return _blockAll > 0;
        }
        set {
            if(value)
                _blockAll++;
            else
                _blockAll--;
        }
    }

    public void Activate() {
        guiDepth--;
        // Releases at most one blockAll hold, and only if one exists, so activating a panel that
        // was never deactivated leaves the counter at zero.
        if(blockAll)
            blockAll = false;
        
        FadeIn(fadeDuration);
        foreach(HighscoreSet hs in scoreSets) {
            hs.leaderboard.FadeIn(fadeDuration);
        }
        OnActivate();
    }

    public void Deactivate() {
        guiDepth++;
        blockAll = true;

        FadeOut(fadeDuration);
        foreach(HighscoreSet hs in scoreSets) {
            hs.leaderboard.FadeOut(fadeDuration);
        }
        OnDeactivate();
    }

    protected virtual void OnActivate() {

    }

    protected virtual void OnDeactivate() {

    }

    protected Coroutine GetScores(int levelId, int vehicleId, int offset) {
        // Without a connection no coroutine starts and null is returned; a caller yielding on it
        // waits one frame.
        if(!ConnectionManager.IsConnected()) {
            return null;
        }

        return StartCoroutine(_GetScores(levelId, vehicleId, offset));
    }

    private IEnumerator _GetScores(int levelId, int vehicleId, int offset) {
        if(blockRequests)
            yield break;
        blockRequests = true;

        int setCount = scoreSets.Length;

        // Every board starts loading before any is awaited, so the loads run side by side.
        // Example: sets for levels 3 and 5 called with levelId -1 fetch both levels at once.
        Coroutine[] waits = new Coroutine[setCount]; 
        for(int i = 0; i < setCount; i++){
            HighscoreSet hs = scoreSets[i];
            int lvl = (levelId < 0) ? hs.levelId : levelId; // By setting the level to '-1', the levelId from the HighscoreSet will be used.
            waits[i] = hs.leaderboard.LoadScores(lvl, vehicleId, -1, offset);
        }
        foreach(Coroutine wait in waits) {
            yield return wait;
        }

        blockRequests = false;
    }
}
