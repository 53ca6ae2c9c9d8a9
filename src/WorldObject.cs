using UnityEngine;

/// <summary>
/// Base for objects moved by WorldMover; each registers itself in Start and unregisters from
/// OnSafeDestroy.
/// </summary>
public abstract class WorldObject : MonoBehaviour {
	private Renderer[] _renderers = null;
	private Renderer[] renderers {
		get {
			// Renderers are cached on first use, so renderers added to children later are not
			// toggled by visible.
			if (_renderers == null) {
				_renderers = GetComponentsInChildren<Renderer>();
			}
			return _renderers;
		}
	}
	private bool _visible = true;
	public bool visible {
		get {
			return _visible;
		}
		set {
			_visible = value;
			foreach (Renderer r in renderers) r.enabled = _visible;
		}
	}
	
	private Transform _trans = null;
	protected Transform trans {
		get {
			if (_trans == null) {
				_trans = transform;
			}
			return _trans;
		}
	}

	/// <summary>
	/// Cached world position, read from the transform in Awake; it does not follow later changes
	/// made directly to the transform, so move through position or WorldMove.
	/// </summary>
	private Vector3 _position = Vector3.zero;
	/// <summary>
	/// Position of the object in world space.
	/// Accessing will also update the transform position.
	/// </summary>
	public Vector3 position {
		get {
			return _position;
		}
		set {
			_position = value;
			trans.position = _position;
		}
	}

	/// <summary>
	/// Override for determining movement vectors
	/// </summary>
	public virtual void Behave () {}
	/// <summary>
	/// Override that is called to determine movement.
	/// </summary>
	public virtual void Move () {}
	/// <summary>
	/// Shifts the object by moveVector, as when the whole world is offset.
	/// </summary>
	public virtual void WorldMove (Vector3 moveVector) {
		position += moveVector;
		trans.position = position;
	}

	private void Awake() {
		_position = trans.position;
	}

	protected virtual void Start() {
		Register();
	}
	protected void Register () {
		WorldMover.instance.Register(this);
	}
	protected void Unregister () {
		WorldMover.instance.Unregister(this);
	}

	private void OnSafeDestroy () {
		Unregister();
	}
}
