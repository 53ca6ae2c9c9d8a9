/*
 * Takes a truck model and a car model from the loaded ObjectProvider whose providerID matches, and
 * toggles which one is visible. Until the loader's event delivers them, loading stays true and
 * every show, hide and selection call is ignored.
 */
using UnityEngine;

public class Turntable : MonoBehaviour 
{
	private AdditiveObjectLoader _objLoader;
	private GameObject truck;
	private GameObject car;
	private readonly string id_provider = "turntable_models";
	private readonly string id_truck = "turntable_truck";
	private readonly string id_car = "turntable_car";	
	private bool loading = true;
	
	private AdditiveObjectLoader objLoader
	{
		get
		{
			if(_objLoader == null) _objLoader = Utils.GetComponentWithTag<AdditiveObjectLoader>();
			return _objLoader;
		}
	}
	
	public bool isLoading
	{
		get{ return loading; }
	}
	
	public bool showCar
	{
		set{ if(!loading && car != null) car.SetActiveRecursively(value); }
	}
	
	public bool showTruck
	{
		set{ if(!loading && truck != null) truck.SetActiveRecursively(value); }
	}
	
	private void Start()
	{
		objLoader.providersEvent += ObjectsLoaded;
	}
	
	public void ShowVehicle(int id)
	{
		if(loading) return;
		
		// Id 0 shows the truck and id 1 the car; any other id hides both.
		showTruck = id == 0;
		showCar = id == 1;
	}
	
	public void Deactivate()
	{
		if(loading) return;
		
		showCar = false;
		showTruck = false;
	}
	
	private void ObjectsLoaded(ObjectProvider[] providers)
	{
		foreach(ObjectProvider p in providers)
		{
			if(p.providerID != id_provider) continue;
				
			truck = p.GetItem<GameObject>(id_truck);
			car = p.GetItem<GameObject>(id_car);
			
			// The provider is disposed once both models are taken. If no provider matches, the
			// method throws.
			p.Dispose();
			
			LoadComplete();
			
			return;
		}
		
		throw new System.Exception("Turntable model provider not loaded");
	}
	
	private void LoadComplete()
	{
		loading = false;
		
		truck.active = false;
		car.active = false;
	}
	
	public Coroutine WaitForLoading()
	{
		return objLoader.WaitForLoaded();
	}
}
