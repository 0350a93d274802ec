/*
 * Base for every global state: it holds the id and a status that moves ACTIVATING, ACTIVE,
 * DEACTIVATING, NOT_ACTIVE, raising an event at each step. Subclasses call FinishStateActivation
 * and FinishStateDeactivation when their work is done. A deactivation request that comes while
 * canBeDeactivated is false is remembered and replayed once the flag turns true.
 */
using UnityEngine;

public class GlobalState
{
	protected GlobalSequence.GlobalStateIds _id;
	protected GlobalSequence.ActiveStatus _status;
    

	/// <summary>
	/// Set when deactivation is requested too early; consumed by OnCanBeDeactivatedFunc.
	/// </summary>
	protected bool deactivateASAP = false;

	public delegate void ActivationDelegate ();
	public event ActivationDelegate onStartActivatingState;
	public event ActivationDelegate onStateActivated;
	public event ActivationDelegate onStartDeactivatingState;
	public event ActivationDelegate onStateDeactivated;
	public event ActivationDelegate onCanBeDeactivated;

    public GlobalSequence.GlobalStateIds id
	{
		get { return _id; }
	}

    public GlobalSequence.ActiveStatus status
	{
		get { return _status; }
	}

    public bool isActive
    {
        get { return status == GlobalSequence.ActiveStatus.ACTIVE; }
    }

    public bool isActivating
    {
        get { return status == GlobalSequence.ActiveStatus.ACTIVATING; }
    }
    
    public virtual void ActivateState()
    {
        // The base only enters ACTIVATING; reaching ACTIVE needs a subclass to call
        // FinishStateActivation.
        StartActivateState();
	}

    protected void StartActivateState()
    {
        SetStatus(GlobalSequence.ActiveStatus.ACTIVATING);
        if (onStartActivatingState != null) { onStartActivatingState(); }
    }
	
	protected void SetStatus(GlobalSequence.ActiveStatus activeStatus) {
		_status = activeStatus;
	}

    protected virtual void FinishStateActivation() {
		SetStatus(GlobalSequence.ActiveStatus.ACTIVE);
		if (onStateActivated != null) { onStateActivated(); }
	}

    public virtual void DeactivateState() {
        StartDeactivateState();
    }

	protected void StartDeactivateState() {
		// With the flag false nothing changes status or fires; the request waits in
		// deactivateASAP.
		if (canBeDeactivated) {
			SetStatus(GlobalSequence.ActiveStatus.DEACTIVATING);
			if (onStartDeactivatingState != null) { onStartDeactivatingState(); }			
		}
		else {
			deactivateASAP = true;
		}
	}
	
	protected void FinishStateDeactivation() {
		SetStatus(GlobalSequence.ActiveStatus.NOT_ACTIVE);
		if (onStateDeactivated != null) { onStateDeactivated(); }
	}

	/// <summary>
	/// Starts false, so deactivation can begin only once a subclass sets it true.
	/// </summary>
	protected bool _canBeDeactivated = false;
	public bool canBeDeactivated {
		get {
			return _canBeDeactivated;
		}
		protected set {
			// onCanBeDeactivated fires only on a false-to-true change; setting true twice fires
			// once.
			if ( value != _canBeDeactivated ) {
				_canBeDeactivated = value;
				if ( _canBeDeactivated && onCanBeDeactivated != null ) {
					onCanBeDeactivated();
				}
			}
		}
	}

	public GlobalState() {
		// The constructor that takes an id runs this one first, so deferred deactivation works
		// for states built with either constructor.
		onCanBeDeactivated += OnCanBeDeactivatedFunc;
	}
	
	public GlobalState(GlobalSequence.GlobalStateIds id) : this()
	{
		_id = id;
	}
	

	protected void OnCanBeDeactivatedFunc() {
		if ( deactivateASAP ) {
			deactivateASAP = false;
			// Calls the virtual method, so a subclass override runs the deferred deactivation.
			DeactivateState();
		}
	}
}
