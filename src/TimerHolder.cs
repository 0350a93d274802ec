/*
 * Drives a shared float over time: FloatHolder is a mutable box a timer writes each frame,
 * TimerHolder counts elapsed time and closes itself, and four subclasses shape the value between
 * fromValue and toValue. Each holder registers its Update with TimeUpdateController on
 * construction or restart. Subclass updates call the base first and write only while
 * IsSomeTimeLeft is true, so the closing frame keeps the base's final value.
 */
using UnityEngine;
using System;

public class FloatHolder
{
	public FloatHolder(float _value)
	{
		value = _value;
	}
	
	public float value;
}

public class TimerHolder
{
	public float time;
	public FloatHolder value;
	public float lifeTime;
	public Action timerClosed;

	protected float fromValue;
	protected float toValue;

	bool wasCanceled = false;

	/// <summary>
	/// A zero lifetime becomes float.MaxValue, so the timer runs until canceled; registering Update
	/// here means the caller's FloatHolder starts changing on the controller's next Update.
	/// </summary>
	public TimerHolder(float _lifeTime, float _fromValue, float _toValue, ref FloatHolder _value, Action _timerClosed = null)
	{
		value = _value;
		if (_lifeTime == 0)
		{
			lifeTime = float.MaxValue;
		}
		else
		{
			lifeTime = _lifeTime;
		}
		time = 0f;

		fromValue = _fromValue;
		toValue = _toValue;

		timerClosed = _timerClosed;
		TimeUpdateController.AddDelegate (UnityEventType.Update, Update);
	}

	public bool IsSomeTimeLeft()
	{
		return time < lifeTime;
	}

	protected virtual void Update()
	{
		time += Time.deltaTime;

		// Closes once time exceeds lifeTime or on the Update after a cancel; toValue is written
		// only when not canceled, so a cancel's own end value survives, and timerClosed runs after
		// the delegate is removed.
		if ((time > lifeTime) || wasCanceled)
		{
			if (!wasCanceled)
				value.value = toValue;
			TimeUpdateController.RemoveDelegate (UnityEventType.Update, Update);
			wasCanceled = false;
			if (timerClosed != null)
			{
				timerClosed();
			}
		}
	}

	/// <summary>
	/// The end value is written at once but unregistering waits for the next Update; time =
	/// lifeTime makes IsSomeTimeLeft false so subclasses stop writing meanwhile.
	/// </summary>
	public void CancelTimerHolder()
	{
		time = lifeTime;
		value.value = toValue;
		wasCanceled = true;
	}

	public void CancelTimerHolder(float endValue)
	{
		time = lifeTime;
		value.value = endValue;
		wasCanceled = true;
	}

	/// <summary>
	/// A zero _lifeTime is stored as is here, without the constructor's float.MaxValue mapping.
	/// </summary>
	public virtual void RestartTimer(float _lifeTime)
	{
		value.value = fromValue;
		wasCanceled = false;
		time = 0f;
		lifeTime = _lifeTime;
		TimeUpdateController.AddDelegate(UnityEventType.Update, Update);
	}

	public virtual void RestartTimer(float _lifeTime, float _from, float _to)
	{
		value.value = fromValue;
		fromValue = _from;
		toValue = _to;
		wasCanceled = false;
		time = 0f;
		lifeTime = _lifeTime;
		TimeUpdateController.AddDelegate(UnityEventType.Update, Update);
	}
}

public class FlashTimerHolder : TimerHolder
{
	public float flashCycleTime; // время полного мигания (туда и обратно)
	private float timeOneFlash;

	public FlashTimerHolder(float _cycleTime, float _fromValue, float _toValue, float _lifeTime, ref FloatHolder _value, Action _timerClosed = null) : base(_lifeTime, _fromValue, _toValue, ref _value, _timerClosed)
	{
		flashCycleTime = _cycleTime;
		timeOneFlash = 0f;
	}

	protected override void Update()
	{
		base.Update();
		if (IsSomeTimeLeft())
		{
			timeOneFlash += Time.deltaTime;

			// First half-cycle lerps fromValue to toValue, second half back: with flashCycleTime
			// 1, timeOneFlash 0.25 gives t 0.5 forward and 0.75 gives (0.25 / 1) * 2 = 0.5 back.
			// At a full cycle the counter resets and the value is left as is that frame.
			if (timeOneFlash <= flashCycleTime / 2f)
			{
				value.value = Mathf.Lerp(fromValue, toValue, (timeOneFlash / (flashCycleTime / 2f)));
			}
			else
			if ((timeOneFlash > flashCycleTime / 2f) && (timeOneFlash < flashCycleTime))
			{
				value.value = Mathf.Lerp(toValue, fromValue, ((timeOneFlash - flashCycleTime / 2f) / flashCycleTime) * 2f);
			}
			else
			{
				timeOneFlash = 0f;
			}
		}
	}
}

public class DisappearingTimerHolder : TimerHolder
{
	public float startDisappearingTime; // время, когда начнется исчезание

	public DisappearingTimerHolder(float _startDisappearingTime, float _fromValue, float _toValue, float _lifeTime, ref FloatHolder _value, Action _timerClosed = null) : base(_lifeTime, _fromValue, _toValue, ref _value, _timerClosed)
	{
		startDisappearingTime = _startDisappearingTime;
	}
	
	protected override void Update()
	{
		base.Update();
		if (IsSomeTimeLeft())
		{
			// Holds fromValue until startDisappearingTime, then fades over the remaining lifetime;
			// with start 2 and lifeTime 3, time 2.5 gives t = 0.5 / 1 = 0.5.
			if (time <= startDisappearingTime)
			{
				value.value = fromValue;
			}
			else
			if ((time > startDisappearingTime) && (time < lifeTime))
			{
				value.value = Mathf.Lerp(fromValue, toValue, (time - startDisappearingTime) / (lifeTime - startDisappearingTime));
			}
			else
			{
				value.value = toValue;
			}
		}
	}
}

public class LinearTimerHolder : TimerHolder
{
	public LinearTimerHolder(float _lifeTime, float _fromValue, float _toValue, ref FloatHolder _value, Action _timerClosed = null) : base(_lifeTime, _fromValue, _toValue, ref _value, _timerClosed)
	{
	}

	protected override void Update()
	{
		base.Update();
		if (IsSomeTimeLeft())
		{
			// With lifeTime 2 and time 0.5, t is 0.25; a zero lifetime became float.MaxValue, so
			// the value stays near fromValue.
			value.value = Mathf.Lerp(fromValue, toValue, time / lifeTime);
		}
	}
}


public class CycleTimerHolder : TimerHolder
{
	public float cycleTime; // время полного круга по анимации
	private float timeOneCycle;

	public CycleTimerHolder(float _cycleTime, float _fromValue, float _toValue, float _lifeTime, ref FloatHolder _value, Action _timerClosed = null) : base(_lifeTime, _fromValue, _toValue, ref _value, _timerClosed)
	{
		cycleTime = _cycleTime;
		timeOneCycle = 0f;
	}

	protected override void Update()
	{
		base.Update();
		if (IsSomeTimeLeft())
		{
			timeOneCycle += Time.deltaTime;

			// Sawtooth: ramps fromValue to toValue over cycleTime, then snaps back to fromValue
			// and restarts the count.
			if (timeOneCycle < cycleTime)
			{
				value.value = Mathf.Lerp(fromValue, toValue, timeOneCycle / cycleTime);
			}
			else
			{
				value.value = fromValue;
				timeOneCycle = 0f;
			}
		}
	}
}
