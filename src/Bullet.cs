using UnityEngine;

//projectile that can ignore colliders
public interface Bullet
{
	GameObject source { get; set; }   //object that fired this bullet
	GameObject target { get; set; }   //target object
	float damage { get; set; }        //damage of this bullet
	/// <summary>
	/// Stops this bullet from hitting the given collider, such as the shooter's own.
	/// </summary>
	void Ignore(Collider c); //ignore a certain collider
	void Ignore(GameObject go); //ignore those colliders
}
