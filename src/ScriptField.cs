using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A reference to the instance field named field on script; f is that field's value.
/// </summary>
[Serializable]
public class ScriptField<T> {
	public MonoBehaviour script;
	public string field;

	public T f {
		get { return (T)script.GetType().GetField(this.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script); }
	}
}

[Serializable]
public class ScriptFieldPlayerPreference : ScriptField<PlayerPreference> {
}

[Serializable]
public class ScriptFieldIntObservable : ScriptField<IObservable<int>> {
}

[Serializable]
public class ScriptFieldPlayerPreferenceArrayInt : ScriptField<PlayerPreferenceArrayInt> {
}

[Serializable]
public class ScriptFieldPlayerPreferenceArray2DInt : ScriptField<PlayerPreferenceArray2DInt> {
}

[Serializable]
public class ScriptFieldPlayerPreferenceBool : ScriptField<PlayerPreferenceBool> {
}
