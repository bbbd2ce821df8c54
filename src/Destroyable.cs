/*
 * Makes an object break when something enters its trigger: it plays an effect and sound, hides its
 * renderers, may push nearby cars after ExplosionDelay, and may reappear after RebirthTime. The
 * Destroyed flag blocks further hits until DoRebirth clears it, so without Rebirth the object
 * stays broken.
 */
using System.Collections.Generic;
using UnityEngine;

public class Destroyable : MonoBehaviour
{
	public GameObject DestroyEffect;
	public AudioSource DestroyAudio;
	public float RebirthTime = 2f;
	private bool Destroyed;
	public bool Rebirth;
	public float ExplosionForce;
	public float ExplosionRadius;
	public float ExplosionDelay;

	protected void SetRendererActive(bool active)
	{
		// The list comes from the shared pool and goes back to it once the renderers are toggled.
		List<Renderer> list = ListPool<Renderer>.Get(3);
		base.GetComponentsInChildren<Renderer>(list);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].enabled = active;
		}
		ListPool<Renderer>.Release(list);
	}

	public void OnTriggerEnter(Collider other)
	{
		if (this.Destroyed)
		{
			return;
		}
		this.Destroyed = true;
		if (this.DestroyEffect)
		{
			TrashMan.spawn(this.DestroyEffect, base.transform.position, Quaternion.identity, null);
		}
		if (this.DestroyAudio)
		{
			this.DestroyAudio.Play();
		}
		if (this.ExplosionForce > 0f && this.ExplosionRadius > 0f)
		{
			base.Invoke("Explosion", this.ExplosionDelay);
		}
		// Only the renderers are hidden; the trigger collider stays active, and the Destroyed flag
		// is what ignores later contacts.
		this.SetRendererActive(false);
		if (this.Rebirth)
		{
			base.Invoke("DoRebirth", this.RebirthTime);
		}
	}

	private void Explosion()
	{
		Collider[] colliders = ArrayPool<Collider>.Get(20);
		Physics.OverlapSphereNonAlloc(base.transform.position, this.ExplosionRadius, colliders, LayerMask.GetMask("Car"));
		// The whole array is walked because the hit count is not kept; pooled arrays are cleared
		// on release, so unused slots are null.
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i] != null)
			{
				Rigidbody body = colliders[i].GetComponent<Rigidbody>();
				// The object tagged Player is left out of the push.
				if (body && !body.CompareTag("Player"))
				{
					body.AddExplosionForce(this.ExplosionForce, base.transform.position, this.ExplosionRadius, 3f);
				}
			}
		}
		ArrayPool<Collider>.Release(colliders);
	}

	private void DoRebirth()
	{
		this.SetRendererActive(true);
		this.Destroyed = false;
	}

	/// <summary>
	/// Reset runs when the component is added or reset in the editor; it makes the collider a
	/// trigger and picks up a sibling AudioSource.
	/// </summary>
	private void Reset()
	{
		Collider trigger = base.GetComponent<Collider>();
		if (trigger && !trigger.isTrigger)
		{
			trigger.isTrigger = true;
		}
		this.DestroyAudio = base.GetComponent<AudioSource>();
	}
}
