/*
 * Runs registered callbacks from one persistent MonoBehaviour: static AddDelegate and
 * RemoveDelegate route a callback into the Update, FixedUpdate or LateUpdate list, and each
 * matching Unity event walks its list, catching exceptions per callback. After the Update and
 * LateUpdate passes all three lists get ApplyPendingChanges; FixedUpdate does not call it. The
 * static Add*Timer helpers build timer holders whose constructors register themselves here, so a
 * returned timer is already running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeUpdateController : MonoBehaviour
{
	public delegate void UpdateDelegate();

	OrderedList<UpdateDelegate> onUpdate;
	OrderedList<UpdateDelegate> onFixedUpdate;
	OrderedList<UpdateDelegate> onLateUpdate;

	/// <summary>
	/// Set by Awake and dereferenced by every static method, so those need Awake to have run first;
	/// a later Awake on another copy replaces it.
	/// </summary>
	static TimeUpdateController instance = null;

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);
		onUpdate = new OrderedList<UpdateDelegate>();
		onFixedUpdate = new OrderedList<UpdateDelegate>();
		onLateUpdate = new OrderedList<UpdateDelegate>();
	}

	public int fixedUpdateFrame { get; private set; }
	public int updateFrame { get; private set; }
	public int lateUpdateFrame { get; private set; }

	public static void AddDelegate(UnityEventType type, UpdateDelegate del, UpdatePriority priority = UpdatePriority.Default)
	{
		instance.CallFuncOnDelegateList (type, (OrderedList<UpdateDelegate> list) => 
			{
				list.AddValueWithPriority(del, (int)priority);
			});
	}

	public static void RemoveDelegate(UnityEventType type, UpdateDelegate del)
	{
		instance.CallFuncOnDelegateList (type, (OrderedList<UpdateDelegate> list) => 
			{
				list.Remove(del);
			});
	}

	/// <summary>
	/// Enum values other than the three listed match no case, so the action is skipped without any
	/// message.
	/// </summary>
	void CallFuncOnDelegateList(UnityEventType type, Action<OrderedList<UpdateDelegate>> action)
	{
		switch (type)
		{
		case UnityEventType.Update: 
			action(instance.onUpdate); 
			break;
		case UnityEventType.FixedUpdate: 
			action(instance.onFixedUpdate); 
			break;
		case UnityEventType.LateUpdate: 
			action(instance.onLateUpdate); 
			break; 
		}
	}

	/// <summary>
	/// The inner catch logs and continues, so one throwing callback does not stop the rest of the
	/// pass; the outer catch covers exceptions from the enumeration itself, which end that list's
	/// pass for the frame.
	/// </summary>
	void SafelyCallAllActionsInOrder(OrderedList<UpdateDelegate> list)
	{
		if (list == null)
			return;

		try
		{
			foreach (var a in list) 
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogError(e.Message + " StackTrace:" + e.StackTrace);
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogError ("SafelyCallAllActionsInOrder " + e.Message + " " + e.StackTrace);
		}
	}

	void Update()
	{
		// Each counter rises before its callbacks run, so a callback reads the number of the frame
		// it runs in.
		updateFrame++;
		SafelyCallAllActionsInOrder (onUpdate);
		ApplyAllPendingChanges ();
	}

	void FixedUpdate()
	{
		fixedUpdateFrame++;
		SafelyCallAllActionsInOrder (onFixedUpdate);
	}

	void LateUpdate()
	{
		lateUpdateFrame++;
		SafelyCallAllActionsInOrder (onLateUpdate);
		ApplyAllPendingChanges ();
	}

	void ApplyAllPendingChanges()
	{
		if (onUpdate != null)
			onUpdate.ApplyPendingChanges();

		if (onFixedUpdate != null)
			onFixedUpdate.ApplyPendingChanges();

		if (onLateUpdate != null)
			onLateUpdate.ApplyPendingChanges();
	}

	public static FlashTimerHolder AddFlashTimer(float _cycleTime, float _fromValue, float _toValue, float _lifeTime, ref FloatHolder _value, Action _timerClosed = null)
	{
		return new FlashTimerHolder (_cycleTime, _fromValue, _toValue, _lifeTime, ref _value, _timerClosed);
	}

	public static DisappearingTimerHolder AddDisappearingTimer(float _startDisappearingTime, float _fromValue, float _toValue, float _lifeTime, ref FloatHolder _value, Action _timerClosed = null)
	{
		return new DisappearingTimerHolder(_startDisappearingTime, _fromValue, _toValue, _lifeTime, ref _value, _timerClosed);
	}

	/// <summary>
	/// The arguments are reordered here because LinearTimerHolder takes the lifetime first.
	/// </summary>
	public static LinearTimerHolder AddLinearTimer(float _fromValue, float _toValue, float _lifeTime, ref FloatHolder _value, Action _timerClosed = null)
	{
		return new LinearTimerHolder(_lifeTime, _fromValue, _toValue, ref _value, _timerClosed);
	}

	public static CycleTimerHolder AddCycleTimer(float _cycleTime, float _fromValue, float _toValue, float _lifeTime, ref FloatHolder _value, Action _timerClosed = null)
	{
		return new CycleTimerHolder(_cycleTime, _fromValue, _toValue, _lifeTime, ref _value, _timerClosed);
	}
}
