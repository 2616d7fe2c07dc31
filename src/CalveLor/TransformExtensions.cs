/*
 * Helpers over Transform hierarchies: resetting local placement, depth-first name searches of
 * descendants, ancestor checks and root-to-leaf path strings, plus a type lookup in UnityEngine's
 * assembly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Reflection;

namespace CalveLor
{
	public static class TransformExtensions
	{
		public static void Identity(this Transform t)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			RectTransform rec = t as RectTransform;
			if (null != rec) {
				rec.anchoredPosition = Vector2.zero;
			}
		}

		public static Transform FindInHierarchy(this Transform t, string name)
		{
			for(int i = 0; i < t.childCount; ++i)
			{
				var child = t.GetChild(i);
				// A child's subtree is searched before later siblings, and t itself is never
				// matched.
				Transform result = child.name == name ? child : child.FindInHierarchy(name);
				if (null != result)
				{
					return result;
				}
			}
			return null;
		}

		public static List<Transform> FindAllInHierarchy(this Transform t, string name)
		{
			var all = new List<Transform>();
			_FindAllInHierarchy(ref all, t, name);
			return all;
		}

		static void _FindAllInHierarchy(ref List<Transform> all, Transform t, string name)
		{
			for(int i = 0; i < t.childCount; ++i)
			{
				var child = t.GetChild(i);
				if (child.name == name)
				{
					all.Add(child);
				}
				// Recursion continues after a match, so nested same-named transforms are all
				// collected.
				_FindAllInHierarchy(ref all, child, name);
			}
		}

		public static bool IsDescendant(this Transform t, Transform ancestor)
		{
			while (null != t)
			{
				// Parents are compared, not t, so a transform isn't its own descendant; a null
				// ancestor gives true for any non-null t.
				if (t.parent == ancestor)
				{
					return true;
				}
				t = t.parent;
			}
			return false;
		}

		public static string GetPath(this Transform t)
		{
			var result = new StringBuilder();
			GetPath(t, result);
			return result.ToString();
		}

		public static void GetPath(this Transform t, StringBuilder result)
		{
			// The builder is cleared first; prepending each ancestor makes child B under root A
			// yield "/A/B".
			result.Remove(0, result.Length);
			for(Transform p = t; null != p; p = p.parent)
			{
				result.Insert(0, p.name);
				result.Insert(0, "/");
			}
		}
	}

	/// <summary>
	/// Note: do not cache
	/// </summary>
	public static class InternalsHelper
	{
		public static Type GetRuntimeType(string fullName)
		{
			return Assembly.GetAssembly (typeof(UnityEngine.Application)).GetType (fullName);
		}
	}
}
