/*
 * Adds a named scene on top of the current one and, once it is in, hands the ObjectProvider
 * components found by Utils.GetComponentsWithTag to providersEvent subscribers. The loading flag
 * is shared between the load coroutine and the wait helpers, so StartLoading and WaitForLoaded
 * yield until the load has finished.
 */
using UnityEngine;
using System.Collections;

public class AdditiveObjectLoader : MonoBehaviour 
{
	public delegate void ProvidersLoaded(ObjectProvider[] providers);
	public event ProvidersLoaded providersEvent;
	
	public string scene = "_Additive_TurnTable";
	public bool loadAsync = true;
	public bool loadAtStart = true;
	public bool getProviders = true;
	
	private bool loading = false;
	
	private void Start()
	{
		if(loadAtStart)
			StartCoroutine(LoadScene(scene));
	}
	
	private IEnumerator LoadScene(string scene)
	{
		loading = true;
				
		// Polls once per frame until the scene's data is streamed in, and only then loads it.
		while(!Application.CanStreamedLevelBeLoaded(scene))
			yield return null;
		
		if(loadAsync)
			yield return Application.LoadLevelAdditiveAsync(scene);
		else
		{
			Application.LoadLevelAdditive(scene);
			// The level is loaded at the end of this frame, so its objects are there from the next.
			yield return null;
		}
		
		loading = false;
		
		if(getProviders && providersEvent != null)
			providersEvent(GetProviders());
	}
	
	private ObjectProvider[] GetProviders()
	{
		return Utils.GetComponentsWithTag<ObjectProvider>().ToArray();
	}
	
	public Coroutine StartLoading()
	{
		// Only one load may run at a time, so a second call throws while the flag is set.
		if(loading) throw new System.Exception("Allready loading");
		
		StartCoroutine(LoadScene(scene));
		return WaitForLoaded();
	}
	
	public Coroutine WaitForLoaded()
	{
		return StartCoroutine(DoWaitForLoaded());
	}
	
	private IEnumerator DoWaitForLoaded()
	{
		while(loading)
			yield return null;
	}
}
