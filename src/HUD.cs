/*
 * Gathers the HUD elements assigned in the inspector into one dictionary keyed by id at Awake. It
 * then drives their alpha and passes value updates to them by id. Start hides everything, waits
 * for the level to finish initializing, subscribes to race events and fades the HUD in. A game
 * restart stops running coroutines and snaps alpha back to 1. Updates for numbers, bars, dials,
 * floaters and messages search the inspector arrays, throw on an unknown id and are dropped until
 * the element has initialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour
{
	public NumberElement[] numbers;
	public BarElement[] bars;
	public DialElement[] dials;
	public ImageElement[] images;
	public MessageElement[] messages;
	public FloaterElement[] floaters;
	public HUDIconButton[] buttons;
	public Lives lives;
	
	/// <summary>
	/// Last global alpha that was applied; DoFadeHud starts from it, so a new fade continues from
	/// wherever the previous one stopped.
	/// </summary>
	private float alpha = 0;
	/// <summary>
	/// Tail of the message queue: the coroutine that the next waiting message yields on.
	/// </summary>
	private Coroutine lastMessage;
	/// <summary>
	/// Holds every element kind under its inspector id. Dictionary.Add throws ArgumentException on
	/// a duplicate id, even across kinds, and "lives" is taken by the Lives element.
	/// </summary>
	private Dictionary<string, HUDElement> elements = new Dictionary<string, HUDElement>();
	
	/// <summary>
	/// Inspector toggle; OnDrawGizmosSelected resets it and runs Sort once.
	/// </summary>
	public bool sort;
	
	[Serializable]
	public class FloaterElement
	{
		public HUDFloater floater;
		public string id;
	}
	
	[Serializable]
	public class NumberElement
	{
		public HUDNumber number;
		public string id;
	}
	
	[Serializable]
	public class BarElement
	{
		public HUDBar bar;
		public string id;
	}
	
	[Serializable]
	public class DialElement
	{
		public HUDDial dail;
		public string id;
	}
	
	[Serializable]
	public class MessageElement
	{
		public HUDMessage message;
		public string id;
	}
	
	[Serializable]
	public class ImageElement
	{
		public HUDImage image;
		public string id;
	}
	
	/*------------------- Basic Start Up --------------------*/
	
	private void Awake()
	{
		AddToElements(numbers, n => n.number, n => n.id);
		AddToElements(bars, n => n.bar, n => n.id);
		AddToElements(dials, n => n.dail, n => n.id);
		AddToElements(images, n => n.image, n => n.id);
		AddToElements(messages, n => n.message, n => n.id);
		AddToElements(floaters, n => n.floater, n => n.id);
		
		// Added only when assigned, as the alpha setters call into every entry.
		if(lives != null)
			elements.Add("lives", lives);
	}
	
	private void AddToElements<T>(ICollection<T> items, Func<T, HUDElement> toHUDElem, Func<T, string> toId)
	{
		foreach(var item in items)
			elements.Add(toId(item), toHUDElem(item));
	}
	
	private IEnumerator Start()
	{
		// Hides every element and disables the buttons before the level is ready.
		SetGlobalAlpha(0);
		
		yield return LevelInitialization.WaitUntilReady();
		// The handler is subscribed only after the wait, so restart events raised earlier are not
		// handled here.
		RaceEvents.onGeneralEvent += OnGeneralEvent;
		
		// Fades from the 0 set above up to 1 over half a second.
		FadeHud(1, 0.5f);
	}
	
	private void OnGeneralEvent(RaceEvents.EventType e, float timeStamp)
	{
		if(e != RaceEvents.EventType.GAME_RESTART)
			return;
		
		// Stops any DoFadeHud still running, so it cannot pull alpha back down after the snap to
		// 1.
		StopAllCoroutines();
		SetGlobalAlpha(1);
	}
	
	private void OnDestroy()
	{
		RaceEvents.onGeneralEvent -= OnGeneralEvent;
	}
	
	/*---------------------- Fading -----------------------*/
	
	public struct FadeData
	{
		public float to;
		public float time;
		
		public FadeData(float to, float time)
		{
			this.to = to;
			this.time = time;
		}
	}
	
	public Coroutine FadeHud(float to, float time)
	{
		// StopCoroutine with a string stops only coroutines started by name, which is why the
		// string overload of StartCoroutine is used. A new fade therefore replaces any running
		// one.
		StopCoroutine("DoFadeHud");
		return StartCoroutine("DoFadeHud", new FadeData(to, time));
	}
	
	private IEnumerator DoFadeHud(FadeData data)
	{
		// For example, if a fade-in is interrupted at 0.4 and FadeHud(0, 1) is called, alpha runs
		// from 0.4 to 0 over one second.
		float beginAlpha = alpha;
		Timer t = new Timer(data.time, true);
		while(t)
		{
			SetGlobalAlpha(Mathf.Lerp(beginAlpha, data.to, t.progress));
			yield return null;
		}
		// Sets the exact target once the timer ends, because the last lerped frame can stop short
		// of it.
		SetGlobalAlpha(data.to);
	}
	
	/*-------------------- T Alpha methodes  ---------------------*/
	
	public void SetGlobalAlpha(float alpha)
	{
		this.alpha = alpha;
		
		foreach(var elem in elements)
			elem.Value.UpdateGlobalAlpha(alpha);
		// Buttons are disabled while alpha is 0 or below and enabled again as soon as it is
		// positive.
		foreach(var but in buttons)
		{
			but.disabled = alpha <= 0;
			if(but.hudIcon)
				but.hudIcon.alpha = alpha;
		}
	}
	
	public void SetLocalAlpha(string id, float alpha)
	{
		HUDElement elem;
		// On a missing key, TryGetValue leaves elem null, which the next check turns into the
		// exception.
		elements.TryGetValue(id, out elem);
		
		if(elem == null)
			throw new Exception(string.Format("You tried to update the alpha of a element with id: '{0}', but no element exists with that id", id));
		
		elem.UpdateLocalAlpha(alpha); 
	}
	
	public void SetGlobalAlpha(string id, float alpha)
	{
		try
		{
			// A missing id raises KeyNotFoundException here, which is rethrown with the id in the
			// message.
			var elem = elements[id];
			
			elem.UpdateGlobalAlpha(alpha);
		}
		catch(Exception)
		{
			throw new Exception(string.Format("You tried to update the alpha of a element with id: '{0}', but no element exists with that id", id));
		}
	}
	
	/// <summary>
	/// Sets the alpha value of all elements in the HUD
	/// </summary>
	/// <param name="alpha">The new alpha.</param>
	public void SetLocalAlpha(float alpha)
	{
		// Each element shows local alpha times the global alpha, so this changes each element's
		// own share and leaves the HUD-wide fade intact.
		foreach(var elem in elements)
			SetLocalAlpha(elem.Key, alpha);
	}
	
	public HUDElement GetHUDElement(string id)
	{
		if(!elements.ContainsKey(id))
			throw new Exception(string.Format("You tried to get a 'HUDElement' with id + '{0}' but no such element exists", id));
		
		return elements[id];
	}
	
	/*----------------------- Updating Lives -------------------------------*/
	
	public void UpdateLives(int lives)
	{
		if(this.lives == null)
			throw new Exception("You tried to update lives, but none is assigned in the inspector");
		
		this.lives.SetLives(lives);
	}
	
	/*-------------------------- Numbers -----------------------------*/
	
	public void UpdateNumber(string id, int number)
	{
		// Searches the numbers array in order rather than the dictionary; the first entry with a
		// matching id is used.
		var element = GetItemByID(numbers, n => n.id, id);
		
		if(element == null)
			throw new Exception(string.Format("You tried to update a number with id: '{0}', but no number exists with that id", id));
		
		// initialized becomes true only at the end of the element's Start, so updates sent before
		// that are ignored without an error.
		if(!element.number.initialized)
			return;
		
		element.number.UpdateNumber(number);
	}
	
	/*---------------------------- Bars --------------------------------*/
	
	public void UpdateBar(string id, float progress)
	{
		var element = GetItemByID(bars, b => b.id, id);
		
		if(element == null)
			throw new Exception(string.Format("You tried to update a bar with id: '{0}', but no bar exists with that id", id));
		
		if(!element.bar.initialized)
			return;
		
		element.bar.UpdateProgress(progress);
	}
	
	/*----------------------------- Dails --------------------------------*/
	
	public void UpdateDail(string id, float progress)
	{
		var element = GetItemByID(dials, b => b.id, id);
		
		if(element == null)
			throw new Exception(string.Format("You tried to update a dial with id: '{0}', but no dial exists with that id", id));
		
		if(!element.dail.initialized)
			return;
		
		element.dail.SetNeedle(progress);
	}
	
	/*---------------------------- Floaters ---------------------------*/
	
	public Coroutine ShowFloater(string id, Vector2 position, int number)
	{
		var element = GetItemByID(floaters, n => n.id, id);
		
		if(element == null)
			throw new Exception(string.Format("You tried to show a floater with id: '{0}', but no floater exists with that id", id));
		
		// Null is also what a caller yields on before the floater has started; in a Unity
		// coroutine that waits a single frame.
		if(!element.floater.initialized)
			return null;
		
		
		return element.floater.Show(position, number);
	} 
	
	/*---------------------------- Messages ---------------------------*/
	
	public Coroutine DisplayMessage(string id, bool waitForOthers)
	{
		var element = GetItemByID(messages, m => m.id, id);
		
		if(element == null)
			throw new Exception(string.Format("You tried to display a message with id: '{0}', but no message exists with that id", id));
		
		// Chains onto the previous queued message. For example, if A is queued and then B, B
		// starts only when A's coroutine ends; on the first call lastMessage is null, so the wait
		// is one frame. An unqueued message is shown at once and is not recorded, so later queued
		// messages do not wait for it.
		if(waitForOthers)
			return lastMessage = StartCoroutine(DoDisplayMessage(element.message, lastMessage));
		
		return element.message.DisplayMessage();
	}
	
	private IEnumerator DoDisplayMessage(HUDMessage message, Coroutine waitfor)
	{
		yield return waitfor;
		yield return message.DisplayMessage();
	}
	
	/*--------------------- Helper ---------------------------*/
	
	private T GetItemByID<T>(ICollection<T> collection, Func<T, string> compareTo, string id) where T : class
	{
		foreach(var element in collection)
			if(compareTo(element) == id)
				return element;
		
		return null;
	}
	
	/*----------------------------------- Editor ----------------------------------------*/
	
	/// <summary>
	/// Sorting in the inspector
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		if(!this.sort)
			return;
		
		// The flag is cleared before sorting, so one tick in the inspector triggers exactly one
		// cleanup.
		this.sort = false;
		this.Sort();
	}
	
	/// <summary>
	/// Finds and removes all items in a collection that evaluates to null. 
	/// </summary>
	private T[] RemoveMissingElements<T>(IEnumerable<T> collection, Func<T, bool> isNull)
	{
		var list = new List<T>(collection);
		
		// Walks backwards so that RemoveAt does not shift the indices still to be visited.
		for(int i = list.Count-1; i >= 0; i--)
			if(isNull(list[i]))
				list.RemoveAt(i);
		return list.ToArray();
	}
	
	/// <summary>
	/// This cleans up all of the arrays, removing all entries whose HUD element is missing.
	/// </summary>
	private void Sort()
	{
		// Only the element arrays are filtered; buttons and lives are left as they are.
		floaters = RemoveMissingElements(floaters, t => t.floater == null);
		numbers = RemoveMissingElements(numbers, t => t.number == null);
		bars = RemoveMissingElements(bars, t => t.bar == null);
		dials = RemoveMissingElements(dials, t => t.dail == null);
		images = RemoveMissingElements(images, t => t.image == null);
		messages = RemoveMissingElements(messages, t => t.message == null);
	}
}
