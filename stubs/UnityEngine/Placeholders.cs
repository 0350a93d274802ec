// Stand-in for what the Unity engine does with serialized fields (UnityEngine): it fills a prefab's
// or scene object's fields from its asset, and Instantiate copies them. Here a field still null
// before Awake gets a blank placeholder, and Instantiate copies serialized values, re-pointing
// references into the copied tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Placeholders
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly HashSet<KeyValuePair<Component, string>> leftEmpty = new HashSet<KeyValuePair<Component, string>>();

		/// <summary>Marks serialized fields that the asset leaves empty, so they get no placeholder.</summary>
		internal static void LeaveEmpty(Component target, string[] fields)
		{
			foreach (string field in fields) leftEmpty.Add(new KeyValuePair<Component, string>(target, field));
		}

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>Gives each serialized field of a game script that is still null a blank placeholder.</summary>
		internal static void Fill(Behaviour target)
		{
			if (target.GetType().Assembly == engine) return;
			foreach (FieldInfo f in AllFields(target.GetType()).Where(Serialized))
			{
				if (f.GetValue(target) != null || leftEmpty.Contains(new KeyValuePair<Component, string>(target, f.Name))) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(GameObject)) value = Child(target, f.Name);
				else if (t == typeof(Transform)) value = Child(target, f.Name).transform;
				else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == engine && !t.IsAbstract)
				{
					GameObject child = Child(target, f.Name);
					value = child.GetComponent(t) ?? child.AddComponent(t);
				}
				else if (t == typeof(AnimationClip) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Texture) || t == typeof(Sprite))
				{
					value = Activator.CreateInstance(t, true);
					((Object)value).name = f.Name;
				}
				if (value != null) f.SetValue(target, value);
			}
		}

		static GameObject Child(Component target, string name)
		{
			Transform found = target.transform.Find(name);
			if (found != null) return found.gameObject;
			GameObject child = new GameObject(name);
			child.active = false;
			child.transform.SetParent(target.transform, false);
			child.active = true;
			return child;
		}

		/// <summary>Copies a component's values into its clone: every field of an engine type, the serialized fields of a game script.</summary>
		internal static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			bool engineType = source.GetType().Assembly == engine;
			foreach (FieldInfo f in AllFields(source.GetType()))
			{
				if (f.IsInitOnly && !engineType) continue;
				if (!engineType && !Serialized(f)) continue;
				if (leftEmpty.Contains(new KeyValuePair<Component, string>(source, f.Name))) leftEmpty.Add(new KeyValuePair<Component, string>(copy, f.Name));
				object value = f.GetValue(source);
				if (engineType && f.IsInitOnly && value is IList && !(value is Array))
				{
					IList into = (IList)f.GetValue(copy);
					into.Clear();
					foreach (object item in (IList)value) into.Add(Remap(item, map));
					continue;
				}
				f.SetValue(copy, Remap(value, map));
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : value; }
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
