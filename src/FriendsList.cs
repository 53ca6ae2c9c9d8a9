using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One page of friends fetched by FQL, with paging state kept from the last request.
/// </summary>
public class FriendsList
{
    private struct Search
    {
        public int limit, offset;
        public string filter;

        public Search(int limit, int offset, string filter)
        {
            this.limit = limit;
            this.offset = offset;
            this.filter = filter;
        }
    }

    /// <summary>
    /// Limit and offset of -1 mark that no search has run yet; LoadPrev and LoadNext are guarded by
    /// hasPrev and hasNext, which stay false until a page arrives.
    /// </summary>
    private Search lastSearch = new Search(-1, -1, string.Empty);

    // create new friends list with a certain maximum number of friends
    public FriendsList(int capacity)
    {
        this.capacity = capacity;
        list = new List<Person>();
        Reset();
    }

    ~FriendsList()
    {
    }

    // reset all friends
    public void Reset()
    {
        list.Clear();
        hasNext = false;
        hasPrev = false;
    }

    // load friends with default parameters
    public Coroutine Load()
    {
        return Load(string.Empty);
    }

    // load with filter
    public Coroutine Load(string filter)
    {
        return Facebook.IsLoggedIn() ? Coroutines.Run(LoadFriends(capacity, 0, filter)) : null;
    }

    // load previous thumbnailized friends
    public Coroutine LoadPrev()
    {
        // Example: limit 9 and offset 9 ask for offset 0; a negative result is clamped to 0 in
        // LoadFriends.
        return hasPrev && Facebook.IsLoggedIn() ? Coroutines.Run(LoadFriends(lastSearch.limit, lastSearch.offset - lastSearch.limit, lastSearch.filter)) : null;
    }

    // load next thumbnailized friends
    public Coroutine LoadNext()
    {
        return hasNext && Facebook.IsLoggedIn() ? Coroutines.Run(LoadFriends(lastSearch.limit, lastSearch.offset + lastSearch.limit, lastSearch.filter)) : null;
    }

    /// <summary>
    /// Only one request runs at a time; a call made while loading ends at once and its parameters
    /// are dropped.
    /// </summary>
    private IEnumerator LoadFriends(int limit, int offset, string filter)
    {
        // prevent searching twice
        if (loading) yield break;

        // console output
        Debug.Log(String.Format("[FL] Loading friends (limit:{0}, offset:{1}, filter:'{2}').", limit, offset, filter));

        // sanitize the keyword
        filter = filter.Replace("'", string.Empty).Replace("\"", string.Empty).Replace("\\", string.Empty).Trim();

        // set loading flag
        loading = true;

        // store limit and offset and sanitize them
        limit = Mathf.Max(1, limit);
        // The clamped values are what lastSearch keeps, so paging works from the sanitized
        // numbers.
        offset = Mathf.Max(0, offset);
        Search previous = lastSearch;
        lastSearch = new Search(limit, offset, filter);

        StringBuilder query = new StringBuilder();

        // query 
        query.Append("SELECT uid, name, first_name, pic_square FROM user WHERE " +
                     "uid IN (SELECT uid2 FROM friend WHERE uid1 = me())");

        if (!string.IsNullOrEmpty(filter))
        {
            // Quotes and backslashes were stripped above so the keyword cannot break out of the
            // quoted FQL string.
            query.Append(" AND strpos(lower(name), \"").Append(filter.ToLower()).Append("\") >= 0 ");
        }

        // One row more than the limit is requested to find out whether a next page exists; for
        // offset 18 and limit 9 this gives "LIMIT 18,10".
        query.Append(" ORDER BY name LIMIT ").Append(offset).Append(",").Append(limit + 1);

        // do request
        yield return Facebook.FqlRequest(query.ToString());

        // parse returned data into list; a failed request keeps the old page, so its search stays
        if (Facebook.graphResult != null) ParseFriendsList(Facebook.graphResult, limit, offset);
        else lastSearch = previous;

        // indicate, that we loaded the data
        loading = false;
    }

    // parses the response from Facebook
    private void ParseFriendsList(object response, int limit, int offset)
    {
        // clear list first
        list.Clear();

        // use a dirty try-catch because they use "object"
        try
        {
            // indicate loading of friends
            hasNext = false;
            // Any offset above 0 means an earlier page exists.
            hasPrev = offset > 0;

            // convert FB object
            ArrayList rows = response as ArrayList;
            // A cast failure leaves rows null, so rows.Count throws and the catch below clears
            // everything.
            int friendCount = Mathf.Min(rows.Count, limit);

            // iterate fetched friends
            for (int i = 0; i < rows.Count; i++)
            {
                // we only want to add the friend number n, so we break before adding the n+1'th friend
                if (i >= friendCount)
                {
                    // The extra row is never shown; it only proves that a following page exists.
                    hasNext = true;
                    break;
                }

                // convert friend
                Hashtable userData = rows[i] as Hashtable;

                // create new person from stored dictionary
                Person friend = Person.Create(userData);

                // load picture
                friend.LoadPicture();

                // add friend
                list.Add(friend);
            }
        }
        catch (Exception)
        {

            // A bad response leaves an empty list with paging off instead of a partly filled one.
            list.Clear();
            hasNext = false;
            hasPrev = false;
            Debug.Log("[FB] Invalid friend data. (" + JSON.JsonEncode(response) + ")");
        }
    }

    /// <summary>
    /// Returns a coroutine that you can yield on until the loading operation is finished.
    /// Useful when instantiating via code.
    /// </summary>
    public Coroutine WaitUntilLoaded()
    {
        return Coroutines.Run(Wait());
    }

    private IEnumerator Wait()
    {
        while(loading) {
            yield return null;
        }
    }

    public List<Person> list { get; private set; }
    public bool loading { get; private set; }
    public bool hasNext { get; private set; }
    public bool hasPrev { get; private set; }
    public int capacity { get; private set; }
    public int Count { get { return list.Count; } }
}
