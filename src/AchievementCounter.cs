/*
 * Collects the achievements unlocked during play from the static onAchievementUnlocked event and
 * credits each one's reward as coins to the active profile. It exposes that list and the sum of
 * its rewards. The list is cleared on GAME_START unless a GAME_RESTART came just before it.
 * GetAllAchievements groups the Achievement components on the object tagged "Achievements" by
 * type, and each group is kept sorted by reward in ascending order.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementCounter : MonoBehaviour {
    
    public List<Achievement> unlocked { get; private set; }

    /// <summary>
    /// Recomputed on every read by summing the rewards of the unlocked list; for example, rewards 1
    /// and 3 give 4.
    /// </summary>
    public int totalCoinsEarned {
        get {
            int coins = 0;

            if (unlocked != null) {
                foreach (Achievement ach in unlocked) {
                    coins += ach.reward;
                }
            }

            return coins;
        }
    }

    private bool restarted;

	private void Awake() {
        unlocked = new List<Achievement>();
        
        Achievement.onAchievementUnlocked += OnAchievementUnlocked;
        RaceEvents.onGeneralEvent += OnGeneralEvent;
	}

    private void OnDestroy() {
        Achievement.onAchievementUnlocked -= OnAchievementUnlocked;
        RaceEvents.onGeneralEvent -= OnGeneralEvent;
    }

    /*
     * Inspects all achievements.
     */
    public Dictionary<Achievement.Type, AchievementList> GetAllAchievements() {
        // Reads only the components on the first object with this tag, not those on its children,
        // so all achievements must sit on that one object.
        Achievement[] achievements = GameObject.FindGameObjectWithTag("Achievements").
            GetComponents<Achievement>();

        // Only types that have at least one achievement get a key, so callers must check
        // ContainsKey before indexing by a type.
        Dictionary<Achievement.Type, AchievementList> all = new Dictionary<Achievement.Type, AchievementList>();

        foreach (Achievement ach in achievements) {
            Achievement.Type type = ach.type;

            if (!all.ContainsKey(type)) {
                all.Add(type, new AchievementList());
            }

            all[type].AddAchievement(ach);
        }

        return all;
    }

    /*
     * Sorts the unlock achievements after type and reward.
     */
    public void SortUnlocked() {
        unlocked.Sort(delegate(Achievement x, Achievement y) {
            // Subtracting the enum values orders the types as declared (passing, boosting,
            // collision, fuel, offroad). For example, passing with reward 3 against boosting with
            // reward 1 gives 0 - 1 = -1, so passing sorts first, and reward only breaks ties
            // within one type.
            int value = x.type - y.type;

            if (value == 0) {
                value = x.reward - y.reward;
            }

            return value;
        });
    }

    /*
     * Checksi f an achievement is unlocked.
     */
    public bool IsUnlocked(Achievement ach) {
        return unlocked.Contains(ach);
    }

    #region EventHandling

    private void OnGeneralEvent(RaceEvents.EventType type, float timeStamp) {
        // A restart keeps the unlocked list; only a fresh GAME_START clears it, and the flag is
        // consumed by that begin.
        if (type == RaceEvents.EventType.GAME_RESTART) {
            restarted = true;
        }
        else if (type == RaceEvents.EventType.GAME_START) {
            if (!restarted) {
                Reset();
            }
            else {
                restarted = false;
            }
        }
    }

    private void OnAchievementUnlocked(Achievement ach) {
        // Nothing checks for duplicates; each unlock event adds one entry and credits coins once.
        unlocked.Add(ach);
        GiveCoins(ach);
    }

    #endregion

    /*
     * Clears the achievements unlocked.
     */
    private void Reset() {
        unlocked.Clear();
    }
    
    private void GiveCoins(Achievement ach) {
        Profile.activeProfile.AddCoins(ach.reward);
    }

    /// <summary>
    /// Keeps a group of achievements ordered by ascending reward. The whole list is re-sorted after
    /// every add, and List.Sort is unstable, so equal rewards may swap places.
    /// </summary>
    public class AchievementList : IEnumerable<Achievement> {
        private readonly List<Achievement> achievements;

        public AchievementList() {
            achievements = new List<Achievement>();
        }
        
        #region IEnumerable implemetation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion

        public int Count {
            get {
                return achievements.Count;
            }
        }

        public void AddAchievement(Achievement ach) {
            achievements.Add(ach);
            SortAchievments();
        }
        
        public IEnumerator<Achievement> GetEnumerator() {
            return achievements.GetEnumerator();
        }

        public void SortAchievments() {
            achievements.Sort(delegate(Achievement x, Achievement y) {
                return x.reward - y.reward;
            });
        }
    }
}
