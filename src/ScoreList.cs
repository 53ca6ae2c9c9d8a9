/// <summary>
/// Holds one page of ranked leaderboard entries. ScoreEntry pairs a person with a score and a rank.
/// ScoreList collects entries and tracks the smallest rank (first) and largest rank (last) added,
/// against a total size, to tell whether earlier or later pages exist.
/// </summary>
public class ScoreEntry {
	
	public Person player {get; private set;}
	public int score {get; private set;}
	public int rank {get; private set;}
	
	public ScoreEntry(int rank, Person player, int score) {
		this.rank = rank;
		this.player = player;
		this.score = score;
	}
}

public class ScoreList : System.Collections.IEnumerable {
	
	public ScoreEntry first;
	public ScoreEntry last;
	
	private int Count { get { return list.Count;} }
	public int size {get; private set;}
	
	/// <summary>
	/// Rank 1 is the top: ranks 11 to 20 of size 50 have both a previous and a next page. Both read
	/// first and last, so they need at least one Add.
	/// </summary>
	public bool hasPrev {get {return first.rank > 1;}}
	public bool hasNext {get {return last.rank < size;}}
	
	
	private System.Collections.Generic.List<ScoreEntry> list = 
		new System.Collections.Generic.List<ScoreEntry>();
	
	public ScoreList(int size) {
		this.size = size;
	}
	
	public void Add(ScoreEntry entry) {
		// The first entry added sets both; later ones move first down and last up by rank.
		last = last == null || last.rank < entry.rank ? entry : last;
		first = first == null || first.rank > entry.rank ? entry : first;
		list.Add(entry);
	}
	
	/// <summary>
	/// Removing or clearing leaves first and last unchanged, so hasPrev and hasNext still reflect
	/// what was added.
	/// </summary>
	public bool Remove(ScoreEntry entry) {return list.Remove(entry);}
	public void RemoveAt(int index) {list.RemoveAt(index);}
	public void RemoveRange(int index, int count) {list.RemoveRange(index, count);}
	public void RemoveAll(System.Predicate<ScoreEntry> match) {list.RemoveAll(match);}
	public void Clear() {
		list.Clear();
	}
	
	public System.Collections.IEnumerator GetEnumerator() {	return list.GetEnumerator(); }
}
