// Stand-in for GoKit (the Go tween engine): a stand-in. Animated properties, found by name.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A field or property of the target, found by name through reflection (private included). The
/// start value is read when the tween first runs; relative end values are added to it. A name
/// that the target does not have is reported and animates nothing.
/// </summary>
internal abstract class AbstractTweenProperty
{
	protected readonly string propertyName;
	protected readonly bool isRelative;
	private PropertyInfo property;
	private FieldInfo field;

	protected AbstractTweenProperty(string propertyName, bool isRelative)
	{
		this.propertyName = propertyName;
		this.isRelative = isRelative;
	}

	internal void init(object target)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (var type = target.GetType(); type != null && property == null && field == null; type = type.BaseType)
		{
			property = type.GetProperty(propertyName, flags | BindingFlags.DeclaredOnly);
			if (property == null)
				field = type.GetField(propertyName, flags | BindingFlags.DeclaredOnly);
		}
		if (property == null && field == null)
		{
			Debug.LogError("GoKit: " + target.GetType().Name + " has no property " + propertyName);
			return;
		}
		prepare(get(target));
	}

	internal void tick(object target, float t)
	{
		if (property != null || field != null)
			set(target, valueAt(target, t));
	}

	protected object get(object target)
	{
		return property != null ? property.GetValue(target) : field.GetValue(target);
	}

	protected void set(object target, object value)
	{
		if (property != null)
			property.SetValue(target, value);
		else
			field.SetValue(target, value);
	}

	protected abstract void prepare(object startValue);

	/// <summary>The value for the eased progress t (0 at the start, 1 at the end).</summary>
	protected abstract object valueAt(object target, float t);
}

internal class FloatTweenProperty : AbstractTweenProperty
{
	private readonly float endValue;
	private float start, end;

	public FloatTweenProperty(string propertyName, float endValue, bool isRelative) : base(propertyName, isRelative)
	{
		this.endValue = endValue;
	}

	protected override void prepare(object startValue)
	{
		start = (float)startValue;
		end = isRelative ? start + endValue : endValue;
	}

	protected override object valueAt(object target, float t)
	{
		return start + (end - start) * t;
	}
}

internal class IntTweenProperty : AbstractTweenProperty
{
	private readonly int endValue;
	private int start, end;

	public IntTweenProperty(string propertyName, int endValue, bool isRelative) : base(propertyName, isRelative)
	{
		this.endValue = endValue;
	}

	protected override void prepare(object startValue)
	{
		start = (int)startValue;
		end = isRelative ? start + endValue : endValue;
	}

	protected override object valueAt(object target, float t)
	{
		return (int)Math.Round(start + (end - start) * t);
	}
}

internal class Vector3TweenProperty : AbstractTweenProperty
{
	private readonly Vector3 endValue;
	private Vector3 start, end;

	public Vector3TweenProperty(string propertyName, Vector3 endValue, bool isRelative) : base(propertyName, isRelative)
	{
		this.endValue = endValue;
	}

	protected override void prepare(object startValue)
	{
		start = (Vector3)startValue;
		end = isRelative ? start + endValue : endValue;
	}

	protected override object valueAt(object target, float t)
	{
		return start + (end - start) * t;
	}
}

internal class Vector3XTweenProperty : AbstractTweenProperty
{
	private readonly float endValue;
	private float start, end;

	public Vector3XTweenProperty(string propertyName, float endValue, bool isRelative) : base(propertyName, isRelative)
	{
		this.endValue = endValue;
	}

	protected override void prepare(object startValue)
	{
		start = ((Vector3)startValue).x;
		end = isRelative ? start + endValue : endValue;
	}

	protected override object valueAt(object target, float t)
	{
		var value = (Vector3)get(target);
		value.x = start + (end - start) * t;
		return value;
	}
}

internal class Vector3PathTweenProperty : AbstractTweenProperty
{
	private readonly GoSpline path;
	private Vector3 offset;

	public Vector3PathTweenProperty(string propertyName, GoSpline path, bool isRelative) : base(propertyName, isRelative)
	{
		this.path = path;
	}

	protected override void prepare(object startValue)
	{
		offset = isRelative ? (Vector3)startValue : Vector3.zero;
	}

	protected override object valueAt(object target, float t)
	{
		return offset + path.getPointOnPath(t);
	}
}

internal class ColorTweenProperty : AbstractTweenProperty
{
	private readonly Color endValue;
	private Color start, end;

	public ColorTweenProperty(string propertyName, Color endValue, bool isRelative) : base(propertyName, isRelative)
	{
		this.endValue = endValue;
	}

	protected override void prepare(object startValue)
	{
		start = (Color)startValue;
		end = isRelative ? start + endValue : endValue;
	}

	protected override object valueAt(object target, float t)
	{
		return new Color(start.r + (end.r - start.r) * t, start.g + (end.g - start.g) * t,
			start.b + (end.b - start.b) * t, start.a + (end.a - start.a) * t);
	}
}
