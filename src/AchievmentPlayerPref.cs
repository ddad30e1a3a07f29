/*
 * Watches saved game values and turns their changes into achievement submissions. Each observable
 * is hooked to its preference field in Start. On a change it scales the new value by step and
 * replaces its own queued action in the shared toSchedule event, so only the latest value per
 * achievement waits. LateUpdate runs at most every five seconds. Once CollectionEventManager has
 * raised its sync event, it runs and clears the queue, and it reloads achievements when the
 * sign-in state turns on. Nothing is hooked or sent on Amazon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AchievmentPlayerPref : MonoBehaviour
{
	public bool debug;
	
	static AchievmentPlayerPref i;
	
	/// <summary>
	/// Finds an instance in the scene only when none is cached; Awake caches itself while playing.
	/// </summary>
	public static AchievmentPlayerPref shared
	{	
		get
		{
			if (i == null)
			{
				i = FindObjectOfType<AchievmentPlayerPref> ();
			}
			
			return i;
		}
	}
		
	void Awake ()
	{
		if (Application.isPlaying)
		{
			// A second copy destroys itself and its GameObject, so the first remains the one
			// returned by shared.
			if (i != null && i != this)
			{			
				Destroy(this);
				Destroy(gameObject);
				return;
			}
		
			// Only root objects are kept across scene loads this way, so a parented copy stays
			// bound to its scene.
			if (!transform.parent)
				DontDestroyOnLoad (this);

			i = this;
		}
	}

	public GameObject defaultObservable;

	public abstract class ObservableRoot
	{
		[achievment]
		public string achievment;
		public bool incremental;
		public bool debug;

		public abstract int getval ();
		
		public int maximum = 1;
		public int step = 1;
			public event Action onComplete;
		/// <summary>
		/// For an incremental achievement left with maximum 0, takes the maximum from the plugin's
		/// achievement data.
		/// </summary>
		public void autocomplete ()
		{
			if (incremental && maximum == 0)
			{
				maximum = PluginScript.Instance.GetAchievment (achievment).maximum;
			}
		}
		
		Action pendingTask = null;
	
		/// <summary>
		/// Integer division by step means that with step 10 a value of 37 counts as 3; step must
		/// not be 0.
		/// </summary>
		public void onchange (int v)
		{
			int val = v / step;
			
			if (debug && AchievmentPlayerPref.shared.debug)
			{
				Debug.Log (achievment +" nouvelle valeur : "+ val);
			}
			
			if (val >= maximum && !incremental)
			{
				if (debug && AchievmentPlayerPref.shared.debug)
				{
					Debug.Log ("SCHEDULE : Envoie de l'achievment non incrémental : " + achievment + " => " + val);
				}	
				
				// The completion callback fires at most once, since it is cleared after being
				// invoked.
				if (onComplete != null)
				{
					onComplete ();
					onComplete = null;
				}
				// Removing the previous task before adding the new one keeps a single pending
				// submission per observable.
				AchievmentPlayerPref.shared.unSchedule (pendingTask);
				pendingTask = () => {						
					if (debug && AchievmentPlayerPref.shared.debug)
					{
						Debug.Log ("Envoie de l'achievment non incrémental : " + achievment + " => " + val);
					}	
					PluginScript.Instance.submitAchievement (achievment);
				};
				AchievmentPlayerPref.shared.schedule(pendingTask);
			}
			else if (incremental)
			{
				if (val >= maximum)
				{
					if (onComplete != null)
						onComplete ();
					onComplete = null;
				}
				
				if (debug && AchievmentPlayerPref.shared.debug)
				{
					Debug.Log ("on veut probablement envoyer un achievment : " + achievment + " => " + val);
				}
				
				AchievmentPlayerPref.shared.unSchedule (pendingTask);
				
				pendingTask = () =>
				{				
					// Achievements missing from the synced step table are skipped.
					if (CollectionEventManager.achievments_step.ContainsKey (achievment))
					{	
						if (debug && AchievmentPlayerPref.shared.debug)
						{
							Debug.Log ("on teste un achievment : " + achievment + " => " + val + " (synchronised value : " + CollectionEventManager.achievments_step[achievment] + " max="+ maximum+ ") ");
						}
						
						// Only progress past the synced value is sent: synced 3, maximum 10 and
						// val 7 send an increment of 4 and record 7, while val 2 sends nothing.
						if (CollectionEventManager.achievments_step [achievment] < Mathf.Min (maximum, val))
						{
							if (debug && AchievmentPlayerPref.shared.debug)
							{
								Debug.Log ("on envoie un achievment : " + achievment + " => " + val + " (synchronised value : " + CollectionEventManager.achievments_step[achievment] + " max="+ maximum+ ") ");
							}				
							PluginScript.Instance.submitAchievementIncrement (achievment, Mathf.Max (0, Mathf.Min (maximum, val) - CollectionEventManager.achievments_step [achievment]));
							CollectionEventManager.achievments_step [achievment] = Mathf.Min (maximum, val);
						}
					}
				};
				AchievmentPlayerPref.shared.schedule(pendingTask);
			}
		}
	}
	
	[Serializable]
	public class ObservableInt : ObservableRoot
	{
		public ScriptFieldIntObservable preference;

		public override int getval()
		{
			return preference.f.Get();
		}
	}
	
	[Serializable]
	public class ObservableArrayInt : ObservableRoot
	{
		public ScriptFieldPlayerPreferenceArrayInt preference;
		public int index;

		/// <summary>
		/// The array preference reports every index, so only changes to the watched slot pass on.
		/// </summary>
		public void onchange (int index, int v)
		{
			if (this.index != index)
				return;
			onchange(v);
		}

		public override int getval()
		{
			return preference.f[index];
		}
	}
	
	[Serializable]
	public class ObservableArray2DInt : ObservableRoot
	{
		public ScriptFieldPlayerPreferenceArray2DInt preference;
		public int index1, index2;
		
		public void onchange (int index1, int index2, int v)
		{
			if (this.index1 != index1 || this.index2 != index2)
				return;
			onchange(v);
		}

		public override int getval()
		{
			return preference.f[index1,index2];
		}
	}
	
	[Serializable]
	public class ObservableBool : ObservableRoot
	{
		public ScriptFieldPlayerPreferenceBool preference;
		
		public override int getval()
		{
			return preference.f.val ? 1 : 0;
		}

		public void onchange (bool b)
		{
			onchange(b ? 1 : 0);
		}
	}
	
	public List<ObservableInt> observers;
	public List<ObservableArrayInt> observersArrayInt;
	public List<ObservableArray2DInt> observersArray2DInt;
	public List<ObservableBool> observersBool;
	
	/// <summary>
	/// Yields the four lists in order; getAchiev returns the first observable with a matching name,
	/// or null.
	/// </summary>
	public IEnumerable<ObservableRoot> observables ()
	{
		foreach (ObservableInt o in observers)
			yield return o;
		foreach (ObservableArrayInt o in observersArrayInt)
			yield return o;
		foreach (ObservableArray2DInt o in observersArray2DInt)
			yield return o;
		foreach (ObservableBool o in observersBool)
			yield return o;
	}
		
	bool synchronised = false;
	
	/// <summary>
	/// The sync handler is registered before the Amazon check, so synchronised can become true
	/// there, though LateUpdate returns before flushing.
	/// </summary>
	void Start ()
	{
		CollectionEventManager.onAchievmentsSync += onSync;
		
		if (AndroidPlugin.Core.IsAmazon())
			return;
		
		foreach (ObservableInt a in observers)
			a.preference.f.addObserver (a.onchange);
		foreach (ObservableArrayInt a in observersArrayInt)
			a.preference.f.onchange += a.onchange;
		foreach (ObservableArray2DInt a in observersArray2DInt)
			a.preference.f.onchange += a.onchange;
		foreach (ObservableBool a in observersBool)
			a.preference.f.onchange += a.onchange;
	}

	void onSync()
	{
		synchronised = true;
	}

	/// <summary>
	/// Starts with an empty delegate so invoking it never hits null; LateUpdate resets it to that
	/// after flushing.
	/// </summary>
	event Action toSchedule = () => {};
	void schedule (Action a)
	{
		toSchedule += a;
	}
	void unSchedule (Action a)
	{
		toSchedule -= a;
	}
	
	public ObservableRoot getAchiev (string achiev)
	{
		foreach (ObservableRoot o in observables())
		{
			if (o.achievment == achiev)
				return o;
		}
		return null;
	}

	float lastcheck = 0;
	bool signedin = false;

	void LateUpdate()
	{
		// Throttles everything below to once per five seconds of game time.
		if (Time.time - lastcheck < 5)
			return;
		lastcheck = Time.time;
		
		if (AndroidPlugin.Core.IsAmazon())
			return;
		
		if (synchronised)
		{
			toSchedule();
			toSchedule = () => {};
		}
		
		// Only a change from signed out to signed in reloads achievements.
		bool newconnect = AndroidPlugin.GameServices.isSignedIn();
		if (newconnect != signedin)
		{
			signedin = newconnect;
			if (newconnect)
			{
				AndroidPlugin.GameServices.Achievements.load ();
			}
		}
	}
}
